/*
 * Animates a Transform's position, local position, rotation and scale toward targets through the
 * base ValueInterpolator. Each request builds TransformInterpolation objects that record their
 * start value at creation, then hands them to the base with a time offset. Position uses world
 * space, while rotation and scale use local values.
 */
using System.Collections.Generic;
using UnityEngine;

public class TransformInterpolator : ValueInterpolator
{
    protected Transform _transform;

    public Transform transform { get { return _transform; } }

    /// <summary>
    /// Chains to a smoothing factor of 5, then a DecelerateInterpolator over 4 time units. The full
    /// constructor defaults to 0.5.
    /// </summary>
    public TransformInterpolator(Transform transform) : this(transform, 5f) { }

    public TransformInterpolator(Transform transform, float smoothFactor) : this(transform, new DecelerateInterpolator(smoothFactor), 4f) { }

    public TransformInterpolator(Transform transform, Interpolator interpolator, float duration = 0.5f) : base(interpolator, duration)
    {
        _transform = transform;
    }

    public void Transform(Vector3 position, float timeOffset = 0f)
    {
        // Passes the current rotation and scale, so only position gets an interpolation.
        Transform(position, _transform.localRotation, _transform.localScale, timeOffset);
    }

    public void TransformLocalPosition(Vector3 position, float timeOffset = 0f)
    {
        // Builds the interpolation directly, with no equality check, so it is queued even when the
        // target equals the current local position.
        Transform(new LocalPositionInterpolation(transform, position));

        // Assigned after the base call, so this offset overrides any value that call set.
        _time = timeOffset;
    }

    public void TransformScale(Vector3 scale, float timeOffset = 0f)
    {
        Transform(_transform.position, _transform.localRotation, scale, timeOffset);
    }

    public void TransformRotation(Quaternion targetRotation, float timeOffset = 0f)
    {
        Transform(_transform.position, targetRotation, _transform.localScale, timeOffset);
    }

    public void Transform(Quaternion rotation, float timeOffset = 0f)
    {
        Transform(_transform.position, rotation, _transform.localScale, timeOffset);
    }

    public void Transform(Vector3 position, Quaternion rotation, Vector3 scale, float timeOffset = 0f)
    {
        // Only properties that differ from their target get an interpolation; if all match, the
        // list handed to the base is empty.
        List<Interpolation> interpolations = new List<Interpolation>();

        if (_transform.position != position)
            interpolations.Add(new PositionInterpolation(_transform, position));

        if (_transform.localRotation != rotation)
            interpolations.Add(new RotationInterpolation(_transform, rotation));

        if (_transform.localScale != scale)
            interpolations.Add(new ScaleInterpolation(_transform, scale));

        Transform(interpolations);

        _time = timeOffset;
    }

    /// <summary>
    /// Holds the transform to write into; subclasses implement Interpolate to set a blend between
    /// captured start and target.
    /// </summary>
    public abstract class TransformInterpolation : Interpolation
    {
        protected Transform _transform;

        public abstract void Interpolate(float factor);

        public TransformInterpolation(Transform t)
        {
            _transform = t;
        }
    }

    public class PositionInterpolation : TransformInterpolation
    {
        protected Vector3 _startPosition;
        protected Vector3 _targetPosition;

        public PositionInterpolation(Transform t, Vector3 end) : base(t)
        {
            // Start is captured now, so the tween begins from the state when the request is made.
            _startPosition = t.position;
            _targetPosition = end;
        }

        override public void Interpolate(float factor)
        {
            // Vector3.Lerp clamps factor to 0..1, so a factor past 1 holds at the target.
            _transform.position = Vector3.Lerp(_startPosition, _targetPosition, factor);
        }
    }

    public class LocalPositionInterpolation : TransformInterpolation
    {
        protected Vector3 _startPosition;
        protected Vector3 _targetPosition;

        public LocalPositionInterpolation(Transform t, Vector3 end) : base(t)
        {
            _startPosition = t.localPosition;
            _targetPosition = end;
        }

        override public void Interpolate(float factor)
        {
            _transform.localPosition = Vector3.Lerp(_startPosition, _targetPosition, factor);
        }
    }

    public class ScaleInterpolation : TransformInterpolation
    {
        private Vector3 _startScale;
        private Vector3 _targetScale;

        public ScaleInterpolation(Transform t, Vector3 end) : base(t)
        {
            _startScale = t.localScale;
            _targetScale = end;
        }

        override public void Interpolate(float factor)
        {
            _transform.localScale = Vector3.Lerp(_startScale, _targetScale, factor);
        }
    }

    public class RotationInterpolation : TransformInterpolation
    {
        private Quaternion _startRotation;
        private Quaternion _targetRotation;

        public RotationInterpolation(Transform t, Quaternion end) : base(t)
        {
            _startRotation = t.localRotation;
            _targetRotation = end;
        }

        override public void Interpolate(float factor)
        {
            // Quaternion.Lerp also clamps factor to 0..1 and normalizes the result.
            _transform.localRotation = Quaternion.Lerp(_startRotation, _targetRotation, factor);
        }
    }
}
