/*
 * Insets a RectTransform's left or right edge for one configured landscape orientation on devices
 * that Utils.IsIphoneX() accepts. The default offsets are saved in Awake. The inset follows
 * orientation changes while enabled, and any other orientation restores the defaults.
 */
using UnityEngine;

public class ScreenNotchFix : MonoBehaviour {

    [SerializeField]
    private float _offset;
    /// <summary>
    /// Saved in Awake and restored by Reset.
    /// </summary>
    private Vector2 _offsetMinDefault;
    private Vector2 _offsetMaxDefault;

    [SerializeField]
    private DeviceOrientation _orientation = DeviceOrientation.LandscapeLeft;

    public ScreenNotchFix() {
    }

    private void Awake() {
        RectTransform trans = transform as RectTransform;
        _offsetMinDefault = trans.offsetMin;
        _offsetMaxDefault = trans.offsetMax;
    }

    private void OnEnable() {
        // On other devices nothing is applied or subscribed, and the defaults stay.
        if (Utils.IsIphoneX()) {
            ApplyOffset(InputModule.orientation);
            InputModule.onOrientationChange += ApplyOffset;
        }
    }

    private void OnDisable() {
        InputModule.onOrientationChange -= ApplyOffset;
    }

    /// <summary>
    /// Only the configured orientation is inset. With _offset 5, LandscapeLeft sets offsetMin.x to
    /// 24, and LandscapeRight sets offsetMax.x to -24. The y values are kept.
    /// </summary>
    private void ApplyOffset(DeviceOrientation orientation) {
        RectTransform trans = transform as RectTransform;

        if (orientation == _orientation) {
            if (orientation == DeviceOrientation.LandscapeLeft) {
                trans.offsetMin = new Vector2(19 + _offset, trans.offsetMin.y);
            } else if (orientation == DeviceOrientation.LandscapeRight) {
                trans.offsetMax = new Vector2(-(19 + _offset), trans.offsetMax.y);
            }
        } else {
            Reset();
        }
    }

    /// <summary>
    /// Restores both saved offsets, undoing an earlier ApplyOffset.
    /// </summary>
    public void Reset() {
        RectTransform trans = transform as RectTransform;

        trans.offsetMin = _offsetMinDefault;
        trans.offsetMax = _offsetMaxDefault;
    }
}
