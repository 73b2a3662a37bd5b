/*
 * A tutorial click step anchored to one building that completes when that building is repaired,
 * either already, through isCompleted, or on a later repair event.
 */
using UnityEngine;

public class RepairBuildingStep : ClickStep
{
    private Building _anchor;

    public RepairBuildingStep(GameEvent.Type action, Building anchor) : base(action)
    {
        _anchor = anchor;
        isCompleted = () => { return _anchor.IsRepaired(); };
    }

    protected override void Attach()
    {
        Events.Register(OnRepaired, GameEvent.Type.REPAIR_ABANDONED_BUILDING);
    }

    protected override Transform GetAnchor()
    {
        return _anchor.transform;
    }

    void OnRepaired(GameEvent ev)
    {
        var b = ev.GetObject<Building>();
        if(b == _anchor)
        {
            // Unregistering first stops further repair events from reaching this step.
            Events.Unregister(OnRepaired, GameEvent.Type.REPAIR_ABANDONED_BUILDING);
            OnCompleted();
        }
    }
}
