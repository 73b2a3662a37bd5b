/*
 * Well that produces Water into its own fill level, capped by a capacity that grows with the
 * building level. Production auto-finalizes, and each finalized batch adds to _fill up to
 * _capacity. Production starts when the well is idle and below capacity, both once the building is
 * ready and after state loads. Taking water plays an animation and splashes particles, then calls
 * Take(1) and collects one Water with an animation. onFillChanged holds a single listener, such as
 * WellInfoPanel, and _fill is saved with the building state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SmartLocalization;
using UnityEngine;
using UnityEngine.EventSystems;

public class Well : ProductionBuilding, UnlockableFeature
{
    public Action onFillChanged;

    private GameObject _wellWater;

    private ParticleSystem _waterSplashParticles;

    private float _productionTimeBonus;
    /// <summary>
    /// Capacity is the base plus levelBonus per level; for example, base 5 with bonus 2 at level 2
    /// gives 9.
    /// </summary>
    private int _startCapacity;

    private int _capacity;
    private int _fill;

    protected override void Awake()
    {
        base.Awake();
        productionController.SetAutoFinalize(true);
    }

    public override bool OnClick(PointerEventData eventData)
    {
        // Before farm level 1 the click only shows a toast, but it still returns true so the click
        // counts as handled.
        if (GameController.farmLevel > 0)
        {
            base.OnClick(eventData);
        }
        else
        {
            UIController.ShowToastMessage(LanguageManager.Instance.GetTextValue("UI.FinishTutorialFirst"));
        }

        return true;
    }

    public override bool IsMovable()
    {
        return IsUnlocked();
    }

    protected override void InitRemoteProperties()
    {
        base.InitRemoteProperties();

        _productionTimeBonus = GameController.parameters.GetParam<float>("General", "BONUS_WELL_PRODUCTION_TIME", Params.VALUE);
        _startCapacity = Building.GetParameter<int>(GetType(), Params.CAPACITY);
        // Capacity is recomputed the same way in OnUpgrade.
        _capacity = _startCapacity + currentLevel * levelBonus;
    }

    protected override void OnBuildingReadyToUse()
    {
        base.OnBuildingReadyToUse();

        if (productionController.IsIdle() && CanProduce())
        {
            // GetRecipes holds only the Water recipe, so entry 0 is it.
            productionController.StartProduction(GetRecipes().ToList()[0]);
        }
    }

    protected override void OnModelChanged(GameObject model)
    {
        base.OnModelChanged(model);
        _wellWater = _model.transform.Find("Model/Well/WellWater").gameObject;
        _waterSplashParticles = _model.transform.Find("Model/WaterSplash").GetComponentInChildren<ParticleSystem>();
    }

    protected override void OnResetState()
    {
        base.OnResetState();
        _fill = 0;
    }

    public override void StartProductionAnimations()
    {
        // do nothing
    }

    public override void StopProductionAnimations()
    {
        // do nothing
    }

    public void AnimateGetWater()
    {
        _animator.Play("WellTakeWater");
        // The animation starts first, the splash follows at 0.15 s, and the water is added 0.45 s
        // after that, about 0.6 s in all.
        Invoke("SplashWater", 0.15f);
    }

    private void SplashWater()
    {
        _waterSplashParticles.Emit(50);
        Invoke("AddWater", 0.45f);
        SoundManager.instance.Play("waterSplash");
    }

    private void AddWater()
    {
        Take(1);
        new ProductCount(typeof(Water), 1).CollectAndAnimate(transform.position);
    }
    #region Public functions
    public void Take(int amount)
    {
        // Clamped at zero; for example, fill 1 taking 2 ends at 0.
        _fill = Math.Max(0, _fill - amount);
        // Emptying hides the water. Otherwise production is restored if the well was full before
        // this take, since CanProduce is now true again: capacity 10 and fill 10, taking 1, leaves
        // 9, and 9 + 1 = 10.
        if (_fill == 0)
        {
            OnEmpty();
        }
        else if ((_fill + amount) == _capacity)
        {
            productionController.OnRestoreProduction();
        }

        if (onFillChanged != null)
            onFillChanged();
    }

    public override bool CanProduce()
    {
        return _fill < _capacity;
    }

    public override void OnProductionFinalized(Recipe result)
    {
        base.OnProductionFinalized(result);
        // The batch is added but clamped to capacity, so any surplus is dropped.
        _fill = Math.Min(_capacity, _fill + result.product.count);
        _wellWater.SetActive(_fill > 0);
    }

    protected void OnEmpty()
    {
        _wellWater.SetActive(false);
    }

    public override void OnUpgrade()
    {
        base.OnUpgrade();
        _capacity = _startCapacity + currentLevel * levelBonus;
        // Production is restored only once state has loaded; a larger capacity can make CanProduce
        // true again for a full well.
        if (isStateLoaded)
        {
            productionController.OnRestoreProduction();
        }
    }

    public override void ProductionSound()
    {
    }

    public override IEnumerable<Recipe> GetRecipes()
    {
        List<Recipe> result = new List<Recipe>();
        result.Add(RecipesManager.GetRecipe<Water>());
        return result;
    }

    public override string GetPanelPrefab()
    {
        return Prefabs.UI_WELL_BUILDING_INFO_PANEL;
    }

    public override System.Type GetPanelType()
    {
        return typeof(WellInfoPanel);
    }

    public override void WriteState(ES2Writer writer)
    {
        base.WriteState(writer);
        // Only _fill is written after the base state, and ReadState reads it back in the same
        // position.
        writer.Write(_fill);
    }

    public override void ReadState(StateReader reader)
    {
        base.ReadState(reader);
        // The read value is added to the current _fill and then clamped by _capacity, so a
        // _capacity of 0 at this point would clamp the fill to 0.
        _fill = Math.Min(_capacity, reader.Read<int>() + _fill);
        _wellWater.SetActive(_fill > 0);
    }

    protected override void OnStateLoaded()
    {
        base.OnStateLoaded();
        if (CanProduce() && _productionController.IsIdle())
        {
            _productionController.StartProduction(GetRecipes().ToList()[0]);
        }
    }

    #endregion

    #region Getters/Setters

    public int fill
    {
        get { return _fill; }
    }

    public int capacity
    {
        get { return _capacity; }
    }

    public int nextLevelCapacity
    {
        // The level is capped at 3, so at level 3 or above this equals the current capacity.
        get { return _startCapacity + Mathf.Min(3, currentLevel + 1) * levelBonus; }
    }

    protected override void AddLevelBonuses(int level)
    {
        if (level == 3)
        {
            // At level 3 the single-value bonus that GetBonusesOnLevel gives level 2 is removed
            // before base.AddLevelBonuses runs; level 3's entry carries the doubled value.
            _bonusesManager.Remove(GetType(), new RecipeTimeBonus(_productionTimeBonus, GetType()));
        }
        base.AddLevelBonuses(level);
    }

    public override List<Bonus> GetBonusesOnLevel(int level)
    {
        List<Bonus> bonuses = new List<Bonus>();
        // Levels 0 and 1 get no bonus, level 2 gets the time bonus once, and level 3 and above get
        // it doubled.
        if (level >= 3)
        {
            bonuses.Add(new RecipeTimeBonus(_productionTimeBonus * 2, GetType()));
        }
        else if (level >= 2)
        {
            bonuses.Add(new RecipeTimeBonus(_productionTimeBonus, GetType()));
        }
        return bonuses;
    }

    protected override void OnObjectUnlocked(bool duringGameplay)
    {
        base.OnObjectUnlocked(duringGameplay);
        if (duringGameplay)
        {
            // Only when the well is unlocked during play, the camera focuses on it and the hint
            // panel shows after two seconds.
            UIController.instance.Invoke(delegate
            {
                CameraController.instance.FocusOnTarget(GameController.well.gameObject);
                UIController.instance.ShowWellHintPanel(null, true);
            }, 2.0f);
        }
    }

    public override List<BuildingCollectible> GetCollectibleCards()
    {
        List<BuildingCollectible> levels = new List<BuildingCollectible>();
        levels.Add(new WellLevel1Card());
        levels.Add(new WellLevel2Card());
        levels.Add(new WellLevel3Card());
        return levels;
    }
    #endregion
}
