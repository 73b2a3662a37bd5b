// Stand-in for the Unity engine (UnityEngine.PlayerPrefs): typed key/value store kept as JSON in persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
	public class PlayerPrefs
	{
		sealed class Store
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		/// <summary>
		/// Every access takes this lock, so any thread may use these methods; Unity throws when
		/// PlayerPrefs is called off the main thread.
		/// </summary>
		static readonly object s_Lock = new object();
		static Store s_Store;
		static readonly JsonSerializerOptions s_Json = new JsonSerializerOptions { WriteIndented = true, NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals };

		static string FilePath { get { return string.IsNullOrEmpty(Engine.s_PersistentDataPath) ? null : Path.Combine(Engine.s_PersistentDataPath, "PlayerPrefs.json"); } }

		static Store Prefs
		{
			get
			{
				if (s_Store != null) return s_Store;
				string path = FilePath;
				try
				{
					if (path != null && File.Exists(path)) s_Store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path), s_Json);
				}
				catch (Exception e) { Debug.LogWarning("PlayerPrefs: cannot read " + path + ": " + e.Message); }
				return s_Store ?? (s_Store = new Store());
			}
		}
		internal static void Unload() { lock (s_Lock) s_Store = null; }

		static void Remove(Store s, string key) { s.ints.Remove(key); s.floats.Remove(key); s.strings.Remove(key); }

		public static void SetInt(string key, int value) { lock (s_Lock) { Store s = Prefs; Remove(s, key); s.ints[key] = value; } }
		public static void SetFloat(string key, float value) { lock (s_Lock) { Store s = Prefs; Remove(s, key); s.floats[key] = value; } }
		public static void SetString(string key, string value) { lock (s_Lock) { Store s = Prefs; Remove(s, key); s.strings[key] = value ?? ""; } }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { lock (s_Lock) { int v; return Prefs.ints.TryGetValue(key, out v) ? v : defaultValue; } }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { lock (s_Lock) { float v; return Prefs.floats.TryGetValue(key, out v) ? v : defaultValue; } }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { lock (s_Lock) { string v; return Prefs.strings.TryGetValue(key, out v) ? v : defaultValue; } }
		public static bool HasKey(string key)
		{
			lock (s_Lock) { Store s = Prefs; return s.ints.ContainsKey(key) || s.floats.ContainsKey(key) || s.strings.ContainsKey(key); }
		}
		public static void DeleteKey(string key) { lock (s_Lock) Remove(Prefs, key); }
		public static void DeleteAll() { lock (s_Lock) s_Store = new Store(); }

		public static void Save()
		{
			lock (s_Lock)
			{
				string path = FilePath;
				if (path == null || s_Store == null) return;
				try
				{
					Directory.CreateDirectory(Path.GetDirectoryName(path));
					string tmp = path + ".tmp";
					File.WriteAllText(tmp, JsonSerializer.Serialize(s_Store, s_Json));
					File.Move(tmp, path, true);
				}
				catch (Exception e) { Debug.LogError("PlayerPrefs: cannot write " + path + ": " + e.Message); }
			}
		}
	}
}
