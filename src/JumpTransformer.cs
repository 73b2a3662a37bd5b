/*
 * Builds a jump animation from two interpolators added to one composite: one moves the transform
 * to the target through a custom position interpolation whose height follows a bounce curve, and
 * the other squashes the scale with a bounce curve.
 */
using UnityEngine;

public class JumpTransformer : CompositeValueInterpolator
{
	public JumpTransformer(Transform transform, Vector3 target)
	{
		Add(new TransformInterpolator(transform, new LinearInterpolator(), 0.5f), delegate(ValueInterpolator i)
		{
			(i as TransformInterpolator).Transform(new JumpInterpolation(transform, target, 0.5f));
		});
		Add(new TransformInterpolator(transform, new BounceInterpolator(), 0.3f), delegate(ValueInterpolator i)
		{
			(i as TransformInterpolator).TransformScale(new Vector3(1.15f, 0.85f, 1.15f));
		});
	}

	private class JumpInterpolation : TransformInterpolator.PositionInterpolation
	{
		private float _startHeight;

		private float _height;

		private BounceInterpolator _interpolator = new BounceInterpolator();

		public JumpInterpolation(Transform t, Vector3 target, float jumpHeight) : base(t, target)
		{
			_startHeight = target.y;
			_height = _startHeight + jumpHeight;
		}

		public override void Interpolate(float factor)
		{
			base.Interpolate(factor);
			Vector3 position = _transform.position;
			// The base call moves every axis and y is then overwritten, so with target.y 2 and
			// height 0.5 the height runs from 2 up to 2.5 along the bounce value.
			position.y = Mathf.Lerp(_startHeight, _height, _interpolator.GetInterpolation(factor));
			_transform.position = position;
		}
	}
}
