/*
 * Base floating panel for a production building. ApplyObject binds the building's
 * ProductionController and keeps the idle bar, progress bar, rush button and product icon in step
 * with the controller's state. LazyUpdate refreshes progress, time left and rush price while
 * production runs. Subclasses choose the prefab and react through the started, finished and idle
 * hooks and through Showcase.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public abstract class ProductionPanel : FloatingPanel {

    protected ProductionController _controller;
    protected ProductionBuilding _building;

    protected ProgressBar _productionProgressBar;
    protected RushButton _rushButton;

    private GameObject _idleBar;
    protected Text _name;
    private Image _productIcon;

    protected ProductionPanel() {}

    protected override void ApplyObject(object obj) {
        _building = obj as ProductionBuilding;
        _controller = _building.productionController;
        // Unsubscribing before subscribing keeps one handler when the same panel is applied again.
        // The direct call then syncs the UI with the current state without waiting for a change.
        _controller.onStateChanged -= OnProductionStateChanged;
        _controller.onStateChanged += OnProductionStateChanged;
        OnProductionStateChanged(_controller.state);

        base.ApplyObject(obj);
    }

    public override void OnBeforeShow() {
        base.OnBeforeShow();
        // The registration made here is matched by the Unregister in OnDismiss.
        Events.Register(OnProductRemoved, GameEvent.Type.PRODUCT_REMOVED);
    }

    protected override void OnDismiss() {
        base.OnDismiss();

        // Detaches from the controller, so a dismissed panel no longer reacts to its state
        // changes.
        _controller.onStateChanged -= OnProductionStateChanged;
        Events.Unregister(OnProductRemoved, GameEvent.Type.PRODUCT_REMOVED);
    }

    private void OnProductRemoved(GameEvent ev) {

        RefreshActions();
    }

    /// <summary>
    /// Takes the content from the object pool and caches its child elements by path. The rush
    /// button's callback is set here, so it goes through OnRush.
    /// </summary>
    protected override Transform CreateContentView() {
        Transform view = ObjectPool.GetObject<GameObject>(GetContentPrefab()).transform;

        _name = view.Find("Name/Text").GetComponent<Text>();
        _productIcon = view.Find("StatusBar/Product/Image").GetComponent<Image>();
        _productionProgressBar = view.Find("StatusBar/ProgressBar").GetComponent<ProgressBar>();
        _rushButton = view.Find("StatusBar/RushButton").GetComponent<RushButton>();
        _rushButton.onRush = OnRush;
        _idleBar = view.Find("StatusBar/Idle").gameObject;
        _idleBar.GetComponentInChildren<Text>().text = Utils.GetLocalized("Panel.Animal.Idle");

        return view;
    }

    protected virtual void OnRush(ProductCount price) {
        _controller.RushProduction(price);
    }

    /// <summary>
    /// Updates only during production. Outside it, the bar and the button are hidden by
    /// OnProductionStateChanged.
    /// </summary>
    protected override void LazyUpdate() {
        if (_controller.IsInProduction()) {
            _productionProgressBar.SetProgress(_controller.productionProgress);
            string progressLabel = Utils.FormatTime(_controller.GetSecondsLeft());
            _productionProgressBar.text = progressLabel;
            _rushButton.rushPriceAmount = _controller.GetRushPrice();
        }
    }

    /// <summary>
    /// Shows the idle bar, or the progress bar and rush button, depending on whether production
    /// runs. The product icon appears only when there is a recipe and production is running. Each
    /// state is then routed to its hook.
    /// </summary>
    protected virtual void OnProductionStateChanged(ProductionController.State state) {
        bool isInProduction = _controller.IsInProduction();

        _idleBar.SetActive(!isInProduction);
        _productionProgressBar.gameObject.SetActive(isInProduction);
        _rushButton.gameObject.SetActive(isInProduction);

        Recipe recipe = _controller.currentRecipe;
        DisplayProductIcon(recipe == null || !isInProduction ? null : recipe.product.type);

        switch (state) {
            case ProductionController.State.IDLE:
                OnProductionIdle();
                break;
            case ProductionController.State.IN_PROGRESS:
                OnProductionStarted();
                break;
            case ProductionController.State.DONE:
                OnProductionFinished();
                break;
        }
    }

    /// <summary>
    /// Previews a recipe without starting it. The bar is set to zero and labelled with the recipe's
    /// production time, and the rush price is computed for that recipe.
    /// </summary>
    protected virtual void Showcase(Recipe recipe) {
        if (recipe == null) {
            DisplayProductIcon(null);
        } else {
            DisplayProductIcon(recipe.product.type);
            _rushButton.rushPriceAmount = _controller.GetRushPrice(recipe);
            _productionProgressBar.SetProgress(0, true);
            _productionProgressBar.text = Utils.FormatCompact(_controller.GetProductionTime(recipe));
        }
    }

    /// <summary>
    /// A null type hides the icon and releases its sprite.
    /// </summary>
    protected void DisplayProductIcon(Type type) {
        _productIcon.gameObject.SetActive(type != null);

        if (type == null) {
            UIController.RemoveSprite(_productIcon);
        } else {
            UIController.DisplaySprite(type, _productIcon);
        }
    }

    protected string RecipeTimeFormatter(Recipe recipe) {
        return Utils.FormatCompact(_controller.GetProductionTime(recipe));
    }

    protected virtual void OnProductionStarted() {}
    protected virtual void OnProductionFinished() {}
    protected virtual void OnProductionIdle() {}

    protected virtual string GetContentPrefab() {
        return "Prefabs/UI/Floating/ProductionPanelContent";
    }

    public RushButton rushButton { get { return _rushButton; } }
    public ProductionController controller { get { return _controller; } }
}
