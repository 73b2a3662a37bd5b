/*
 * Fisherman production building tied to the boat and the fishing sectors. Starting its repair also
 * starts the boat's repair while the boat is at level 0, and notifies the first repaired fishing
 * sector. Finishing its construction rushes the boat's construction if it is still incomplete. On
 * game load it applies its level model if none exists yet, and clicks reach the base handler only
 * for the current local player.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

public class Fisherman : QueuedProductionBuilding
{
    protected override void OnGameLoaded()
    {
        base.OnGameLoaded();

        // Установка модели нужна только при загрузке игры.
        
        if (model == null)
        {
            // The model comes from the prefab for the current level, after which the building is
            // marked usable.
            ApplyModel(Prefabs.GetBuildingLevel(this, currentLevel));
            _state = State.USABLE;
        }
    }

    /// <summary>
    /// The &amp;&amp; short-circuits, so base.OnClick is not called at all when another player is
    /// current, and false is returned.
    /// </summary>
    public override bool OnClick(PointerEventData eventData)
    {
        //только если играет текущий игрок
        return GameController.playerManager.IsCurrentPlayerMe() && base.OnClick(eventData);
    }
    
    //Готовит модель к отображению на карте
    protected override void OnModelChanged(GameObject model)
    {
        base.OnModelChanged(model);

        // Built levels take their spawn point from the model's SpawnPoint child; at level 0 only
        // the particles are switched on.
        if (currentLevel > 0)
        {
            OnSpawnPointCreated(model.transform.Find("SpawnPoint"));
        }
        else
        {
            SetParticlesEnabled(true);
        }
    }

    /// <summary>
    /// Sounds play from the building's own game object.
    /// </summary>
    protected override GameObject GetAudioSource()
    {
        return gameObject;
    }

    protected override void SetupGround()
    {

    }
    
    public override IEnumerable<Recipe> GetRecipes()
    {
        var list = new List<Recipe>();
        list.Add(RecipesManager.GetRecipe(typeof(BlueLure)));
        list.Add(RecipesManager.GetRecipe(typeof(GreenLure)));
        list.Add(RecipesManager.GetRecipe(typeof(OrangeLure)));
        list.Add(RecipesManager.GetRecipe(typeof(YellowLure)));
        list.Add(RecipesManager.GetRecipe(typeof(PurpleLure)));
        list.Add(RecipesManager.GetRecipe(typeof(RegularNet)));
        list.Add(RecipesManager.GetRecipe(typeof(ProfessionalNet)));
        list.Add(RecipesManager.GetRecipe(typeof(MagicNet)));
        return list;
    }

    protected override void OnRepairStarted()
    {
        base.OnRepairStarted();

        // Если лодка еще не построена, то её строительство начинается при построении рыбака.
        if (GameController.boat.currentLevel == 0)
        {
            GameController.boat.Repair(false);
        }


        // Only the first repaired sector is notified; if none is repaired, FirstOrDefault gives
        // null and nothing is called.
        var sector = GameController.fishingSectors.FirstOrDefault(s => s.IsRepaired());
        if (sector != null)
        {
            sector.OnFishermanRepairStarted();
        }
    }
    
    public override void OnConstructionFinished()
    {
        base.OnConstructionFinished();
        if (GameController.boat.constructionController.GetProgress() < 1.0f)
        {
            GameController.boat.constructionController.RushConstruction(null);
        }
    }

    public override bool IsMovable()
    {
        return false;
    }
    
    public override List<BuildingCollectible> GetCollectibleCards()
    {
        var result = new List<BuildingCollectible>();
        result.Add(new FishermanLevel1Card());
        result.Add(new FishermanLevel2Card());
        result.Add(new FishermanLevel3Card());
        return result;
    }
}
