/*
 * Base for buildings that produce goods through a ProductionController on the same object. It
 * keeps animator flags and particles in step with production on model change and on start, ready
 * and reset events, and forwards collection, saving, loading and reset to the controller. It also
 * decides which recipes are offered, which level bonuses apply and which panel opens.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

//Здания, в которых создаются вещи путем запуска различных стадий производства
public abstract partial class ProductionBuilding : Building
{
    /// <summary>
    /// Fetched in Awake; every production call and the saved state go through it.
    /// </summary>
    protected ProductionController _productionController;

    private ParticleSystem[] _particles;


    //Возвращает полный список рецептов
    public abstract System.Collections.Generic.IEnumerable<Recipe> GetRecipes ();

    //Список рецептов, которые можно выбирать в данный момент
    public virtual System.Collections.Generic.IEnumerable<Recipe> GetUsableRecipes ()
    {
        // TakeWhile keeps sorted recipes while their product is unlocked; the first locked one
        // passes because counter++ == 0 is true only on its first test, and the next locked one
        // ends the list. E.g. unlocked, unlocked, locked, locked, unlocked gives the first three.
        // The inner ToList runs this at once, so counter starts at 0 on each call.
        var counter = 0;
        var orderedList = GetRecipes ().ToList ();
        orderedList.Sort ();
        
        //показываются открытые рецепты подряд и первый закрытый рецепт после них
        return orderedList.TakeWhile (w => 
        {
            return w.product.product.IsUnlocked () || counter++ == 0; 
        }).ToList ();
    }
    
    //Вызывается каждый раз, перед тем как здание выходит на сцену (в том числе и при загрузке)
    protected override void OnModelChanged(GameObject model)
    {
        base.OnModelChanged(model);

        // Inactive particle systems are included because SetParticlesEnabled switches whole
        // particle objects off; the array is replaced for every new model.
        _particles = model.GetComponentsInChildren<ParticleSystem>(true);
        // Brings the new model's animator and particles in line with whether production is
        // running.
        if (productionController.IsInProduction())
        {
            StartProductionAnimations();
        }
        else
        {
            StopProductionAnimations();
        }
    }
    
    public virtual void OnProductionStarted()
    {
        StartProductionAnimations();

        ProductionSound();
    }

    //вызывается каждый тик, пока идет производство
    public virtual void OnProgress(float progress)
    {
    }
    
    //Вызывается в момент забирания готового продукта
    public virtual void OnProductCollected(Recipe recipe)
    {
    }
    
    public virtual void StartProductionAnimations ()
    {
        if (_animator != null)
        {
            _animator.SetBool ("IsProducing", true);
        }

        SetParticlesEnabled(true);
    }

    public virtual void StopProductionAnimations()
    {
        if ((_animator != null) && animator.isActiveAndEnabled)
        {
            _animator.SetBool("IsProducing", false);
        }

        SetParticlesEnabled(false);
    }

    protected void SetParticlesEnabled(bool enabled)
    {
        if (_particles != null)
        {
            // Only particle objects on the Buildings layer are toggled; others keep their state,
            // and destroyed systems are skipped by the ps check.
            var layer = LayerMask.NameToLayer("Buildings");
            _particles.ForEach((ps) => 
            {
                if (ps && (ps.gameObject.layer == layer))
                    ps.gameObject.SetActive(enabled);
            });
        }
    }
    
    
    public virtual void OnProductReady(Recipe recipe)
    {
        StopProductionAnimations();
    }

    //result - рецепт, который возвращается после завершения
    public virtual void OnProductionFinalized(Recipe result)
    {
    }
}

public partial class ProductionBuilding
{
    protected override void Awake()
    {
        // Assigned before base.Awake so anything base.Awake triggers already has the controller.
        _productionController = GetComponent<ProductionController>();
        base.Awake();
    }
    
    protected override void PlayFocusSound()
    {
        base.PlayFocusSound();
        // Focusing a producing building plays its production sound after the base focus sound.
        if (_productionController.IsInProduction())
        {
            ProductionSound();
        }
    }

    //звук для здания. Вызывается и в момент запуска, и в момент фокуса. Рекомендуется перегружать 
    public virtual void ProductionSound()
    {
        PlaySound("Production");
    }

    public override void OnUpgrade()
    {
        base.OnUpgrade();

        AddLevelBonuses(currentLevel);
    }

    public override System.Collections.Generic.List<Bonus> GetBonusesOnLevel(int level)
    {
        // E.g. with BONUS_EXPERIENCE at 0.2, level 2 adds 0.1 and level 3 or higher adds 0.2;
        // levels below 2 return an empty list.
        var result = new System.Collections.Generic.List<Bonus>();
        
        // Начиная с 3 уровня здание дает бонус к опыту и ко времени производства,
        // на 2 уровне - половину этого бонуса
        if (level >= 3)
        {
            result.Add(new RecipeBonus(typeof(Experience), 
                Params.GetGeneralGameParam<float>("BONUS_EXPERIENCE")));
            result.Add(new RecipeTimeBonus(
                Params.GetGeneralGameParam<float>("BONUS_PRODUCTION_TIME"), GetType()));
        }
        else if (level == 2)
        {
            result.Add(new RecipeBonus(typeof(Experience), 
                Params.GetGeneralGameParam<float>("BONUS_EXPERIENCE")/2.0f));
            
            result.Add(new RecipeTimeBonus(
                Params.GetGeneralGameParam<float>("BONUS_PRODUCTION_TIME")/2.0f, GetType()));
        }   
        return result;
    }

    public override Type GetPanelType()
    {
        return typeof (ProductionBuildingPanel);
    }

    public override string GetPanelPrefab()
    {
        return Prefabs.UI_PRODUCTION_BUILDING_PANEL;
    }
    
    // Можно ли зданию производить
    public virtual bool CanProduce() 
    {
        return true;
    }

    // Получение произведенного продукта
    public bool CollectProducedGood ()
    {
        // The recipe is read before the controller call, so the one being collected is what
        // OnProductCollected or the storage-full alert receives.
        var currentRecipe = _productionController.currentRecipe;
        // CanFinalize is passed to the controller; a false result is shown as a full-storage alert
        // for the product.
        if (_productionController.CollectProducedGood(CanFinalize()))
        {
            OnProductCollected(currentRecipe);
            return true;
        }
        else
        {
            UIController.instance.ShowStorageFullAlert (currentRecipe.product);
            
            return false;
        }
    }

    // Можно ли завершить производство
    protected virtual bool CanFinalize() 
    {
        return true;
    }

    // Играть ли звук клика. Отключено
    protected override bool ShouldPlayClickSound()
    {
        return false;
    }

    public override void WriteState(ES2Writer writer)
    {
        // Base state is written before the controller's, and ReadState reads in the same order;
        // the two must stay matched.
        base.WriteState(writer);

        _productionController.WriteState(writer);
    }
    
    public override void ReadState(StateReader reader)
    {
        base.ReadState(reader);

        _productionController.ReadState(reader);
    }
    
    protected override void OnStateLoaded()
    {
        base.OnStateLoaded(); 
        // Controller state is restored only after the base has finished loading.
        _productionController.RestoreState();
    }
    
    protected override void OnResetState()
    {
        base.OnResetState();
        _productionController.OnReset();
        StopProductionAnimations();
    }


    public ProductionController productionController
    {
        get
        {
            return _productionController;
        }
    }
}
