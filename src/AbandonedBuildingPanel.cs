/*
 * Floating panel for a damaged building that offers a single repair action. Dragging onto the
 * frame starts the repair on the building's AbandonedBuilding child component and closes the
 * panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class AbandonedBuildingPanel : FloatingPanel
{
    private AbandonedBuilding _abandonedBuilding;

    protected override void ApplyObject(object obj)
    {
        // obj must be a Building with an AbandonedBuilding component among its children, because
        // the drag handler relies on it.
        _abandonedBuilding = (obj as Building).GetComponentInChildren<AbandonedBuilding>();
        base.ApplyObject(obj);
    }

    protected override Transform CreateContentView()
    {
        return null;
    }

    protected override RecyclerAdapter GetAdapter(int category)
    {
        return new SimpleActionAdapter(new string[] { "action_repair" });
    }

    protected override bool OnDragEndInFrame(DragObject item)
    {
        _abandonedBuilding.StartRepair();
        Dismiss();
        return true;
    }

    public AbandonedBuilding abandonedBuilding
    {
        get
        {
            return _abandonedBuilding;
        }
    }
}
