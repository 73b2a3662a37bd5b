/*
 * Keeps one ShopItem per buyable type in a dictionary keyed by Utils.StableHash of the type's
 * name, and answers static queries over it. Reading instance the first time creates the single
 * Shop, registers it with GameSerializer and subscribes UpdateCounter to FARM_LEVEL and
 * ITEM_UNLOCKED events. InitPrices then builds or refreshes items from building, animal and
 * decoration parameters. OnGameLoaded scales building and animal prices by the number the player
 * owns and recounts unlockable items. UpdateCounter fills a per-category count table and the shop
 * button badge, and GetUnlockedCountForType reads that table. Most static methods use _instance
 * directly, so instance must be read before they are called.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class Shop : SerializableObject {
    // Only used for the counter on the shop button, that's why anything outside building / animal / decoration won't be displayed
    // (special items are accessed from the Top Panel, so they have their own notification mechanism)
    public static Type[] MAIN_CATEGORIES = {typeof(Building), typeof(Animal), typeof(Decoration)};
    /// <summary>
    /// Decoration subcategories are counted on their own, so one unlockable item can add to a main
    /// category and to one subcategory.
    /// </summary>
    public static Type[] DECORATION_CATEGORIES = {typeof(Plant), typeof(PathFence), typeof(Miscelanous), typeof(PetHouse)};

    public static Shop instance {
        get {
            if (_instance == null) {
                _instance = new Shop();
                GameSerializer.RegisterController(_instance); // Register method already checks if SerializableObject is already registered
            }
            return _instance;
        }
    }

    /// <summary>
    /// Each step goes through AssignOrUpdate, so calling this again refreshes items that already
    /// exist instead of replacing them.
    /// </summary>
    public void InitPrices() {
        InitBuildingsPrices();
        InitAnimalsPrices();
        InitDecorationsPrices();
    }

    /// <summary>
    /// Rebuilds every count from scratch on each call; ev is not read, which is why OnGameLoaded
    /// can pass null.
    /// </summary>
    public static void UpdateCounter(GameEvent ev) {
        typeCounterToUnlock.Clear();
        int unlockableCount = 0;
        // unlockableCount counts every unlockable item, including items whose type matches no
        // category, while the per-type table only counts matching ones.
        foreach (ShopItem item in _instance._shopItems.Values) {
            if (item.CanUnlock()) {
                ++unlockableCount;
                foreach (Type type in MAIN_CATEGORIES) {
                    // The break stops at the first matching main category, so an item adds at most
                    // one main-category count and at most one subcategory count.
                    if (CheckForType(item, type)) break; // only buildings, animals, and decorations
                }
                foreach (Type type in DECORATION_CATEGORIES) {
                    if (CheckForType(item, type)) break; // or decoration subcategories
                }
            }
        }
        // The badge always gets the number as text, so zero unlockable items shows "0".
        UIController.hud.shopButton.badge = unlockableCount.ToString();
    }

    // returns 'true' if item's type is assignable to 'type', 'false' otherwise
    private static bool CheckForType(ShopItem item, Type type) {
        // IsAssignableFrom makes a base type match its subclasses: the Building counter goes up
        // for any item whose type derives from Building.
        if (type.IsAssignableFrom(item.type)) {
            if (typeCounterToUnlock.ContainsKey(type)) {
                typeCounterToUnlock[type]++;
            } else {
                typeCounterToUnlock[type] = 1;
            }
            return true;
        }
        return false;
    }

    // to use in conjunction with UpdateCounter(), do not call before Events.Trigger()
    public static int GetUnlockedCountForType(Type type) {
        int count = 0;
        typeCounterToUnlock.TryGetValue(type, out count);
        return count;
    }

    public static List<ShopItem> GetProducts(Type type) {
        // Matches subclasses as well; the list order follows dictionary enumeration.
        return _instance._shopItems.Values.Where(item => type.IsAssignableFrom(item.type)).ToList();
    }

    public static List<ShopItem> GetProducts(Type type, Type excludedType) {
        // Same match as the single-type overload, minus items whose type is assignable to
        // excludedType.
        return _instance._shopItems.Values.Where(item => type.IsAssignableFrom(item.type) && !excludedType.IsAssignableFrom(item.type)).ToList();
    }

    public static List<ShopItem> GetProducts<T>() {
        return GetProducts(typeof(T));
    }

    public static ShopItem GetProduct(Type type) {
        // No EnsureType check here, so an unknown type gets the dictionary's own
        // KeyNotFoundException.
        return _instance._shopItems[Utils.StableHash(type.Name)];
    }

    public static ProductCount GetPrice<T>() {
        return GetPrice(typeof(T));
    }

    public static int GetMinLevel(Type type) {
        // Checked first so that an unknown type fails with a message naming it.
        EnsureType(type);
        return _instance._shopItems[Utils.StableHash(type.Name)].minLevel;
    }

    public static ProductCount GetPrice(Type type) {
        EnsureType(type);
        return _instance._shopItems[Utils.StableHash(type.Name)].price;
    }

    /// <summary>
    /// An unknown type is not added to the dictionary; callers get a KeyNotFoundException
    /// naming the type.
    /// </summary>
    private static void EnsureType(Type type) {
        int code = Utils.StableHash(type.Name);
        if (!_instance._shopItems.ContainsKey(code)) {
            throw new KeyNotFoundException("No shop item for type " + type.Name);
        }
    }

    /// <summary>
    /// Every building shares one price increase factor read from the general game params, while
    /// each animal reads its own.
    /// </summary>
    private static void InitBuildingsPrices() {
        float priceFactor = Params.GetGeneralGameParam<float>("BUILDINGS_PRICE_INCREASE_FACTOR");
        
        foreach (Type buildingType in _instance._buildings) {
            AssignOrUpdate(
                Utils.StableHash(buildingType.Name),
                new ShopItem(buildingType, Building.GetParameter<int>(buildingType, Params.PRICE))
                    .SetMinLevel(Building.GetParameter<int>(buildingType, Params.MIN_FARM_LEVEL))
                    .SetPriceIncreaseFactor(priceFactor));
        }
    }

    private static void InitAnimalsPrices() {
        foreach (Type animalType in _instance._animals) {
            AssignOrUpdate(
                Utils.StableHash(animalType.Name),
                new ShopItem(animalType, FarmAnimal.GetParameter<int>(animalType, Params.PRICE))
                    .SetMinLevel(FarmAnimal.GetParameter<int>(animalType, Params.MIN_FARM_LEVEL))
                    .SetPriceIncreaseFactor(FarmAnimal.GetParameter<float>(animalType, Params.PRICE_INCREASE_FACTOR)));
        }
    }

    /// <summary>
    /// Decorations also read a currency name and set no increase factor, so theirs stays 0 and
    /// UpdateItemPrice never changes their price.
    /// </summary>
    private static void InitDecorationsPrices() {
        foreach (Type decorationType in _instance._decorations) {
            AssignOrUpdate(
                Utils.StableHash(decorationType.Name),
                new ShopItem(decorationType,
                             Decoration.GetParameter<int>(decorationType, Params.PRICE),
                             Decoration.GetParameter<string>(decorationType, Params.CURRENCY))
                    .SetMinLevel(Decoration.GetParameter<int>(decorationType, Params.MIN_FARM_LEVEL)));
        }
    }

    /// <summary>
    /// An existing item is updated in place, so its object and unlocked flag are kept;
    /// ShopItem.Update changes nothing when the types differ.
    /// </summary>
    private static void AssignOrUpdate(int key, ShopItem item) {
        if (_instance._shopItems.ContainsKey(key)) {
            _instance._shopItems[key].Update(item);
        } else {
            _instance._shopItems[key] = item;
        }
    }

    /// <summary>
    /// Needs InitPrices to have filled _shopItems first, since both price updates index the
    /// dictionary with every building and animal key.
    /// </summary>
    public static void OnGameLoaded() {
        UpdateBuildingsPrices();
        UpdateAnimalsPrices();
        Shop.UpdateCounter(null);
    }

    // ----------------------------------------- SAVE & LOAD ------------------------------------------- //
    public void WriteState(ES2Writer writer) {
        // Writes the entry count, then each key followed by that item's state; ReadState expects
        // this same order.
        writer.Write(_shopItems.Count);
        foreach (var item in _shopItems) {
            writer.Write(item.Key);
            item.Value.WriteState(writer);
        }
    }

    /// <summary>
    /// Reads into items that already exist, so every saved key must already be in _shopItems; a key
    /// not in the dictionary throws KeyNotFoundException.
    /// </summary>
    public void ReadState(StateReader reader) {
        int count = reader.Read<int>();
        for (int i = 0; i < count; ++i) {
            int key = reader.Read<int>();
            // Only state already in the item is overwritten; no new items are made here.
            _shopItems[key].ReadState(reader);
        }
    }

    // A shop item is used to decide what to show on the shop and the price of it.
    // As it happens it matches almost exactly the plants and animals configuration,
    // but that's just the way we wrote the scripts and it's not necessary for the
    // shop to match exactly, so don't try to join them in one type... if the design of either changes
    // it could get terrible
    private Dictionary<int, ShopItem> _shopItems = new Dictionary<int,  ShopItem>();
    /// <summary>
    /// Well is listed in both _buildings and _special.
    /// </summary>
    private List<Type> _buildings = new List<Type> {
        typeof(Cowshed), typeof(Henhouse), typeof(Pigpen), typeof(SheepPasture), typeof(GoatYard),
        typeof(Field), typeof(Dairy), typeof(Bakery), typeof(Grill), typeof(Loom),
        typeof(PieOven), typeof(SugarMill), typeof(Stove), typeof(AppleTree), typeof(CherryTree),
        typeof(JuiceJamPress), typeof(Windmill), typeof(RaspberryBush), typeof(BlackberryBush), typeof(SewingMachine),
        typeof(CakeOven), typeof(IceCreamMaker), typeof(Well), typeof(CacaoTree), typeof(CandyMachine),
        typeof(CoffeeBush), typeof(CoffeeStand)
    };
    private List<Type> _animals = new List<Type> {
        typeof(Cow), typeof(Chicken), typeof(Pig), typeof(Sheep), typeof(Goat),
        typeof(Dog), typeof(Cat)
    };
    private List<Type> _decorations = new List<Type> {
        typeof(BenchA), typeof(Bench), typeof(BirdFeeder), typeof(Bower), typeof(FountainBig),
        typeof(FountainSmall), typeof(Hay), typeof(Lantern), typeof(LanternA), typeof(LanternAA),
        typeof(LanternB), typeof(LanternC), typeof(LanternD), typeof(Pond), typeof(SculptureFarmer),
        typeof(SculptureGoat), typeof(SculptureLion), typeof(SculptureLionGold), typeof(Swing), typeof(GardenWindMill),
        typeof(Workshop), typeof(Tent), typeof(Table), typeof(Swan), typeof(SunBed),
        typeof(Scarecrow), typeof(Privy), typeof(PrivyGold), typeof(LanternGold), typeof(LanternGoldA),
        typeof(GardenGnome), typeof(Fire), typeof(Easel), typeof(EaselMonaLisa), typeof(EaselPiet),
        typeof(BowWedding), typeof(BenchWhite), typeof(Barrow), typeof(BarrowGarden), typeof(ChessTable),
        typeof(Rainbow), typeof(GardenFurniture), typeof(SwingDouble), typeof(FlowerFountain), typeof(Bike),
        typeof(SantasSledge), typeof(Snowman), typeof(GardenLantern), typeof(GardenPool), typeof(PondBridge),
        typeof(FlowerInPot), typeof(Patch), typeof(PatchA), typeof(PatchB), typeof(PatchC),
        typeof(SmallDecorationTree), typeof(SmallDecorationTreeA), typeof(TreeSlim), typeof(FlowerPlotBlue), typeof(FlowerPlotRed),
        typeof(FlowerPlotYellow), typeof(FlowerPlotPink), typeof(PatchTallBlue), typeof(PatchTallPink), typeof(PatchTallRed),
        typeof(Sunflowers), typeof(BluePoppies), typeof(PottedTree), typeof(FarmerHedge), typeof(GoatHedge),
        typeof(PigHedge), typeof(SwanHedge), typeof(ChristmasTree), typeof(ConiferMini), typeof(ConiferBig),
        typeof(FenceBrown), typeof(FenceWhite), typeof(FenceWhiteA), typeof(FenceWooden), typeof(Hedge),
        typeof(PathSand), typeof(Pavement), typeof(PavementA), typeof(PathStone), typeof(PathGold),
        typeof(WallBrick), typeof(WallStone), typeof(WallGold), typeof(FlowerFenceYellow), typeof(FlowerFencePink),
        typeof(CatHouse1), typeof(CatHouse2), typeof(CatHouse3), typeof(CatHouse4),
        typeof(DogHouse1), typeof(DogHouse2), typeof(DogHouse3), typeof(DogHouse4)
    };
    /// <summary>
    /// Only exposed through the specials property; no price is set up from this list.
    /// </summary>
    private List<Type> _special = new List<Type> {
        typeof(Tractor), typeof(Well), typeof(TrainStation), typeof(Bridge), typeof(WaterMill)
    };
    private List<Type> _crops = new List<Type> {
        typeof(Wheat), typeof(Corn), typeof(Bean), typeof(Sugarcane), typeof(Carrot),
        typeof(Pumpkin), typeof(Cotton), typeof(Tomato), typeof(Potato), typeof(Strawberry)
    };

    /// <summary>
    /// Private so that items come only through instance; UpdateCounter is kept in one static
    /// delegate, made on the first call, and registered for both event types.
    /// </summary>
    private Shop() {
        if (bei == null) {
            bei = UpdateCounter;
        }
        Events.Register(bei,
                        GameEvent.Type.FARM_LEVEL,
                        GameEvent.Type.ITEM_UNLOCKED );
    }

    // Dictionary holding a counter for each type in the type tree: e.g. for Building => number of
    // unlockable buildings, for Decoration => number of unlockable decorations, for Plant => number of unlockable plants, etc.
    private static Dictionary<Type, int> typeCounterToUnlock = new Dictionary<Type, int>();

    // ------------------------------------------ GETTERS & SETTERS ----------------------------------- //
    public static List<Type> buildings { get { return instance._buildings; } }
    public static List<Type> decorations { get { return instance._decorations; } }
    public static List<Type> animals { get { return instance._animals; } }
    public static List<Type> specials { get { return instance._special; } }
    public static List<Type> crops { get { return instance._crops; } }

    // --------------------------------------------- STATIC METHODS ----------------------------------------- //
    public static void UpdateItemPrice(Type itemType, int itemsCount, int basePrice) {
        // Field prices are never scaled by how many the player owns.
        if (itemType == typeof(Field)) return;

        int code = Utils.StableHash(itemType.Name);
        // Types with no shop item are ignored instead of throwing.
        if (instance._shopItems.ContainsKey(code)) {
            ShopItem item = instance._shopItems[code];
            // A factor of zero or below leaves the price as it is.
            if (item.priceIncreaseFactor > 0) {
                // Example: factor 0.1, 3 owned and base price 250 give 1.3 × 250 = 325, and taking
                // off 325 % 10 makes the new price 320.
                float priceFactor = 1 + item.priceIncreaseFactor * itemsCount;
                int newPrice = Mathf.RoundToInt(basePrice * priceFactor);
                newPrice -= (newPrice % 10);
                // Passes no currency, so the price is stored as Coins.
                item.SetPrice(newPrice);
            }
        }
    }

    private static void UpdateBuildingsPrices() {
        foreach (Type buildingType in instance._buildings) {
            // The count comes from GameController, and the base price from the item's
            // basePriceAmount, not its current price, so increases never stack.
            int buildingsCount = GameController.instance.GetBuildingsCountForType(buildingType);
            UpdateItemPrice(buildingType, buildingsCount, instance._shopItems[Utils.StableHash(buildingType.Name)].basePriceAmount);
        }
    }

    private static void UpdateAnimalsPrices() {
        foreach (Type animalType in instance._animals) {
            int animalsCount = GameController.instance.GetAnimalsCountForType(animalType);
            UpdateItemPrice(animalType, animalsCount, instance._shopItems[Utils.StableHash(animalType.Name)].basePriceAmount);
        }
    }

    // That "Instance" is to have a non-static handle that may be eligible for "saves"
    // (needed to store "unlocked" state for each ShopItem)
    private static Shop _instance = null;
    /// <summary>
    /// Holds the UpdateCounter delegate that the constructor registers.
    /// </summary>
    private static Action<GameEvent> bei = null;
}
