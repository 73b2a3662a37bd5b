/*
 * Eases in by raising the input to the power of twice the factor; the default factor 1 just
 * squares it, so 0.5 maps to 0.25.
 */
using System;

public class AccelerateInterpolator : Interpolator {
    float _factor;
    double _doubleFactor;
    
    public AccelerateInterpolator(float factor = 1) {
        _factor = factor;
        _doubleFactor = 2f * _factor;
    }
    
    public float GetInterpolation(float input) {
        if(_factor == 1f) {
            return input * input;
        } else {
            return (float) Math.Pow(input, _doubleFactor);
        }
    }
}
