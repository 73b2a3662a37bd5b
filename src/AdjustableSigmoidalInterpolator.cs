using UnityEngine;

/*
 * Sigmoid function with a custom (adjustable) slope.
 * 
 * It has two arguments: turnover position and slope strength.
 */
public class AdjustableSigmoidalInterpolator : Interpolator {        
    /// <summary>
    /// For turnover 0.5 and slope 0.5, the exponent is 2/(1−0.5)−2 = 2, so input 0.25 gives
    /// 0.0625/0.5 = 0.125.
    /// </summary>
    float _position;
    float _slopeStrength;
        
    public AdjustableSigmoidalInterpolator(float turnoverPosition, float slopeStrength) {
        // A slope of 0 gives exponent 0, and a slope of 1 divides by zero; values between them
        // give exponents from 0 upward.
        _slopeStrength = 2f / (1f - slopeStrength) - 2f;
        _position = turnoverPosition;
    }
    
    public float GetInterpolation(float input) { 
        return (input < _position) ? LowerFunction(input, _position) : UpperFunction (input, _position);
    }
    
    float LowerFunction(float x, float p) {
        return Mathf.Pow(x, _slopeStrength) / Mathf.Pow(p, _slopeStrength - 1);  
    }
    
    /// <summary>
    /// Mirrors the lower curve about (p, p) so both halves meet at input p, and 1 maps to 1.
    /// </summary>
    float UpperFunction(float x, float p) {
        return 1f - LowerFunction (1f - x, 1f - p);   
    }
}
