/*
 * The base for a sound that nearby objects hear. Trigger records the source and point and gathers
 * colliders through OverlapObjects, by default a sphere of radius GetRange on the layer mask. It
 * then calls the callback for each collider whose parents hold a T, and stops once GetMaxHearCount
 * listeners have been called. Subclasses supply the range and may change how colliders are
 * gathered or the cap, and source, point and hear count stay readable afterwards.
 */
using UnityEngine;
using System;

public abstract class Sound<T>
{
    protected Action<Sound<T>, T> _callback;
    protected int _layerMask;
    private GameObject _source;
    private Vector3 _sourcePoint;
    private int _hearCount;

    public Sound(LayerMask layerMask, Action<Sound<T>, T> callback)
    {
        _layerMask = (int)layerMask;
        _callback = callback;
    }

    public void Trigger(Vector3 sourcePoint)
    {
        Trigger(null, sourcePoint);
    }

    public void Trigger(GameObject source)
    {
        // source must not be null here, because its position is read.
        Trigger(source, source.transform.position);
    }

    public virtual void Trigger(GameObject source, Vector3 sourcePoint)
    {
        _hearCount = 0;
        _source = source;
        _sourcePoint = sourcePoint;
        var colliders = OverlapObjects(sourcePoint);
        int maxCount = GetMaxHearCount();
        foreach (var collider in colliders)
        {
            // A listener with several colliders in range is called once per collider, and each
            // call counts toward the cap.
            T listener = collider.GetComponentInParent<T>();
            if (listener != null)
            {
                _callback(this, listener);
                _hearCount += 1;
            }
            if (_hearCount >= maxCount)
            {
                break;
            }
        }
    }

    protected virtual Collider[] OverlapObjects(Vector3 sourcePoint)
    {
        return Physics.OverlapSphere(sourcePoint, GetRange(), _layerMask);
    }
    
    protected virtual int GetMaxHearCount()
    {
        return int.MaxValue;
    }

    public abstract float GetRange();

    public GameObject source { get { return _source; } }
    public Vector3 sourcePoint { get { return _sourcePoint; } }
    public int hearCount { get { return _hearCount; } }
}
