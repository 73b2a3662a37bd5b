// Stand-in for TextMeshPro (TMPro): TMP_Text and TextMeshProUGUI, a label holding its string, size, auto-size flag, font and material (headless, nothing is laid out).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : MaskableGraphic
	{
		string m_Text = string.Empty;

		// Never null: null is stored as the empty string.
		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? string.Empty; }
		}

		public float fontSize { get; set; } = 36f;

		public bool enableAutoSizing { get; set; }

		public TMP_FontAsset font { get; set; }

		public virtual Material fontSharedMaterial { get; set; }
	}

	public class TextMeshProUGUI : TMP_Text
	{
	}
}
