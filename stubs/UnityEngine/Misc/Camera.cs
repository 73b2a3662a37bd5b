// Stand-in for the Unity engine (UnityEngine): Camera with real perspective/orthographic projection math against Screen size; CullingGroup. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		float m_Aspect = -1f;

		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
		public DepthTextureMode depthTextureMode { get; set; }
		public RenderTexture targetTexture { get; set; }
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		public static Camera current { get { return null; } }

		// The first enabled camera on an active object tagged MainCamera.
		public static Camera main
		{
			get
			{
				foreach (Camera c in Object.FindObjectsOfType<Camera>())
					if (c.enabled && c.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		public static Camera[] allCameras
		{
			get
			{
				List<Camera> list = new List<Camera>();
				foreach (Camera c in Object.FindObjectsOfType<Camera>()) if (c.enabled) list.Add(c);
				return list.ToArray();
			}
		}

		public static int allCamerasCount { get { return allCameras.Length; } }

		int TargetWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		int TargetHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

		public Rect pixelRect
		{
			get
			{
				Rect r = rect;
				return new Rect(r.x * TargetWidth, r.y * TargetHeight, r.width * TargetWidth, r.height * TargetHeight);
			}
			set { rect = new Rect(value.x / TargetWidth, value.y / TargetHeight, value.width / TargetWidth, value.height / TargetHeight); }
		}

		public int pixelWidth { get { return (int)pixelRect.width; } }
		public int pixelHeight { get { return (int)pixelRect.height; } }

		public float aspect
		{
			get { return m_Aspect > 0f ? m_Aspect : (pixelRect.height > 0f ? pixelRect.width / pixelRect.height : 1f); }
			set { m_Aspect = value; }
		}

		public void ResetAspect() { m_Aspect = -1f; }

		// Camera space looks down -z (OpenGL convention); scale of the transform is ignored.
		public Matrix4x4 cameraToWorldMatrix { get { return Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one) * Matrix4x4.Scale(new Vector3(1f, 1f, -1f)); } }
		public Matrix4x4 worldToCameraMatrix { get { return cameraToWorldMatrix.inverse; } }

		/// <summary>
		/// Read-only here and always rebuilt from the fields above, whereas Unity also lets a
		/// custom projection matrix be assigned and kept.
		/// </summary>
		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (!orthographic) return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
				float h = orthographicSize, w = h * aspect;
				return Matrix4x4.Ortho(-w, w, -h, h, nearClipPlane, farClipPlane);
			}
		}

		// z of the result is the distance in front of the camera, in world units.
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 view = worldToCameraMatrix.MultiplyPoint3x4(position);
			Vector4 clip = projectionMatrix * new Vector4(view.x, view.y, view.z, 1f);
			float w = clip.w != 0f ? clip.w : 1e-7f;
			return new Vector3(clip.x / w * 0.5f + 0.5f, clip.y / w * 0.5f + 0.5f, -view.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float x = position.x * 2f - 1f, y = position.y * 2f - 1f, d = position.z;
			Vector3 view;
			if (orthographic) view = new Vector3(x * orthographicSize * aspect, y * orthographicSize, -d);
			else
			{
				float t = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
				view = new Vector3(x * d * t * aspect, y * d * t, -d);
			}
			return cameraToWorldMatrix.MultiplyPoint3x4(view);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3(p.width != 0f ? (position.x - p.x) / p.width : 0f, p.height != 0f ? (position.y - p.y) / p.height : 0f, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

		// Starts on the near plane; through the camera position (perspective) or along forward (orthographic).
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 dir = orthographic ? transform.forward : near - transform.position;
			return new Ray(near, dir);
		}

		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }

		// Headless nothing is visible: the target is cleared to the background colour.
		public void Render()
		{
			// clearFlags is not consulted, so the fill happens even for Depth or Nothing, which in
			// Unity leave the colour buffer as it was.
			if (targetTexture != null) targetTexture.Fill(backgroundColor);
		}
	}

	public struct CullingGroupEvent
	{
		internal int m_Index;
		internal bool m_Was, m_Is;

		public int index { get { return m_Index; } }
		public bool isVisible { get { return m_Is; } }
		public bool wasVisible { get { return m_Was; } }
		public bool hasBecomeVisible { get { return m_Is && !m_Was; } }
		public bool hasBecomeInvisible { get { return !m_Is && m_Was; } }
	}

	// Visibility of bounding spheres against the target camera's view; Evaluate() (or EvaluateAll) reports changes.
	public class CullingGroup : IDisposable
	{
		public delegate void StateChanged(CullingGroupEvent sphere);

		static readonly List<CullingGroup> s_Groups = new List<CullingGroup>();
		BoundingSphere[] m_Spheres = new BoundingSphere[0];
		bool[] m_Visible = new bool[0];
		int m_Count;

		public CullingGroup() { lock (s_Groups) s_Groups.Add(this); }

		public StateChanged onStateChanged { get; set; }
		public Camera targetCamera { get; set; }
		public bool enabled { get; set; } = true;

		public void SetBoundingSpheres(BoundingSphere[] array)
		{
			m_Spheres = array ?? new BoundingSphere[0];
			m_Count = m_Spheres.Length;
			m_Visible = new bool[m_Spheres.Length];
		}

		public void SetBoundingSphereCount(int count) { m_Count = Math.Min(Math.Max(0, count), m_Spheres.Length); }
		public bool IsVisible(int index) { return index < m_Count && SphereVisible(m_Spheres[index]); }

		bool SphereVisible(BoundingSphere s)
		{
			Camera cam = targetCamera;
			if (cam == null || !cam.isActiveAndEnabled) return false;
			Vector3 v = cam.WorldToViewportPoint(s.position);
			if (v.z + s.radius < cam.nearClipPlane || v.z - s.radius > cam.farClipPlane) return false;
			float margin = 0f;
			if (v.z > 0f)
			{
				Vector3 edge = cam.WorldToViewportPoint(s.position + cam.transform.up * s.radius);
				margin = Math.Abs(edge.y - v.y);
			}
			else return true;
			return v.x >= -margin && v.x <= 1f + margin && v.y >= -margin && v.y <= 1f + margin;
		}

		public void Evaluate()
		{
			if (!enabled) return;
			for (int i = 0; i < m_Count; i++)
			{
				bool now = SphereVisible(m_Spheres[i]);
				if (now == m_Visible[i]) continue;
				CullingGroupEvent e = new CullingGroupEvent { m_Index = i, m_Was = m_Visible[i], m_Is = now };
				m_Visible[i] = now;
				StateChanged cb = onStateChanged;
				if (cb != null) cb(e);
			}
		}

		// Host hook: a frame's culling pass over every live group.
		public static void EvaluateAll()
		{
			CullingGroup[] groups;
			lock (s_Groups) groups = s_Groups.ToArray();
			foreach (CullingGroup g in groups) g.Evaluate();
		}

		public void Dispose()
		{
			lock (s_Groups) s_Groups.Remove(this);
			onStateChanged = null;
			targetCamera = null;
		}
	}
}
