/*
 * Swipe detector on the Crops layer that plows each field it touches and fires a plowed event for
 * it, even when the field was already plowed.
 */
using UnityEngine;

/// <summary>
/// Simple swipe detector rake fields.
/// </summary>
public class Rake : ObjectSwipeDetector
{
    public Rake() : base(LayerMask.GetMask("Crops")) { }

    protected override bool OnSwipe(GameObject obj)
    {
        Field f = obj.GetComponentInParent<Field>();

        if (f != null)
        {
            f.Plow();
            Events.Trigger(GameEvent.Type.FIELD_PLOWED, f);
        }

        return true;
    }
}
