// Stand-in for Easy Save 2 (ES2): real binary writer. Values are written untagged, in call order:
// primitives, strings, enums, DateTime, Unity vectors/quaternions/colours, arrays, lists, dictionaries
// and registered user types (through ES2TypeManager); ES2Reader reads them back in the same order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public sealed class ES2Writer : IDisposable
{
	public ES2Stream stream;
	public ES2Settings settings;
	private BinaryWriter _writer;

	private ES2Writer(ES2Settings settings)
	{
		this.settings = settings;
		stream = new ES2Stream();
		_writer = new BinaryWriter(stream.stream);
	}

	public static ES2Writer Create(ES2Settings settings)
	{
		return new ES2Writer(settings);
	}

	public void Write<T>(T param)
	{
		WriteValue(typeof(T), param);
	}

	public void Write<T>(T[] param)
	{
		WriteValue(typeof(T[]), param);
	}

	public void Write<T>(List<T> param)
	{
		WriteValue(typeof(List<T>), param);
	}

	public void Write<TKey, TValue>(Dictionary<TKey, TValue> param)
	{
		WriteValue(typeof(Dictionary<TKey, TValue>), param);
	}

	// Memory writers keep the bytes for stream.ReadAllBytes(); file writers also store them at the settings' path.
	public void Save()
	{
		_writer.Flush();
		// Other save locations store nothing here; Easy Save 2 would store to PlayerPrefs.
		if (settings != null && settings.saveLocation == ES2Settings.SaveLocation.File)
		{
			string path = settings.filePath;
			string dir = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(dir))
				Directory.CreateDirectory(dir);
			File.WriteAllBytes(path, stream.ReadAllBytes());
		}
	}

	public void Dispose()
	{
		_writer.Flush();
	}

	private void WriteValue(Type t, object v)
	{
		if (t.IsEnum)
		{
			WriteValue(Enum.GetUnderlyingType(t), Convert.ChangeType(v, Enum.GetUnderlyingType(t)));
			return;
		}
		switch (Type.GetTypeCode(t))
		{
			case TypeCode.Boolean: _writer.Write((bool)v); return;
			case TypeCode.Byte: _writer.Write((byte)v); return;
			case TypeCode.SByte: _writer.Write((sbyte)v); return;
			case TypeCode.Char: _writer.Write((char)v); return;
			case TypeCode.Int16: _writer.Write((short)v); return;
			case TypeCode.UInt16: _writer.Write((ushort)v); return;
			case TypeCode.Int32: _writer.Write((int)v); return;
			case TypeCode.UInt32: _writer.Write((uint)v); return;
			case TypeCode.Int64: _writer.Write((long)v); return;
			case TypeCode.UInt64: _writer.Write((ulong)v); return;
			case TypeCode.Single: _writer.Write((float)v); return;
			case TypeCode.Double: _writer.Write((double)v); return;
			case TypeCode.Decimal: _writer.Write((decimal)v); return;
			case TypeCode.DateTime: _writer.Write(((DateTime)v).ToBinary()); return;
			case TypeCode.String:
				_writer.Write(v != null);
				if (v != null)
					_writer.Write((string)v);
				return;
		}
		if (t == typeof(TimeSpan)) { _writer.Write(((TimeSpan)v).Ticks); return; }
		if (t == typeof(Vector2)) { Vector2 a = (Vector2)v; _writer.Write(a.x); _writer.Write(a.y); return; }
		if (t == typeof(Vector3)) { Vector3 a = (Vector3)v; _writer.Write(a.x); _writer.Write(a.y); _writer.Write(a.z); return; }
		if (t == typeof(Quaternion)) { Quaternion a = (Quaternion)v; _writer.Write(a.x); _writer.Write(a.y); _writer.Write(a.z); _writer.Write(a.w); return; }
		if (t == typeof(Color)) { Color a = (Color)v; _writer.Write(a.r); _writer.Write(a.g); _writer.Write(a.b); _writer.Write(a.a); return; }

		if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
		{
			Type element = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
			IList list = (IList)v;
			_writer.Write(list == null ? -1 : list.Count);
			if (list != null)
				foreach (object item in list)
					WriteValue(element, item);
			return;
		}
		if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
		{
			Type[] args = t.GetGenericArguments();
			IDictionary dict = (IDictionary)v;
			_writer.Write(dict == null ? -1 : dict.Count);
			if (dict != null)
				foreach (DictionaryEntry e in dict)
				{
					WriteValue(args[0], e.Key);
					WriteValue(args[1], e.Value);
				}
			return;
		}

		ES2Type es2Type = ES2TypeManager.GetES2Type(t);
		if (es2Type == null && v != null)
			es2Type = ES2TypeManager.GetES2Type(v.GetType());
		if (es2Type == null)
			throw new NotSupportedException("ES2: no ES2Type registered for " + t);
		es2Type.Write(v, this);
	}
}
