/*
 * Base for every toy. The name, prefab path and tuning values (minimum pet level, experience,
 * points, play time) are all looked up by the concrete class name. Adding a toy therefore needs
 * matching localization keys, a prefab under Prefabs/Animals/Toys and a Collectibles parameter
 * entry.
 */
using UnityEngine;
using System;
using SmartLocalization;

public abstract class Toy : CollectibleProduct, HomeCollectible {
    public abstract Type GetControllerType();

    public override string GetName() {
        // This key uses the full type name, which includes any namespace, while the prefab and the
        // parameters use the short name.
        return LanguageManager.Instance.GetTextValue("Collectible." + GetType().ToString());
    }

    public string GetPrefabName() {
        return "Prefabs/Animals/Toys/" + GetType().Name;
    }

    public override int GetMinLevel() {
        return GameController.parameters.GetParam<int>("Collectibles", GetType().Name, Params.MIN_ANIMAL_LEVEL);
    }

    public override int GetExpPoints() {
        return GameController.parameters.GetParam<int>("Collectibles", GetType().Name, Params.EXPERIENCE);
    }

    public override Transform GetAnimationTarget() {
        return null;
    }

    public override float GetPoints() {
        // The value is stored as an integer and returned as a float.
        return GameController.parameters.GetParam<int>("Collectibles", GetType().Name, Params.POINTS);
    }

    public int GetPlayTime() {
        return GameController.parameters.GetParam<int>("Collectibles", GetType().Name, Params.TIME);
    }

    public override string GetDescription() {
        // The points value is inserted into the localized description template.
        return string.Format(LanguageManager.Instance.GetTextValue("Toy.Description"), GetPoints());
    }

    public override string GetRoleDescription() {
        return StringExtensions.Localize("UI.UnlocksToy");
    }
}
