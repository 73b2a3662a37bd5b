// Stand-in for the Unity engine (UnityEngine.Resources, TextAsset): text files from the Resources folder, registered prefabs, blank art.
using System;
using System.Reflection;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;
		string m_Text;

		public TextAsset() : this("") { }
		public TextAsset(string text) { m_Text = text ?? ""; m_Bytes = Encoding.UTF8.GetBytes(m_Text); }
		internal TextAsset(byte[] bytes, string name) { m_Bytes = bytes; this.name = name; }

		public byte[] bytes { get { return m_Bytes; } }
		public string text { get { return m_Text ?? (m_Text = new UTF8Encoding(false).GetString(m_Bytes).TrimStart('\uFEFF')); } }
		public override string ToString() { return text; }
	}

	public sealed class Resources
	{
		Resources() { }

		static readonly string[] s_TextExtensions = { ".txt", ".json", ".csv", ".bytes", ".xml", "" };
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		internal static void ClearCache() { lock (s_Cache) s_Cache.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance ?? typeof(Object);
			path = (path ?? "").Replace('\\', '/').Trim('/');
			GameObject prefab;
			if ((Engine.s_Prefabs.TryGetValue(path, out prefab) && Object.IsAlive(prefab)) || (prefab = Provide(path, type)) != null)
			{
				if (type.IsInstanceOfType(prefab)) return prefab;
				if (typeof(Component).IsAssignableFrom(type)) return prefab.GetComponent(type);
			}
			if (type.IsAssignableFrom(typeof(TextAsset))) return Cached(path, typeof(TextAsset), () => LoadText(path));
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type == typeof(TextAsset) || type.IsAbstract) return null;
			// A missing path of any other concrete type gives a new blank object named after the
			// last path part, cached per type and path; Unity returns null when no asset exists at
			// the path.
			return Cached(path, type, () => Blank(type, path));
		}

		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			// The load runs synchronously and the request is finished before it is returned;
			// Unity's ResourceRequest may still be loading when it is returned.
			ResourceRequest r = new ResourceRequest { asset = Load(path, type) };
			r.SetDone();
			return r;
		}

		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
		public static T[] LoadAll<T>(string path) where T : Object { return Array.ConvertAll(LoadAll(path, typeof(T)), o => (T)o); }
		public static Object[] LoadAll(string path, Type type)
		{
			path = (path ?? "").Replace('\\', '/').Trim('/');
			List<Object> list = new List<Object>();
			foreach (KeyValuePair<string, GameObject> p in Engine.s_Prefabs)
				if (p.Key.StartsWith(path, StringComparison.OrdinalIgnoreCase) && Object.IsAlive(p.Value))
				{
					Object o = Load(p.Key, type);
					if (o != null) list.Add(o);
				}
			string dir = Find(path);
			if (dir != null && type.IsAssignableFrom(typeof(TextAsset)))
				foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
				{
					if (f.EndsWith(".meta")) continue;
					string rel = Path.GetRelativePath(Engine.s_ResourcesPath, f).Replace('\\', '/');
					Object o = Load(rel.Substring(0, rel.Length - Path.GetExtension(rel).Length), typeof(TextAsset));
					if (o != null && !list.Contains(o)) list.Add(o);
				}
			return list.ToArray();
		}

		/// <summary>
		/// No assets are freed here, and the operation is finished at once; Unity unloads
		/// unreferenced assets in the background.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { AsyncOperation op = new AsyncOperation(); op.SetDone(); return op; }
		/// <summary>
		/// This stub's body is empty, so nothing is unloaded; Unity frees the given asset from
		/// memory.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }

		static GameObject Provide(string path, Type type)
		{
			if (Engine.PrefabProvider == null || (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))) return null;
			GameObject prefab = Engine.PrefabProvider(path);
			if (prefab != null) Engine.RegisterPrefab(path, prefab);
			return prefab;
		}

		static Object Cached(string path, Type type, Func<Object> make)
		{
			string key = type.FullName + ":" + path;
			lock (s_Cache)
			{
				Object o;
				if (s_Cache.TryGetValue(key, out o) && Object.IsAlive(o)) return o;
				o = make();
				if (o != null) s_Cache[key] = o;
				else s_Cache.Remove(key);
				return o;
			}
		}

		static TextAsset LoadText(string path)
		{
			int slash = path.LastIndexOf('/');
			string dir = Find(slash < 0 ? "" : path.Substring(0, slash));
			if (dir == null) return null;
			string file = path.Substring(slash + 1);
			string[] files = Directory.GetFiles(dir);
			foreach (string ext in s_TextExtensions)
				foreach (string f in files)
					if (string.Equals(Path.GetFileName(f), file + ext, StringComparison.OrdinalIgnoreCase))
						return new TextAsset(File.ReadAllBytes(f), file);
			return null;
		}

		// Resolves a folder under the Resources folder, ignoring case like Unity does.
		static string Find(string relative)
		{
			string cur = Engine.s_ResourcesPath;
			if (string.IsNullOrEmpty(cur) || !Directory.Exists(cur)) return null;
			foreach (string part in relative.Split('/'))
			{
				if (part.Length == 0) continue;
				string next = null;
				foreach (string d in Directory.GetDirectories(cur))
					if (string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase)) { next = d; break; }
				if (next == null) return null;
				cur = next;
			}
			return cur;
		}

		// A type without a parameterless constructor (e.g. Material(Shader)) is built through a
		// one-argument constructor given null, so its own fields are set up.
		static Object FromOneArgument(Type type)
		{
			foreach (var ctor in type.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
			{
				var ps = ctor.GetParameters();
				if (ps.Length != 1 || ps[0].ParameterType.IsValueType) continue;
				try { return (Object)ctor.Invoke(new object[] { null }); }
				catch (TargetInvocationException) { }
			}
			Object o = (Object)RuntimeHelpers.GetUninitializedObject(type);
			o.InitBlank();
			return o;
		}

		static Object Blank(Type type, string path)
		{
			Object o;
			try { o = (Object)Activator.CreateInstance(type, true); }
			catch (MissingMethodException) { o = FromOneArgument(type); }
			int slash = path.LastIndexOf('/');
			o.name = path.Substring(slash + 1);
			return o;
		}
	}
}
