/*
 * Builds the string paths that name prefab assets, all rooted at "Prefabs/". Most paths are fixed
 * fields. The methods compose paths from a type's short Name, a family folder, and "Stage",
 * "Construction" or "Level" suffixes. Every building path goes through the two-string
 * GetBuildingName, which yields "Prefabs/Buildings/{family}/{name}". The family comes either from
 * the caller, from Building.GetFamily(), or from a private Type-to-family dictionary that falls
 * back to the type's own name. Apart from GetWearable, which hands its path to ObjectPool with a
 * callback, each member only returns a string. No call order is required, and the only shared
 * state is that dictionary, which is only read here.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Resources;

/// <summary>
/// A static class, so it has no instances. The fields are static readonly, not const: they are set
/// once when the type initializes and cannot be reassigned afterwards. Because they are not
/// compile-time constants, they cannot be used as case labels or attribute arguments. Nothing here
/// checks that an asset exists at any path; a wrong string only surfaces when whatever consumes it
/// tries to use it.
/// </summary>
public static class Prefabs {

    /// <summary>
    /// Each value is the complete path a caller passes on, with no file extension. Moving or
    /// renaming an asset means editing its string here, and every use of the field follows
    /// automatically.
    /// </summary>
    public static readonly string UI_NOTIFICATION_PANEL = "Prefabs/UI/Notifications/NotificationPanel";
    public static readonly string UI_ACHIEVEMENT_UNLOCKED_VIEW = "Prefabs/UI/Notifications/AchievementUnlockedView";
    /// <summary>
    /// The field name and the last path segment differ here (a competition-reward field pointing at
    /// GlobalEventRewardView). A text search for one will not turn up the other.
    /// </summary>
    public static readonly string UI_COMPETITION_REWARD_VIEW = "Prefabs/UI/Events/GlobalEventRewardView";
    public static readonly string UI_GLOBAL_EVENT_STARTED_VIEW = "Prefabs/UI/Events/GlobalEventStartedView";
    public static readonly string UI_MEDAL_RECEIVED_VIEW = "Prefabs/UI/Events/MedalReceivedView";
	/// <summary>
	/// This path is not the same as UI_FARM_LEVEL_TRESHOLD further down, which points into
	/// UnlockedItems. The two similar names refer to two different assets and are not
	/// interchangeable.
	/// </summary>
	public static readonly string UI_FARM_LEVEL_TRESHOLD_VIEW = "Prefabs/UI/Notifications/LevelTresholdView";

	public static readonly string DROP_DUST = "Prefabs/DropDust";
	public static readonly string RAIN_CLOUD = "Prefabs/Objects/Cloud";
	public static readonly string WATERING_CAN = "Prefabs/Objects/WateringCan";
	public static readonly string SLOT = "Prefabs/Slot";
	public static readonly string SECTOR_FRAME = "Prefabs/SectorFrame";
	public static readonly string BRIDGE = "Prefabs/Bridge";
	
	public static readonly string POO = "Prefabs/Objects/Poo";

	public static readonly string MAP_OBJECT_DROP_HELPER = "Prefabs/Objects/MapObjectDropHelper";

	// Animals
	public static readonly string ANIMAL_CHICKEN = "Prefabs/Animals/Chicken";
	/// <summary>
	/// The fixed animal paths have the same shape GetAnimalName produces. For example,
	/// GetAnimalName("Cow") returns exactly the string held in ANIMAL_COW. If the Animals folder
	/// moves, both these fields and that method must change together.
	/// </summary>
	public static readonly string ANIMAL_COW = "Prefabs/Animals/Cow";
	public static readonly string ANIMAL_BIRD = "Prefabs/Animals/Bird";
	public static readonly string ANIMAL_AD_BIRD = "Prefabs/Animals/AdBird";
	public static readonly string ANIMAL_BUILDING_BIRD = "Prefabs/Animals/BuildingBird";
	public static readonly string ANIMAL_FROG = "Prefabs/Animals/Frog";

	// Objects
	public static readonly string OBJECT_ABANDONED_BUILDING = "Prefabs/Buildings/AbandonedBuilding";

	public static readonly string OBJECT_COINS = "Prefabs/Objects/Coins";
	public static readonly string OBJECT_GEMS = "Prefabs/Objects/Gems";
	public static readonly string OBJECT_WILD_ANIMAL_TREASURE = "Prefabs/Objects/WildAnimalTreasure";
	public static readonly string OBJECT_EXCLAMATION_MARK = "Prefabs/Objects/ExclamationMark";
	public static readonly string OBJECT_INFECT_SIGN = "Prefabs/Objects/InfectSign";

	/// <summary>
	/// Despite the OBJECT_ prefix, the toy paths live under Prefabs/Animals/Toys. The prefix of a
	/// field says nothing reliable about which folder its path points into.
	/// </summary>
	public static readonly string OBJECT_STICK = "Prefabs/Animals/Toys/Stick";
	public static readonly string OBJECT_MOUSE = "Prefabs/Animals/Toys/Mouse";
	public static readonly string OBJECT_FOOT_BALL = "Prefabs/Animals/Toys/FootBall";
	public static readonly string OBJECT_WOOL_BALL = "Prefabs/Animals/Toys/WoolBall";
	
	public static readonly string OBJECT_BUCKET_FULL = "Prefabs/Objects/BucketFull";
	public static readonly string OBJECT_BUCKET_EMPTY = "Prefabs/Objects/BucketEmpty";
	public static readonly string OBJECT_WATER_BUCKET = "Prefabs/Objects/WaterBucket";

	public static readonly string FOCUS_QUAD = "Prefabs/FocusQuad";

	/// <summary>
	/// Each throwable object and its explosion effect are separate paths in different folders.
	/// Changing one does not move the other.
	/// </summary>
	public static readonly string OBJECT_DYNAMITE = "Prefabs/Objects/Dynamite";
	public static readonly string OBJECT_TNTBARREL = "Prefabs/Objects/TNTBarrel";
	public static readonly string EXPLOSION_DYNAMITE = "Prefabs/ExplosionDynamite";
	public static readonly string EXPLOSION_TNT = "Prefabs/ExplosionTNT";
	public static readonly string OBJECT_STONE1 = "Prefabs/Environment/Stone1";

	public static readonly string OBJECT_SAW = "Prefabs/Objects/Saw";
	public static readonly string OBJECT_HATCHET = "Prefabs/Objects/Hatchet";

	public static readonly string OBJECT_PET_SELECTION_BOX = "Prefabs/Objects/PetSelectionBox";

	public static readonly string OBJECT_BIRD_TREASURE_OPEN = "Prefabs/Objects/CasketOpened";

	public static readonly string OBJECT_DAILY_QUEST_VISITOR = "Prefabs/FarmVisitors/Visitor";
	/// <summary>
	/// Another OBJECT_ field whose path sits under Prefabs/UI, so folder and prefix disagree here
	/// too.
	/// </summary>
	public static readonly string OBJECT_SLEEPING_PET_ANIMATION = "Prefabs/UI/SleepingPetAnimator";
	public static readonly string OBJECT_LEVEL_UP_ARROW = "Prefabs/Objects/LevelUpArrow";
    public static readonly string OBJECT_LONG_CLICK_ARROW = "Prefabs/UI/ObjectLongClickArrow";

	/// <summary>
	/// Plain concatenation onto "Prefabs/Animals/", with no check on the argument. A null type
	/// concatenates as empty and yields "Prefabs/Animals/". A value containing a slash, such as
	/// "Toys/Stick", reaches a subfolder and returns the same string as OBJECT_STICK.
	/// </summary>
	public static string GetAnimalName(string type) {
        return "Prefabs/Animals/" + type;
    }

    // Shadows
    public static readonly string SHADOW_SQUARE = "Prefabs/Scene/SquareShadow";
    /// <summary>
    /// All shadow paths sit in Prefabs/Scene, the same folder GetObstacle builds into. An obstacle
    /// type whose Name matched a shadow file, e.g. "TreeShadow", would get the same path as
    /// SHADOW_TREE.
    /// </summary>
    public static readonly string SHADOW_SQUARE_FLAT = "Prefabs/Scene/SquareFlatShadow";
    public static readonly string SHADOW_SQUARE_FLAT_SMALL = "Prefabs/Scene/SquareFlatShadowSmall";
    public static readonly string SHADOW_SQUARE_FLAT_BIG = "Prefabs/Scene/SquareFlatShadowBig";
    public static readonly string SHADOW_ROUNDED = "Prefabs/Scene/RoundedShadow";
    public static readonly string SHADOW_ROUNDED_SMALL = "Prefabs/Scene/RoundedShadowSmall";
    public static readonly string SHADOW_ROUNDED_FLAT = "Prefabs/Scene/RoundedFlatShadow";
    public static readonly string SHADOW_ROUNDED_FLAT_SMALL = "Prefabs/Scene/RoundedFlatShadowSmall";
    public static readonly string SHADOW_TREE = "Prefabs/Scene/TreeShadow";

    // Buildings
	public static string GetBuildingName(Type type) {
        // Resolves the family folder through GetBuildingFamily, then uses the type's short Name as
        // the file. With no dictionary entry, a type named Bakery gives family "Bakery" and the
        // result "Prefabs/Buildings/Bakery/Bakery". A null type throws inside the dictionary
        // lookup before Name is read.
        return GetBuildingName(GetBuildingFamily(type), type.Name);
	}

	/// <summary>
	/// Every building-related helper in this class ends here, so changing this format changes every
	/// building, stage, construction and level path at once. A null family or name concatenates as
	/// empty: GetBuildingName(null, "X") gives "Prefabs/Buildings//X".
	/// </summary>
	public static string GetBuildingName(string family, string name) {
        return "Prefabs/Buildings/" + family + "/" + name;
	}

    // Products
    public static string GetProductName(Type type) {
        // Uses only the type's short Name, without its namespace. Two product types with the same
        // Name in different namespaces therefore map to the same path.
        return "Prefabs/Products/" + type.Name;
    }

    public static readonly string WATER_SPLASH = "Prefabs/Environment/WaterSplash";

    /// <summary>
    /// These fixed field-state paths have the shape GetBuildingName("Field", "FieldPlowed") would
    /// build, so they sit in the Field family folder alongside any Field building prefabs.
    /// </summary>
    public static readonly string FIELD_STATE_PLOWED = "Prefabs/Buildings/Field/FieldPlowed";
    public static readonly string FIELD_STATE_UNPLOWED = "Prefabs/Buildings/Field/FieldUnplowed";
    /// <summary>
    /// Scaffolding sits directly under Prefabs/Buildings with no family folder. GetBuildingName
    /// cannot produce this path: an empty family would give "Prefabs/Buildings//Scaffolding" with a
    /// doubled slash. That is why it is a fixed field.
    /// </summary>
    public static readonly string SCAFFOLDING = "Prefabs/Buildings/Scaffolding";

    public static readonly string SELFIE_CAMERA = "Prefabs/SelfieCamera";

    /// <summary>
    /// The floating panel shell and its per-kind contents (pet, animal, production building) are
    /// separate paths. A shell is paired with one of the content prefabs that follow.
    /// </summary>
    public static readonly string UI_FLOATING_PANEL = "Prefabs/UI/FloatingPanel";
    public static readonly string UI_PET_PANEL_CONTENT = "Prefabs/UI/Floating/PetPanelContent";
    public static readonly string UI_ANIMAL_PANEL_CONTENT = "Prefabs/UI/Floating/AnimalPanelContent";
    public static readonly string UI_PRODUCTION_BUILDING_PANEL_CONTENT = "Prefabs/UI/Floating/ProductionBuildingPanelContent";
    public static readonly string UI_ANIMAL_BUILDING_INFO_PANEL = "Prefabs/UI/BuildingPanels/AnimalBuildingInfoPanel";
    public static readonly string UI_BUILDING_INFO_PANEL = "Prefabs/UI/BuildingPanels/BuildingInfoPanel";
    public static readonly string UI_BUILDING_UPGRADE_PANEL = "Prefabs/UI/BuildingPanels/BuildingUpgradePanel";
    public static readonly string UI_BUILDING_CONSTRUCTION_PANEL = "Prefabs/UI/BuildingPanels/BuildingConstructionPanel";
    public static readonly string UI_BONUS_ITEM_PANEL = "Prefabs/UI/CollectibleItems/BonusItemPanel";
    public static readonly string UI_PRODUCING_ANIMAL_INFO_PANEL = "Prefabs/UI/ProducingAnimalPanel";
    public static readonly string UI_PET_INFO_PANEL = "Prefabs/UI/PetInfoPanel";
    public static readonly string UI_BUILDING_MENU_PANEL = "Prefabs/UI/BuildingMenuPanel";
    public static readonly string UI_STORAGE_INFO_PANEL = "Prefabs/UI/Storage/StorageInfoPanel";
    public static readonly string UI_WELL_BUILDING_INFO_PANEL = "Prefabs/UI/WellInfoPanel";
    public static readonly string UI_FIELD_BUILDING_PANEL = "Prefabs/UI/FieldInfoPanel";
    public static readonly string UI_STORAGE_BUILDING_UPGRADE_PANEL = "Prefabs/UI/Storage/StorageBuildingUpgradePanel";
    public static readonly string UI_FISHING_SECTOR_UPGRADE_PANEL = "Prefabs/UI/Fishing/FishingSectorUpgradePanel";

    public static readonly string UI_SHOP_PANEL = "Prefabs/UI/ShopPanel";
    public static readonly string UI_SOCIAL_PANEL = "Prefabs/UI/Social/SocialPanel";

    public static readonly string UI_FARMERS_DIARY_PANEL = "Prefabs/UI/FarmersDiary/FarmersDiaryPanel";
    public static readonly string UI_NEW_DAY_PANEL = "Prefabs/UI/FarmersDiary/NewDayPanel";

    public static readonly string UI_OBSTACLE_PANEL = "Prefabs/UI/ObstaclePanel";
    public static readonly string UI_AREA_FOR_SALE_PANEL = "Prefabs/UI/AreaForSalePanel";
    public static readonly string UI_ANIMALS_PANEL = "Prefabs/UI/AnimalsPanel";
    public static readonly string UI_PRODUCTION_BUILDING_PANEL = "Prefabs/UI/ProductionBuildingPanel";
    public static readonly string UI_FISHING_NET_PANEL = "Prefabs/UI/FishingNetPanel";
    public static readonly string UI_QUEUED_PRODUCTION_BUILDING_PANEL = "Prefabs/UI/QueuedProductionBuildingPanel";
    public static readonly string UI_FOUNTAIN_PANEL = "Prefabs/UI/FountainInfoPanel";

    public static readonly string UI_TREASURE_CHESTS_PANEL = "Prefabs/UI/TreasureChests/TreasureChestsPanel";

    public static readonly string UI_DAILY_REWARDS_PANEL = "Prefabs/UI/Rewards/DailyRewardsPanel";

    public static readonly string UI_ACHIEVEMENTS_INFO_PANEL = "Prefabs/UI/Achievements/AchievementsPanel";

    public static readonly string UI_PROMO_GUY_PANEL = "Prefabs/UI/PromoGuy/PromoGuyPanel";

    public static readonly string UI_TOS_ACCEPT_PANEL = "Prefabs/UI/TosAcceptPanel";

    public static readonly string UI_NEW_FARM_LEVEL_PANEL = "Prefabs/UI/NewFarmLevelPanel";

    public static readonly string UI_CINEMA_PANEL = "Prefabs/UI/Cinema/CinemaPanel";

    public static readonly string UI_CHRISTMAS_GIFT_TREE_PANEL = "Prefabs/UI/ChristmasGiftTreePanel";

    public static readonly string UI_ORDERS_BOARD_PANEL = "Prefabs/UI/OrdersBoard/OrdersBoardPanel";
    public static readonly string UI_ORDER_INFO_PANEL = "Prefabs/UI/OrdersBoard/OrderInfoPanel";
    public static readonly string UI_ORDER_NO_INFO_PANEL = "Prefabs/UI/OrdersBoard/NoOrderInfoPanel";

    public static readonly string UI_CASINO_PANEL = "Prefabs/UI/Casino/CasinoPanel";
    public static readonly string UI_CASINO_WHEEL_OF_FORTUNE_PANEL = "Prefabs/UI/Casino/WheelOfFortunePanel";
    public static readonly string UI_CASINO_ONE_ARMED_BANDIT_PANEL = "Prefabs/UI/Casino/OneArmedBanditPanel";
    public static readonly string UI_CASINO_SCRATCH_CARDS_PANEL = "Prefabs/UI/Casino/ScratchCardsPanel";

    public static readonly string UI_DAILY_QUESTS_PANEL = "Prefabs/UI/DailyQuests/DailyQuestsPanel";

    public static readonly string UI_ALERT_DIALOG = "Prefabs/UI/ConfirmDialog/AlertDialog";
    public static readonly string UI_DIALOG = "Prefabs/UI/ConfirmDialog/Dialog";

    public static readonly string UI_INGREDIENTS_VIEW = "Prefabs/UI/Products/IngredientsView";
    public static readonly string UI_LAST_INGREDIENT_DIALOG = "Prefabs/UI/Products/LastIngredientDialog";
    public static readonly string UI_PRODUCT_COUNT_VERTICAL = "Prefabs/UI/Products/ProductCountVertical";

    public static readonly string UI_GATE_VIEW = "Prefabs/UI/ConfirmDialog/GateView";
    public static readonly string UI_REDEEM_CODE_VIEW = "Prefabs/UI/ConfirmDialog/RedeemCodeView";
    public static readonly string UI_RECOVERY_CODE_VIEW = "Prefabs/UI/ConfirmDialog/RecoveryCodeView";
    public static readonly string UI_REPORT_PLAYER_VIEW = "Prefabs/UI/ConfirmDialog/ReportPlayerView";

    public static readonly string UI_SETTINGS_PANEL = "Prefabs/UI/Settings/SettingsPanel";

    public static readonly string UI_CURRENCY_PANEL = "Prefabs/UI/IAP/CurrencyShopPanel";
    public static readonly string UI_IAP_SALE_VIEW = "Prefabs/UI/IAP/SaleInfoView";
    public static readonly string UI_SPECIAL_OFFER_PANEL = "Prefabs/UI/IAP/SpecialPackPanel";

    public static readonly string UI_RATE_US_PANEL = "Prefabs/UI/RateUs/RateUsPanel";
    public static readonly string UI_RATE_US_TOWN_PANEL = "Prefabs/UI/RateUs/RateUsCityPanel";

    public static readonly string UI_IAPS_GEMS_VIEW = "Prefabs/UI/IAP/GemsShopView";
    public static readonly string UI_IAPS_GEMS_VIEW_HORIZONTAL = "Prefabs/UI/IAP/GemsShopViewHorizontal";
    public static readonly string UI_IAPS_ADDITIONAL_VIEW = "Prefabs/UI/IAP/AdditionalShopView";
    public static readonly string UI_IAPS_ADDITIONAL_VIEW_HORIZONTAL = "Prefabs/UI/IAP/AdditionalShopViewHorizontal";
    public static readonly string UI_IAPS_SPECIAL_OFFER_VIEW = "Prefabs/UI/IAP/SpecialOfferView";
    public static readonly string UI_IAPS_SPECIAL_PACK_VIEW = "Prefabs/UI/IAP/SpecialPackView";
    
    public static readonly string UI_TOGGLE = "Prefabs/UI/Toggle";
    /// <summary>
    /// Holds the same path string as UI_SETTINGS_LANGUAGE_ITEM. Both name one asset, but they are
    /// independent fields, so editing one does not change the other.
    /// </summary>
    public static readonly string UI_LANGUAGE_BUTTON = "Prefabs/UI/Settings/LanguageButton";
    public static readonly string UI_AD_REWARD_BUBBLE = "Prefabs/UI/OrdersBoard/AdRewardBubble";
    public static readonly string UI_VISITOR_TIP_BUBBLE = "Prefabs/UI/DailyQuests/VisitorTipBubble";
    public static readonly string UI_PROMO_GUY_BUBBLE = "Prefabs/UI/PromoGuy/PromoGuyBubble";

    public static readonly string UI_HINTS_PANEL = "Prefabs/UI/Hints/HintsPanel";
    public static readonly string UI_HINTS_PANEL_3D = "Prefabs/UI/Hints/HintsPanel3D";
    public static readonly string UI_PAGED_HINTS_PANEL = "Prefabs/UI/Hints/PagedHintsPanel";

    public static readonly string UI_HINTS_FIELDS_INFO_VIEW = "Prefabs/UI/Hints/FieldsInfoView";
    public static readonly string UI_HINTS_FIELDS_SOW_INFO_VIEW = "Prefabs/UI/Hints/FieldsSowInfoView";
    public static readonly string UI_HINTS_ANIMAL_FEED_INFO_VIEW = "Prefabs/UI/Hints/AnimalFeedInfoView";
    public static readonly string UI_HINTS_BUILDINGS_INFO_VIEW = "Prefabs/UI/Hints/BuildingsInfoView";
    public static readonly string UI_HINTS_LOVE_INFO_VIEW = "Prefabs/UI/Hints/LoveInfoView";
    public static readonly string UI_HINTS_RELATIONSHIP_BONUS_INFO_VIEW = "Prefabs/UI/Hints/RelationshipBonusInfoView";
    public static readonly string UI_HINTS_ANIMAL_GADGETS_INFO_VIEW = "Prefabs/UI/Hints/AnimalGadgetsInfoView";
    public static readonly string UI_HINTS_WELL_INFO_VIEW = "Prefabs/UI/Hints/WellInfoView";
    public static readonly string UI_HINTS_TRACTOR_INFO_VIEW = "Prefabs/UI/Hints/TractorInfoView";
    public static readonly string UI_HINTS_FISHING_INFO_VIEW = "Prefabs/UI/Hints/FishingInfoView";
    public static readonly string UI_HINTS_FISHIN_RODS_INFO_VIEW = "Prefabs/UI/Hints/FishingRodsInfoView";
    public static readonly string UI_HINTS_NET_FISHING_INFO_VIEW = "Prefabs/UI/Hints/NetFishingInfoView";
    public static readonly string UI_HINTS_TRAIN_STATION_INFO_VIEW = "Prefabs/UI/Hints/TrainStationInfoView";
    public static readonly string UI_HINTS_TOOLS_INFO_VIEW = "Prefabs/UI/Hints/ToolsInfoView";

    public static readonly string UI_SETTINGS_CREDITS_VIEW = "Prefabs/UI/Settings/SettingsCreditsView";

    public static readonly string UI_TRAIN_STATION_PANEL = "Prefabs/UI/TrainStation/TrainStationPanel";

    public static readonly string UI_HOME_PANEL = "Prefabs/UI/Home/HomePanel";

    public static readonly string UI_COLLECTIBLES_PANEL = "Prefabs/UI/Home/CollectiblesView";

    public static readonly string UI_DECORATIONS_STORAGE_PANEL = "Prefabs/UI/Storage/DecorationsStoragePanel";

    public static readonly string UI_STATS_VIEW = "Prefabs/UI/Home/StatsView";

    public static readonly string UI_SETTINGS_VIEW = "Prefabs/UI/Settings/SettingsView";

    public static readonly string UI_CLOUD_SAVE_CONFLICT_PANEL = "Prefabs/UI/CloudSaveConflictPanel";

    public static readonly string UI_ROADSIDE_SHOP_PANEL = "Prefabs/UI/RoadsideShop/RoadShopPanel";
    public static readonly string UI_SALE_CREATOR_PANEL = "Prefabs/UI/RoadsideShop/SaleCreatorPanel";
    public static readonly string UI_ADS_PANEL = "Prefabs/UI/RoadsideShop/AdsPanel";

    public static readonly string UI_NECTAR_SOURCE_INFO_PANEL = "Prefabs/UI/BuildingPanels/NectarSourceInfoPanel";

	public static readonly string UI_EVENTS_PANEL = "Prefabs/UI/Events/EventsPanel";
	public static readonly string UI_GLOBAL_BONUS_PANEL = "Prefabs/UI/Events/GlobalBonusPanel";
	public static readonly string UI_COMPETITION_INFO_VIEW = "Prefabs/UI/Events/CompetitionInfo";
	public static readonly string UI_FRIENDS_LEADERBOARD_VIEW = "Prefabs/UI/Events/FriendsCompetitionLeaderboard";
    public static readonly string UI_GLOBAL_LEADERBOARD_VIEW = "Prefabs/UI/Social/GlobalLeaderboard";
    /// <summary>
    /// Each leaderboard that has a "NoGameServices" variant has a second path in the same Social
    /// folder. Whoever picks between the pair decides which asset is used; this class only supplies
    /// both strings.
    /// </summary>
    public static readonly string UI_GLOBAL_LEADERBOARD_VIEW_NO_G_SERVICES = "Prefabs/UI/Social/GlobalLeaderboardNoGameServices";
    public static readonly string UI_LIKES_LEADERBOARD_VIEW = "Prefabs/UI/Social/LikesLeaderboard";
    public static readonly string UI_MEDALS_LEADERBOARD_VIEW = "Prefabs/UI/Social/MedalsLeaderboard";
    public static readonly string UI_MEDALS_LEADERBOARD_VIEW_NO_G_SERVICES = "Prefabs/UI/Social/MedalsLeaderboardNoGameServices";
	public static readonly string UI_COMPETITION_LEADERBOARD_VIEW = "Prefabs/UI/Events/CompetitionLeaderboard";
	public static readonly string UI_COMPETITION_TRESHOLD = "Prefabs/UI/Events/CompetitionTreshold";
    public static readonly string UI_FACEBOOK_LOGIN_VIEW = "Prefabs/UI/Social/FacebookLoginView";
    public static readonly string UI_GAMECENTER_LOGIN_VIEW = "Prefabs/UI/Social/GameCenterLoginView";
    public static readonly string UI_FACEBOOK_FRIENDS_VIEW = "Prefabs/UI/Social/FriendsView";

    public static readonly string UI_CHRISTMAS_GIFT_PANEL = "Prefabs/UI/ChristmasGiftPanel";

    public static readonly string UI_NO_EVENT_VIEW = "Prefabs/UI/Events/NoEventView";
	public static readonly string UI_GLOBAL_BONUS_VIEW = "Prefabs/UI/Events/GlobalBonusInfoView";
	public static readonly string UI_SCORE_ITEM = "Prefabs/UI/Events/ScoreItem";
    public static readonly string UI_MEDAL_SCORE_ITEM = "Prefabs/UI/Social/MedalScoreItem";
    public static readonly string UI_LIKE_SCORE_ITEM = "Prefabs/UI/Social/LikeScoreItem";
	public static readonly string UI_GLOBAL_SCORE_ITEM = "Prefabs/UI/Events/GlobalScoreItem";
    public static readonly string UI_FISHING_SCORE_ITEM = "Prefabs/UI/Events/FishingScoreItem";

    public static readonly string UI_OFFLINE_VIEW = "Prefabs/UI/OfflineInfoView";

    public static readonly string UI_PET_SELECTION_PANEL = "Prefabs/UI/DailyQuests/PetSelectionPanel";

	public static readonly string UI_UPDATE_INFO_VIEW = "Prefabs/UI/UpdateInfoView";

	public static readonly string UI_DAILY_REWARD_TRESHOLD = "Prefabs/UI/DailyRewardTreshold";

    public static readonly string UI_CITY_ITEM_FOR_SALE = "Prefabs/UI/City/ItemForSale";

    public static readonly string UI_ANIMAL_ITEM = "Prefabs/UI/AnimalItem";
    public static readonly string UI_ANIMAL_LIST_ITEM = "Prefabs/UI/AnimalListItem";
    public static readonly string UI_STORAGE_LIST_ITEM = "Prefabs/UI/Storage/StorageItem";
    public static readonly string UI_COLLECTIBLE_ITEM = "Prefabs/UI/CollectibleItems/CollectibleItem";
    public static readonly string UI_COLLECTIBLE_LIST_ITEM = "Prefabs/UI/CollectibleItems/CollectibleListItem";
    public static readonly string UI_PRODUCT_ITEM = "Prefabs/UI/ProductItem";
    public static readonly string UI_HORIZONTAL_PRODUCT_ITEM = "Prefabs/UI/HorizontalProductItem";
    public static readonly string UI_ICONIC_ITEM = "Prefabs/UI/IconicItem";
    public static readonly string UI_BUTTON = "Prefabs/UI/Button";
    public static readonly string UI_MINER_ITEM = "Prefabs/UI/MinerItem";
    public static readonly string UI_IN_PRODUCTION_LIST_ITEM = "Prefabs/UI/InProductionItem";
    public static readonly string UI_PRODUCTION_INGREDIENT = "Prefabs/UI/ProductionIngredient";
    public static readonly string UI_SHOP_ITEM = "Prefabs/UI/ShopItem";
    public static readonly string UI_PRODUCTION_BUY_SLOT_ITEM = "Prefabs/UI/BuyProductionSlot";
    public static readonly string UI_DAILY_REWARD_ITEM = "Prefabs/UI/Rewards/DailyRewardButton";
    public static readonly string UI_ACHIEVEMENT_ITEM = "Prefabs/UI/Achievements/AchievementItem";

    public static readonly string UI_UNLOCKED_ITEM = "Prefabs/UI/UnlockedItems/UnlockedItem";

    public static readonly string UI_ORDER_ITEM = "Prefabs/UI/OrdersBoard/Order";
    public static readonly string UI_ORDER_PRODUCT_ITEM = "Prefabs/UI/OrdersBoard/OrderProduct";

    public static readonly string UI_CASINO_WHEEL_OF_FORTUNE_SLOT = "Prefabs/UI/Casino/WheelOfFortuneSlot";

    public static readonly string UI_DAILY_QUEST_ITEM = "Prefabs/UI/DailyQuests/DailyQuest";

    public static readonly string UI_ITEM_IMAGE = "Prefabs/UI/ItemImage";

    /// <summary>
    /// Same string as UI_LANGUAGE_BUTTON; see that field. Both must be kept in step if the asset
    /// moves.
    /// </summary>
    public static readonly string UI_SETTINGS_LANGUAGE_ITEM = "Prefabs/UI/Settings/LanguageButton";

    public static readonly string UI_CURRENCY_PANEL_BUTTON_ITEM = "Prefabs/UI/IAP/BuyCurrencyButton";
    public static readonly string UI_TIME_LIMITED_OFFER_BUTTON = "Prefabs/UI/IAP/TimeLimitedOfferButton";

    public static readonly string UI_DISCO_PANEL = "Prefabs/UI/Disco/DiscoPanel";
    public static readonly string UI_DISCO_LAYER = "Prefabs/UI/Disco/DiscoLayer";
    public static readonly string UI_DISCO_BALL = "Prefabs/UI/Disco/DiscoBall";

    public static readonly string UI_SHOP_SUBCATEGORY_BUTTON = "Prefabs/UI/ShopCategoryButton";
    public static readonly string UI_CLOUD_MESSAGE = "Prefabs/UI/CloudMessage";
    public static readonly string UI_PLUS = "Prefabs/UI/Plus";
    public static readonly string UI_DUTY_ITEM = "Prefabs/UI/DailyQuests/Duty";

    public static readonly string UI_DAILY_DUTIES_PANEL = "Prefabs/UI/DailyQuests/DailyDutiesPanel";
    /// <summary>
    /// Distinct from UI_FARM_LEVEL_TRESHOLD_VIEW near the top, which lives in Notifications and is
    /// named LevelTresholdView.
    /// </summary>
    public static readonly string UI_FARM_LEVEL_TRESHOLD = "Prefabs/UI/UnlockedItems/FarmLevelTreshold";
    public static readonly string UI_QUEST_PANEL = "Prefabs/UI/DailyQuests/DailyQuestPanel";
	public static readonly string UI_UPCOMING_FEATURE_PANEL = "Prefabs/UI/UnlockedItems/UpcomingFeaturePanel";
    public static readonly string UI_PETS_UPCOMING_FEATURE_PANEL = "Prefabs/UI/UnlockedItems/PetsUpcomingFeaturePanel";

    public static readonly string UI_CONTEXT_MENU = "Prefabs/UI/HUD/ContextMenu";
    public static readonly string UI_CONTEXT_BUTTON = "Prefabs/UI/HUD/ContextButton";
    public static readonly string UI_TUTORIAL_POINTER = "Prefabs/UI/TutorialPointer";

    public static readonly string UI_NEWSPAPER_FRONT = "Prefabs/UI/FrontPage";
    public static readonly string UI_NEWSPAPER_SHEET = "Prefabs/UI/Sheet";
    public static readonly string UI_NEWSPAPER_AD = "Prefabs/UI/RoadsideShop/Advertisement";

    public static readonly string UI_FARMERS_DIARY_FRONT = "Prefabs/UI/FarmersDiary/FarmersDiaryFrontPage";
    public static readonly string UI_FARMERS_DIARY_PLAYER_PAGE = "Prefabs/UI/FarmersDiary/FarmersDiaryPlayersPage";
    public static readonly string UI_FARMERS_DIARY_STATS_PAGE = "Prefabs/UI/FarmersDiary/FarmersDiaryStatsPage";
    public static readonly string UI_FARMERS_DIARY_WEATHER_PAGE = "Prefabs/UI/FarmersDiary/FarmersDiaryWeatherPage";
    public static readonly string UI_FARMERS_DIARY_DUTIES_PAGE = "Prefabs/UI/FarmersDiary/FarmersDiaryDutiesPage";
    public static readonly string UI_FARMERS_DIARY_ATLAS_PAGE = "Prefabs/UI/FarmersDiary/FarmersDiaryAtlasPage";
    public static readonly string UI_FARMERS_DIARY_ATLAS_ITEM = "Prefabs/UI/FarmersDiary/FarmerAtlasItem";
    public static readonly string UI_FARMERS_DIARY_DAYTIME_TRESHOLD = "Prefabs/UI/FarmersDiary/FarmersDiaryDaytimeTreshold";

    public static readonly string UI_FISHING_BOOK_PANEL = "Prefabs/UI/Fishing/FishingBookPanel";
    public static readonly string UI_FISHING_BOOK_FRONT = "Prefabs/UI/Fishing/FishingBookFrontPage";
    public static readonly string UI_FISH_PAGE = "Prefabs/UI/Fishing/FishPage";

    public static readonly string UI_FISH_CAUGHT_PANEL = "Prefabs/UI/Fishing/FishCaughtPanel";
    public static readonly string UI_NET_FISHING_FINISHED_PANEL = "Prefabs/UI/Fishing/NetFishingFinishedPanel";
    public static readonly string UI_FISHING_SECTOR_INFO_PANEL = "Prefabs/UI/Fishing/FishingSectorInfoPanel";
    public static readonly string UI_FISHING_SECTOR_LOCK_PANEL = "Prefabs/UI/Fishing/FishingSectorLockPanel";
    public static readonly string UI_FISHING_WEIGHT_REWARD_TRESHOLD = "Prefabs/UI/Fishing/FishWeightRewardTreshold";

	/// <summary>
	/// The box prefabs use a fixed "Unpacking" folder under Buildings. This is the same shape as
	/// GetBuildingName("Unpacking", "BuildingBox"), but spelled out as a field.
	/// </summary>
	public static readonly string BUILDING_BOX = "Prefabs/Buildings/Unpacking/BuildingBox";
    public static readonly string BUILDING_GIFT_BOX = "Prefabs/Buildings/Unpacking/BuildingGiftBox";

    public static readonly string FIREWORKS = "Prefabs/FX/Fireworks";
    public static readonly string BUILDING_SPARKLES = "Prefabs/FX/SparklesBuilding";
    public static readonly string UI_POINTER = "Prefabs/UI/Pointer";

    public static readonly string UI_TOAST_MESSAGE = "Prefabs/UI/HUD/ToastMessage";
    public static readonly string UI_BONUS_TOAST = "Prefabs/UI/HUD/BonusToast";
    public static readonly string UI_TOAST_MESSAGE_3D = "Prefabs/UI/HUD/ToastMessage3D";

    /// <summary>
    /// The order vehicles sit in the OrdersBoard building folder. TRUCK_ORDER equals
    /// GetBuildingName("OrdersBoard", "TruckOrder"), while TRACTOR below lives under Objects
    /// instead.
    /// </summary>
    public static readonly string TRUCK_ORDER = "Prefabs/Buildings/OrdersBoard/TruckOrder";
    public static readonly string TRACTOR_ORDER = "Prefabs/Buildings/OrdersBoard/TractorOrder";
    public static readonly string TRACTOR = "Prefabs/Objects/Tractor";

    public static readonly string DISCO_HUMMER_OPEN = "Prefabs/Objects/Disco/HummerOpen";
    public static readonly string DISCO_HUMMER_CLOSE = "Prefabs/Objects/Disco/HummerClose";
    public static readonly string DISCO_NOTE = "Prefabs/Objects/Disco/DiscoNote";

    public static readonly string PARTICLES_WATER = "Prefabs/Objects/WaterParticles";
    public static readonly string PARTICLES_GROUND = "Prefabs/Objects/GroundParticles";
    /// <summary>
    /// These emitters sit in Prefabs/Animals, so GetAnimalName("CrumbsEmitter") would return the
    /// same string as PARTICLES_ANIMAL_CRUMBS.
    /// </summary>
    public static readonly string PARTICLES_ANIMAL_CRUMBS = "Prefabs/Animals/CrumbsEmitter";
    public static readonly string PARTICLES_ANIMAL_DROPS = "Prefabs/Animals/WaterDropsEmiter";

    public static readonly string UI_RELATION_BONUS_TOOLTIP_VIEW = "Prefabs/UI/DailyQuests/RelationBonusTooltipView";

    public static readonly string PARTICLES_AREA_FOR_SALE = "Prefabs/FX/AreaForSaleParticles";

    private static Dictionary<Type, string> _familyDict = new Dictionary<Type, string>();

    //building
    public static string GetBuildingStage(string name, int stage) {
        // Uses the name as its own family folder. GetBuildingStage("Well", 2) returns
        // "Prefabs/Buildings/Well/WellStage2". The stage number is appended as written, so 0 or a
        // negative value produces "Stage0" or "Stage-1" without any check.
        return GetBuildingStage(name, name, stage);
    }

    /// <summary>
    /// Builds the path directly rather than through GetBuildingName, but yields the same
    /// "Prefabs/Buildings/{family}/" prefix. The stage suffix is glued straight onto the name with
    /// no separator, e.g. ("Farm", "Barn", 1) gives "Prefabs/Buildings/Farm/BarnStage1".
    /// </summary>
    public static string GetBuildingStage(string family, string name, int stage) {
        return "Prefabs/Buildings/" + family + "/" + name + "Stage" + stage;
    }

    public static string GetConstructionStage(Building building, int stage) {
        // Takes the family from the building's own GetFamily() rather than the private dictionary
        // that GetBuildingLevel uses. It also uses the runtime type's Name, so a subclass gets its
        // own construction path. Example: a family "Mill", a type named Windmill and stage 3 give
        // "Prefabs/Buildings/Mill/WindmillConstruction3".
        return GetBuildingName(building.GetFamily(), building.GetType().Name + "Construction" + stage);
    }

    public static string GetBuildingLevel(Building building, int level) {
        // Only caps the level from above. With level 5 and a GetMaxModelLevel() of 3, Mathf.Min
        // picks 3 and the path ends in "Level3", so levels past the last model reuse the highest
        // one. A level below 1 is passed through unchanged. The runtime type is used, so family
        // lookup goes through GetBuildingFamily, not building.GetFamily().
        return GetBuildingLevel(building.GetType(), Mathf.Min(level, building.GetMaxModelLevel()));
    }

    public static string GetBuildingLevel(Type type, int level) {
        // Joins the level straight onto the type name. A type named Silo at level 2, with no
        // dictionary entry, gives "Prefabs/Buildings/Silo/SiloLevel2".
        return GetBuildingName(GetBuildingFamily(type), type.Name + "Level" + level);
    }

    /// <summary>
    /// Looks the type up in _familyDict, the private static Type-to-folder map. When the type has
    /// an entry, that folder name is returned. Otherwise the type's own short Name doubles as the
    /// family, which is why most building paths repeat the name twice. Entries are keyed by exact
    /// Type, so a subclass does not inherit its base class's entry.
    /// </summary>
    private static string GetBuildingFamily(Type type) {
        // Dictionary.ContainsKey throws ArgumentNullException for a null key. Every Type-based
        // building helper therefore fails here on a null type rather than returning a path.
        if (_familyDict.ContainsKey(type)) {
            return _familyDict[type];
        } else {
            return type.Name;
        }
    }

	public static void GetWearable(string name, System.Action<GameObject> callback) {
        // Builds the path under Prefabs/Wearables and passes it with the caller's callback to
        // ObjectPool.GetObjectAsync. The method itself returns nothing, so any GameObject reaches
        // the caller only through that callback.
        ObjectPool.GetObjectAsync<GameObject>("Prefabs/Wearables/" + name, callback);
	}

	public static string GetDecoration(Type type) {
		// Checks run in order and the first match wins. IsAssignableFrom is true for the class
		// itself and for anything deriving from it, so subclasses of DogHouse also land in the Dog
		// folder under their own Name.
		if (typeof(DogHouse).IsAssignableFrom(type)) {
			return "Prefabs/Animals/Houses/Dog/" + type.Name;
		}
		else if (typeof(CatHouse).IsAssignableFrom(type)) {
			// Reached only when the type is not a DogHouse; cat houses and their subclasses use
			// the Cat folder.
			return "Prefabs/Animals/Houses/Cat/" + type.Name;
		}
        else if (typeof(FarmGate).IsAssignableFrom(type)) {
            // Farm gates and their subclasses get their own FarmGate subfolder under Decorations.
            return "Prefabs/Decorations/FarmGate/" + type.Name;
        }
		// Every other type falls through to the Decorations root. A null type passes all three
		// IsAssignableFrom checks as false and then fails on type.Name here.
		return "Prefabs/Decorations/" + type.Name;
	}

	public static string GetObstacle(Type type) {
		// Obstacles are looked up by short type Name directly in Prefabs/Scene. This is the folder
		// that also holds the shadow prefabs listed above, so names must not overlap.
		return "Prefabs/Scene/" + type.Name;
	}
}
