using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

/// <summary>
/// Simple swipe detector for a seed purpose.
/// </summary>
public class Seeder : ObjectSwipeDetector
{
    private Recipe _recipe;

    public Seeder(Recipe recipe) : base(LayerMask.GetMask("Crops"))
    {
        _recipe = recipe;
    }

    /// <summary>
    /// Returns true if all segments are completed
    /// </summary>
    protected override bool OnSwipe(GameObject obj)
    {
        Field field = obj.GetComponentInParent<Field>();
        if (field == null)
        {
            Debug.LogError("No Field component found!");
            return false;
        }

        // Busy or ready fields are skipped without seeding.
        if (field.productionController.IsInProduction() || field.productionController.IsProductReady())
        {
            return true;
        }

        if (field.IsUnplowed())
        {
            UIController.ShowToastMessage(Utils.GetLocalized("Field.PlowHint"));
            return true;
        }

        // Collects ingredients with stock below the required count.
        List<Ingredient> ingredients = _recipe.ingredients.Where(ing => Storage.GetCount(ing.type) < ing.count).ToList();
        for (int i = ingredients.Count - 1; i >= 0; i--)
        {
            // Missing crops with none growing get one unit added by force so a crop line can never
            // get stuck.
            if (IngredientsManager.GetGrowingCropCount(ingredients[i].type) == 0)
            {
                // we don't have any seeds of that crop, add one as single instance, otherwise wheat production will be blocked
                Storage s = Storage.ForType(ingredients[i].type);
                s.AwakeForceMode();
                s.AddProduct(ingredients[i].type);
                ingredients.RemoveAt(i);
            }
        }

        // We always take a seed even if we don't have it yet (empty)
        IngredientsManager.TryToUseIngredients(null, _recipe, delegate
        {
            RecipesManager.RemoveIngredientsFromStorage(_recipe.ingredients);
            field.ApplyStage(null);
            field.productionController.StartProduction(_recipe);

            UIController.ShowProductToast(_recipe.ingredients, field.transform.position);
            SoundManager.instance.PlayAndDispose("clickOnField", field.gameObject);

            Events.Trigger(GameEvent.Type.SEED, _recipe.ingredients[0].product);
        }, false);

        // True only if every short ingredient was granted by force.
        return ingredients.Count == 0;
    }
}
