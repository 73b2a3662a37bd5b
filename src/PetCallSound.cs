/*
 * A sound that only the nearest pet within the pet call range hears. Triggering it also spawns a
 * pooled click effect at the source point, which goes back to the pool after one second.
 */
using UnityEngine;
using System.Linq;
using System;

public class PetCallSound : AnimalAwareSound
{

    public override float GetRange()
    {
        return Values.PET_CALL_RANGE;
    }

    protected override int GetMaxHearCount()
    {
        return 1;
    }

    public override void Trigger(GameObject source, Vector3 sourcePoint)
    {
        base.Trigger(source, sourcePoint);
        ObjectPool.GetObjectAsync<GameObject>("Prefabs/FX/DoubleClick", (GameObject go) =>
        {
            go.transform.position = sourcePoint;
            ObjectPool.Dispose(go, 1f);
        });
    }

    protected override Collider[] OverlapObjects(Vector3 sourcePoint)
    {
        // Only colliders with a Pet are kept, sorted nearest first. With the cap of one from
        // GetMaxHearCount, the closest pet is the one that hears.
        var colliders = base.OverlapObjects(sourcePoint).Where(c => c.GetComponent<Pet>() != null).ToArray();
        Array.Sort(colliders, (Collider lc, Collider rc) =>
        {
            return Vector3.Distance(sourcePoint, lc.transform.position).CompareTo(Vector3.Distance(sourcePoint, rc.transform.position));
        });
        return colliders;
    }
}
