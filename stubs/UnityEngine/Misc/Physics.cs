// Stand-in for the Unity engine (UnityEngine): Physics queries answered from the world bounds (AABB) of the active enabled colliders; after each FixedUpdate, bodies with gravity fall onto the collider tops under them and trigger contacts come from overlapping bounds; no other simulation runs.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
	public enum CollisionDetectionMode { Discrete = 0, Continuous = 1, ContinuousDynamic = 2, ContinuousSpeculative = 3 }
	public enum RigidbodyInterpolation { None = 0, Interpolate = 1, Extrapolate = 2 }

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
		FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}

	public class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = ~0;

		static Vector3 s_Gravity = new Vector3(0f, -9.81f, 0f);
		static readonly uint[] s_IgnoreMatrix = new uint[32];

		public static Vector3 gravity { get { return s_Gravity; } set { s_Gravity = value; } }
		public static bool queriesHitTriggers { get; set; } = true;
		/// <summary>
		/// Stored only; queries always read the current transforms.
		/// </summary>
		public static bool autoSyncTransforms { get; set; }

		public static void IgnoreLayerCollision(int layer1, int layer2) { IgnoreLayerCollision(layer1, layer2, true); }

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
			if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31) throw new ArgumentException("layer numbers must be between 0 and 31");
			if (ignore) { s_IgnoreMatrix[layer1] |= 1u << layer2; s_IgnoreMatrix[layer2] |= 1u << layer1; }
			else { s_IgnoreMatrix[layer1] &= ~(1u << layer2); s_IgnoreMatrix[layer2] &= ~(1u << layer1); }
		}

		public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return (s_IgnoreMatrix[layer1] & (1u << layer2)) != 0; }

		/// <summary>
		/// Does nothing here. Each query computes bounds from the current transforms, so there is
		/// nothing to sync, unlike Unity, which pushes transform changes to its physics scene.
		/// </summary>
		public static void SyncTransforms() { }

		// Colliders a query may hit: on live objects, enabled, on a layer in the mask, triggers as asked.
		static IEnumerable<Collider> Candidates(int layerMask, QueryTriggerInteraction q)
		{
			bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (!c.enabled || (c.isTrigger && !triggers)) continue;
				int layer = c.gameObject.layer;
				if (layer < 0 || layer > 31 || (layerMask & (1 << layer)) == 0) continue;
				yield return c;
			}
		}

		static bool Cast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction q)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (RaycastHit h in CastAll(ray, radius, maxDistance, layerMask, q))
				if (!found || h.distance < hitInfo.distance) { hitInfo = h; found = true; }
			return found;
		}

		static List<RaycastHit> CastAll(Ray ray, float radius, float maxDistance, int layerMask, QueryTriggerInteraction q)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Candidates(layerMask, q))
			{
				RaycastHit h;
				if (c.Cast(ray, radius, maxDistance, out h)) hits.Add(h);
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			RaycastHit h;
			return Cast(new Ray(origin, direction), 0f, out h, maxDistance, layerMask, queryTriggerInteraction);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Cast(new Ray(origin, direction), 0f, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
		}

		public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			RaycastHit h;
			return Cast(ray, 0f, out h, maxDistance, layerMask, queryTriggerInteraction);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Cast(ray, 0f, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return CastAll(ray, 0f, maxDistance, layerMask, queryTriggerInteraction).ToArray();
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return CastAll(new Ray(origin, direction), 0f, maxDistance, layerMask, queryTriggerInteraction).ToArray();
		}

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			RaycastHit h;
			return Linecast(start, end, out h, layerMask, queryTriggerInteraction);
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			Vector3 d = end - start;
			return Cast(new Ray(start, d), 0f, out hitInfo, d.magnitude, layerMask, queryTriggerInteraction);
		}

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Cast(new Ray(origin, direction), radius, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
		}

		public static bool SphereCast(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			RaycastHit h;
			return Cast(ray, radius, out h, maxDistance, layerMask, queryTriggerInteraction);
		}

		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Cast(ray, radius, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			List<Collider> list = new List<Collider>();
			foreach (Collider c in Candidates(layerMask, queryTriggerInteraction))
				if (c.bounds.SqrDistance(position) <= radius * radius) list.Add(c);
			return list.ToArray();
		}

		public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Fill(OverlapSphere(position, radius, layerMask, queryTriggerInteraction), results);
		}

		public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return OverlapSphere(position, radius, layerMask, queryTriggerInteraction).Length > 0;
		}

		// The box is taken as the axis-aligned box around it (exact for Quaternion.identity).
		public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation = default(Quaternion), int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			if (orientation.x == 0f && orientation.y == 0f && orientation.z == 0f && orientation.w == 0f) orientation = Quaternion.identity;
			Bounds box = Collider.WorldBounds(Matrix4x4.TRS(center, orientation, Vector3.one), Vector3.zero, halfExtents * 2f);
			List<Collider> list = new List<Collider>();
			foreach (Collider c in Candidates(layerMask, queryTriggerInteraction))
				if (c.bounds.Intersects(box)) list.Add(c);
			return list.ToArray();
		}

		public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results, Quaternion orientation = default(Quaternion), int mask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Fill(OverlapBox(center, halfExtents, orientation, mask, queryTriggerInteraction), results);
		}

		public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation = default(Quaternion), int layermask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return OverlapBox(center, halfExtents, orientation, layermask, queryTriggerInteraction).Length > 0;
		}

		static int Fill(Collider[] found, Collider[] results)
		{
			int n = Math.Min(found.Length, results.Length);
			Array.Copy(found, results, n);
			return n;
		}

		// Bodies awake: new, made dynamic, given a velocity or a force; a body sleeps once it rests.
		static readonly HashSet<Rigidbody> s_Awake = new HashSet<Rigidbody>(ReferenceEqualityComparer.Instance);

		internal static void Wake(Rigidbody body) { s_Awake.Add(body); }

		// Gravity: an awake body that is not kinematic and uses gravity, with its bottom above the highest
		// collider top under it, moves by its velocity (gravity added) until its bottom reaches that top;
		// there it stops and OnCollisionEnter goes to both sides. A body resting on a top stays put, and so
		// does one with no top under it (inside a collider, or where this scene has no ground).
		internal static void StepBodies()
		{
			List<Rigidbody> bodies = new List<Rigidbody>();
			foreach (Rigidbody r in new List<Rigidbody>(s_Awake))
				if (r == null || r.isKinematic || !r.useGravity) s_Awake.Remove(r);
				else if (r.gameObject != null && r.gameObject.IsLive) bodies.Add(r);
			if (bodies.Count == 0) return;
			List<(Collider, Bounds, Rigidbody)> all = new List<(Collider, Bounds, Rigidbody)>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
				if (c.enabled && !c.isTrigger) all.Add((c, c.bounds, c.attachedRigidbody));
			float dt = Time.fixedDeltaTime;
			foreach (Rigidbody body in bodies)
			{
				Collider own = null, ground = null;
				Bounds b = new Bounds();
				foreach ((Collider c, Bounds cb, Rigidbody r) in all)
					if (r == body) { if (own == null) b = cb; else b.Encapsulate(cb); own = own ?? c; }
				if (own == null) { s_Awake.Remove(body); continue; }
				float top = float.MinValue;
				foreach ((Collider c, Bounds cb, Rigidbody r) in all)
				{
					if (r == body || cb.max.y > b.min.y + own.contactOffset || cb.max.y <= top || GetIgnoreLayerCollision(own.gameObject.layer, c.gameObject.layer)) continue;
					if (cb.min.x >= b.max.x || cb.max.x <= b.min.x || cb.min.z >= b.max.z || cb.max.z <= b.min.z) continue;
					ground = c;
					top = cb.max.y;
				}
				if (ground == null || b.min.y - top <= own.contactOffset) { s_Awake.Remove(body); continue; }
				Vector3 v = body.velocity + gravity * dt, move = v * dt;
				bool lands = b.min.y + move.y - top <= own.contactOffset;
				if (lands) move.y = top - b.min.y;
				body.position += move;
				body.velocity = lands ? Vector3.zero : v;
				if (lands) { s_Awake.Remove(body); Land(own, ground, v); }
			}
		}

		// The contact of a landing body: each side is told of the other's collider, the velocity of the other
		// relative to it and the impulse that stopped the fall.
		static void Land(Collider own, Collider ground, Vector3 velocity)
		{
			Rigidbody other = ground.attachedRigidbody;
			Vector3 relative = velocity - (other != null ? other.velocity : Vector3.zero);
			Vector3 impulse = new Vector3(0f, -relative.y * own.attachedRigidbody.mass, 0f);
			Bounds b = own.bounds;
			Vector3 point = new Vector3(b.center.x, b.min.y, b.center.z);
			Send(own, "OnCollisionEnter", new Collision(ground, -relative, impulse, new ContactPoint(point, Vector3.up, own, ground, 0f)));
			Send(ground, "OnCollisionEnter", new Collision(own, relative, -impulse, new ContactPoint(point, Vector3.down, ground, own, 0f)));
		}

		// Trigger contacts of the last physics step: a trigger and another collider, one of them on a
		// rigidbody, whose bounds overlap.
		static HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();

		internal static void ResetTriggers() { s_Touching = new HashSet<(Collider, Collider)>(); }

		// Run after FixedUpdate: OnTriggerEnter, OnTriggerStay and OnTriggerExit go to the objects of both
		// colliders and of their rigidbodies, as Unity sends them (to disabled scripts too).
		internal static void StepTriggers()
		{
			List<Collider> all = new List<Collider>(), triggers = new List<Collider>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (!c.enabled) continue;
				all.Add(c);
				if (c.isTrigger) triggers.Add(c);
			}
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			foreach (Collider t in triggers)
			{
				Bounds tb = t.bounds;
				Rigidbody tr = t.attachedRigidbody;
				foreach (Collider o in all)
				{
					if (o == t || (o.isTrigger && o.GetInstanceID() < t.GetInstanceID())) continue;
					Rigidbody or = o.attachedRigidbody;
					if ((tr == null && or == null) || tr == or || GetIgnoreLayerCollision(t.gameObject.layer, o.gameObject.layer) || !tb.Intersects(o.bounds)) continue;
					now.Add((t, o));
				}
			}
			HashSet<(Collider, Collider)> before = s_Touching;
			s_Touching = now;
			foreach ((Collider, Collider) p in now) Notify(p, before.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
			foreach ((Collider, Collider) p in before)
				if (!now.Contains(p) && Touchable(p.Item1) && Touchable(p.Item2)) Notify(p, "OnTriggerExit");
		}

		static bool Touchable(Collider c) { return c != null && c.enabled && c.gameObject.activeInHierarchy; }

		static void Notify((Collider, Collider) p, string message)
		{
			Notify(p.Item1, p.Item2, message);
			Notify(p.Item2, p.Item1, message);
		}

		static void Notify(Collider self, Collider other, string message)
		{
			if (self == null || other == null) return;
			Send(self, message, other);
		}

		static void Send(Collider self, string message, object arg)
		{
			Rigidbody body = self.attachedRigidbody;
			foreach (GameObject go in body != null && body.gameObject != self.gameObject ? new[] { self.gameObject, body.gameObject } : new[] { self.gameObject })
				foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
					if (b != null && b.m_Awoken) Engine.Send(b, message, arg, true);
		}
	}

	public struct RaycastHit
	{
		internal Collider m_Collider;
		internal Vector3 m_Point;
		internal Vector3 m_Normal;
		internal float m_Distance;

		public Collider collider { get { return m_Collider; } }
		public Vector3 point { get { return m_Point; } set { m_Point = value; } }
		public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
		public float distance { get { return m_Distance; } set { m_Distance = value; } }
		public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
		public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
	}

	public class Collider : Component
	{
		bool m_Enabled = true;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool isTrigger { get; set; }
		public float contactOffset { get; set; } = 0.01f;
		public Rigidbody attachedRigidbody { get { return gameObject != null ? GetComponentInParent<Rigidbody>() : null; } }

		// World axis-aligned bounds; zero-size at the position for the base class.
		public Bounds bounds { get { return ComputeBounds(); } }

		internal virtual Bounds ComputeBounds() { return new Bounds(transform.position, Vector3.zero); }

		internal static Bounds WorldBounds(Matrix4x4 m, Vector3 localCenter, Vector3 localSize)
		{
			Vector3 e = localSize * 0.5f;
			Vector3 c = m.MultiplyPoint3x4(localCenter);
			Bounds b = new Bounds(c, Vector3.zero);
			for (int i = 0; i < 8; i++)
				b.Encapsulate(m.MultiplyPoint3x4(localCenter + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
			return b;
		}

		public Vector3 ClosestPoint(Vector3 position) { return bounds.ClosestPoint(position); }
		public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			return Cast(ray, 0f, maxDistance, out hitInfo);
		}

		// Ray (radius 0) or swept sphere against the bounds grown by the radius.
		internal bool Cast(Ray ray, float radius, float maxDistance, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			Bounds b = bounds;
			Bounds grown = b;
			grown.Expand(radius * 2f);
			// As in Unity, a ray that starts inside a collider, or a sphere that overlaps it at the start, does not hit it.
			if (grown.Contains(ray.origin)) return false;
			float d;
			if (!grown.IntersectRay(ray, out d) || d > maxDistance) return false;
			Vector3 at = ray.GetPoint(d);
			Vector3 p = b.ClosestPoint(at);
			Vector3 n = at - p;
			if (n.sqrMagnitude < 1E-12f) n = FaceNormal(b, p);
			hitInfo.m_Collider = this;
			hitInfo.m_Point = radius > 0f ? p : at;
			hitInfo.m_Normal = n.normalized;
			hitInfo.m_Distance = d;
			return true;
		}

		static Vector3 FaceNormal(Bounds b, Vector3 p)
		{
			Vector3 local = p - b.center, e = b.extents;
			Vector3 n = Vector3.zero;
			float best = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				float gap = e[i] - Math.Abs(local[i]);
				if (gap < best) { best = gap; n = Vector3.zero; n[i] = local[i] < 0f ? -1f : 1f; }
			}
			return n;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		internal override Bounds ComputeBounds() { return WorldBounds(transform.localToWorldMatrix, center, size); }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		/// <summary>
		/// Queries and landings use this cube. A ray that crosses a corner of the cube but misses
		/// the ball still hits, where Unity hits only the ball itself.
		/// </summary>
		internal override Bounds ComputeBounds()
		{
			Vector3 s = transform.lossyScale;
			float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f);
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;

		/// <summary>
		/// Rays and overlaps treat the capsule as this box, with the rounded ends filled out to
		/// corners, where Unity tests the capsule shape.
		/// </summary>
		internal override Bounds ComputeBounds()
		{
			Vector3 size = new Vector3(radius * 2f, radius * 2f, radius * 2f);
			size[Mathf.Clamp(direction, 0, 2)] = Math.Max(height, radius * 2f);
			return WorldBounds(transform.localToWorldMatrix, center, size);
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
		public bool convex { get; set; }

		internal override Bounds ComputeBounds()
		{
			if (sharedMesh == null) return base.ComputeBounds();
			Bounds mb = sharedMesh.bounds;
			return WorldBounds(transform.localToWorldMatrix, mb.center, mb.size);
		}
	}

	public struct JointSpring
	{
		public float spring;
		public float damper;
		public float targetPosition;
	}

	public struct WheelHit
	{
		public Collider collider { get; set; }
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float force { get; set; }
	}

	// Wheel on a suspension ray along the object's down axis; no drive or tyre simulation.
	public class WheelCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float suspensionDistance { get; set; } = 0.3f;
		public JointSpring suspensionSpring { get; set; } = new JointSpring { spring = 35000f, damper = 4500f, targetPosition = 0.5f };
		public float mass { get; set; } = 20f;
		/// <summary>
		/// Stored only. No torque drives or brakes the body, whereas Unity applies motor and brake
		/// torque through its tyre model.
		/// </summary>
		public float motorTorque { get; set; }
		public float brakeTorque { get; set; }
		public float steerAngle { get; set; }
		/// <summary>
		/// Always 0, as wheels do not spin here; Unity reports the wheel's rotation rate.
		/// </summary>
		public float rpm { get { return 0f; } }
		public bool isGrounded { get { WheelHit h; return GetGroundHit(out h); } }

		internal override Bounds ComputeBounds()
		{
			Vector3 s = transform.lossyScale;
			float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f);
		}

		public bool GetGroundHit(out WheelHit hit)
		{
			hit = new WheelHit();
			Vector3 origin = transform.TransformPoint(center);
			Vector3 down = -transform.up;
			Rigidbody own = attachedRigidbody;
			RaycastHit best = new RaycastHit();
			bool found = false;
			foreach (RaycastHit h in Physics.RaycastAll(origin, down, suspensionDistance + radius, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore))
			{
				if (h.collider == this || (own != null && h.collider.attachedRigidbody == own)) continue;
				best = h;
				found = true;
				break;
			}
			// The hit's force stays 0, where Unity reports the suspension force at the contact.
			if (!found) return false;
			hit.collider = best.collider;
			hit.point = best.point;
			hit.normal = best.normal;
			return true;
		}

		public void GetWorldPose(out Vector3 pos, out Quaternion quat)
		{
			Vector3 origin = transform.TransformPoint(center);
			WheelHit h;
			// The rotation adds only steerAngle, with none of the rolling spin that Unity
			// includes.
			pos = GetGroundHit(out h) ? h.point + transform.up * radius : origin - transform.up * suspensionDistance;
			quat = transform.rotation * Quaternion.Euler(0f, steerAngle, 0f);
		}
	}

	public struct ContactPoint
	{
		Vector3 m_Point, m_Normal;
		Collider m_This, m_Other;
		float m_Separation;

		public ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider, float separation)
		{
			m_Point = point; m_Normal = normal; m_This = thisCollider; m_Other = otherCollider; m_Separation = separation;
		}

		public Vector3 point { get { return m_Point; } }
		public Vector3 normal { get { return m_Normal; } }
		public Collider thisCollider { get { return m_This; } }
		public Collider otherCollider { get { return m_Other; } }
		public float separation { get { return m_Separation; } }
	}

	// A contact as Physics reports it to OnCollisionEnter (a falling body's landing).
	public class Collision
	{
		ContactPoint[] m_Contacts = new ContactPoint[0];

		public Collision() { }

		public Collision(Collider collider, Vector3 relativeVelocity, Vector3 impulse, params ContactPoint[] contacts)
		{
			this.collider = collider;
			this.relativeVelocity = relativeVelocity;
			this.impulse = impulse;
			m_Contacts = contacts ?? new ContactPoint[0];
		}

		public Collider collider { get; private set; }
		public Vector3 relativeVelocity { get; private set; }
		public Vector3 impulse { get; private set; }
		public ContactPoint[] contacts { get { return m_Contacts; } }
		public int contactCount { get { return m_Contacts.Length; } }
		public ContactPoint GetContact(int index) { return m_Contacts[index]; }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
	}

	// Keeps its values; forces change the velocity at once, which only a falling body moves by (Physics.StepBodies).
	// Setting it up or pushing it wakes it.
	public class Rigidbody : Component
	{
		Vector3 m_Velocity, m_AngularVelocity;
		float m_Mass = 1f;

		public Rigidbody() { Physics.Wake(this); }

		public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; Physics.Wake(this); } }
		/// <summary>
		/// Kept but never turns the body; Unity rotates the body by it each step.
		/// </summary>
		public Vector3 angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; } }
		public float mass { get { return m_Mass; } set { m_Mass = Math.Max(1E-07f, value); } }
		/// <summary>
		/// Stored only: no drag slows the velocity, while Unity applies it each physics step. The
		/// same holds for angularDrag.
		/// </summary>
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		bool m_UseGravity = true, m_IsKinematic;
		public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; Physics.Wake(this); } }
		public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; Physics.Wake(this); } }
		public bool detectCollisions { get; set; } = true;
		public bool freezeRotation { get; set; }
		public float maxAngularVelocity { get; set; } = 7f;
		public RigidbodyConstraints constraints { get; set; }
		public RigidbodyInterpolation interpolation { get; set; }
		public CollisionDetectionMode collisionDetectionMode { get; set; }
		public Vector3 centerOfMass { get; set; }
		public Vector3 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		/// <summary>
		/// Moves the transform at once; Unity moves the body during the next physics step.
		/// </summary>
		public void MovePosition(Vector3 position) { transform.position = position; }
		public void MoveRotation(Quaternion rot) { transform.rotation = rot; }

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z), ForceMode.Force); }

		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (isKinematic) return;
			m_Velocity += Change(force, mode);
			Physics.Wake(this);
		}

		public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) { AddForce(transform.TransformDirection(force), mode); }

		public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }

		public void AddTorque(Vector3 torque, ForceMode mode)
		{
			if (isKinematic || freezeRotation) return;
			m_AngularVelocity = Vector3.ClampMagnitude(m_AngularVelocity + Change(torque, mode), maxAngularVelocity);
		}

		public void AddForceAtPosition(Vector3 force, Vector3 position) { AddForceAtPosition(force, position, ForceMode.Force); }

		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
		{
			AddForce(force, mode);
			AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
		}

		Vector3 Change(Vector3 f, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: return f * (Time.fixedDeltaTime / m_Mass);
				case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
				case ForceMode.Impulse: return f / m_Mass;
				default: return f;
			}
		}

		public Vector3 GetPointVelocity(Vector3 worldPoint) { return m_Velocity + Vector3.Cross(m_AngularVelocity, worldPoint - worldCenterOfMass); }
		/// <summary>
		/// Zeroes the velocities but leaves the body in the awake set of Physics, so gravity can
		/// still move it on the next step. Unity's Sleep puts the body to sleep until something
		/// wakes it.
		/// </summary>
		public void Sleep() { m_Velocity = Vector3.zero; m_AngularVelocity = Vector3.zero; }
		public void WakeUp() { Physics.Wake(this); }
		/// <summary>
		/// True whenever both velocities are zero. A new body therefore reads as sleeping although
		/// it is in the awake set. Unity reports its own sleep state, which a body enters only
		/// after resting.
		/// </summary>
		public bool IsSleeping() { return m_Velocity == Vector3.zero && m_AngularVelocity == Vector3.zero; }
	}

	/// <summary>
	/// Joints only hold their settings: no constraint, spring force or break acts between the
	/// bodies, unlike Unity.
	/// </summary>
	public class Joint : Component
	{
		public Rigidbody connectedBody { get; set; }
		public Vector3 anchor { get; set; }
		public Vector3 connectedAnchor { get; set; }
		public bool autoConfigureConnectedAnchor { get; set; } = true;
		public float breakForce { get; set; } = Mathf.Infinity;
		public float breakTorque { get; set; } = Mathf.Infinity;
		public bool enableCollision { get; set; }
	}

	public class SpringJoint : Joint
	{
		public float spring { get; set; } = 10f;
		public float damper { get; set; } = 0.2f;
		public float minDistance { get; set; }
		public float maxDistance { get; set; }
		public float tolerance { get; set; } = 0.025f;
	}
}
