/*
 * Drives the silo's fill indicator. On each model change it reads the full height from the green
 * bar and the starting scale from the yellow bar. RefreshIndicator then sets a target of full
 * height times used capacity and starts a coroutine that eases the yellow bar toward it every
 * frame. Upgrades cost Hatchet, Boards and Screw.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Silo : StorageBuilding {
    private GameObject _capacityIndicator;
    private float _indicatorHeight;
    
    private Vector3 _scale;
    private float _scaleTo;

    protected override void OnCreateShadow() {
        ApplyStaticShadow(_model.transform.Find("Shadow"), "Prefabs/Scene/RoundedShadow");
    }

    protected override void OnModelChanged(GameObject model) {
        base.OnModelChanged(model);
        _indicatorHeight = _model.transform.Find("Model/Indicator/Green").transform.localScale.y;
        _capacityIndicator = _model.transform.Find("Model/Indicator/Yellow").gameObject;
        _scale = _capacityIndicator.transform.localScale;
        RefreshIndicator();
    }

    protected override void OnGamePostLoad() {
        base.OnGamePostLoad();
        RefreshIndicator();
    }

    private IEnumerator IndicatorUpdate() {
        if (_capacityIndicator != null) {
            // Each frame closes a deltaTime*2 fraction of the remaining gap and stops within 0.01
            // of the target; a missing indicator ends the coroutine at once.
            while (Mathf.Abs(_capacityIndicator.transform.localScale.y - _scaleTo) > 0.01) {
                _scale.y = Mathf.Lerp(_scale.y, _scaleTo, Time.deltaTime*2f);
                _capacityIndicator.transform.localScale = _scale;
                yield return null;
            }
        }
    }

    public override Storage GetStorage() {
        return Storage.silo;
    }

    public override void RefreshIndicator() {
        _scaleTo = _indicatorHeight * GetCapacityUsed();
        StartCoroutine(IndicatorUpdate());
    }

    public float GetCapacityUsed() {
        // The 1f factor forces float division, so 30 items in a capacity of 120 give 0.25, not 0.
        return GetStorage().count*1f/GetStorage().capacity;
    }

    public override List<Ingredient> GetUpgradeIngredients() {
        int level = UpgradesCount() + 1;
        List<Ingredient> ingredients = new List<Ingredient>();
        ingredients.Add(new Ingredient(typeof(Hatchet), Mathf.CeilToInt(level*_upgradeWoodPerLevel)));
        ingredients.Add(new Ingredient(typeof(Boards), Mathf.CeilToInt(level*_upgradeStonesPerLevel)));
        ingredients.Add(new Ingredient(typeof(Screw), Mathf.CeilToInt(level*_upgradeOtherPerLevel)));
        return ingredients;
    }
}
