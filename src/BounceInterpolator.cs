/*
 * Maps progress 0 to 1 onto a sine arch: 0, peak 1 at 0.5, back to 0.
 */
using UnityEngine;

public class BounceInterpolator : Interpolator
{
    public float GetInterpolation(float input)
    {
        return Mathf.Sin(input * Mathf.PI);
    }
}
