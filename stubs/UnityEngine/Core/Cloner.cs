// Stand-in for the Unity engine's Object.Instantiate: copies an object tree and its components the way Unity's serializer does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly object Skip = new object();
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
		{
			if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject srcGo = original as GameObject ?? (original as Component)?.m_GameObject;
			if (srcGo == null)
			{
				Object copy = NewObject(original.GetType());
				map[original] = copy;
				CopyFields(original, copy, map, 0);
				copy.name = original.name + "(Clone)";
				if (copy is ScriptableObject so) Engine.RegisterScriptableObject(so);
				return copy;
			}

			Transform src = srcGo.m_Transform;
			GameObject root = CloneTree(src, map);
			foreach (KeyValuePair<Object, Object> p in map)
				if (p.Key is Component) CopyFields(p.Key, p.Value, map, 0);
			root.name = srcGo.name + "(Clone)";

			Transform rt = root.m_Transform;
			if (parent != null && !parent.m_Destroyed)
			{
				rt.m_Parent = parent;
				parent.m_Children.Add(rt);
			}
			if (position.HasValue)
			{
				rt.position = position.Value;
				rt.rotation = rotation ?? new Quaternion(0f, 0f, 0f, 1f);
			}
			else if (rt.m_Parent == null || worldPositionStays)
			{
				rt.position = src.position;
				rt.rotation = src.rotation;
				if (rt.m_Parent != null)
				{
					Vector3 s = src.lossyScale, ps = rt.m_Parent.lossyScale;
					rt.localScale = new Vector3(ps.x == 0f ? 0f : s.x / ps.x, ps.y == 0f ? 0f : s.y / ps.y, ps.z == 0f ? 0f : s.z / ps.z);
				}
			}
			if (root.IsLive) Engine.ActivationChanged(root);
			Object result;
			return map.TryGetValue(original, out result) ? result : root;
		}

		static GameObject CloneTree(Transform src, Dictionary<Object, Object> map)
		{
			GameObject sg = src.m_GameObject;
			GameObject g = new GameObject(sg.name);
			g.m_ActiveSelf = sg.m_ActiveSelf;
			g.tag = sg.tag;
			g.layer = sg.layer;
			if (src is RectTransform) g.m_Transform.ReplaceWith(new RectTransform());
			Transform t = g.m_Transform;
			t.m_LocalPosition = src.m_LocalPosition;
			t.m_LocalRotation = src.m_LocalRotation;
			t.m_LocalScale = src.m_LocalScale;
			map[sg] = g;
			map[src] = t;
			foreach (Component c in sg.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component n;
				try { n = (Component)Activator.CreateInstance(c.GetType(), true); }
				catch (Exception e) { Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e); continue; }
				if (c is Behaviour b) ((Behaviour)n).m_Enabled = b.m_Enabled;
				g.AttachComponent(n);
				map[c] = n;
			}
			foreach (Transform child in src.m_Children)
			{
				Transform ct = CloneTree(child, map).m_Transform;
				ct.m_Parent = t;
				t.m_Children.Add(ct);
			}
			return g;
		}

		static Object NewObject(Type type)
		{
			try { return (Object)Activator.CreateInstance(type, true); }
			catch (MissingMethodException)
			{
				Object o = (Object)RuntimeHelpers.GetUninitializedObject(type);
				o.InitBlank();
				return o;
			}
		}

		static bool IsEngineBase(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
				|| t == typeof(Transform) || t == typeof(ScriptableObject) || t == typeof(GameObject) || t == typeof(object);
		}
		static bool IsStandIn(Assembly a)
		{
			if (a == typeof(Object).Assembly) return true;
			string n = a.GetName().Name;
			return n == "Plugins" || n == "Services";
		}

		// Stand-in types keep all their state; game types only what Unity serializes (public or [SerializeField], not [NonSerialized]).
		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = src.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
			{
				bool all = IsStandIn(t.Assembly);
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (f.IsLiteral) continue;
					if (!all && (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))) continue;
					object v = CloneValue(f.GetValue(src), map, depth);
					if (v != Skip) f.SetValue(dst, v);
				}
			}
		}

		static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			if (v is Object o) { Object r; return map.TryGetValue(o, out r) ? r : o; }
			if (v is Delegate) return Skip;
			Type t = v.GetType();
			// Every struct is returned whole, with its private and [NonSerialized] fields included
			// and no [Serializable] check; Unity's serializer copies a custom struct only if it is
			// [Serializable], and then only its serialized fields.
			if (t.IsValueType || v is string) return v;
			if (depth >= 10) return Skip;
			if (t.IsArray)
			{
				Array a = (Array)v;
				if (a.Rank != 1) return Skip;
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					object e = CloneValue(a.GetValue(i), map, depth + 1);
					if (e == Skip) return Skip;
					copy.SetValue(e, i);
				}
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)v, copy = (IList)Activator.CreateInstance(t, list.Count);
				foreach (object x in list)
				{
					object e = CloneValue(x, map, depth + 1);
					if (e == Skip) return Skip;
					copy.Add(e);
				}
				return copy;
			}
			if (t.Assembly == typeof(object).Assembly || (t.Namespace ?? "").StartsWith("System")) return Skip;
			if (!t.IsDefined(typeof(SerializableAttribute), false) && !IsStandIn(t.Assembly)) return Skip;
			object n;
			try { n = Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { n = RuntimeHelpers.GetUninitializedObject(t); }
			CopyFields(v, n, map, depth + 1);
			return n;
		}
	}
}
