/*
 * Animates a UI graphic's color from its current value to a target, with the ValueInterpolator
 * base supplying timing and easing. Transform wraps the target in a ColorInterpolation that
 * captures the start color when created and blends as the factor advances.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorInterpolator : ValueInterpolator
{
    public abstract class ImageInterpolation : Interpolation
    {
        protected MaskableGraphic _image;
        public abstract void Interpolate(float factor);

        public ImageInterpolation(MaskableGraphic img)
        {
            _image = img;
        }
    }

    public class ColorInterpolation : ImageInterpolation
    {
        Color _targetColor;
        Color _sourceColor;

        public ColorInterpolation(MaskableGraphic img, Color targetColor) : base(img)
        {
            // The source color is captured when the interpolation is created, so each transform
            // starts from whatever color the graphic has then.
            _sourceColor = img.color;
            _targetColor = targetColor;
        }

        public override void Interpolate(float factor)
        {
            // Vector4.Lerp clamps the factor to 0..1, so eased values outside that range stop at
            // the source or target color.
            _image.color = Vector4.Lerp(_sourceColor, _targetColor, factor);
        }
    }

    protected MaskableGraphic _image;

    public ColorInterpolator(MaskableGraphic image) : this(image, 5f)
    {
    }

    /// <summary>
    /// The one-argument constructor passes smoothing 5; this overload uses a duration of 4 instead
    /// of the default 0.5.
    /// </summary>
    public ColorInterpolator(MaskableGraphic image, float smoothFactor) : this(image, new DecelerateInterpolator(smoothFactor), 4f)
    {
    }

    public ColorInterpolator(MaskableGraphic image, Interpolator interpolator, float duration = 0.5f) : base(interpolator, duration)
    {
        _image = image;
    }

    public void Transform(Color targetColor, float timeOffset = 0)
    {
        Transform(new ColorInterpolation(_image, targetColor));
    }
}
