/*
 * Forwards gameplay, purchase and resource events to GameAnalytics and Firebase Analytics. When
 * the game initializes, it checks Firebase dependencies once into a static flag and registers one
 * handler per game event type. Each handler pulls data from the event object or GameController and
 * calls LogDesign, LogIAP or LogResourceGet. These build a GameAnalytics event and a Firebase
 * event with lowercased parameter keys, but skip Firebase output, and in LogDesign's pair form all
 * output, while the flag is false. OnDestroy removes the handlers by event type.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GameAnalyticsSDK;
using Firebase;
using Firebase.Analytics;
using UnityEngine.Purchasing;


public class MyGameAnalytics : LazyMonoBehaviour {
    /// <summary>
    /// Static, so the static logging methods can read it and every instance shares it. It stays
    /// false until OnGameInitialized runs, and while false the pair form of LogDesign and
    /// LogResource return without sending anything, including LogDesign's GameAnalytics design
    /// event.
    /// </summary>
    private static bool _isFirebaseAvailable;

    /// <summary>
    /// Member names become Firebase parameter keys through ToString().ToLowerInvariant(), so
    /// FARMLEVEL is sent as "farmlevel". Renaming a member changes the key the backend receives.
    /// </summary>
    public enum ParameterType {
        ID,
        LEVEL,
        FARMLEVEL,
        TYPE,
        QUEST,
        SOURCE,
        COUNT,
        TYPECOUNT,
        TYPELEVEL
    }

    /// <summary>
    /// The constant names differ from the strings they hold: IAP_OFFER_SHOWN holds
    /// "IAP_OFFER_SHOW", and the logged value is what reaches the backend.
    /// </summary>
    public const string IAP_OFFER_SHOWN = "IAP_OFFER_SHOW";
    public const string IAP_OFFER_OPENED = "IAP_OFFER_OPEN";
    public const string IAP_OFFER_BUY_START = "IAP_OFFER_START";
    public const string IAP_OFFER_BUY_FINISH = "IAP_OFFER_FINISH";
    public const string IAP_OFFER_BUY_CANCEL = "IAP_OFFER_CANCEL";

    /// <summary>
    /// A member's ToString() is sent as the Firebase "way" parameter and as the GameAnalytics item
    /// type. It is also used as the itemId in the overloads that take no itemId.
    /// </summary>
    public enum RESOURCE_FLOW_WAY {
        IAP,
        BirdTreasure,
        TreasureChest,
        RoadsideShop,
        Casino,
        Cinema,
        Jackpot,
        ProductionOrConstruction,
        Quest,
        Truck,
        Tractor,
        Train,
        Achievement,
        Building,
        Decoration,
        BuildingUpgrade,
        PetFeed,
        Rushing,
        ProductOrResource,
        ExchangeForChestOrCoins,
        PromoGuy,
        DaylightExtend
    }

    protected override void OnGameInitialized() {
        base.OnGameInitialized();
        // CheckDependencies returns synchronously, so the flag is set before any handler below can
        // fire.
        Firebase.DependencyStatus dependencyStatus = Firebase.FirebaseApp.CheckDependencies();
        _isFirebaseAvailable = dependencyStatus == Firebase.DependencyStatus.Available;
        if (!_isFirebaseAvailable) {
            Debug.LogErrorFormat("Firebase Analytics not available! Reason: {0}", dependencyStatus);
        }
        // The login event is sent only once per initialization and only when Firebase is usable.
        if (_isFirebaseAvailable)
        {
            FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventLogin);
        }
        // The level is read from GameController when the event fires, not taken from the event
        // object.
        Events.Register(e => LogDesign(GameEvent.Type.FARM_LEVEL, 
                                       new Pair<MyGameAnalytics.ParameterType, string>(MyGameAnalytics.ParameterType.LEVEL, GameController.farmLevel.ToString()),
                                       null),
                        GameEvent.Type.FARM_LEVEL);
        // The TYPELEVEL value joins the building's full type name with the farm level, not the
        // building's own level. Farm level 3 gives "<TypeName>: 3".
        Events.Register(e => LogDesign("BUILDING_REPAIRED",
                                       new Pair<MyGameAnalytics.ParameterType, string>(MyGameAnalytics.ParameterType.TYPELEVEL, string.Format("{0}: {1}", e.GetObject().GetType().ToString(), GameController.farmLevel.ToString())),
                                       null),
                        GameEvent.Type.REPAIR_BUILDING);
        Events.Register(e => LogDesign(GameEvent.Type.BUILDING_CONSTRUCTION_STARTED,
                                       new Pair<MyGameAnalytics.ParameterType, string>(MyGameAnalytics.ParameterType.TYPELEVEL, string.Format("{0}: {1}", e.GetObject().GetType().ToString(), GameController.farmLevel.ToString())),
                                       null),
                        GameEvent.Type.BUILDING_CONSTRUCTION_STARTED);
        Events.Register(e => LogDesign(GameEvent.Type.PET_CHOSEN,
                                       new Pair<MyGameAnalytics.ParameterType, string>(MyGameAnalytics.ParameterType.TYPE, e.GetObject().ToString()),
                                       null),
                        GameEvent.Type.PET_CHOSEN);
        // Unlike the repair and construction handlers, this uses the building's own currentLevel.
        // The event object must be a Building, or the GetType call fails.
        Events.Register(e => { Building building = e.GetObject<Building>(); LogDesign(GameEvent.Type.BUILDING_LEVEL_UP.ToString(),
                                       new Pair<MyGameAnalytics.ParameterType, string>(MyGameAnalytics.ParameterType.LEVEL, string.Format("{0}: {1}", building.GetType().ToString(), building.currentLevel.ToString())),
                                       null); },
                        GameEvent.Type.BUILDING_LEVEL_UP);
        Events.Register(e =>
                        {
                            UnityEngine.Purchasing.Product product = e.GetObject<UnityEngine.Purchasing.Product>();
                            string itemType;
                            // The four listed pack ids are reported as item type "Multiple", and
                            // every other product id as "Gems".
                            switch(product.definition.id)
                            {
                                case StoreInventory.welcomePack:
                                case StoreInventory.cardsPack:
                                case StoreInventory.coinsPack:
                                case StoreInventory.fishingPack:
                                    itemType = "Multiple";
                                    break;
                                default:
                                    itemType = "Gems";
                                    break;
                            }
                            // The price is converted to minor units by multiplying by 100 and
                            // truncating toward zero. A localized price of 4.99 becomes 499, and
                            // 0.999 would become 99.
                            int price = (int)(product.metadata.localizedPrice * 100);
                            LogIAP(product.metadata.isoCurrencyCode,
                                     price,
                                     itemType,
                                     product.definition.id,
                                     product.receipt);
                        },
                        GameEvent.Type.IAP_PURCHASED);
        Events.Register(e => LogDesign(GameEvent.Type.LAND_EXPANDED.ToString()), GameEvent.Type.LAND_EXPANDED);
        // The chest's type name has "Treasure" removed before being sent as TYPE.
        Events.Register(e => LogDesign(GameEvent.Type.TREASURE_CHEST_SPAWNED,
            new Pair<ParameterType, string>(ParameterType.TYPE, GetTreasureChestShortName(e.GetObject().GetType()))),
            GameEvent.Type.TREASURE_CHEST_SPAWNED);
        Events.Register(e => LogDesign(GameEvent.Type.TRAIN_CARGO_COMPLETED.ToString()), GameEvent.Type.TRAIN_CARGO_COMPLETED);
        Events.Register(e => LogDesign(GameEvent.Type.TRACTOR_ORDER_STARTED.ToString()), GameEvent.Type.TRACTOR_ORDER_STARTED);
        Events.Register(e => LogDesign(GameEvent.Type.TRACTOR_ORDER_COMPLETED.ToString()), GameEvent.Type.TRACTOR_ORDER_COMPLETED);
        Events.Register(e => LogDesign(GameEvent.Type.TRUCK_ORDER_COMPLETED.ToString()), GameEvent.Type.TRUCK_ORDER_COMPLETED);
        Events.Register(e =>
        {
            // Only the first task is inspected, so every finished quest must have at least one
            // task. Any "ITEM_SOLD" substring is removed from its action name, so an action named
            // exactly ITEM_SOLD is sent as an empty string.
            Quest quest = e.GetObject<Quest>();
            LogDesign(GameEvent.Type.QUEST_FINISHED,
                      new Pair<ParameterType, string>(ParameterType.QUEST, quest.tasks[0].action.ToString().Replace("ITEM_SOLD", string.Empty)));
            if (quest.isTutorial)
            {
                // A tutorial quest counts as the tutorial's end only when its first task is
                // PET_PLAY_FINISHED or WEARABLE_PUT_ON. The call passes no value, so LogDesign
                // attaches the current farm level instead.
                if (quest.tasks[0].action == GameEvent.Type.PET_PLAY_FINISHED || quest.tasks[0].action == GameEvent.Type.WEARABLE_PUT_ON)
                {
                    LogDesign("TUTORIAL_COMPLETED");
                }
            }
            if (quest.isPrioritized)
            {
                // Only group ids above zero are logged. Each id is turned into a label by
                // MapQuestIdToName.
                int questGroupId = GameController.dailyQuests.GetPrioritizedQuestId(quest);
                if (questGroupId > 0)
                {
                    LogDesign("TUTORIAL_STEP",
                      new Pair<ParameterType, string>(ParameterType.QUEST, MapQuestIdToName(questGroupId)));
                }
            }
        },
            GameEvent.Type.QUEST_FINISHED);
        Events.Register(e => LogDesign(GameEvent.Type.POO_COLLECTED.ToString()), GameEvent.Type.POO_COLLECTED);
        Events.Register(e => LogDesign(GameEvent.Type.PERSONAL_GOAL_REACHED,
            new Pair<ParameterType, string>(ParameterType.TYPE, e.GetObject<PersonalGoal>().chestType.ToString())),
            GameEvent.Type.PERSONAL_GOAL_REACHED);
        Events.Register(e => LogDesign(GameEvent.Type.OBSTACLE_REMOVED.ToString()), GameEvent.Type.OBSTACLE_REMOVED);
        Events.Register(e => LogDesign(GameEvent.Type.LOVE_COLLECTED.ToString()), GameEvent.Type.LOVE_COLLECTED);
        Events.Register(e => LogDesign(GameEvent.Type.LOVE_COMPLETED,
            new Pair<ParameterType, string>(ParameterType.TYPE, GetTreasureChestShortName(e.GetObject<Type>()))),
            GameEvent.Type.LOVE_COMPLETED);
        Events.Register(e => LogDesign(GameEvent.Type.PET_PLAY,
            new Pair<ParameterType, string>(ParameterType.TYPE, e.GetObject().GetType().ToString())),
            GameEvent.Type.PET_PLAY);
        Events.Register(e => LogDesign(GameEvent.Type.WEARABLE_PUT_ON,
            new Pair<ParameterType, string>(ParameterType.TYPE, e.GetObject().GetType().ToString())),
            GameEvent.Type.WEARABLE_PUT_ON);
        Events.Register(e =>
        {
            ProductCount pc = e.GetObject<ProductCount>();
			// The event fires for all products, but only types assignable to CollectibleProduct
			// are logged. Others are dropped silently.
			if (typeof(CollectibleProduct).IsAssignableFrom(pc.type))
			{
			    LogDesign("COLLECTIBLE_COLLECTED",
			          new Pair<ParameterType, string>(ParameterType.TYPE, pc.type.ToString()));
			}
        },
            GameEvent.Type.PRODUCT_COLLECTED);
        Events.Register(e =>
        {
            CollectibleProduct item = e.GetObject<CollectibleProduct>();
        },
            GameEvent.Type.COLLECTIBLE_ITEM_UNLOCKED);
        Events.Register(e => LogDesign(GameEvent.Type.SPIN_FORTUNE_WHEEL.ToString()), GameEvent.Type.SPIN_FORTUNE_WHEEL);
        // One handler serves both WATCH_MOVIE and AD_WATCHED. The event object must be a Type,
        // whose name becomes the SOURCE parameter.
        Events.Register(e => LogDesign("AD_WATCHED",
           new Pair<ParameterType, string>(ParameterType.SOURCE, e.GetObject<Type>().ToString())),
            GameEvent.Type.WATCH_MOVIE, GameEvent.Type.AD_WATCHED);
        Events.Register(e => LogDesign(GameEvent.Type.MEDAL_GIVEN, new Pair<ParameterType, string>(ParameterType.TYPE, e.GetObject().ToString())), GameEvent.Type.MEDAL_GIVEN);
        Events.Register(e => LogDesign(GameEvent.Type.PLAYER_LIKE_CLAIMED, new Pair<ParameterType, string>(ParameterType.FARMLEVEL, GameController.farmLevel.ToString())), GameEvent.Type.PLAYER_LIKE_CLAIMED);
        Events.Register(e =>
        {
            Achievement achievement = e.GetObject<Achievement>();
            // Only the first reward item is logged, with the achievement id as itemId. A reward
            // with no items throws here.
            LogResourceGet(achievement.reward.items[0], RESOURCE_FLOW_WAY.Achievement, achievement.id);
        },
            GameEvent.Type.ACHIEVEMENT_REWARDED);
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        // Handlers are removed by event type. A type registered in OnGameInitialized must appear
        // in this list for its handler to be removed when the component is destroyed.
        Events.UnregisterAll(GameEvent.Type.FARM_LEVEL,
                             GameEvent.Type.REPAIR_BUILDING,
                             GameEvent.Type.PET_CHOSEN,
                             GameEvent.Type.BUILDING_LEVEL_UP,
                             GameEvent.Type.IAP_PURCHASED,
                             GameEvent.Type.LAND_EXPANDED,
                             GameEvent.Type.TREASURE_CHEST_SPAWNED,
                             GameEvent.Type.TRAIN_CARGO_COMPLETED,
                             GameEvent.Type.TRACTOR_ORDER_STARTED,
                             GameEvent.Type.TRACTOR_ORDER_COMPLETED,
                             GameEvent.Type.TRUCK_ORDER_COMPLETED,
                             GameEvent.Type.QUEST_FINISHED,
                             GameEvent.Type.POO_COLLECTED,
                             GameEvent.Type.PERSONAL_GOAL_REACHED,
                             GameEvent.Type.OBSTACLE_REMOVED,
                             GameEvent.Type.LOVE_COLLECTED,
                             GameEvent.Type.LOVE_COMPLETED,
                             GameEvent.Type.PET_PLAY,
                             GameEvent.Type.WEARABLE_PUT_ON,
                             GameEvent.Type.PRODUCT_COLLECTED,
                             GameEvent.Type.COLLECTIBLE_ITEM_UNLOCKED,
                             GameEvent.Type.SPIN_FORTUNE_WHEEL,
                             GameEvent.Type.WATCH_MOVIE,
                             GameEvent.Type.PET_SELECTION_RUSHED,
                             GameEvent.Type.MEDAL_GIVEN,
                             GameEvent.Type.PLAYER_LIKE_CLAIMED,
                             GameEvent.Type.ACHIEVEMENT_REWARDED,
                             GameEvent.Type.BUILDING_CONSTRUCTION_STARTED
                             );
    }

    /// <summary>
    /// On Google Play the receipt is parsed for its inner JSON and signature, which are passed to
    /// GameAnalytics. Other stores get the plain business event. The Firebase side is logged
    /// afterwards in both branches, with an empty receipt.
    /// </summary>
    public static void LogIAP(string currency, int amount, string itemType, string itemId, string receipt) {
        // https://support.google.com/googleplay/android-developer/answer/9014104#stub
        if (StandardPurchasingModule.Instance().appStore == AppStore.GooglePlay)
        {
            Pair<string, string> receiptDetails = ParseGooglePlayReceipt(receipt);
            GameAnalytics.NewBusinessEventGooglePlay(currency, amount, itemType, itemId, "cartType", receiptDetails.value1, receiptDetails.value2);
        }
        else
        {
            GameAnalytics.NewBusinessEvent(currency, amount, itemType, itemId, "cartType");
        }
        LogFirebaseIAP(currency, amount, itemType, itemId, "");
    }

    private static void LogFirebaseIAP(string currency, int amount, string itemType, string itemId, string receipt)
    {
        // Firebase receives only the product id as "type" and the item type as "source". Currency
        // and amount are not forwarded. IAP_PURCHASED with "Gems" yields the design event
        // "IAP_PURCHASED:<itemId>:Gems".
        LogDesign(GameEvent.Type.IAP_PURCHASED, new Pair<ParameterType, string>(ParameterType.TYPE, itemId), new Pair<ParameterType, string>(ParameterType.SOURCE, itemType));
    }

    private static Pair<string, string> ParseGooglePlayReceipt(string receipt)
    {
        // https://stackoverflow.com/questions/54094784/unable-to-verify-and-validate-google-play-receipts-in-iap-unity-5-5
        var receiptDict = MiniJson.JsonDecode(receipt) as Dictionary<string, object>;
        // The outer receipt is JSON whose "Payload" field is itself a JSON string, so it is
        // decoded twice before reading "json" and "signature". A receipt of another shape throws
        // here, because the casts and key lookups are unchecked.
        string payload = (string)receiptDict["Payload"];
        var dict = MiniJson.JsonDecode(payload) as Dictionary<string, object>;
        return new Pair<string, string>((string)dict["json"], (string)dict["signature"]);
    }

    /// <summary>
    /// With a value, the value is sent as TYPE and as the progression event's second field. Without
    /// one, the current farm level fills both. The progression event is sent even when Firebase is
    /// unavailable, but the design event is not, because the pair form returns early.
    /// </summary>
    public static void LogDesign(string eventName, string value = null)
    {
        if (value != null) {
            LogDesign(eventName, new Pair<ParameterType, string> (ParameterType.TYPE, value), null);
            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, eventName, value);
        } else {
            LogDesign(eventName, new Pair<ParameterType, string> (ParameterType.FARMLEVEL, GameController.farmLevel.ToString()), null);
            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, eventName,
                GameController.farmLevel.ToString());
        }
    }

	/// <summary>
	/// Converts the enum to its name so both overload families produce the same event string.
	/// </summary>
	public static void LogDesign(GameEvent.Type eventName, Pair<ParameterType, string> param1, Pair<ParameterType, string> param2 = null) {
        LogDesign(eventName.ToString(), param1, param2);
	}

	public static void LogDesign(string eventName, Pair<ParameterType, string> param1, Pair<ParameterType, string> param2 = null) {
        if (!_isFirebaseAvailable) {
            return;
        }
        Parameter[] ps;
        // The second parameter is dropped when it is null or its value is empty. The GameAnalytics
        // design id then has only one field after the event name, for example "FARM_LEVEL:7" for
        // farm level 7.
        if (param2 == null || param2.value2.IsEmpty()) {
            ps = new Parameter[] {
				new Parameter(param1.value1.ToString().ToLowerInvariant(), param1.value2),
            };
            GameAnalytics.NewDesignEvent(string.Format("{0}:{1}", eventName, param1.value2));
        } else {
            ps = new Parameter[] {
				new Parameter(param1.value1.ToString().ToLowerInvariant(), param1.value2),
				new Parameter(param2.value1.ToString().ToLowerInvariant(), param2.value2)
            };
            GameAnalytics.NewDesignEvent(string.Format("{0}:{1}:{2}", eventName, param1.value2, param2.value2));
        }
	    // The Firebase event name is the raw eventName. Only the parameter keys are lowercased.
	    FirebaseAnalytics.LogEvent(eventName, ps);
	}

    public static void LogResourceGet(Reward reward, RESOURCE_FLOW_WAY way) {
        // Uses the way's name as the itemId, so GameAnalytics gets the same string for item type
        // and item id.
        LogResourceGet(reward, way, way.ToString());
    }
    
    public static void LogResourceGet(ProductCount pc, RESOURCE_FLOW_WAY way) {
        LogResourceGet(pc, way, way.ToString());
    }

    public static void LogResourceGet(ProductCount pc, RESOURCE_FLOW_WAY way, string itemId)
    {
        Type type = pc.type;
        // Any FarmTool subclass is folded into FarmTool for the Firebase event name. GameAnalytics
        // still receives the concrete pc.type name.
        if (typeof(FarmTool).IsAssignableFrom(type)) {
            type = typeof(FarmTool);
        }
        LogResource("GET", way, type, pc.count, itemId);
        GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, pc.type.ToString(), pc.count, way.ToString(), itemId);
    }

    public static void LogResourceGet(Reward reward, RESOURCE_FLOW_WAY way, string itemId)
    {
        Type type;
        // Logs each reward item separately with the same way and itemId. A reward with no items
        // logs nothing.
        foreach (var pc in reward.items)
        {
            type = pc.type;
            if (typeof(FarmTool).IsAssignableFrom(type))
            {
                type = typeof(FarmTool);
            }
            LogResource("GET", way, type, pc.count, itemId);
            GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, pc.type.ToString(), pc.count, way.ToString(), itemId);
        }
    }

    public static void LogResourceSpend(ProductCount pc, RESOURCE_FLOW_WAY way)
    {
        LogResourceSpend(pc, way, way.ToString());
    }

    public static void LogResourceSpend(ProductCount pc, RESOURCE_FLOW_WAY way, string itemId) { 
        // Unlike the get path, FarmTool subclasses are not folded here, so spends are named by the
        // concrete type.
        LogResource("SPEND", way, pc.type, pc.count, itemId);
        GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, pc.type.ToString(), pc.count, way.ToString(), itemId);
    }

    private static void LogResource(string getOrSpend, RESOURCE_FLOW_WAY way, Type type, int count, string itemId) {
        if (!_isFirebaseAvailable) {
            return;
        }
        // The "type" parameter carries itemId, not the resource type, which is already part of the
        // event name. The count is widened to long for the Firebase Parameter.
        Firebase.Analytics.Parameter[] ps = new [] {
            new Parameter("way", way.ToString()),
            new Parameter("count", (long)count),
            new Parameter("type", itemId)
        };
        // The event name is built as "GET_RESOURCE_" or "SPEND_RESOURCE_" followed by the type's
        // ToString(), so namespaced types include their namespace.
        FirebaseAnalytics.LogEvent(string.Format("{0}_RESOURCE_{1}", getOrSpend, type), ps);
    }

    private string GetTreasureChestShortName(Type chestType)
    {
        // Removes every occurrence of "Treasure" from the full type name, not just a prefix or
        // suffix.
        return chestType.ToString().Replace("Treasure", string.Empty);
    }

    private string MapQuestIdToName(int groupId)
    {
        // Maps prioritized quest group ids to fixed report labels. Ids without a case, such as 26
        // or 33, return "UnrecognisedID: " followed by the number, for example "UnrecognisedID:
        // 26".
        switch(groupId)
        {
            case 1:
                return "1_T_Repair_buildings";
            case 2:
                return "2_T_Place_fields";
            case 3:
                return "3_T_Build_windmill";
            case 4:
                return "4_T_Build_henhouse";
            case 5:
                return "5_T_Eggs_truck_order";
            case 6:
                return "6_T_Farm_renamed";
            case 7:
                return "7_B_Truck_orders";
            case 8:
                return "8_P_Pet_chosen";
            case 9:
                return "9_P_Pet_products";
            case 10:
                return "10_P_Pet_feed_heal";
            case 11:
                return "11_P_Pet_chest";
            case 12:
                return "12_P_Pet_wearables";
            case 13:
                return "13_H_Obstacles_removed";
            case 14:
                return "14_H_Decorations";
            case 15:
                return "15_B_Casino_Cinema";
            case 16:
                return "16_F_Apple_tree";
            case 17:
                return "17_F_Tree_watered";
            case 18:
                return "18_Bridge";
            case 19:
                return "19_WaterMill";
            case 20:
                return "20_TrainStation";
            case 21:
                return "21_Tractor";
            case 22:
                return "22_B_Shop";
            case 23:
                return "23_F_Fields_crops";
            case 24:
                return "24_F_Chickens";
            case 25:
                return "25_F_Cows";
            case 27:
                return "27_P_Love_collected";
            case 28:
                return "28_B_Bird_treasures";
            case 29:
                return "29_B_Truck_orders_2";
            case 30:
                return "30_F_Dairy";
            case 31:
                return "31_F_Boat";
            case 32:
                return "32_F_Fish_caught";
            default:
                return "UnrecognisedID: " + groupId;
        }
    }
}
