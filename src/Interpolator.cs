/// <summary>
/// Easing curve: maps linear progress 0..1 to eased progress, where 0 gives 0 and 1 gives 1.
/// </summary>
public interface Interpolator {
	float GetInterpolation(float input);
}
