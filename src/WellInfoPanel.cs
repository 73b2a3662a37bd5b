/*
 * Info panel for the well that shows its fill on a progress bar and lets the player drop an item
 * on the panel to draw water. ApplyObject binds the panel to a Well, sets the bar's maximum to its
 * capacity and subscribes to onFillChanged, and OnDismiss clears that subscription. A drop checks
 * for an empty well and a full barn before asking the well to animate taking water.
 */
using UnityEngine;
using UnityEngine.UI;


public class WellInfoPanel : ProductionBuildingPanel
{
    private Well _well;
    private ProgressBar _capacity = null;

    // Optimization
    private LayerMask _buildingsLayer;

    protected override void Awake()
    {
        base.Awake();
        // The mask is computed once and reused by every raycast in IsPointerOnFocusedObject.
        _buildingsLayer = LayerMask.GetMask("Buildings");
    }

    protected override Transform CreateContentView()
    {
        Transform view = base.CreateContentView();
        _capacity = view.Find("Capacity").GetComponent<ProgressBar>();
        _capacity.SetFormatter(new CapacityFormatter(_capacity));

        return view;
    }

    protected override string GetContentPrefab()
    {
        return "Prefabs/UI/Floating/WellPanelContent";
    }

    protected override void ApplyObject(object obj)
    {
        _well = obj as Well;
        _name.text = _well.buildingName;
        _capacity.maxValue = _well.capacity;
        // This assignment replaces any other handler, since the well keeps one listener; OnDismiss
        // sets it back to null.
        _well.onFillChanged = OnFillChanged;
        base.ApplyObject(obj);
    }

    protected override void OnDismiss()
    {
        base.OnDismiss();
        _well.onFillChanged = null;
    }

    protected override void OnProductionStateChanged(ProductionController.State state)
    {
        base.OnProductionStateChanged(state);
        OnFillChanged();
    }

    protected override bool IsPointerOnFocusedObject(Vector3 location)
    {
        Ray ray = Camera.main.ScreenPointToRay(location);
        RaycastHit hit;
        // The pointer counts as on the focused object only when the hit collider's parent
        // MapObject is the one this panel shows.
        if (Physics.Raycast(ray, out hit, Camera.main.farClipPlane, _buildingsLayer))
        {
            return hit.collider.GetComponentInParent<MapObject>() == focusedObject;
        }
        return false;
    }

    #region Private class members

    private void OnFillChanged()
    {
        _capacity.SetProgress(_well.fill);
    }
    protected override RecyclerAdapter GetAdapter(int category)
    {
        return new SimpleActionAdapter("action_collect_water");
    }

    protected override bool OnFrameEnter(DragObject item)
    {
        if (_well.fill <= 0)
        {
            UIController.ShowToastMessage(Utils.GetLocalized("Panel.Well.NoWater"));
        }
        else if (!Storage.barn.FreeSpaceFor(typeof(Water), 1))
        {
            UIController.ShowToastMessage(string.Format(Utils.GetLocalized("UI.BarnIsFull")));
        }
        else
        {
            _well.AnimateGetWater();
        }

        // The item is marked DROPPED in every case, even when no water was taken, and false is
        // returned.
        item.dropResult = DragObject.DropResult.DROPPED;
        return false;
    }
    #endregion

    #region Private classes

    private class CapacityFormatter : ProgressBar.SlashFormatter
    {
        public CapacityFormatter(ProgressBar progressBar) : base(progressBar)
        {
        }

        public override string Format(float progress)
        {
            // Zero progress shows the localized UI.Empty text instead of the slash format.
            if (progress == 0)
            {
                return Utils.GetLocalized("UI.Empty");
            }
            return base.Format(progress);
        }
    }

    #endregion
}
