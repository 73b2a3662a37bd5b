// Stand-in for the Unity engine (UnityEngine.UI): Graphic and MaskableGraphic, the base of drawn UI elements (colour, raycast flag, material; headless, so nothing is rebuilt).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		Color m_Color = Color.white;
		bool m_RaycastTarget = true;
		protected Material m_Material;

		public virtual Color color
		{
			get { return m_Color; }
			set { m_Color = value; SetVerticesDirty(); }
		}

		public virtual bool raycastTarget
		{
			get { return m_RaycastTarget; }
			set { m_RaycastTarget = value; }
		}

		public virtual Material material
		{
			get { return m_Material; }
			set { m_Material = value; SetMaterialDirty(); }
		}

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		public Canvas canvas
		{
			get { return GetComponentInParent<Canvas>(); }
		}

		public virtual void SetAllDirty()
		{
			SetLayoutDirty();
			SetVerticesDirty();
			SetMaterialDirty();
		}

		public virtual void SetLayoutDirty() {}
		public virtual void SetVerticesDirty() {}
		public virtual void SetMaterialDirty() {}

		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			vh.Clear();
		}

		public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) {}
		public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) {}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	// Headless there is no mesh: the helper only counts what is put into it.
	public class VertexHelper
	{
		public int currentVertCount { get; private set; }

		public void Clear()
		{
			currentVertCount = 0;
		}
	}
}
