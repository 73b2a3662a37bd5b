/*
 * Builds a fresh list of reward generators for a chest type on each call, then uses it for a
 * per-category histogram; a separate method gives the gem price. GetRewardsForChest tests the type
 * against each known chest class in a fixed order and calls one private builder. Each builder
 * reads its ranges and chances from Params at that moment, so the returned list reflects the
 * current settings. GetContentHistogram tallies categories from that list. GetTreasureChestPrice
 * matches chest types on its own and does not use the generators.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Manages static settings for different treasure chests in game.
/// </summary>
public static class TreasureChestsManager {
  /// <summary>
  /// Get chest sample loot generator.
  /// </summary>
  public static List<ChestRewardGenerator> GetRewardsForChest(Type chestType) {
    // IsAssignableFrom is called on chestType, so a branch matches when chestType is the listed
    // class or a base type or interface of it; the first matching branch wins, and a type matching
    // none returns null.
    if (chestType.IsAssignableFrom(typeof(TreasureChestBronze))) {
      return GetBronzeChestContent();
    }

    if (chestType.IsAssignableFrom(typeof(TreasureChestSilver))) {
      return GetSilverChestContent();
    }

    if (chestType.IsAssignableFrom(typeof(TreasureChestGold))) {
      return GetGoldenChestContent();
    }

    if (chestType.IsAssignableFrom(typeof(TreasureChestPurple))) {
      return GetPurpleChestContent();
    }

    if (chestType.IsAssignableFrom(typeof(PetPatronChest))) {
      return GetPetPatronChestContent();
    }

    if (chestType.IsAssignableFrom(typeof(ChristmasGiftBox))) {
      return GetChristmasGiftBoxContent();
    }

    if (chestType.IsAssignableFrom(typeof(WaterTreasureGift))) {
      return GetWaterGiftBoxContent();
    }

    return null;
  }

  /// <summary>
  /// Coin bounds come from the bronze params; both item generators use a fixed range of 1 to 2.
  /// </summary>
  private static List<ChestRewardGenerator> GetBronzeChestContent() {
    List<ChestRewardGenerator> result = new List<ChestRewardGenerator>();
    result.Add(new ChestRewardGenerator(new Type[] {
      typeof(Coins)
    }, Params.GetGeneralGameParam<int>("TREASURE_CHEST_BRONZE_COINS_MIN"), Params.GetGeneralGameParam<int>("TREASURE_CHEST_BRONZE_COINS_MAX")));
    result.Add(new ChestRewardGenerator(new Type[] {
      typeof(Producable)
    }, 1, 2));
    result.Add(new ChestRewardGenerator(new Type[] {
      typeof(FarmTool)
    }, 1, 2));
    return result;
  }

  private static List<ChestRewardGenerator> GetSilverChestContent() {
    List<ChestRewardGenerator> result = new List<ChestRewardGenerator>();
    // Silver coins start at the bronze maximum, and gold and purple likewise start at the tier
    // below, so each tier's coin range begins where the previous one ends.
    result.Add(new ChestRewardGenerator(new Type[] {
      typeof(Coins)
    }, Params.GetGeneralGameParam<int>("TREASURE_CHEST_BRONZE_COINS_MAX"), Params.GetGeneralGameParam<int>("TREASURE_CHEST_SILVER_COINS_MAX")));
    result.Add(new ChestRewardGenerator(new Type[] {
      typeof(Producable), typeof(FishingTool)
    }, 1, 2));
    result.Add(new ChestRewardGenerator(new Type[] {
      typeof(FarmTool)
    }, 1, 2));
    result.Add(new ChestRewardGenerator(new Type[] {
      typeof(FarmTool)
    }, 1, 2));

    // All chests share the ITEM1, ITEM2 and ITEM3 chance params but pair them with the collectible
    // types in different orders; here Unique takes ITEM1, Common ITEM2 and Rare ITEM3.
    result.Add(new CardRewardGenerator(new List<Pair<Type, float>>() {
      new Pair<Type, float>(typeof(CollectibleUnique), Params.GetGeneralGameParam<float>("TREASURE_CHEST_ITEM1_CHANCE")),
      new Pair<Type, float>(typeof(CollectibleCommon), Params.GetGeneralGameParam<float>("TREASURE_CHEST_ITEM2_CHANCE")),
      new Pair<Type, float>(typeof(CollectibleRare), Params.GetGeneralGameParam<float>("TREASURE_CHEST_ITEM3_CHANCE"))
    }, 1, 2, null));
    return result;
  }

  private static List<ChestRewardGenerator> GetGoldenChestContent() {
    List<ChestRewardGenerator> result = new List<ChestRewardGenerator>();
    result.Add(new ChestRewardGenerator(new Type[] {
      typeof(Coins)
    }, Params.GetGeneralGameParam<int>("TREASURE_CHEST_SILVER_COINS_MAX"), Params.GetGeneralGameParam<int>("TREASURE_CHEST_GOLDEN_COINS_MAX")));
    // The gem range runs from one below the configured maximum up to it; a maximum of 5 gives
    // bounds 4 and 5.
    result.Add(new ChestRewardGenerator(new Type[] {
      typeof(Gems)
    }, Params.GetGeneralGameParam<int>("TREASURE_CHEST_GOLDEN_GEMS_MAX") - 1, Params.GetGeneralGameParam<int>("TREASURE_CHEST_GOLDEN_GEMS_MAX")));
    result.Add(new ChestRewardGenerator(new Type[] {
      typeof(Producable), typeof(FishingTool)
    }, 1, 2));
    result.Add(new ChestRewardGenerator(new Type[] {
      typeof(FarmTool)
    }, 1, 2));
    result.Add(new ChestRewardGenerator(new Type[] {
      typeof(FarmTool)
    }, 1, 2));

    // Only the first card generator here passes BuildingCollectible as its last argument; the
    // other two pass null. In gold, Unique, Rare and Common take ITEM1, ITEM2 and ITEM3.
    result.Add(new CardRewardGenerator(new List<Pair<Type, float>>() {
      new Pair<Type, float>(typeof(CollectibleUnique), Params.GetGeneralGameParam<float>("TREASURE_CHEST_ITEM1_CHANCE")),
      new Pair<Type, float>(typeof(CollectibleRare), Params.GetGeneralGameParam<float>("TREASURE_CHEST_ITEM2_CHANCE")),
      new Pair<Type, float>(typeof(CollectibleCommon), Params.GetGeneralGameParam<float>("TREASURE_CHEST_ITEM3_CHANCE"))
    }, 1, 2, typeof(BuildingCollectible)));
    result.Add(new CardRewardGenerator(new List<Pair<Type, float>>() {
      new Pair<Type, float>(typeof(CollectibleUnique), Params.GetGeneralGameParam<float>("TREASURE_CHEST_ITEM1_CHANCE")),
      new Pair<Type, float>(typeof(CollectibleRare), Params.GetGeneralGameParam<float>("TREASURE_CHEST_ITEM2_CHANCE")),
      new Pair<Type, float>(typeof(CollectibleCommon), Params.GetGeneralGameParam<float>("TREASURE_CHEST_ITEM3_CHANCE"))
    }, 1, 2, null));
    result.Add(new CardRewardGenerator(new List<Pair<Type, float>>() {
      new Pair<Type, float>(typeof(CollectibleUnique), Params.GetGeneralGameParam<float>("TREASURE_CHEST_ITEM1_CHANCE")),
      new Pair<Type, float>(typeof(CollectibleRare), Params.GetGeneralGameParam<float>("TREASURE_CHEST_ITEM2_CHANCE")),
      new Pair<Type, float>(typeof(CollectibleCommon), Params.GetGeneralGameParam<float>("TREASURE_CHEST_ITEM3_CHANCE"))
    }, 1, 2, null));
    return result;
  }

  private static List<ChestRewardGenerator> GetPurpleChestContent() {
    List<ChestRewardGenerator> result = new List<ChestRewardGenerator>();
    result.Add(new ChestRewardGenerator(new Type[] {
      typeof(Coins)
    }, Params.GetGeneralGameParam<int>("TREASURE_CHEST_GOLDEN_COINS_MAX"), Params.GetGeneralGameParam<int>("TREASURE_CHEST_PURPLE_COINS_MAX")));
    result.Add(new ChestRewardGenerator(new Type[] {
      typeof(Gems)
    }, Params.GetGeneralGameParam<int>("TREASURE_CHEST_PURPLE_GEMS_MAX") - 1, Params.GetGeneralGameParam<int>("TREASURE_CHEST_PURPLE_GEMS_MAX")));
    // Purple replaces the Producable option used by silver and gold with FarmTool, alongside
    // FishingTool.
    result.Add(new ChestRewardGenerator(new Type[] {
      typeof(FarmTool), typeof(FishingTool)
    }, 1, 2));
    result.Add(new ChestRewardGenerator(new Type[] {
      typeof(FarmTool)
    }, 1, 2));
    result.Add(new ChestRewardGenerator(new Type[] {
      typeof(FarmTool)
    }, 1, 2));
    // Purple has five card generators, the first with BuildingCollectible and the rest with null,
    // and pairs Common, Unique and Rare with ITEM1, ITEM2 and ITEM3.
    result.Add(new CardRewardGenerator(new List<Pair<Type, float>>() {
      new Pair<Type, float>(typeof(CollectibleCommon), Params.GetGeneralGameParam<float>("TREASURE_CHEST_ITEM1_CHANCE")),
      new Pair<Type, float>(typeof(CollectibleUnique), Params.GetGeneralGameParam<float>("TREASURE_CHEST_ITEM2_CHANCE")),
      new Pair<Type, float>(typeof(CollectibleRare), Params.GetGeneralGameParam<float>("TREASURE_CHEST_ITEM3_CHANCE"))
    }, 1, 2, typeof(BuildingCollectible)));
    result.Add(new CardRewardGenerator(new List<Pair<Type, float>>() {
      new Pair<Type, float>(typeof(CollectibleCommon), Params.GetGeneralGameParam<float>("TREASURE_CHEST_ITEM1_CHANCE")),
      new Pair<Type, float>(typeof(CollectibleUnique), Params.GetGeneralGameParam<float>("TREASURE_CHEST_ITEM2_CHANCE")),
      new Pair<Type, float>(typeof(CollectibleRare), Params.GetGeneralGameParam<float>("TREASURE_CHEST_ITEM3_CHANCE"))
    }, 1, 2, null));
    result.Add(new CardRewardGenerator(new List<Pair<Type, float>>() {
      new Pair<Type, float>(typeof(CollectibleCommon), Params.GetGeneralGameParam<float>("TREASURE_CHEST_ITEM1_CHANCE")),
      new Pair<Type, float>(typeof(CollectibleUnique), Params.GetGeneralGameParam<float>("TREASURE_CHEST_ITEM2_CHANCE")),
      new Pair<Type, float>(typeof(CollectibleRare), Params.GetGeneralGameParam<float>("TREASURE_CHEST_ITEM3_CHANCE"))
    }, 1, 2, null));
    result.Add(new CardRewardGenerator(new List<Pair<Type, float>>() {
      new Pair<Type, float>(typeof(CollectibleCommon), Params.GetGeneralGameParam<float>("TREASURE_CHEST_ITEM1_CHANCE")),
      new Pair<Type, float>(typeof(CollectibleUnique), Params.GetGeneralGameParam<float>("TREASURE_CHEST_ITEM2_CHANCE")),
      new Pair<Type, float>(typeof(CollectibleRare), Params.GetGeneralGameParam<float>("TREASURE_CHEST_ITEM3_CHANCE"))
    }, 1, 2, null));
    result.Add(new CardRewardGenerator(new List<Pair<Type, float>>() {
      new Pair<Type, float>(typeof(CollectibleCommon), Params.GetGeneralGameParam<float>("TREASURE_CHEST_ITEM1_CHANCE")),
      new Pair<Type, float>(typeof(CollectibleUnique), Params.GetGeneralGameParam<float>("TREASURE_CHEST_ITEM2_CHANCE")),
      new Pair<Type, float>(typeof(CollectibleRare), Params.GetGeneralGameParam<float>("TREASURE_CHEST_ITEM3_CHANCE"))
    }, 1, 2, null));
    return result;
  }

  private static List<ChestRewardGenerator> GetPetPatronChestContent() {
    List<ChestRewardGenerator> result = new List<ChestRewardGenerator>();
    // Each pet item has a predicate that is true only while storage holds none of that type. Stick
    // and MouseToy also require the first pet to be a Dog or a Cat respectively.
    result.Add(new PredefinedRewardGenerator(new ProductCount(typeof(BeachGlasses), 1), (pc) => Storage.GetCount(pc.type) == 0));
    result.Add(new PredefinedRewardGenerator(new ProductCount(typeof(CheckedCap), 1), (pc) => Storage.GetCount(pc.type) == 0));
    result.Add(new PredefinedRewardGenerator(new ProductCount(typeof(Stick), 1), (pc) => Storage.GetCount(pc.type) == 0 && GameController.pets[0] is Dog));
    result.Add(new PredefinedRewardGenerator(new ProductCount(typeof(MouseToy), 1), (pc) => Storage.GetCount(pc.type) == 0 && GameController.pets[0] is Cat));
    return result;
  }

  private static List<ChestRewardGenerator> GetChristmasGiftBoxContent() {
    List<ChestRewardGenerator> result = new List<ChestRewardGenerator>();
    // Reuses the purple gem maximum, so this box has the same gem range as the purple chest.
    result.Add(new ChestRewardGenerator(new Type[] {
      typeof(Gems)
    }, Params.GetGeneralGameParam<int>("TREASURE_CHEST_PURPLE_GEMS_MAX") - 1, Params.GetGeneralGameParam<int>("TREASURE_CHEST_PURPLE_GEMS_MAX")));
    return result;
  }

  private static List<ChestRewardGenerator> GetWaterGiftBoxContent() {
    List<ChestRewardGenerator> result = new List<ChestRewardGenerator>();
    // A fixed 5 Water with a null predicate, unlike the pet items, which each pass a condition.
    result.Add(new PredefinedRewardGenerator(new ProductCount(typeof(Water), 5), null));
    return result;
  }

  /// <summary>
  /// Get loot content histogram from item rarity point of view.
  /// </summary>
  public static Dictionary<Type, int[]> GetContentHistogram(Type chestType) {
    // Maps each category to a two-element array. Coins store the values GetCoinsValueForLevel
    // returns for the generator's min and max. Other categories start as [min, min], or [0, min]
    // for types assignable to CollectibleItem.
    Dictionary<Type, int[]> result = new Dictionary<Type, int[]>();
    List<ChestRewardGenerator> content = GetRewardsForChest(chestType);
    foreach (ChestRewardGenerator generator in content) {
      foreach (Type category in generator.categories) {
        if (!result.ContainsKey(category)) {
          // The test runs in the opposite direction from the chest lookup: the category must be
          // Coins or derive from it.
          if (typeof(Coins).IsAssignableFrom(category)) {
            result.Add(category, new int[] {
              ChestRewardGenerator.GetCoinsValueForLevel(generator.min),
              ChestRewardGenerator.GetCoinsValueForLevel(generator.max)
            });
          } else {
            result.Add(category, new int[]{ typeof(CollectibleItem).IsAssignableFrom(category) ? 0 : generator.min, generator.min });
          }
        } else {
          // Only the first generator of a category sets the first slot; each later one adds its
          // min to the second. In the gold chest, FarmTool appears in two generators with min 1,
          // so it ends as [1, 2].
          result[category][1] += generator.min;
        }
      }
    }
    return result;
  }

  /// <summary>
  /// Get chest price.
  /// </summary>
  public static ProductCount GetTreasureChestPrice(Type chestType) {
    // Here the listed chest class is the receiver, so the branch matches chestType itself or any
    // subclass of it.
    if (typeof(TreasureChestSilver).IsAssignableFrom(chestType)) {
      return new ProductCount(typeof(Gems), Params.GetGeneralGameParam<int>("IAP_CHEST_SILVER_PRICE"));
    }

    if (typeof(TreasureChestGold).IsAssignableFrom(chestType)) {
      return new ProductCount(typeof(Gems), Params.GetGeneralGameParam<int>("IAP_CHEST_GOLDEN_PRICE"));
    }

    if (typeof(TreasureChestPurple).IsAssignableFrom(chestType)) {
      return new ProductCount(typeof(Gems), Params.GetGeneralGameParam<int>("IAP_CHEST_PURPLE_PRICE"));
    }

    // Types matched by none of the branches above log a warning and fall back to 100 gems.
    Debug.LogWarning("Unrecognized chest type: " + chestType);
    return new ProductCount(typeof(Gems), 100);
  }
}
