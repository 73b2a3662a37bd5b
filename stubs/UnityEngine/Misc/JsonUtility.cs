// Stand-in for the Unity engine (UnityEngine): JsonUtility, Unity's field rules (public or [SerializeField], not [NonSerialized]/static/readonly; no properties or dictionaries) over System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		const int MaxDepth = 10;

		public static string ToJson(object obj) { return ToJson(obj, false); }

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			MemoryStream ms = new MemoryStream();
			using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				WriteObject(w, obj, 0);
			return Encoding.UTF8.GetString(ms.ToArray());
		}

		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

		public static object FromJson(string json, Type type)
		{
			if (type == null) throw new ArgumentNullException("type");
			if (string.IsNullOrEmpty(json)) return null;
			if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			object o = New(type);
			using (JsonDocument doc = Parse(json)) ReadObject(doc.RootElement, ref o, 0);
			return o;
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (objectToOverwrite == null) throw new ArgumentNullException("objectToOverwrite");
			if (string.IsNullOrEmpty(json)) return;
			using (JsonDocument doc = Parse(json)) ReadObject(doc.RootElement, ref objectToOverwrite, 0);
		}

		static JsonDocument Parse(string json)
		{
			try { return JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }); }
			catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
		}

		static object New(Type t)
		{
			if (t == typeof(string)) return "";
			try { return Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
		}

		static IEnumerable<FieldInfo> Fields(Type t)
		{
			List<Type> chain = new List<Type>();
			for (Type c = t; c != null && c != typeof(object) && c != typeof(ValueType); c = c.BaseType) chain.Insert(0, c);
			foreach (Type c in chain)
				foreach (FieldInfo f in c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsDefined(typeof(CompilerGeneratedAttribute), false)) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
					if (Supported(f.FieldType, 0)) yield return f;
				}
		}

		static Type ElementType(Type t)
		{
			if (t.IsArray && t.GetArrayRank() == 1) return t.GetElementType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
			return null;
		}

		static bool Supported(Type t, int depth)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return t != typeof(IntPtr) && t != typeof(UIntPtr);
			Type e = ElementType(t);
			if (e != null) return ElementType(e) == null && Supported(e, depth);
			if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.IsGenericType) return false;
			if (t.Assembly == typeof(Object).Assembly) return t.IsValueType;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		static void WriteObject(Utf8JsonWriter w, object obj, int depth)
		{
			w.WriteStartObject();
			if (depth < MaxDepth)
				foreach (FieldInfo f in Fields(obj.GetType()))
				{
					w.WritePropertyName(f.Name);
					WriteValue(w, f.GetValue(obj), f.FieldType, depth);
				}
			w.WriteEndObject();
		}

		static void WriteValue(Utf8JsonWriter w, object v, Type t, int depth)
		{
			if (t == typeof(string)) { w.WriteStringValue((string)v ?? ""); return; }
			if (t == typeof(bool)) { w.WriteBooleanValue((bool)v); return; }
			if (t == typeof(char)) { w.WriteNumberValue((int)(char)v); return; }
			if (t.IsEnum) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
			if (t == typeof(float)) { w.WriteNumberValue((float)v); return; }
			if (t == typeof(double)) { w.WriteNumberValue((double)v); return; }
			if (t == typeof(decimal)) { w.WriteNumberValue((decimal)v); return; }
			if (t == typeof(ulong)) { w.WriteNumberValue((ulong)v); return; }
			if (t.IsPrimitive) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
			Type e = ElementType(t);
			if (e != null)
			{
				w.WriteStartArray();
				if (v != null) foreach (object x in (IEnumerable)v) WriteValue(w, x, e, depth + 1);
				w.WriteEndArray();
				return;
			}
			WriteObject(w, v ?? New(t), depth + 1);
		}

		static void ReadObject(JsonElement el, ref object target, int depth)
		{
			if (el.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
			if (depth >= MaxDepth) return;
			Dictionary<string, FieldInfo> byName = new Dictionary<string, FieldInfo>();
			foreach (FieldInfo f in Fields(target.GetType())) byName[f.Name] = f;
			foreach (JsonProperty p in el.EnumerateObject())
			{
				FieldInfo f;
				if (!byName.TryGetValue(p.Name, out f)) continue;
				object current = f.GetValue(target);
				f.SetValue(target, ReadValue(p.Value, f.FieldType, current, depth));
			}
		}

		static object ReadValue(JsonElement el, Type t, object current, int depth)
		{
			try
			{
				if (t == typeof(string)) return el.ValueKind == JsonValueKind.String ? el.GetString() : el.ValueKind == JsonValueKind.Null ? current : el.GetRawText();
				if (t == typeof(bool)) return el.ValueKind == JsonValueKind.True || (el.ValueKind == JsonValueKind.String && bool.TryParse(el.GetString(), out bool b) && b);
				if (t.IsEnum)
				{
					if (el.ValueKind == JsonValueKind.String) return Enum.Parse(t, el.GetString(), true);
					return Enum.ToObject(t, el.GetInt64());
				}
				if (t == typeof(char)) return (char)Number(el);
				if (t.IsPrimitive || t == typeof(decimal))
				{
					if (t == typeof(ulong)) return el.ValueKind == JsonValueKind.String ? ulong.Parse(el.GetString(), CultureInfo.InvariantCulture) : el.GetUInt64();
					return Convert.ChangeType(Number(el), t, CultureInfo.InvariantCulture);
				}
				Type e = ElementType(t);
				if (e != null)
				{
					if (el.ValueKind != JsonValueKind.Array) return current;
					List<object> items = new List<object>();
					foreach (JsonElement x in el.EnumerateArray()) items.Add(ReadValue(x, e, e.IsValueType ? Activator.CreateInstance(e) : null, depth + 1));
					if (t.IsArray)
					{
						Array a = Array.CreateInstance(e, items.Count);
						for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
						return a;
					}
					IList list = (IList)Activator.CreateInstance(t);
					foreach (object x in items) list.Add(x);
					return list;
				}
				if (el.ValueKind != JsonValueKind.Object) return current;
				object o = current ?? New(t);
				ReadObject(el, ref o, depth + 1);
				return o;
			}
			catch (Exception ex) when (ex is FormatException || ex is InvalidOperationException || ex is OverflowException || ex is ArgumentException)
			{
				return current;
			}
		}

		static double Number(JsonElement el)
		{
			if (el.ValueKind == JsonValueKind.String) return double.Parse(el.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture);
			return el.GetDouble();
		}
	}
}
