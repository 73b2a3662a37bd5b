/*
 * Storage building for the fishing storage. It unlocks only once the fisherman is repaired, takes
 * its minimum farm level from the boat, opens and closes its doors on focus, and prices upgrades
 * in Boards, Nail and Screw.
 */
using System.Collections.Generic;
using UnityEngine;

public class FishingStorage : StorageBuilding {
    public override Storage GetStorage() {
        return Storage.fishingStorage;
    }

    protected override void OnGameLoaded() {
        base.OnGameLoaded();

        // A building with no model after load gets the model for its current level and is marked
        // usable directly.
        if (model == null) {
            ApplyModel(Prefabs.GetBuildingLevel(this, currentLevel));
            _state = State.USABLE;
        }
    }

    protected override void OnModelChanged(GameObject model) {
        base.OnModelChanged(model);
        if (currentLevel > 0) {
            Transform lidWrapper = model.transform.Find("Model/LidWrapper");
            // Puts the lid's first child at the wrapper's origin and turns the wrapper 90 degrees
            // about X in world space; a level 0 model skips this.
            lidWrapper.GetChild(0).localPosition = Vector3.zero;
            lidWrapper.rotation = Quaternion.Euler(90, 0, 0);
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
        int level = UpgradesCount() + 1;
        List<Ingredient> ingredients = new List<Ingredient>();
        ingredients.Add(new Ingredient(typeof(Boards), Mathf.CeilToInt(level * _upgradeWoodPerLevel)));
        ingredients.Add(new Ingredient(typeof(Nail), Mathf.CeilToInt(level * _upgradeStonesPerLevel)));
        ingredients.Add(new Ingredient(typeof(Screw), Mathf.CeilToInt(level * _upgradeOtherPerLevel)));
        return ingredients;
    }

    public override int GetFarmMinLevel() {
        return GameController.boat.GetFarmMinLevel();
    }

    public override bool IsUnlocked() {
        return GameController.fisherman.IsRepaired();
    }

    protected override void OnClickWhenLocked() {
        // Picks the toast by cause. A farm level below the minimum names the required level;
        // otherwise the lock comes from IsUnlocked, so the repair message is shown.
        if (GameController.farmLevel < GetFarmMinLevel()) {
            UIController.ShowToastMessage(Utils.GetLocalized("UI.BuildingUnlocksAtLevel", Utils.GetLocalized("Building.FishingStorage"), GetFarmMinLevel()));
        } else {
            UIController.ShowToastMessage(Utils.GetLocalized("UI.RepairBoatFirst"));
        }
    }
}
