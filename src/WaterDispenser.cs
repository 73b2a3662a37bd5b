/*
 * Handles swipes over the crop and building layers, spending one Water on each staged production
 * building swiped and watering it once IngredientsManager approves.
 */
using UnityEngine;

public class WaterDispenser : ObjectSwipeDetector
{
    private Panel _panel;
    public WaterDispenser(Panel panel) : base(LayerMask.GetMask("Crops", "Buildings"))
    {
        _panel = panel;
    }

    protected override bool OnSwipe(GameObject obj)
    {
        StagedProductionBuilding sprinkler = Utils.FindComponentInAncestors<StagedProductionBuilding>(obj);
        if (sprinkler != null)
        {
            IngredientsManager.TryToUseIngredients(_panel, new Ingredient[] { new Ingredient(typeof(Water), 1) },
            delegate ()
            {
                sprinkler.Water();
            });
            actionPerformed = true;

            // Returns false once no Water is left in storage; otherwise returns true, including
            // for objects without a StagedProductionBuilding.
            if (Storage.GetCount(typeof(Water)) == 0)
            {
                return false;
            }
        }
        return true;
    }
}
