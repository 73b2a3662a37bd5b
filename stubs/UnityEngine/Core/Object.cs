// Stand-in for the Unity engine (UnityEngine.Object): identity, Unity's null rule, Destroy, Instantiate and object search.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId;
		internal int m_InstanceID = System.Threading.Interlocked.Increment(ref s_NextId);
		internal bool m_Destroyed;
		internal bool m_Destroying;
		string m_Name = "";

		internal void InitBlank() { m_InstanceID = System.Threading.Interlocked.Increment(ref s_NextId); m_Name = ""; }

		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName() { return m_Name; }
		internal virtual void SetName(string value) { m_Name = value ?? ""; }

		public int GetInstanceID() { return m_InstanceID; }
		public override int GetHashCode() { return m_InstanceID; }
		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (o == null && other != null) return false;
			return CompareBaseObjects(this, o);
		}
		public override string ToString() { return IsAlive(this) ? name + " (" + GetType().FullName + ")" : "null"; }

		internal static bool IsAlive(Object o) { return (object)o != null && !o.m_Destroyed; }
		static bool CompareBaseObjects(Object a, Object b)
		{
			bool aNull = !IsAlive(a), bNull = !IsAlive(b);
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator ==(Object x, Object y) { return CompareBaseObjects(x, y); }
		public static bool operator !=(Object x, Object y) { return !CompareBaseObjects(x, y); }
		public static implicit operator bool(Object exists) { return IsAlive(exists); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (!IsAlive(obj)) return;
			Engine.QueueDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
		/// <summary>
		/// The allowDestroyingAssets argument is ignored, so assets are destroyed without it; Unity
		/// refuses to destroy an asset and logs an error unless this flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { Engine.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target is Component c && IsAlive(c) ? c.gameObject : null);
			if (go != null) go.transform.root.gameObject.m_DontDestroy = true;
		}

		public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, false, null, null); }
		public static Object Instantiate(Object original, Transform parent) { return Cloner.Instantiate(original, parent, false, null, null); }
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Cloner.Instantiate(original, parent, instantiateInWorldSpace, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Instantiate(original, null, true, position, rotation); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Cloner.Instantiate(original, parent, true, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Instantiate(original, null, false, null, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Instantiate(original, parent, false, null, null); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Cloner.Instantiate(original, parent, worldPositionStays, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Instantiate(original, null, true, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Cloner.Instantiate(original, parent, true, position, rotation); }

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in Engine.FindLive(type)) return o;
			return null;
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object[] FindObjectsOfType(Type type) { return new List<Object>(Engine.FindLive(type)).ToArray(); }
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in Engine.FindLive(typeof(T))) list.Add((T)o);
			return list.ToArray();
		}
	}
}
