/*
 * Sets up a showcase farm. After the normal start, it upgrades key buildings, raises storage
 * capacity, fixes coins and gems, stocks products, starts animals and pets, and fills collectible
 * counts. Once the game has loaded, it starts production in buildings, fruit trees and fields,
 * repairs the tractor, bridge and train station, calls the train and unlocks every map object in
 * the shop. From Awake until OnDestroy it also listens for player updates and sets the player's
 * level to the farm level on each one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class DemoMode : AdditionalGameMode {
  /// <summary>
  /// Collectibles in this list are filled to their full target; every other collectible gets a
  /// random count below its target.
  /// </summary>
  private List<System.Type> fullUnlock = new List<System.Type>() {
    typeof(HenhouseLevel1Card),
    typeof(HenhouseLevel2Card),
    typeof(HenhouseLevel3Card),
    typeof(CowshedLevel1Card),
    typeof(CowshedLevel2Card),
    typeof(CowshedLevel3Card),
    typeof(WindmillLevel1Card),
    typeof(WindmillLevel2Card),
    typeof(WindmillLevel3Card),
    typeof(BakeryLevel1Card),
    typeof(BakeryLevel2Card),
    typeof(BakeryLevel3Card),
    typeof(WellLevel1Card),
    typeof(WellLevel2Card),
    typeof(WellLevel3Card),
    typeof(GrillLevel1Card),
    typeof(GrillLevel2Card),
    typeof(GrillLevel3Card),
    typeof(DairyLevel1Card),
    typeof(DairyLevel2Card),
    typeof(DairyLevel3Card),
    typeof(BeachGlasses),
    typeof(DealWithItGlasses),
    typeof(HipsterGlasses),
    typeof(MustacheGlasses),
    typeof(LennonGlasses),
    typeof(PinkGlasses),
    typeof(SteampunkGoggles),
    typeof(VRGlasses),
    typeof(SharkMask),
    typeof(BunnyEars),
    typeof(Cowboy),
    typeof(Cylinder),
    typeof(LumberjackCap),
    typeof(MafiosoHat),
    typeof(NYCap),
    typeof(PropellerCap),
    typeof(SombreroHat),
    typeof(WinterPinkCap),
    typeof(WitchHat),
    typeof(FootBall),
    typeof(WoolBall),
    typeof(BeachBall),
    typeof(Branch),
    typeof(Mascot),
    typeof(CoolShoe),
    typeof(MouseToy),
    typeof(Scooter),
    typeof(Skateboard),
    typeof(Slipper),
    typeof(Spring),
    typeof(Stick),
    typeof(ToiletPaper),
    typeof(CarToy)
  };

  protected override void Awake() {
    base.Awake();
    PlayerManager.onPlayerUpdated += OnPlayerUpdated;
  }

  public override int GetSceneNumber() {
    return 2;
  }

  protected override IEnumerator PostInitializeGameMode() {
    // The upgrades are awaited one after another: silo and barn to level 3, then home to level 10.
    yield return GameController.siloBuilding.UpgradeTo(3);
    yield return GameController.barnBuilding.UpgradeTo(3);
    yield return GameController.home.UpgradeTo(10);
    Storage.silo.IncreaseCapacityBy(300);
    Storage.barn.IncreaseCapacityBy(300);
    Storage.fishingStorage.IncreaseCapacityBy(300);
    GameController.store.coins = 124700;
    GameController.store.gems = 358;

    // Each product for the current farm level gets 1 to 4 units, because the integer Random.Range
    // excludes its maximum.
    var products = Product.GetProductsForLevel<Product>(GameController.farmLevel);

    foreach (var i in products) {
      i.Collect(Random.Range(1, 5));
    }

    // Only producing animals are passed on, and the casts in StartAnimalProduction depend on this.
    Utils.ForEach(GameController.animals
      .Where(a => a is ProducingAnimal), StartAnimalProduction);

    GameController.pets.ForEach(InitPet);

    // add collectibles
    Storage.GetProducts<CollectibleProduct>().ForEach(cp => {
      Storage.Add(cp.GetType(), GetCountForCollectible(cp));
    });
  }

  private int GetCountForCollectible(CollectibleProduct cp) {
    if(fullUnlock.Contains(cp.GetType()))
    {
      return cp.GetTarget();
    } else {
      // The integer range excludes the target, so these collectibles are never complete; a target
      // of 5 gives 0 to 4.
      return Random.Range(0, cp.GetTarget());
    }
  }

  protected override void OnGamePostLoad() {
    Debug.Log("Animals count: " + GameController.animals.Count);

    Debug.Log("QueuedProductionBuildings count: " + GameController.buildings.Where(a => a is Field).Count());
    // Each built queued production building starts its first recipe.
    Utils.ForEach(GameController.buildings.Where(a => a is QueuedProductionBuilding && a.currentLevel > 0), b => {
      Recipe r = ((QueuedProductionBuilding)b).GetRecipes().First();
      ((QueuedProductionBuilding)b).productionController.StartProduction(r);
    });

    Debug.Log("FruitTrees count: " + GameController.buildings.Where(a => a is Field).Count());
    Utils.ForEach(GameController.buildings.Where(a => a is FruitTree), tree => {
      var c = ((FruitTree)tree).productionController;
      c.StartProduction(c.currentRecipe);
    });

    Debug.Log("Fields count: " + GameController.buildings.Where(a => a is Field).Count());
    Utils.ForEach(GameController.buildings.Where(a => a is Field), b => {
      Field f = b as Field;
      if (f.defaultTypeIndex >= 0) {
        // A field with a default index starts that recipe and is rushed at once; an index below
        // zero leaves the field idle.
        f.productionController.StartProduction(f.GetRecipes().ElementAt(f.defaultTypeIndex));
        f.productionController.RushProduction(null);
      }
    });

    Building tractor = GameController.buildings.First(b => b is Tractor);
    tractor.Repair(true);
    // The tractor is moved next to the workshop, slightly above and in front of it, only once
    // GameController.tractor is set.
    RunWhen(() => {
      var toolShed = GameController.decorations.Find(d => d is Workshop);
      GameController.tractor.transform.position = toolShed.transform.position + Vector3.up * 0.4f + Vector3.forward * 0.3f;
    }, () => GameController.tractor != null);

    GameController.bridge.Repair(true);

    GameController.trainStation.Repair(true);
    GameController.trainStation.CallTrain();

    Shop.GetProducts<MapObject>().ForEach(si => si.Unlock());

    base.OnGamePostLoad();
  }

  void StartAnimalProduction(FarmAnimal a) {
    // randomly feed a little
    if (Utils.RandomBool()) {
      // Half the time, the animal eats its own food after a delay of 0, 1 or 2.
      Invoke(() => a.Eat((a as ProducingAnimal).GetFood() as Food), Random.Range(0, 3));
    }
    // randomly love a little
    a.OnLove(false, Random.Range(1, 6));
    (a as ProducingAnimal).GetFood().Collect();
  }

  void InitPet(Pet pet) {
    // Each pet need is set to a value between 0.3 and 0.7.
    pet.state.fun = Random.Range(0.3f, 0.7f);
    pet.state.health = Random.Range(0.3f, 0.7f);
    pet.state.fed = Random.Range(0.3f, 0.7f);
    pet.state.energy = Random.Range(0.3f, 0.7f);
  }

  void OnPlayerUpdated(Player player) {
    player.level = GameController.farmLevel;
  }

  protected override void OnDestroy() {
    base.OnDestroy();
    PlayerManager.onPlayerUpdated -= OnPlayerUpdated;
  }
}
