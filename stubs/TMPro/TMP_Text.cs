// Stand-in for TextMeshPro (TMPro): TMP_Text and TextMeshProUGUI, a label holding its string, size, auto-size flag, font and material (headless, nothing is laid out).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : MaskableGraphic
	{
		string m_Text = string.Empty;
		float m_FontSize = 36f;
		TMP_FontAsset m_FontAsset;
		Material m_SharedMaterial;

		public virtual string text
		{
			get { return m_Text; }
			set
			{
				value = value ?? string.Empty;
				if (m_Text == value)
					return;
				m_Text = value;
				SetVerticesDirty();
				SetLayoutDirty();
			}
		}

		public float fontSize
		{
			get { return m_FontSize; }
			set { m_FontSize = value; SetVerticesDirty(); SetLayoutDirty(); }
		}

		public bool enableAutoSizing { get; set; }

		public TMP_FontAsset font
		{
			get { return m_FontAsset; }
			set { m_FontAsset = value; SetAllDirty(); }
		}

		public virtual Material fontSharedMaterial
		{
			get { return m_SharedMaterial; }
			set { m_SharedMaterial = value; SetMaterialDirty(); }
		}
	}

	public class TextMeshProUGUI : TMP_Text
	{
	}
}
