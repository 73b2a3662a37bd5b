/*
 * Swipe detector on the Crops layer that hits any crop whose owning building is of type T; other
 * hits are ignored, and it always returns true.
 */
using UnityEngine;

/// <summary>
/// Simple swipe detector to harvest crops.
/// </summary>
public class Harvester<T> : ObjectSwipeDetector where T : ProductionBuilding
{
    public Harvester() : base(LayerMask.GetMask("Crops")) { }

    protected override bool OnSwipe(GameObject obj)
    {
        Crop c = obj.GetComponentInParent<Crop>();
        if (c != null && c.building is T)
        {
            c.OnHit();
        }

        return true;
    }
}
