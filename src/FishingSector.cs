/*
 * Runs the production building for one fishing area, which holds a fixed list of five fish chosen
 * by its serialized index plus a fill count of fish waiting there. The production controller runs
 * a single auto-finalized recipe that adds fish until fill reaches the current level, which also
 * serves as capacity. Catching a fish lowers fill and restarts production. Fill also sets how many
 * pooled fish shadows swim inside the sector's bounds, one fewer while fishing. GetFish picks a
 * species by rod rarity tier and sizes it from the rod level, the rod bonus and the lure quality.
 * Saved state holds the index, fill, box collider geometry and per-fish reveal flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public class FishingSector : ProductionBuilding, SerializableObject
{
    private const float FISH_SHADOW_LEVEL = -0.9f;
    
    [SerializeField]
    private int _index;
    
    private int _fill;

    private float _timeBonusPerLevel;
    
    protected float _upgradeSawPerLevel;
    
    protected float _upgradeHatchetPerLevel;

    private List<Fish> _fish;
    
    private bool[] _revealFlags;
    
    private List<FishMovementController> _fishShadows = new List<FishMovementController>();

    private bool _fishing;

    public int fill
    {
        get { return _fill; }
    }

    public int capacity
    {
        get { return currentLevel; }
    }

    public float timeBonusPerLevel
    {
        get { return _timeBonusPerLevel; }
    }

    public List<Fish> fish
    {
        get { return _fish; }
    }

    public int index
    {
        get { return _index; }
    }

    public int secondsLeftToFill
    {
        get
        {
            if (_fill < capacity)
            {
                int result = _productionController.GetSecondsLeft();
                // The result is the current item's remaining seconds plus one full recipe time for
                // each further empty slot: fill 1 and capacity 4 add two full cycles (i = 2 and
                // 3).
                for (int i = _fill + 1; i < capacity; i++)
                {
                    result += _productionController.currentRecipe.productionTime;
                }

                return result;
            }

            return 0;
        }
    }

    protected override void Awake()
    {
        _productionController = GetComponent<ProductionController>();
        _fish = GetFishListForIndex(_index);
        // Reveal flags are indexed like _fish, so both must keep the same length and order.
        _revealFlags = new bool[_fish.Count];
        base.Awake();
    }

    protected override void InitRemoteProperties()
    {
        base.InitRemoteProperties();

        _timeBonusPerLevel = Params.GetGeneralGameParam<float>("BONUS_FISHING_SECTOR_PRODUCTION_TIME");
        
        _upgradeSawPerLevel = Params.GetGeneralGameParam<float>("FISHING_SECTOR_UPGRADE_SAW_PER_LEVEL");
        _upgradeHatchetPerLevel = Params.GetGeneralGameParam<float>("FISHING_SECTOR_UPGRADE_HATCHET_PER_LEVEL");
    }

    protected override void OnGameInitialized()
    {
        base.OnGameInitialized();

        productionController.SetAutoFinalize(true);
        // GetRecipes holds only the FishInSector recipe, so this starts that recipe.
        productionController.StartProduction(GetRecipes().ToList()[0]);
    }

    protected override void OnLocalFarmLoaded(SaveData data)
    {
        base.OnLocalFarmLoaded(data);
        
        RefreshFishShadows();
        
        // Saves older than 1255 carry no reveal flags, so they are rebuilt from the fish the
        // registry has unlocked.
        if (data.version < 1255)
        {
            FishingRegistry registry = FishingRegistry.instance;
            for (int i = 0; i < _revealFlags.Length; i++)
            {
                _revealFlags[i] = registry.IsFishUnlocked(_fish[i].GetType());
            }
        }
    }

    public bool IsFishRevealed(int index)
    {
        return _revealFlags[index];
    }

    public void SetIsFishing(bool fishing)
    {
        _fishing = fishing;

        RefreshFishShadows();
    }

    public Fish GetFish(FishingRod rod, Lure lure)
    {
        int rodImportance = GetImportance(rod);
        // Only the first currentLevel fish are candidates, and the rod's rarity tier (common 0,
        // rare 1, otherwise 2) must equal the fish's tier.
        Fish suitable = Utils.Random(_fish.GetRange(0, currentLevel).Where(f => GetImportance(f) == rodImportance).ToList());
        if (suitable == null)
        {
            // When no candidate comes back, the highest fish the current level allows is used.
            suitable = _fish[currentLevel - 1];
        }

        float mass = CalculateMass(rod, lure, suitable);
        return Fish.CreateInstance(suitable.GetType(), mass);
    }

    private float CalculateMass(FishingRod rod, Lure lure, Fish fish)
    {
        float min = fish.GetMinMass();
        float max = fish.GetMaxMass();
        // A third of the fish's maximum serves as the normal upper mass, so the full maximum is
        // never reached through this path.
        float def = max / 3;

        float result;
    
        float probability = 0.1f;
        // With a max-level rod and a lure of quality 1, 10% of catches land exactly on that upper
        // mass.
        if (rod.isMaxLevel && lure.GetQualityPoints() == 1 && UnityEngine.Random.value < probability)
        {
            result = def;
        }
        else
        {
            float segmentSize = 0.15f;
            // This picks a window 0.15 wide that slides with rod level: level 1 gives 0 to 0.15,
            // level 5 gives about 0.378 to 0.528, and level 10 gives 0.85 to 1.0.
            float segmentStart = (1 - segmentSize) * ((rod.level - 1) / 9f);
            float sectorScale = UnityEngine.Random.Range(segmentStart, segmentStart + segmentSize);
            result = min + (def - min) * sectorScale;
        }
        
        // The rod's mass bonus and the lure's quality each add a share of the base: a base of 2
        // with bonus 0.1 and quality 0.2 gives 2 + 0.2 + 0.4 = 2.6.
        result += result * rod.GetMassBonus() + result * lure.GetQualityPoints();

        // Values less than 0.01 below a whole number are rounded up, so 4.995 becomes 5.
        if (result % 1 >= 0.99f)
        {
            result = Mathf.CeilToInt(result);
        }

        return result;
    }

    private int GetImportance(object obj)
    {
        if (obj is CollectibleCommon)
        {
            return 0;
        }
        if (obj is CollectibleRare)
        {
            return 1;
        }
        return 2;
    }

    public void OnFishCaught(Fish fish)
    {
        int index = _fish.IndexOf(fish);
        _revealFlags[index] = true;
        // Fill is kept at zero or above even if a catch arrives when it is already empty.
        _fill = Mathf.Max(0, _fill - 1);
        RefreshProduction();
    }

    private void RefreshFishShadows()
    {
        // Shadow instances are requested by index and the surplus is removed afterward, and a
        // shadow that is already moving keeps its bounds and path.
        PrefabInstanceCreator creator = new PrefabInstanceCreator(transform, "Prefabs/Buildings/Fisherman/GenericFish", false);
        _fishShadows.Clear();
        // While fishing, one fish counts as on the hook, so one fewer shadow is shown.
        int count = _fishing ? _fill - 1 : _fill;
        for (int i = 0; i < count; i++)
        {
            Vector3 startPosition = transform.position;
            startPosition.y = FISH_SHADOW_LEVEL;
            
            Bounds bounds = GetBounds();
            // Shrinks the box by one unit per axis (half a unit per side) so the shadows stay off
            // the edges.
            bounds.Expand(-1f);
            
            creator.GetInstance(i, t =>
            {
                FishMovementController fish = t.GetComponent<FishMovementController>();
                if (!fish.isMoving)
                {
                    fish.SetBounds(bounds);
                    fish.SetStartPosition(startPosition);
                    fish.StartMoving();
                }
                _fishShadows.Add(fish);
            });
        }
        creator.RemoveUnused();
    }

    public override List<Ingredient> GetUpgradeIngredients()
    {
        int level = currentLevel + 1;
        // Even and odd indices ask for different tools, but both use the same two per-level
        // factors: at level 3 with a factor of 1.5, the first item costs ceil(4.5) = 5.
        if (index % 2 == 0)
        {
            return new List<Ingredient>
            {
                new Ingredient(typeof(Saw), Mathf.CeilToInt(level * _upgradeSawPerLevel)),
                new Ingredient(typeof(Dynamite), Mathf.CeilToInt(level * _upgradeHatchetPerLevel))
            };
        }
        return new List<Ingredient>
        {
            new Ingredient(typeof(Hatchet), Mathf.CeilToInt(level * _upgradeSawPerLevel)),
            new Ingredient(typeof(TNTBarrel), Mathf.CeilToInt(level * _upgradeHatchetPerLevel))
        };
    }

    public override bool IsReadyForUpgrade(int toLevel)
    {
        return IsFurtherUpgradePossible() && GetUpgradeIngredients().TrueForAll(i => i.CanSpend());
    }

    public override void OnUpgrade()
    {
        base.OnUpgrade();

        // During loading the level comes from saved state, so fill is raised only for an upgrade
        // made in play, and the new slot starts filled.
        if (isGameLoaded)
        {
            _fill++;
            productionController.OnRestoreProduction();
            RefreshFishShadows();
        }
    }

    protected override void RefreshNotification(GameEvent e)
    {
    }

    public override void OnProductionFinalized(Recipe result)
    {
        base.OnProductionFinalized(result);
        // Fill is capped at the current level, and the shadows are rebuilt only when their count
        // differs from fill.
        _fill = Math.Min(currentLevel, _fill + result.product.count);
        if (_fill != _fishShadows.Count)
        {
            RefreshFishShadows();
        }
    }

    public override void OnFocusGained()
    {
        base.OnFocusGained();
        ShowHighlight(GetBounds().size);
    }

    public void OnFishermanRepairStarted()
    {
        if (_fill < capacity)
        {
            _fill = capacity;
            // Fills every slot at once and rushes the running production.
            _productionController.RushProduction(null);
        }
    }

    public override bool IsUnlocked()
    {
        return GameController.fisherman.IsRepaired();
    }

    public override bool OnClick(PointerEventData eventData)
    {
        WaterController.instance.SplashWater(eventData.pointerCurrentRaycast.worldPosition);
        return base.OnClick(eventData);
    }

    protected override void OnClickWhenLocked()
    {
        UIController.ShowToastMessage(Utils.GetLocalized("UI.RepairBoatFirst"));
    }

    public override int GetFarmMinLevel()
    {
        return GameController.fisherman.GetFarmMinLevel();
    }

    public override int GetMaxLevel()
    {
        return GetParameter<int>(GetType(), Params.MAX_LEVEL);
    }

    public override IEnumerable<Recipe> GetRecipes()
    {
        List<Recipe> recipes = new List<Recipe>();
        recipes.Add(RecipesManager.GetRecipe<FishInSector>());
        return recipes;
    }

    public override bool CanProduce()
    {
        return _fill < currentLevel;
    }

    protected override void AddLevelBonuses(int level)
    {
        if (level > 1)
        {
            _bonusesManager.RemoveAll(GetType());
            // Level 1 has no bonus, and each further level adds timeBonusPerLevel, so 0.1 at level
            // 4 gives 0.3. The new bonus replaces the previous one.
            _bonusesManager.Add(GetType(), new RecipeTimeBonus(_timeBonusPerLevel * (level - 1), GetType()));
        }
    }

    public override void ProductionSound()
    {
    }

    public override string GetPanelPrefab()
    {
        return Prefabs.UI_FISHING_SECTOR_INFO_PANEL;
    }

    public override System.Type GetPanelType()
    {
        return typeof(FishingSectorInfoPanel);
    }
    
    public override void OnBeforeMapPlace()
    {
        base.OnBeforeMapPlace();
        GameController.fishingSectors.Add(this);
    }

    public override void Dispose()
    {
        GameController.fishingSectors.Remove(this);
        OnResetState();

        base.Dispose();
    }

    protected override void OnResetState()
    {
        base.OnResetState();
        
        // A reset empties the sector and returns every shadow object to the pool.
        _state = State.USABLE;
        _fill = 0;
        
        _fishShadows.ForEach(fish => ObjectPool.Dispose(fish.gameObject));
        _fishShadows.Clear();
    }

    public override void WriteState(ES2Writer writer)
    {
        base.WriteState(writer);
        writer.Write(_index);
        writer.Write(_fill);
        // The box collider's center and size are saved so the sector's area is kept across
        // reloads.
        BoxCollider collider = mainCollider as BoxCollider;
        writer.Write(collider.center);
        writer.Write(collider.size);
        writer.Write(_revealFlags);
    }

    public override void ReadState(StateReader reader)
    {
        base.ReadState(reader);
        // The read order must match WriteState: index, fill, center, size, then flags.
        _index = reader.Read<int>();
        _fish = GetFishListForIndex(_index);
        _fill = reader.Read<int>();
        BoxCollider collider = mainCollider as BoxCollider;
        collider.center = reader.Read<Vector3>();
        collider.size = reader.Read<Vector3>();
        // The collider has just changed, so cached bounds are dropped before production is
        // checked.
        InvalidateBounds();
        RefreshProduction();
        // Reveal flags are read only from saves at version 1255 or later, and OnLocalFarmLoaded
        // rebuilds them for older ones.
        if (reader.CanRead(1255))
        {
            _revealFlags = reader.reader.ReadArray<bool>();
        }
    }

    private void RefreshProduction()
    {
        if (CanProduce() && _productionController.IsIdle())
        {
            _productionController.OnRestoreProduction();
        }
    }

    public override bool IsMovable()
    {
        return false;
    }

    public override bool HasMultipleModels()
    {
        return false;
    }

    public bool ContainsFishType(Type type)
    {
        // Only the fish the current level unlocks are checked, and the type test also matches
        // subclasses.
        for (int i = 0; i < capacity; i++)
        {
            if (type.IsAssignableFrom(_fish[i].GetType()))
            {
                return true;
            }
        }
        return false;
    }

    private static List<Fish> GetFishListForIndex(int index)
    {
        // Indices 2 to 6 have their own lists, and any other index uses the default list. Every
        // list holds five fish, unlocked front to back as the level rises.
        switch (index)
        {
            case 2:
                return new List<Fish>()
                {
                    new Perch(),
                    new Bream(),
                    new Eel(),
                    new Crab(),
                    new Starfish()
                };
            case 3:
                return new List<Fish>
                {
                    new Bream(),
                    new Carp(),
                    new Catfish(),
                    new Pike(),
                    new Turtle()
                };
            case 4:
                return new List<Fish>
                {
                    new Bleak(),
                    new Perch(),
                    new Salmon(),
                    new Eel(),
                    new Clam()
                };
            case 5:
                return new List<Fish>
                {
                    new Roach(),
                    new Carp(),
                    new Crab(),
                    new Catfish(),
                    new GoldFish()
                };
            case 6:
                return new List<Fish>
                {
                    new Perch(),
                    new Carp(),
                    new Eel(),
                    new Catfish(),
                    new Octopus()
                };
        }

        return new List<Fish>()
        {
            new Bleak(),
            new Roach(),
            new Pike(),
            new Salmon(),
            new Seahorse()
        };
    }
    
    private void OnDrawGizmos()
    {
        Utils.DrawDebugBounds(GetBounds());
    }
}
