/*
 * Defines the catalogue of game event kinds and a small carrier that pairs one kind with an
 * arbitrary payload object. Kinds arrive from strings and are parsed by member name. Saved global
 * events store their action as the member's integer value. Both the names and the order of members
 * therefore matter to received and stored data.
 */
using UnityEngine;

public class GameEvent {

	/// <summary>
	/// Members take consecutive integers from NONE = 0 in declaration order. Inserting, removing or
	/// reordering members changes which kind a stored integer decodes to, and renaming one breaks
	/// parsing of the old name.
	/// </summary>
	public enum Type {
		NONE,
		FARM_LEVEL,
		ACHIEVEMENT_UPDATED,
		ACHIEVEMENT_UNLOCKED,
        ACHIEVEMENT_REWARDED,
		BUILDING_CONSTRUCTION_STARTED,
		BUILDING_FINISHED,
		BUILDING_GIFTBOX_OPEN,
        REPAIR_ABANDONED_BUILDING,
        REPAIR_BUILDING,
        BUILDING_LEVEL_UP,
        MAP_OBJECT_PLACED,
		OBSTACLE_REMOVED,
		LAND_EXPANDED,
		ITEM_UNLOCKED,
		SHOP_ITEM_BOUGHT,
        DECORATION_BOUGHT,
        DISCO_START,
        DISCO_END,
        LOADER,
        GAME_INIT,
        GAME_LOAD,
        SERVER_CONNECTION_INIT,
        GAME_POST_LOAD,
        PRODUCT_COLLECTED,
        RECIPE_COLLECTED,
        COLLECTIBLE_ITEM_UNLOCKED,
        PRODUCT_REMOVED,
        TREASURE_CHEST_RECEIVED,
        TREASURE_CHEST_COLLECTED,
        TREASURE_CHEST_SPAWNED,
        LOVE_COLLECTED,
        LOVE_COMPLETED,
        BIRD_TREASURE_COLLECTED,
        POO_COLLECTED,
        PRODUCTION_STARTED,
        PRODUCTION_ENQUEUED,
        PRODUCTION_FINISHED,
        PRODUCTION_RUSHED,
        TRUCK_LEFT,
        TRUCK_ARRIVED,
        TRUCK_ORDER_COMPLETED,
        TRAIN_ARRIVED,
        TRAIN_CARGO_COMPLETED,
        TRACTOR_ORDER_STARTED,
        TRACTOR_ORDER_COMPLETED,
        ANIMAL_ADDED,
        ANIMAL_LEVEL_UP,
        ANIMAL_FEED,
        PET_BOX_SPAWNED,
        PET_HEAL,
        PET_ENERGIZE,
        PET_FEED,
        PET_PLAY,
        PET_CHOSEN,
        PET_BUILDING_FINISHED,
        PET_CARE,
        PET_ISSUE,
        PET_SELECTION_RUSHED,
        FIELD_PLOWED,
        FIELD_HARVESTED,
        TREE_WATERED,
        FIELD_WATERED,
        NECTAR_SOURCE_WATERED,
        SEED,
        ROADSHOP_ITEM_SOLD,
        ROADSHOP_ITEM_ON_SALE,
        ROADSHOP_ITEM_SALE_CANCELLED,
        ROADSHOP_SHOP_UPGRADED,
        ROADSHOP_ITEM_REWARD_COLLECTED,
        QUEST_STARTED,
        QUEST_FINISHED,
        ITEM_SOLD_TO_VISITOR,
        ITEM_SOLD_TO_BUSINESSMAN,
        ITEM_SOLD_TO_HIPSTER,
        ITEM_SOLD_TO_MAJOR,
        ITEM_SOLD_TO_PETPATRON,
        ITEM_SOLD_TO_FARMER,
        VISITOR_AT_HOME,
        COMPETE_IN_GLOBAL_EVENT,
        PERSONAL_GOAL_REACHED,
		EVENT_SCHEDULED,
		EVENT_STARTED,
        SPIN_FORTUNE_WHEEL,
        WATCH_MOVIE,
        IAP_PURCHASED,
        FARM_RENAMED,
        BACKEND_ERROR,
        INCOMPATIBLE_VERSION_ERROR,
        REST_REQUEST_FINISHED,
        INTRO_STARTED,
        INTRO_FINISHED,
        SAVE_GAME_LOCAL,
        SAVE_GAME_REMOTE,
        SOUND_STATE_CHANGED,
        GEMS_COLLECTED,
        COINS_COLLECTED,
        EXP_COLLECTED,
        PET_PLAY_FINISHED,
        COMPETITION_SCORE_UPDATED,
        WEARABLE_PUT_ON,
        PARAMS_UPDATED,
        TRUCK_ORDER_REMOVED,
        WEARABLE_PUT_OFF,
        START_MAP_STATE_LOAD,
        START_CONTROLLER_STATE_LOAD,
        /// <summary>
        /// Train cargo competitions count this kind as well as their own, see
        /// Competition.CanUpdateScore.
        /// </summary>
        TRAIN_WAGON_COMPLETED,
        ANOTHER_DEVICE_PLAYING,
        PRODUCT_METADATA_CHANGED,
        ADS_AVAILABLE,
        AD_WATCHED,
        BUILDING_CONSTRUCTION_RUSHED,
        BUILDING_CONSTRUCTION_FINISHED,
        PROMO_GUY_EVENT_FINISHED,
        BEGIN_REPAIR_ABANDONED_BUILDING,
        ROADSHOP_ITEM_PURCHASED,
        ROADSHOP_SALE_CREATED,
        ASK_FOR_REVIEW,
        PLAYER_LIKED,
        PLAYER_LIKE_CLAIMED,
        MEDAL_GIVEN,
        GAME_STATE_SAVED,
        GAME_STATE_NOT_SAVED,
        PRODUCTION_RESULT_COLLECTED,
        STORAGE_CAPACITY_INCREASED,
        LOCAL_FARM_LOADED,
        REMOTE_FARM_LOADED,
        STATE_LOAD,
        FISH_CAUGHT,
        ROD_UPGRADED,
        FISH_REWARDED,
        CONTROLLED_VEHICLE_STARTED,
        DAILY_REWARD_SPAWNED,
        CLOVERS_COLLECTED
	}
	
	public static Type ParseType(string typeName) {
		// A null name maps to NONE. Any other string goes to Enum.Parse, which is case-sensitive
		// and throws for a name that is not a member, so "train_arrived" fails.
		if (typeName == null) return Type.NONE;
		return (Type)System.Enum.Parse(typeof(Type), typeName);
	}

	/// <summary>
	/// The payload is held as a plain object; callers pick its type when reading it back.
	/// </summary>
	private object _object;
	private Type _type;

	public GameEvent (Type type, object obj) {
		this._type = type;
		this._object = obj;
	}

	public Type type {
		get { return this._type; }
	}

	/// <summary>
	/// Typed access to the payload goes through Utils.Cast with the requested type.
	/// </summary>
	public T GetObject<T>() {
		return Utils.Cast<T>(_object);
	}

	public object GetObject() {
		return _object;
	}
}
