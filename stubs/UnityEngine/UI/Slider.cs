// Stand-in for the Unity engine (UnityEngine.UI): Slider, a value clamped between minValue and maxValue; a change is reported through onValueChanged. A finger pressed or dragged on it sets the value from its place along the slider's rect, left to right.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Slider : Selectable, IDragHandler
	{
		public class SliderEvent : UnityEvent<float> {}

		float m_MinValue;
		float m_MaxValue = 1f;
		bool m_WholeNumbers;
		float m_Value;
		SliderEvent m_OnValueChanged = new SliderEvent();

		public SliderEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		public float minValue
		{
			get { return m_MinValue; }
			set { m_MinValue = value; Set(m_Value, true); }
		}

		public float maxValue
		{
			get { return m_MaxValue; }
			set { m_MaxValue = value; Set(m_Value, true); }
		}

		public bool wholeNumbers
		{
			get { return m_WholeNumbers; }
			set { m_WholeNumbers = value; Set(m_Value, true); }
		}

		public virtual float value
		{
			get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; }
			set { Set(value, true); }
		}

		public float normalizedValue
		{
			get { return Mathf.Approximately(m_MinValue, m_MaxValue) ? 0f : Mathf.InverseLerp(m_MinValue, m_MaxValue, value); }
			set { this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
		}

		public void SetValueWithoutNotify(float input)
		{
			Set(input, false);
		}

		public override void OnPointerDown(PointerEventData eventData)
		{
			if (!MayDrag(eventData))
				return;
			base.OnPointerDown(eventData);
			UpdateDrag(eventData);
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (MayDrag(eventData))
				UpdateDrag(eventData);
		}

		bool MayDrag(PointerEventData eventData)
		{
			return IsActive() && IsInteractable() && eventData.button == PointerEventData.InputButton.Left;
		}

		// The pointer's place across the rect, seen through the camera of the slider's canvas.
		void UpdateDrag(PointerEventData eventData)
		{
			RectTransform rt = (RectTransform)transform;
			Canvas canvas = GetComponentInParent<Canvas>();
			Camera cam = canvas != null && canvas.renderMode != RenderMode.ScreenSpaceOverlay ? canvas.worldCamera : null;
			Rect r = rt.rect;
			Vector2 local;
			if (r.width > 0f && RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, eventData.position, cam, out local))
				normalizedValue = Mathf.Clamp01((local.x - r.xMin) / r.width);
		}

		float ClampValue(float input)
		{
			float newValue = Mathf.Clamp(input, m_MinValue, m_MaxValue);
			return m_WholeNumbers ? Mathf.Round(newValue) : newValue;
		}

		protected virtual void Set(float input, bool sendCallback)
		{
			float newValue = ClampValue(input);
			if (m_Value == newValue)
				return;
			m_Value = newValue;
			if (sendCallback)
				m_OnValueChanged.Invoke(newValue);
		}
	}
}
