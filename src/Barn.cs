/*
 * Supplies the barn storage, plays door animations on focus gain and loss, and prices storage
 * upgrades in Saw, Bricks and Nail; after each model swap above level 0 it resets the two wing
 * pieces under "Model".
 */
using System.Collections.Generic;
using UnityEngine;

public class Barn : StorageBuilding {
    public override Storage GetStorage() {
        return Storage.barn;
    }

    protected override void OnModelChanged(GameObject model) {
        base.OnModelChanged(model);
        if (currentLevel > 0) {
            Transform wings = model.transform.Find("Model");
            // Moves the first grandchild under each of the first two children of "Model" back to
            // its parent's origin; a level 0 model skips this.
            wings.GetChild(0).GetChild(0).localPosition = Vector3.zero;
            wings.GetChild(1).GetChild(0).localPosition = Vector3.zero;
        }
    }

    public override void OnFocusGained() {
        base.OnFocusGained();
        
        animator.Play("DoorOpen", 1);
    }

    public override void OnFocusLost() {
        base.OnFocusLost();

        animator.Play("DoorClose", 1);
    }

    public override List<Ingredient> GetUpgradeIngredients() {
        // Cost scales with the next upgrade number: with two upgrades done, level is 3, and a wood
        // rate of 1.5 gives CeilToInt(4.5) = 5 Saw.
        int level = UpgradesCount() + 1;
        List<Ingredient> ingredients = new List<Ingredient>();
        ingredients.Add(new Ingredient(typeof(Saw), Mathf.CeilToInt(level*_upgradeWoodPerLevel)));
        ingredients.Add(new Ingredient(typeof(Bricks), Mathf.CeilToInt(level*_upgradeStonesPerLevel)));
        ingredients.Add(new Ingredient(typeof(Nail), Mathf.CeilToInt(level*_upgradeOtherPerLevel)));
        return ingredients;
    }
}
