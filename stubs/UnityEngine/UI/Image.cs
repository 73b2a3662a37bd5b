// Stand-in for the Unity engine (UnityEngine.UI): Image and RawImage, graphics that show a sprite or a texture.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic, ICanvasRaycastFilter
	{
		Sprite m_Sprite;
		Sprite m_OverrideSprite;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; SetAllDirty(); }
		}

		// Shown instead of sprite while set.
		public Sprite overrideSprite
		{
			get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; }
			set { m_OverrideSprite = value; SetAllDirty(); }
		}

		public virtual bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
		{
			return true;
		}
	}

	public class RawImage : MaskableGraphic
	{
		Texture m_Texture;

		public Texture texture
		{
			get { return m_Texture; }
			set { m_Texture = value; SetVerticesDirty(); SetMaterialDirty(); }
		}
	}
}
