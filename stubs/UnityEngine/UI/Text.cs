// Stand-in for the Unity engine (UnityEngine.UI): Text, a label; it holds its string and font settings (headless, nothing is laid out).
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		string m_Text = string.Empty;
		Font m_Font;
		int m_FontSize = 14;
		HorizontalWrapMode m_HorizontalOverflow;
		VerticalWrapMode m_VerticalOverflow;
		TextGenerator m_TextCache;

		// Never null: null is stored as the empty string.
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

		public Font font
		{
			get { return m_Font; }
			set { m_Font = value; SetAllDirty(); }
		}

		public int fontSize
		{
			get { return m_FontSize; }
			set { m_FontSize = value; SetVerticesDirty(); SetLayoutDirty(); }
		}

		public HorizontalWrapMode horizontalOverflow
		{
			get { return m_HorizontalOverflow; }
			set { m_HorizontalOverflow = value; SetVerticesDirty(); SetLayoutDirty(); }
		}

		public VerticalWrapMode verticalOverflow
		{
			get { return m_VerticalOverflow; }
			set { m_VerticalOverflow = value; SetVerticesDirty(); SetLayoutDirty(); }
		}

		// Headless the text is never generated, so the generator stays empty.
		public TextGenerator cachedTextGenerator
		{
			get { return m_TextCache ?? (m_TextCache = new TextGenerator()); }
		}
	}
}
