// Stand-in for the Unity engine (UnityEngine.UI): InputField; the text is capped at characterLimit, a change is reported through onValueChanged and the end of editing through onEndEdit.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class InputField : Selectable, IPointerClickHandler
	{
		public class SubmitEvent : UnityEvent<string> {}
		public class OnChangeEvent : UnityEvent<string> {}

		string m_Text = string.Empty;
		int m_CharacterLimit;
		SubmitEvent m_OnEndEdit = new SubmitEvent();
		OnChangeEvent m_OnValueChanged = new OnChangeEvent();

		public Text textComponent { get; set; }
		public Graphic placeholder { get; set; }
		public bool isFocused { get; private set; }

		public SubmitEvent onEndEdit
		{
			get { return m_OnEndEdit; }
			set { m_OnEndEdit = value; }
		}

		public OnChangeEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		public int characterLimit
		{
			get { return m_CharacterLimit; }
			set { m_CharacterLimit = Mathf.Max(0, value); }
		}

		public string text
		{
			get { return m_Text; }
			set { SetText(value, true); }
		}

		public void SetTextWithoutNotify(string input)
		{
			SetText(input, false);
		}

		void SetText(string value, bool sendCallback)
		{
			value = value ?? string.Empty;
			if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit)
				value = value.Substring(0, m_CharacterLimit);
			if (m_Text == value)
				return;
			m_Text = value;
			UpdateLabel();
			if (sendCallback)
				m_OnValueChanged.Invoke(m_Text);
		}

		// The label shows the text; the placeholder only while the text is empty.
		void UpdateLabel()
		{
			if (textComponent != null)
				textComponent.text = m_Text;
			if (placeholder != null)
				placeholder.enabled = m_Text.Length == 0;
		}

		public void ActivateInputField()
		{
			if (IsActive() && IsInteractable())
				isFocused = true;
		}

		// Ends editing: onEndEdit reports the final text.
		public void DeactivateInputField()
		{
			if (!isFocused)
				return;
			isFocused = false;
			m_OnEndEdit.Invoke(m_Text);
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			ActivateInputField();
		}

		protected override void OnDisable()
		{
			DeactivateInputField();
			base.OnDisable();
		}
	}
}
