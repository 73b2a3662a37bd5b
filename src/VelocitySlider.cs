/*
 * Reports how fast a slider's value changes. On each change after the first, it divides the value
 * difference by the time since the previous change and raises onVelocity with that velocity and
 * the new value.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Slider))]
public class VelocitySlider : MonoBehaviour {
    Slider _slider;
    
    float _lastValueTime;   
    float _lastSliderValue = float.MinValue;

    public event Action<float, float> onVelocity; // (velocity, value)

    void Awake() {
        _slider = GetComponent<Slider>();
        _slider.onValueChanged.AddListener(OnSliderValueChanged);
    }

    void OnSliderValueChanged(float value) {
        // The float.MinValue start fails this check, so the first change reports nothing; a
        // previous value of 0 or below is skipped the same way, for example a change from 0 to
        // 0.2.
        if(_lastSliderValue > 0) {
            float distance = value - _lastSliderValue;
            float velocity = distance / (Time.time - _lastValueTime);
            DispatchVelocity(velocity, value);
        }
        
        _lastSliderValue = value;
        _lastValueTime = Time.time;
    }

    void DispatchVelocity(float velocity, float value) {  
        if(onVelocity != null) {
            onVelocity(velocity, value);
        }
    }

    public float currentValue {
        get {
            // This is the normalized value, while the event passes the slider's raw value.
            return _slider.normalizedValue;
        }
    }
}
