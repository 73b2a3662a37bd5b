using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Throttle lever on a slider: the slider's range maps to -1 (full astern) .. 1 (full ahead) and
/// the lever springs back to neutral when let go.
/// </summary>
[RequireComponent(typeof(Slider))]
public class BoatThrottle : MonoBehaviour, IPointerUpHandler
{
    public Action<float> onThrottle;
    public Action onThrottleReleased;

    Slider _slider;

    void Awake()
    {
        slider.onValueChanged.AddListener(OnSliderValueChanged);
    }

    void OnSliderValueChanged(float value)
    {
        if (onThrottle != null)
        {
            onThrottle(throttle);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        throttle = 0f;
        if (onThrottleReleased != null)
        {
            onThrottleReleased();
        }
    }

    Slider slider
    {
        get
        {
            if (_slider == null)
            {
                _slider = GetComponent<Slider>();
            }
            return _slider;
        }
    }

    /// <summary>
    /// Setting it moves the lever without calling onThrottle.
    /// </summary>
    public float throttle
    {
        get { return slider.normalizedValue * 2f - 1f; }
        set { slider.SetValueWithoutNotify(Mathf.Lerp(slider.minValue, slider.maxValue, (value + 1f) / 2f)); }
    }
}
