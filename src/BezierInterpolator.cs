using UnityEngine;

/// <summary>
/// Cubic bezier easing from (0,0) to (1,1) shaped by two control points, like CSS cubic-bezier.
/// The input is the x of the curve; the output is its y at that x.
/// </summary>
public class BezierInterpolator : Interpolator {
	private const int NEWTON_ITERATIONS = 8;
	private const float EPSILON = 1e-6f;

	private Vector2 _p1;
	private Vector2 _p2;

	public BezierInterpolator(Vector2 controlPoint1, Vector2 controlPoint2) {
		_p1 = controlPoint1;
		_p2 = controlPoint2;
	}

	public float GetInterpolation(float input) {
		if (input <= 0f) return 0f;
		if (input >= 1f) return 1f;
		return Bezier(FindParameter(input), _p1.y, _p2.y);
	}

	/// <summary>
	/// Solves x(t) = x for t: Newton steps first, then bisection when the slope is too flat.
	/// </summary>
	private float FindParameter(float x) {
		float t = x;
		for (int i = 0; i < NEWTON_ITERATIONS; i++) {
			float error = Bezier(t, _p1.x, _p2.x) - x;
			if (Mathf.Abs(error) < EPSILON) return t;
			float slope = Slope(t, _p1.x, _p2.x);
			if (Mathf.Abs(slope) < EPSILON) break;
			t -= error / slope;
		}

		float low = 0f, high = 1f;
		t = x;
		while (high - low > EPSILON) {
			float value = Bezier(t, _p1.x, _p2.x);
			if (Mathf.Abs(value - x) < EPSILON) break;
			if (value < x) low = t; else high = t;
			t = (low + high) / 2f;
		}
		return t;
	}

	/// <summary>
	/// One coordinate of the curve with end points 0 and 1: 3(1-t)²t·a + 3(1-t)t²·b + t³.
	/// </summary>
	private static float Bezier(float t, float a, float b) {
		float u = 1f - t;
		return 3f * u * u * t * a + 3f * u * t * t * b + t * t * t;
	}

	private static float Slope(float t, float a, float b) {
		float u = 1f - t;
		return 3f * u * u * a + 6f * u * t * (b - a) + 3f * t * t * (1f - b);
	}
}
