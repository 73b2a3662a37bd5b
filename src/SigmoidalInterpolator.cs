/*
 * Passes 0 and 1 through exactly and maps other inputs with Utils.SigmoidalRange(1.0f, input).
 */
using UnityEngine;

public class SigmoidalInterpolator : Interpolator
{
    public float GetInterpolation(float input)
    {
        if (input == 0)
        {
            return 0;
        }
        if(input == 1)
        {
            return 1;
        }
        return Utils.SigmoidalRange(1.0f, input);
    }
}
