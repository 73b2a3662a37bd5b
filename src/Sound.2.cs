/*
 * Sound lets a subclass-defined noise reach nearby animals. Trigger stores the source object and
 * point, asks OverlapObjects for colliders in a sphere of GetRange() radius on the "Animals"
 * layer, and calls OnHearSound on each Animal found on or above a collider. Notification stops
 * once GetMaxHearCount() animals have been counted.
 */
using System;
using UnityEngine;

public abstract class Sound
{
    protected int _layerMask;
    
    private GameObject _source;
    private Vector3 _sourcePoint;
    private int _hearCount;

    public GameObject source { get { return _source; } }
    public Vector3 sourcePoint { get { return _sourcePoint; } }
    public int hearCount { get { return _hearCount; } }

    public Sound() {
        _layerMask = LayerMask.GetMask(new string[] { "Animals" });
    }

    /// <summary>
    /// Positional-only sounds leave source null, so listeners reading source must handle null.
    /// </summary>
    public void Trigger(Vector3 sourcePoint) {
        Trigger(null, sourcePoint);
    }

    public void Trigger(GameObject source) {
        Trigger(source, source.transform.position);
    }

    /// <summary>
    /// The count and source fields are overwritten on every call, so hearCount and source describe
    /// only the most recent trigger.
    /// </summary>
    public virtual void Trigger(GameObject source, Vector3 sourcePoint) {
        _hearCount = 0;

        _source = source;
        _sourcePoint = sourcePoint;

        Collider[] overlappedObjs = OverlapObjects(sourcePoint);
        int maxHearCount = GetMaxHearCount();
        foreach (var c in overlappedObjs) {
            var animal = c.GetComponentInParent<Animal>();
            if (animal != null) {
                animal.OnHearSound(this);
                _hearCount++;
            }

            // Checked after every collider, including ones with no Animal. With a cap of 2, the
            // loop ends right after the second animal is notified.
            if (_hearCount >= maxHearCount) {
                break;
            }
        }
    }

    public abstract float GetRange();

    protected virtual Collider[] OverlapObjects(Vector3 sourcePoint) {
        float range = GetRange();
        return Physics.OverlapSphere(sourcePoint, range, _layerMask);
    }

    /// <summary>
    /// The default of Int32.MaxValue effectively means no cap.
    /// </summary>
    protected virtual int GetMaxHearCount() {
        return Int32.MaxValue;
    }
}
