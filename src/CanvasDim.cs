/*
 * A dim overlay that fades its Image between clear and opaque black, and when clicked dismisses
 * the current Panel if it is visible and allows outside dismissal. SetVisible stops any fade still
 * running and starts a fresh ColorInterpolator, so the newest request wins.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasDim : ClickableComponent
{
    ColorInterpolator _dimmer;
    Image _dimImage;
    bool _dimEnabled;

    protected override void Awake()
    {
        base.Awake();
        _dimImage = GetComponent<Image>();
    }

    public override bool OnClick(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (Panel.current != null && Panel.current.IsVisible() && Panel.current.dismissOutside && Panel.current.canDismiss)
        {
            Panel.DismissCurrent();
        }

        return true;
    }

    public void SetVisible(bool visible)
    {
        // A call with the state already requested returns early, so a fade in progress is not
        // restarted.
        if (_dimEnabled == visible)
        {
            return;
        }

        if (_dimImage == null)
        {
            gameObject.SetActive(true);
        }

        _dimEnabled = visible;

        if (_dimmer != null && _dimmer.isTransforming)
        {
            _dimmer.Stop();
        }

        _dimmer = new ColorInterpolator(_dimImage, new DecelerateInterpolator(2f), 0.5f);

        // Clicks are caught only after the fade-in ends, but stop passing to the overlay at once
        // on fade-out, and the object is switched off when the fade-out completes.
        if (visible)
        {
            gameObject.SetActive(true);
            _dimmer.onTransformationEnd = () => { _dimImage.raycastTarget = true; };
            _dimmer.Transform(new Color(0, 0, 0, 1f), 0f);
        }
        else
        {
            _dimImage.raycastTarget = false;
            _dimmer.onTransformationEnd = () => { gameObject.SetActive(false); };
            _dimmer.Transform(new Color(0, 0, 0, 0), 0f);
        }
    }
}
