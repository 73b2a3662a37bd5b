// Stand-in for the Unity engine (UnityEngine.Transform): the object tree and local/world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		internal Vector3 m_LocalPosition;
		internal Quaternion m_LocalRotation = new Quaternion(0f, 0f, 0f, 1f);
		internal Vector3 m_LocalScale = new Vector3(1f, 1f, 1f);

		internal Transform() { }

		public bool hasChanged { get; set; }
		void Changed()
		{
			hasChanged = true;
			for (int i = 0; i < m_Children.Count; i++) m_Children[i].Changed();
		}

		public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
		public Transform root { get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
		public int childCount { get { return m_Children.Count; } }
		public Transform GetChild(int index) { return m_Children[index]; }
		public IEnumerator GetEnumerator() { for (int i = 0; i < m_Children.Count; i++) yield return m_Children[i]; }
		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; t != null; t = t.m_Parent) if (t == parent) return true;
			return false;
		}

		public void SetParent(Transform parent) { SetParent(parent, true); }
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (m_Destroyed || ReferenceEquals(parent, m_Parent)) return;
			if ((object)parent != null && (parent.m_Destroyed || parent.IsChildOf(this)))
			{
				Debug.LogError("SetParent: cannot make '" + name + "' a child of itself or of a destroyed object");
				return;
			}
			bool was = m_GameObject.IsLive;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			if (m_Parent != null) m_Parent.m_Children.Remove(this);
			m_Parent = parent;
			if (parent != null) parent.m_Children.Add(this);
			if (worldPositionStays)
			{
				m_LocalPosition = parent == null ? pos : parent.InverseTransformPoint(pos);
				m_LocalRotation = parent == null ? rot : Mul(Inv(parent.rotation), rot);
				Vector3 ps = parent == null ? new Vector3(1f, 1f, 1f) : parent.lossyScale;
				m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			Changed();
			if (was != m_GameObject.IsLive) Engine.ActivationChanged(m_GameObject);
		}

		/// <summary>
		/// Any root transform reports sibling index 0 in this stub, whereas Unity gives a root
		/// object its place among the scene's root objects.
		/// </summary>
		public int GetSiblingIndex() { return m_Parent != null ? m_Parent.m_Children.IndexOf(this) : 0; }
		public void SetSiblingIndex(int index)
		{
			// A root transform is left where it is in this stub, whereas Unity moves a root object
			// to the given place among the scene's root objects.
			if (m_Parent == null) return;
			List<Transform> list = m_Parent.m_Children;
			list.Remove(this);
			list.Insert(index < 0 ? 0 : index > list.Count ? list.Count : index, this);
		}
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (Transform c in t.m_Children) if (c.m_GameObject.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; Changed(); } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; Changed(); } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; Changed(); } }
		public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : Mul(m_Parent.rotation, m_LocalRotation); }
			set { localRotation = m_Parent == null ? value : Mul(Inv(m_Parent.rotation), value); }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale
		{
			get { return m_Parent == null ? m_LocalScale : Scale(m_Parent.lossyScale, m_LocalScale); }
		}
		public Vector3 forward { get { return Rot(rotation, new Vector3(0f, 0f, 1f)); } set { rotation = Quaternion.LookRotation(value); } }
		/// <summary>
		/// right and up are read-only in this stub; in Unity both can also be set, which turns the
		/// transform so that the given axis points along the vector.
		/// </summary>
		public Vector3 right { get { return Rot(rotation, new Vector3(1f, 0f, 0f)); } }
		public Vector3 up { get { return Rot(rotation, new Vector3(0f, 1f, 0f)); } }

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 p = m_LocalPosition + Rot(m_LocalRotation, Scale(m_LocalScale, position));
			return m_Parent == null ? p : m_Parent.TransformPoint(p);
		}
		public Vector3 InverseTransformPoint(Vector3 position)
		{
			if (m_Parent != null) position = m_Parent.InverseTransformPoint(position);
			Vector3 p = Rot(Inv(m_LocalRotation), position - m_LocalPosition);
			return new Vector3(Div(p.x, m_LocalScale.x), Div(p.y, m_LocalScale.y), Div(p.z, m_LocalScale.z));
		}
		public Vector3 TransformDirection(Vector3 direction) { return Rot(rotation, direction); }
		public Vector3 InverseTransformDirection(Vector3 direction) { return Rot(Inv(rotation), direction); }
		public Vector3 TransformVector(Vector3 vector)
		{
			Vector3 v = Rot(m_LocalRotation, Scale(m_LocalScale, vector));
			return m_Parent == null ? v : m_Parent.TransformVector(v);
		}
		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
				return m_Parent == null ? m : m_Parent.localToWorldMatrix * m;
			}
		}

		public void Rotate(Vector3 eulers) { localRotation = Mul(m_LocalRotation, Quaternion.Euler(eulers)); }
		public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle)); }
		public void Rotate(Vector3 axis, float angle) { localRotation = Mul(m_LocalRotation, Quaternion.AngleAxis(angle, Normalize(axis))); }
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, Normalize(axis));
			position = point + Rot(q, position - point);
			rotation = Mul(q, rotation);
		}
		public void LookAt(Transform target) { if (target != null) LookAt(target.position); }
		public void LookAt(Vector3 worldPosition)
		{
			Vector3 d = worldPosition - position;
			if (d.x * d.x + d.y * d.y + d.z * d.z > 1e-12f) rotation = Quaternion.LookRotation(d);
		}

		// Swaps this transform for another kind (Transform -> RectTransform), keeping place, values and children.
		internal void ReplaceWith(Transform t)
		{
			GameObject go = m_GameObject;
			t.m_GameObject = go;
			t.m_LocalPosition = m_LocalPosition; t.m_LocalRotation = m_LocalRotation; t.m_LocalScale = m_LocalScale;
			t.m_Parent = m_Parent;
			if (m_Parent != null) m_Parent.m_Children[m_Parent.m_Children.IndexOf(this)] = t;
			t.m_Children.AddRange(m_Children);
			foreach (Transform c in m_Children) c.m_Parent = t;
			m_Children.Clear();
			go.m_Components[go.m_Components.IndexOf(this)] = t;
			go.m_Transform = t;
			m_Parent = null;
			m_Destroyed = true;
		}

		static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
		static Vector3 Normalize(Vector3 v)
		{
			float m = (float)System.Math.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);
			return m > 1e-6f ? new Vector3(v.x / m, v.y / m, v.z / m) : v;
		}
		static Quaternion Inv(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }
		static Quaternion Mul(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}
		// v' = v + 2w(u x v) + 2 u x (u x v), u = (q.x, q.y, q.z)
		internal static Vector3 Rot(Quaternion q, Vector3 v)
		{
			float tx = 2f * (q.y * v.z - q.z * v.y), ty = 2f * (q.z * v.x - q.x * v.z), tz = 2f * (q.x * v.y - q.y * v.x);
			return new Vector3(
				v.x + q.w * tx + (q.y * tz - q.z * ty),
				v.y + q.w * ty + (q.z * tx - q.x * tz),
				v.z + q.w * tz + (q.x * ty - q.y * tx));
		}
	}
}
