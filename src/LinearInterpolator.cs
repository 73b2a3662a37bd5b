/// <summary>
/// Identity curve: returns the input unchanged, so 0.3 gives 0.3.
/// </summary>
public class LinearInterpolator : Interpolator {
    public LinearInterpolator() {
    }

    public float GetInterpolation(float input) {
        return input;
    }
}
