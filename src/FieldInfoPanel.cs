using System;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Popup panel showing a list of available actions grouped by categories for the selected Field building.
/// </summary>
public class FieldInfoPanel : StagedProductionBuildingPanel
{
    private Field _field;
    private int _cropsLayer;

    protected override void Awake()
    {
        base.Awake();
        _cropsLayer = LayerMask.GetMask("Crops");
    }

    protected override void ApplyObject(object obj)
    {
        _field = obj as Field;
        base.ApplyObject(obj);
    }

    /// <summary>
    /// An unplowed field only offers plowing, whatever the production state.
    /// </summary>
    protected override RecyclerAdapter GetAdapter(int category)
    {
        if (_field.IsUnplowed())
        {
            return new SimpleActionAdapter("action_plow");
        }

        switch (_controller.state)
        {
            case ProductionController.State.IN_PROGRESS:
                // when field is in production mode, show water related action

                if (GameController.well.IsUnlocked())
                {
                    // Watering is offered only once the well is unlocked; otherwise no actions are
                    // shown while growing.
                    return new WateringAdapter();
                }
                return null;
            case ProductionController.State.DONE:
                // when field is ready to harvest show main action for plant
                return new SimpleActionAdapter("action_collect_plant");
            default:
                // when field awake for production, show single use recipe
                RecipeActionAdapter recipeAdapter = new RecipeActionAdapter(_field.GetUsableRecipes());
                recipeAdapter.recipeTimeFormatter = RecipeTimeFormatter;
                recipeAdapter.badgeFormatter = RecipeBadgeFormatter;
                return recipeAdapter;
        }
    }

    /// <summary>
    /// Shows the stored count; when none is stored and none is growing, it reports 1 so the badge
    /// displays as a red dot.
    /// </summary>
    private string RecipeBadgeFormatter(Recipe recipe)
    {
        int count = Storage.GetCount(recipe.product.type);
        if (count == 0)
        {
            // Product count is 0
            if (IngredientsManager.GetGrowingCropCount(recipe.product.type) == 0)
            {
                count = 1; // There is no seed, just set it one to update badge to red dot
            }
        }

        return count.ToString();
    }

    /// <summary>
    /// Picks the swipe tool from the field state when a drag starts; a seeding drag needs a recipe
    /// on the dragged item.
    /// </summary>
    protected override bool OnFrameEnter(DragObject item)
    {
        if (_field.IsUnplowed())
        {
            _swiper = new Rake();
        }
        else
        {
            switch (_controller.state)
            {
                case ProductionController.State.IN_PROGRESS:
                    // when field is in production mode, show water related action

                    _swiper = new WaterDispenser(this);
                    break;
                case ProductionController.State.DONE:
                    // when field is ready to harvest show main action for plant

                    _swiper = new Harvester<Field>();
                    break;
                default:
                    // when field awake for production, show single use recipe

                    Recipe recipe = (item as ListItem).tagObject as Recipe;
                    if (recipe == null)
                    {
                        Debug.LogErrorFormat("No recipe found when attempting to create Seeder object, obj: {0}", (item as ListItem).tagObject);
                    }
                    else
                    {
                        _swiper = new Seeder(recipe);
                    }

                    break;
            }
        }

        // The panel hides during the drag so it does not cover the fields being swiped.
        if(IsShowing())
        {
            SetHidden(true);
        }

        return base.OnFrameEnter(item);
    }

    /// <summary>
    /// Only hits on the Crops layer count, and only when they belong to the focused field.
    /// </summary>
    protected override bool IsPointerOnFocusedObject(Vector3 location)
    {
        Ray ray = Camera.main.ScreenPointToRay(location);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, Camera.main.farClipPlane, _cropsLayer))
        {
            return (hit.collider.GetComponentInParent<MapObject>() == focusedObject);
        }

        return false;
    }

    /// <summary>
    /// After rushing, focus moves to the nearest field still growing the same crop, or to any
    /// growing field when none do.
    /// </summary>
    protected override void OnRush(ProductCount price)
    {
        base.OnRush(price);

        Field next = FindNextGrowingField(_controller.currentRecipe.product.type);

        if (next == null)
        {
            // try to find ready one
            next = FindNextGrowingField(typeof(Product));
        }

        if (next != null)
        {
            SwitchFocusedObject(next);
        }
    }

    private Field FindNextGrowingField(Type cropType)
    {
        Vector3 p = _field.transform.position;
        // Picks the closest field by distance; the current field is left out once the rush makes
        // it ready.
        return GameController.buildings.OfType<Field>().Where(f => f.productionController.IsInProduction() && cropType.IsAssignableFrom(f.productionController.currentRecipe.product.type)).MinT(f => (decimal)Vector3.Distance(f.transform.position, p));
    }
}
