/*
 * Fades an Image's alpha to 1 over one second or to 0 over ten seconds, then deactivates the
 * object and invokes the optional callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class IntroImageFadeInOutEffect : MonoBehaviour
{
    private float _duration;

    private Image _img;

    public void Awake()
    {
        _img = GetComponent<Image>();
    }

    public void Show(bool show, Action callback = null)
    {
        Color c = _img.color;
        c.a = show ? 1 : 0;

        _duration = show ? 1 : 10;

        ColorInterpolator colorInterpolator = new ColorInterpolator(_img,
            new DecelerateInterpolator(2f), _duration);

        colorInterpolator.onTransformationEnd = () =>
        {
            // The object is deactivated after a fade-in as well as after a fade-out.
            gameObject.SetActive(false);

            if (callback != null)
                callback();
        };

        colorInterpolator.Transform(c, 0);
    }
}
