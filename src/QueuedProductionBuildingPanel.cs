/*
 * Production panel for queued buildings. Beside the recipe list it shows a pooled queue view,
 * sized from its first child and refreshed whenever the building's controller queues a recipe or
 * changes state. Dragging a recipe into the frame starts or enqueues it when the farm level, a
 * free slot and the ingredients allow. The controller subscription is added in ApplyObject and
 * removed in OnDismiss, so those two calls must stay paired.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public class QueuedProductionBuildingPanel : ProductionBuildingPanel
{
    private QueuedProductionBuilding _queuedBuilding;
    private ProductionQueueListView _queueListView;

    protected override void Awake()
    {
        base.Awake();

        // _queueListView is assigned in CreateSideContentView, which must have run by this point.
        // The first layout is applied immediately.
        _queueListView.onLayout += OnQueueLayout;
        OnQueueLayout();
    }

    protected override Transform CreateSideContentView()
    {
        var sideContent = ObjectPool.GetObject<GameObject>("Prefabs/UI/Floating/ProductionQueue").transform;
        _queueListView = sideContent.GetComponent<ProductionQueueListView>();
        return sideContent;
    }

    private void OnQueueLayout()
    {
        // The side container copies the size of its first child, which is the queue view's
        // content.
        _sideContent.sizeDelta = (_sideContent.GetChild(0) as RectTransform).sizeDelta;
    }

    protected override void ApplyObject(object obj)
    {
        _queuedBuilding = obj as QueuedProductionBuilding;
        _queuedBuilding.productionController.onProductionQueued += OnProductionQueued;

        if (_sideContent.gameObject.activeSelf)
        {
            RunNextFrame(LayoutSidePanel);
        }

        base.ApplyObject(obj);
    }

    private void LayoutSidePanel()
    {
        transform.localScale = Vector3.one;

        float contentsHeight;
        // Takes the content height minus its first child's height. For content 600 high with a
        // first child 150 high, the side panel's top is set 450 below its top anchor.
        contentsHeight = _content.rect.height - (_content.GetChild(0).transform as RectTransform).rect.height;

        _sideContent.offsetMax = new Vector2(_sideContent.offsetMax.x, -contentsHeight);
    }

    protected override RecyclerAdapter GetAdapter(int category)
    {
        // Every category gets the same adapter over the building's usable recipes.
        var adapter = new RecipeActionAdapter(_building.GetUsableRecipes());
        adapter.recipeTimeFormatter = RecipeTimeFormatter;
        return adapter;
    }

    private bool TryStartingProduction(Recipe recipe)
    {
        var result = false;

        // Recipes above the current farm level are refused with no message, and the method returns
        // false.
        if (recipe.minFarmLevel <= GameController.farmLevel)
        {
            var controller = _queuedBuilding.productionController;
            var freeProductionSlotsCount = controller.GetFreeProductionSlotsCount();
            if (freeProductionSlotsCount > 0)
            {
                // The returned value reflects only the ingredients on hand now. The actual start
                // happens in the callback passed to IngredientsManager.
                result = recipe.HasAllIngredients();
                IngredientsManager.TryToUseIngredients(this, recipe, () =>
                {
                    StartProduction(controller, recipe);
                });
            }
            else
            {
                UIController.ShowToastMessage(Utils.GetLocalized("UI.ProductionSlotsFull"));
            }
        }

        return result;
    }

    private void StartProduction(QueuedProductionController controller, Recipe recipe)
    {
        RecipesManager.RemoveIngredientsFromStorage(recipe.ingredients);
        // The controller either starts the recipe or, when busy, puts it in the next empty slot.
        controller.StartProduction(recipe);
        var bounds = _building.GetBounds();
        // The toast appears at the building's front face. The center is moved half the bounds
        // depth along forward, for example 2 units for a depth of 4.
        Vector3 pos = _building.transform.position + _building.transform.forward * bounds.size.z / 2;
        UIController.ShowProductToast(recipe.ingredients, pos);
    }

    protected override bool OnFrameEnter(DragObject item)
    {
        Showcase((item as ListItem).tagObject as Recipe);
        return base.OnFrameEnter(item);
    }

    protected override void OnFrameExit(DragObject item)
    {
        Showcase(null);
        base.OnFrameExit(item);
    }

    protected override void OnDragEnd(DragObject item)
    {
        Showcase(null);
        base.OnDragEnd(item);
    }

    protected override void Showcase(Recipe recipe)
    {
        // While something is producing, the hovered recipe is previewed in the queue view instead
        // of the base showcase.
        if (_controller.IsInProduction())
        {
            _queueListView.ShowcaseItem(recipe);
        }
        else
        {
            base.Showcase(recipe);
        }
    }

    protected override bool OnDragEndInFrame(DragObject item)
    {
        var recipe = (item as ListItem).tagObject as Recipe;
        return TryStartingProduction(recipe);
    }

    protected override bool IsPointerOnFocusedObject(Vector3 location)
    {
        // The pointer counts as on target inside the default drop target's screen rect, or over
        // any UI object tagged DropTarget.
        return Utils.GetScreenRect(_defaultDropTarget).Contains(location) || IsOnDropTarget();
    }

    private bool IsOnDropTarget()
    {
        var p = new PointerEventData(EventSystem.current);
        p.position = Input.mousePosition;
        var results = new System.Collections.Generic.List<RaycastResult>();
        EventSystem.current.RaycastAll(p, results);
        return results.Any(r => r.gameObject.CompareTag("DropTarget"));
    }

    protected override void OnProductionStateChanged(ProductionController.State state)
    {
        base.OnProductionStateChanged(state);
        // Both state changes and new queue entries refresh the queue view.
        _queueListView.Refresh(_queuedBuilding);
    }

    private void OnProductionQueued(Recipe recipe)
    {
        _queueListView.Refresh(_queuedBuilding);
    }

    protected override void OnDismiss()
    {
        base.OnDismiss();
        _queuedBuilding.productionController.onProductionQueued -= OnProductionQueued;
    }

    public ProductionQueueListView productionQueueListView
    {
        get
        {
            return _queueListView;
        }
    }

    public override bool HideCurrencyIndicators()
    {
        return true;
    }
}
