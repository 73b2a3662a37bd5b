// Stand-in for Easy Save 2 (ES2): real binary reader for what ES2Writer wrote, from memory or a file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public sealed class ES2Reader : IDisposable
{
	public ES2Settings settings;
	private BinaryReader _reader;

	private ES2Reader(Stream stream, ES2Settings settings)
	{
		this.settings = settings;
		_reader = new BinaryReader(stream);
	}

	public static ES2Reader Create(byte[] bytes, ES2Settings settings)
	{
		return new ES2Reader(new MemoryStream(bytes, false), settings);
	}

	// Reads the whole file named by the identifier (absolute, or relative to the persistent data folder).
	public static ES2Reader Create(string identifier, ES2Settings settings)
	{
		if (settings == null)
			settings = new ES2Settings(identifier);
		settings.identifier = identifier;
		// Always reads a file, whatever settings.saveLocation says; Easy Save 2 can also read from
		// PlayerPrefs.
		return new ES2Reader(new MemoryStream(File.ReadAllBytes(settings.filePath), false), settings);
	}

	public T Read<T>()
	{
		return (T)ReadValue(typeof(T));
	}

	public T[] ReadArray<T>()
	{
		return (T[])ReadValue(typeof(T[]));
	}

	public List<T> ReadList<T>()
	{
		return (List<T>)ReadValue(typeof(List<T>));
	}

	public Dictionary<TKey, TValue> ReadDictionary<TKey, TValue>()
	{
		return (Dictionary<TKey, TValue>)ReadValue(typeof(Dictionary<TKey, TValue>));
	}

	public void Dispose()
	{
		_reader.Dispose();
	}

	private object ReadValue(Type t)
	{
		if (t.IsEnum)
			return Enum.ToObject(t, ReadValue(Enum.GetUnderlyingType(t)));
		switch (Type.GetTypeCode(t))
		{
			case TypeCode.Boolean: return _reader.ReadBoolean();
			case TypeCode.Byte: return _reader.ReadByte();
			case TypeCode.SByte: return _reader.ReadSByte();
			case TypeCode.Char: return _reader.ReadChar();
			case TypeCode.Int16: return _reader.ReadInt16();
			case TypeCode.UInt16: return _reader.ReadUInt16();
			case TypeCode.Int32: return _reader.ReadInt32();
			case TypeCode.UInt32: return _reader.ReadUInt32();
			case TypeCode.Int64: return _reader.ReadInt64();
			case TypeCode.UInt64: return _reader.ReadUInt64();
			case TypeCode.Single: return _reader.ReadSingle();
			case TypeCode.Double: return _reader.ReadDouble();
			case TypeCode.Decimal: return _reader.ReadDecimal();
			case TypeCode.DateTime: return DateTime.FromBinary(_reader.ReadInt64());
			case TypeCode.String: return _reader.ReadBoolean() ? _reader.ReadString() : null;
		}
		if (t == typeof(TimeSpan)) return new TimeSpan(_reader.ReadInt64());
		if (t == typeof(Vector2)) return new Vector2(_reader.ReadSingle(), _reader.ReadSingle());
		if (t == typeof(Vector3)) return new Vector3(_reader.ReadSingle(), _reader.ReadSingle(), _reader.ReadSingle());
		if (t == typeof(Quaternion)) return new Quaternion(_reader.ReadSingle(), _reader.ReadSingle(), _reader.ReadSingle(), _reader.ReadSingle());
		if (t == typeof(Color)) return new Color(_reader.ReadSingle(), _reader.ReadSingle(), _reader.ReadSingle(), _reader.ReadSingle());

		if (t.IsArray)
		{
			int length = _reader.ReadInt32();
			if (length < 0)
				return null;
			Array array = Array.CreateInstance(t.GetElementType(), length);
			for (int i = 0; i < length; i++)
				array.SetValue(ReadValue(t.GetElementType()), i);
			return array;
		}
		if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
		{
			int count = _reader.ReadInt32();
			if (count < 0)
				return null;
			IList list = (IList)Activator.CreateInstance(t, count);
			for (int i = 0; i < count; i++)
				list.Add(ReadValue(t.GetGenericArguments()[0]));
			return list;
		}
		if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
		{
			int count = _reader.ReadInt32();
			if (count < 0)
				return null;
			Type[] args = t.GetGenericArguments();
			IDictionary dict = (IDictionary)Activator.CreateInstance(t);
			for (int i = 0; i < count; i++)
			{
				object key = ReadValue(args[0]);
				dict[key] = ReadValue(args[1]);
			}
			return dict;
		}

		ES2Type es2Type = ES2TypeManager.GetES2Type(t);
		if (es2Type == null)
			throw new NotSupportedException("ES2: no ES2Type registered for " + t);
		return es2Type.Read(this);
	}
}
