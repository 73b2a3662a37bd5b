// Stand-in for the Unity engine (UnityEngine.RectTransform): UI layout values kept as plain holders; nothing is laid out.
namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		internal RectTransform() { }

		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		// Moving it marks the transform changed, as in Unity (scrolled lists watch hasChanged).
		Vector2 m_AnchoredPosition;
		public Vector2 anchoredPosition
		{
			get { return m_AnchoredPosition; }
			set { if (value != m_AnchoredPosition) { m_AnchoredPosition = value; hasChanged = true; } }
		}
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

		public Vector2 offsetMin
		{
			get { return new Vector2(anchoredPosition.x - sizeDelta.x * pivot.x, anchoredPosition.y - sizeDelta.y * pivot.y); }
			set
			{
				Vector2 o = offsetMin, d = new Vector2(value.x - o.x, value.y - o.y);
				sizeDelta = new Vector2(sizeDelta.x - d.x, sizeDelta.y - d.y);
				anchoredPosition = new Vector2(anchoredPosition.x + d.x * (1f - pivot.x), anchoredPosition.y + d.y * (1f - pivot.y));
			}
		}
		public Vector2 offsetMax
		{
			get { return new Vector2(anchoredPosition.x + sizeDelta.x * (1f - pivot.x), anchoredPosition.y + sizeDelta.y * (1f - pivot.y)); }
			set
			{
				Vector2 o = offsetMax, d = new Vector2(value.x - o.x, value.y - o.y);
				sizeDelta = new Vector2(sizeDelta.x + d.x, sizeDelta.y + d.y);
				anchoredPosition = new Vector2(anchoredPosition.x + d.x * pivot.x, anchoredPosition.y + d.y * pivot.y);
			}
		}
		// Size = sizeDelta plus the anchored share of the parent's rect; origin at the pivot.
		public Rect rect
		{
			get
			{
				float w = sizeDelta.x, h = sizeDelta.y;
				if (m_Parent is RectTransform p)
				{
					Rect pr = p.rect;
					w += pr.width * (anchorMax.x - anchorMin.x);
					h += pr.height * (anchorMax.y - anchorMin.y);
				}
				return new Rect(-pivot.x * w, -pivot.y * h, w, h);
			}
		}
	}
}
