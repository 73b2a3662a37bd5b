// Stand-in for the Unity engine (UnityEngine): Canvas, CanvasGroup, RectTransformUtility (real plane math), sorting layers, fonts and text holders, IMGUI and Gizmos (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }
	public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
	public enum TextAlignment { Left = 0, Center = 1, Right = 2 }
	public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }
	public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }
	public enum VerticalWrapMode { Truncate = 0, Overflow = 1 }

	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
	}

	public sealed class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
		public Camera worldCamera { get; set; }
		public float scaleFactor { get; set; } = 1f;
		public float referencePixelsPerUnit { get; set; } = 100f;
		public float planeDistance { get; set; } = 100f;
		public bool pixelPerfect { get; set; }
		public bool overrideSorting { get; set; }
		public int sortingOrder { get; set; }
		public int sortingLayerID { get; set; }
		public string sortingLayerName { get { return SortingLayer.IDToName(sortingLayerID); } set { sortingLayerID = SortingLayer.NameToID(value); } }

		public bool isRootCanvas
		{
			get
			{
				for (Transform t = transform.parent; t != null; t = t.parent)
					if (t.GetComponent<Canvas>() != null) return false;
				return true;
			}
		}

		public Canvas rootCanvas
		{
			get
			{
				Canvas root = this;
				for (Transform t = transform.parent; t != null; t = t.parent)
				{
					Canvas c = t.GetComponent<Canvas>();
					if (c != null) root = c;
				}
				return root;
			}
		}

		public Rect pixelRect
		{
			get
			{
				if (renderMode == RenderMode.ScreenSpaceCamera && worldCamera != null) return worldCamera.pixelRect;
				return new Rect(0f, 0f, Screen.width, Screen.height);
			}
		}

		/// <summary>
		/// Does nothing here, whereas Unity runs the pending layout and graphic rebuilds of every
		/// canvas when this is called.
		/// </summary>
		public static void ForceUpdateCanvases() { }
	}

	public sealed class CanvasGroup : Behaviour, ICanvasRaycastFilter
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
		public bool ignoreParentGroups { get; set; }
		public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) { return blocksRaycasts; }
	}

	public sealed class RectTransformUtility
	{
		// Overlay UI (no camera) lives in screen pixels: the ray runs straight into the screen.
		public static Ray ScreenPointToRay(Camera cam, Vector2 screenPos)
		{
			if (cam != null) return cam.ScreenPointToRay(screenPos);
			return new Ray(new Vector3(screenPos.x, screenPos.y, -100f), Vector3.forward);
		}

		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			return cam != null ? (Vector2)cam.WorldToScreenPoint(worldPoint) : new Vector2(worldPoint.x, worldPoint.y);
		}

		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = Vector3.zero;
			Ray ray = ScreenPointToRay(cam, screenPoint);
			Vector3 normal = rect.rotation * Vector3.back;
			float denom = Vector3.Dot(ray.direction, normal);
			if (Mathf.Abs(denom) < 1E-06f) return false;
			float d = Vector3.Dot(rect.position - ray.origin, normal) / denom;
			if (d < 0f) return false;
			worldPoint = ray.GetPoint(d);
			return true;
		}

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			Vector3 world;
			if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out world)) return false;
			localPoint = rect.InverseTransformPoint(world);
			return true;
		}

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) { return RectangleContainsScreenPoint(rect, screenPoint, null); }

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			Vector2 local;
			return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local) && rect.rect.Contains(local);
		}
	}

	// Sorting layer ids: "Default" is 0; other names get ids on first use (no tag manager asset here).
	public struct SortingLayer
	{
		static readonly List<string> s_Names = new List<string> { "Default" };

		public int id { get; private set; }
		public string name { get { return IDToName(id); } }
		public int value { get { return GetLayerValueFromID(id); } }

		public static SortingLayer[] layers
		{
			get
			{
				lock (s_Names)
				{
					SortingLayer[] a = new SortingLayer[s_Names.Count];
					for (int i = 0; i < a.Length; i++) a[i] = new SortingLayer { id = i };
					return a;
				}
			}
		}

		public static int NameToID(string name)
		{
			if (string.IsNullOrEmpty(name)) return 0;
			lock (s_Names)
			{
				int i = s_Names.IndexOf(name);
				if (i >= 0) return i;
				s_Names.Add(name);
				return s_Names.Count - 1;
			}
		}

		public static string IDToName(int id)
		{
			lock (s_Names) return id >= 0 && id < s_Names.Count ? s_Names[id] : "<unknown layer>";
		}

		/// <summary>
		/// The id doubles as the sort value because ids here are list positions, with "Default" at
		/// 0 and later names after it in order of first use; in Unity ids are unique numbers kept
		/// apart from a layer's place in the order.
		/// </summary>
		public static int GetLayerValueFromID(int id) { return id; }
		/// <summary>
		/// An unknown name is registered here as a new layer and its new value returned, unlike
		/// Unity, where a name missing from the project's sorting layers is not added.
		/// </summary>
		public static int GetLayerValueFromName(string name) { return NameToID(name); }
	}

	public sealed class Font : Object
	{
		public Font() { }
		public Font(string name) { this.name = name; }
		public Material material { get; set; }
		public int fontSize { get; set; } = 16;
		public bool dynamic { get { return true; } }
		public int lineHeight { get { return fontSize; } }
		public string[] fontNames { get; set; } = new string[0];
		/// <summary>
		/// Every character counts as present here, whereas Unity's answer depends on the glyphs the
		/// font actually holds.
		/// </summary>
		public bool HasCharacter(char c) { return true; }
	}

	public sealed class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Font font { get; set; }
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public float characterSize { get; set; } = 1f;
		public float lineSpacing { get; set; } = 1f;
		public float offsetZ { get; set; }
		public int tabSize { get; set; } = 4;
		public bool richText { get; set; } = true;
		public TextAnchor anchor { get; set; }
		public TextAlignment alignment { get; set; }
		public Color color { get; set; } = Color.white;
	}

	// Headless no text is generated, so the counts stay 0.
	public class TextGenerator
	{
		public int characterCount { get { return 0; } }
		public int characterCountVisible { get { return 0; } }
		public int lineCount { get { return 0; } }
		public int vertexCount { get { return 0; } }
		public void Invalidate() { }
	}

	public sealed class GUIStyleState
	{
		public Color textColor { get; set; } = Color.black;
		public Texture2D background { get; set; }
	}

	public sealed class GUIStyle
	{
		public GUIStyle() { }

		public GUIStyle(GUIStyle other)
		{
			// The font is not copied, so the new style's font is null, unlike Unity, whose copy
			// constructor carries over every setting of the source style.
			alignment = other.alignment; fontSize = other.fontSize; fontStyle = other.fontStyle; wordWrap = other.wordWrap; richText = other.richText;
			normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
		}

		public TextAnchor alignment { get; set; }
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public Font font { get; set; }
		public bool wordWrap { get; set; }
		public bool richText { get; set; } = true;
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public static GUIStyle none { get { return new GUIStyle(); } }
	}

	public class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static Color backgroundColor { get; set; } = Color.white;
		public static bool enabled { get; set; } = true;
		public static int depth { get; set; }
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static void Box(Rect position, string text) { }
		public static void Box(Rect position, string text, GUIStyle style) { }
		/// <summary>
		/// Never reports a click, as no IMGUI events reach this stub; in Unity both overloads
		/// return true in the frame the button is clicked.
		/// </summary>
		public static bool Button(Rect position, string text) { return false; }
		public static bool Button(Rect position, string text, GUIStyle style) { return false; }
	}

	// With no clip groups and the identity GUI matrix, GUI and screen points coincide.
	public class GUIUtility
	{
		public static Vector2 ScreenToGUIPoint(Vector2 screenPoint) { return GUI.matrix.inverse.MultiplyPoint3x4(screenPoint); }
		public static Vector2 GUIToScreenPoint(Vector2 guiPoint) { return GUI.matrix.MultiplyPoint3x4(guiPoint); }
	}

	public sealed class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawRay(Ray r) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawIcon(Vector3 center, string name) { }
	}
}
