/*
 * Floating panel shown while a building is under construction. CreateTopContentView builds the
 * header from a pooled prefab and wires the rush button, and ApplyObject binds the building and
 * its name. LazyUpdate then refreshes progress, remaining time and rush price from the building's
 * construction controller until construction completes, at which point the panel dismisses itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildingConstructionPanel : FloatingPanel
{
    private Building _building;
    private Text _name;

    private GameObject _statusBar;
    private ProgressBar _productionProgressBar;
    private RushButton _rushButton;

    protected override void OnDismiss()
    {
        base.OnDismiss();
        // Whenever the panel is dismissed, the building is told it has lost focus.
        _building.OnFocusLost();
    }

    protected override void ApplyObject(object obj)
    {
        base.ApplyObject(obj);
        _building = obj as Building;
        _name.text = _building.buildingName;
    }

    public override Rect GetScreenRect()
    {
        return Utils.GetScreenRect(_frame);
    }

    protected override Transform CreateContentView()
    {
        return null;
    }

    protected override Transform CreateTopContentView()
    {

        var topContentView = ObjectPool.GetObject<GameObject>("Prefabs/UI/Floating/BuildingConstructionPanelContent").transform;

        _name = topContentView.Find("Name").GetComponentInChildren<Text>();
        _statusBar = topContentView.Find("StatusBar").gameObject;
        _productionProgressBar = topContentView.Find("StatusBar/ProgressBar").GetComponent<ProgressBar>();
        _rushButton = topContentView.Find("StatusBar/RushButton").GetComponent<RushButton>();
        _rushButton.onRush = OnRush;

        // The view can be built before ApplyObject sets the building, so the status bar is toggled
        // only when a building is present. It stays hidden for a completed construction.
        if (_building)
        {
            _statusBar.gameObject.SetActive(!_building.constructionController.IsCompleted());
        }

        return topContentView;
    }

    private void OnRush(ProductCount price)
    {
        // The price shown on the button goes to the construction controller, and then the panel
        // closes.
        _building.constructionController.RushConstruction(price);
        Dismiss();
    }

    protected override void LazyUpdate()
    {

        if (!_building.constructionController.IsCompleted())
        {
            _productionProgressBar.SetProgress(_building.constructionController.GetProgress());
            string timeLeftText = Utils.FormatTime(_building.constructionController.GetSecondsLeft());
            _productionProgressBar.text = timeLeftText;
            _rushButton.rushPriceAmount = _building.constructionController.GetRushPrice();
        }
        else
        {
            Dismiss();
        }
    }

    protected override RecyclerAdapter GetAdapter(int category)
    {
        return null;
    }

    public RushButton rushButton
    {
        get
        {
            return _rushButton;
        }
    }

    public bool IsInConstruction()
    {
        return !_building.constructionController.IsCompleted();
    }
}
