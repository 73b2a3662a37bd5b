/*
 * Ease-out curve. Output rises quickly near 0 and flattens as the input nears 1. A larger factor
 * makes it flatten sooner.
 */
using System;

public class DecelerateInterpolator : Interpolator {

    private float _factor = 1f;

    public DecelerateInterpolator() {
    }

    public DecelerateInterpolator(float factor) {
        this._factor = factor;
    }

    public float GetInterpolation(float input) {
        float result;
        // For input 0.5: factor 1 gives 1 - 0.25 = 0.75, and factor 2 gives 1 - 0.5^4 = 0.9375.
        if (_factor == 1f) {
            result = (float)(1.0f - (1f - input) * (1f - input));
        } else {
            result = (float)(1.0f - Math.Pow((1f - input), 2 * _factor));
        }
        return result;
    }
}
