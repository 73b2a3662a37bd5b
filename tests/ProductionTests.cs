using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Production buildings, storage and building upgrades, played on a farm the host started:
/// the tutorial's ruins repaired by hand, then level 12, coins and gems from the console.
/// </summary>
public class ProductionTests : IClassFixture<ProductionTests.Farm>
{
    public class Farm : SharedFarm
    {
        public Farm()
        {
            OrdersPlay.SkipIntro(dataPath, printed);
            foreach (string ruin in new[] { "Home", "Silo", "Barn" }) RepairRuin(ruin);
            HostScene.Handle("expmaster 6000");
            for (int i = 0; i < 60 && GameController.farmLevel < 12; i++) HostScene.Wait(1);
            HostScene.Handle("coinmaster");
            HostScene.Handle("gemmaster");
            ClosePopups();
        }

        // The tutorial's ruins: the player taps one and drops the repair on it.
        static void RepairRuin(string name)
        {
            for (int i = 0; i < 5 && !Panel.IsShowing<AbandonedBuildingPanel>(); i++)
            {
                if (Panel.IsShowing<InstructionPopup>()) Tap("InstructionPopup/Button");
                else if (Panel.IsShowing<QuestInstructionPopup>()) Tap("QuestInstructionPopup/Button");
                else Tap("Buildings/" + name);
            }
            HostScene.Handle(":drag IconicItem Buildings/" + name);
            HostScene.Wait(2);
            Assert.True(GameController.buildings.First(b => b.name == name).IsRepaired());
        }

        /// <summary>
        /// The farm's windmill, bought from the shop and its construction rushed the first time it is
        /// asked for; idle, with nothing left to collect.
        /// </summary>
        public Windmill Windmill()
        {
            Windmill mill = GameController.buildings.OfType<Windmill>().FirstOrDefault();
            if (mill == null)
            {
                Buy(typeof(Windmill), "CameraSpots/Spot3");
                mill = GameController.buildings.OfType<Windmill>().Single();
                OpenPanel<BuildingConstructionPanel>(mill);
                Tap("BuildingConstructionPanelContent/StatusBar/RushButton/Button");
                Tap(Path(mill));
                WaitUntil(() => mill.constructionReady, 10);
                ClosePopups();
            }
            Assert.True(mill.constructionReady);
            Assert.True(mill.productionController.IsIdle() && mill.waitingToCollectCount == 0);
            return mill;
        }
    }

    readonly Farm _farm;

    public ProductionTests(Farm farm)
    {
        _farm = farm;
        ClosePopups();
    }

    static void Tap(string path)
    {
        OrdersPlay.Tap(path);
    }

    static void Drag(string from, string to)
    {
        HostScene.Handle(":drag " + from + " " + to);
        HostScene.Wait(1);
    }

    static string Path(Component c)
    {
        return HostScene.PathOf(c.transform);
    }

    public static void ClosePopups()
    {
        OrdersPlay.ClosePopups();
    }

    // The player scrolls the map until the object is in the middle of the screen.
    static void LookAt(Component target)
    {
        HostScene.Handle(":look " + Path(target));
    }

    static void WaitUntil(Func<bool> condition, float seconds)
    {
        for (float t = 0; t < seconds && !condition(); t += 0.5f) HostScene.Wait(0.5f);
    }

    static T OpenPanel<T>(Component target) where T : Panel
    {
        LookAt(target);
        return OpenPanel<T>(Path(target));
    }

    // Taps the object until the game shows the panel it opens (a tap may first close another one).
    static T OpenPanel<T>(string path) where T : Panel
    {
        for (int i = 0; i < 4 && !Panel.IsShowing<T>(); i++)
        {
            if (Panel.current != null && Panel.current.IsVisible() && !(Panel.current is T)) ClosePopups();
            Tap(path);
        }
        Assert.True(Panel.IsShowing<T>(), typeof(T).Name + " not shown, current " + Panel.current);
        return (T)Panel.current;
    }

    // The player brings a free place into view, opens the shop and drags the item's row onto it.
    static void Buy(Type item, string onto)
    {
        HostScene.Handle(":look " + onto);
        ShopPanel shop = OpenPanel<ShopPanel>("Canvas3D/HUD/ButtonShop");
        Drag("ShopItem#" + (Row(shop, li => ((ShopItem)li.tagObject).type == item) + 1), onto);
        ClosePopups();
    }

    // The position of a row among the shown rows of a panel's list.
    static int Row(Panel panel, Func<ListItem, bool> match)
    {
        List<ListItem> rows = panel.GetComponentsInChildren<ListItem>().Where(li => li.tagObject != null && li.gameObject.activeInHierarchy).ToList();
        int row = rows.FindIndex(li => match(li));
        Assert.True(row >= 0);
        return row;
    }

    static string RecipeItem(Panel panel, Type product)
    {
        return panel.GetType().Name + "/Prefabs/UI/FloatingPanel/List/Prefabs/UI/IconicItem#" + (Row(panel, li => li.tagObject is Recipe && ((Recipe)li.tagObject).product.type == product) + 1);
    }

    static void PassTime(int seconds)
    {
        HostScene.Handle("time " + (TimeSync.DEBUG_OFFSET - seconds));
        HostScene.Wait(1);
    }

    static void SetCount(Type product, int count)
    {
        Storage.ForType(product).RemoveProduct(product, Storage.GetCount(product));
        Storage.ForType(product).AwakeForceMode();
        Storage.Add(product, count);
    }

    static bool Shows(string text)
    {
        return UnityEngine.Object.FindObjectsOfType<Text>().Any(t => t.gameObject.activeInHierarchy && t.text == text);
    }

    // Lets the windmill finish what it holds, one recipe at a time, and collects every product.
    static void Empty(Windmill mill)
    {
        for (int i = 0; i < 10 && !mill.productionController.IsIdle(); i++) PassTime(mill.productionController.currentRecipe.productionTime);
        for (int i = 0; i < 10 && mill.waitingToCollectCount > 0; i++) Tap(Path(mill));
        ClosePopups();
    }

    [Fact]
    public void WindmillTurnsWheatIntoFeedQueuedRushedAndCollected()
    {
        Windmill mill = _farm.Windmill();
        SetCount(typeof(Wheat), 10);
        int feed = Storage.GetCount(typeof(ChickenFeed)), gems = GameController.store.gems;
        QueuedProductionBuildingPanel panel = OpenPanel<QueuedProductionBuildingPanel>(mill);
        Recipe recipe = RecipesManager.GetRecipe(typeof(ChickenFeed));

        // Two recipes dropped on the windmill: the first starts, the second waits in the queue; the
        // wheat of both is taken from the silo at once.
        Drag(RecipeItem(panel, typeof(ChickenFeed)), Path(mill));
        Drag(RecipeItem(panel, typeof(ChickenFeed)), Path(mill));
        Assert.True(mill.productionController.IsInProduction());
        Assert.Equal(1, mill.productionController.queueUsage);
        Assert.Equal(10 - 2 * recipe.ingredients[0].count, Storage.GetCount(typeof(Wheat)));

        // Rushed with gems, the first batch waits at the windmill and the queued one starts; time
        // passes and it waits there too.
        int rushPrice = mill.productionController.GetRushPrice();
        Tap("ProductionBuildingPanelContent/StatusBar/RushButton/Button");
        Assert.Equal(gems - rushPrice, GameController.store.gems);
        Assert.Equal(1, mill.waitingToCollectCount);
        PassTime(recipe.productionTime);
        Assert.Equal(2, mill.waitingToCollectCount);
        Assert.True(mill.productionController.IsIdle());

        // A tap on the windmill takes one batch into the barn; the HUD shows the barn's fill.
        Tap(Path(mill));
        Tap(Path(mill));
        Assert.Equal(0, mill.waitingToCollectCount);
        Assert.Equal(feed + 2 * recipe.quantity, Storage.GetCount(typeof(ChickenFeed)));
        Text fill = UIController.hud.capacityIndicator.transform.Find("Image/CapacityText").GetComponent<Text>();
        WaitUntil(() => fill.text == Storage.barn.count + "/" + Storage.barn.capacity, 5);
        Assert.Equal(Storage.barn.count + "/" + Storage.barn.capacity, fill.text);
        ClosePopups();
    }

    [Fact]
    public void MissingIngredientsAreOfferedForGemsAndTheLastUnitsNeedConfirming()
    {
        Windmill mill = _farm.Windmill();
        int gems = GameController.store.gems;
        SetCount(typeof(Wheat), 2);
        SetCount(typeof(Corn), 0);
        QueuedProductionBuildingPanel panel = OpenPanel<QueuedProductionBuildingPanel>(mill);

        // Cow feed without its corn: the game offers the corn for gems; the player has too few, so
        // nothing starts and the gem shop is offered instead.
        HostScene.Handle("SET StoreInventory.gems 1");
        Drag(RecipeItem(panel, typeof(CowFeed)), Path(mill));
        Assert.True(Panel.IsShowing<AlertDialog>());
        Tap("AlertDialog/Wrapper/ValueButton");
        Assert.True(Shows(Utils.GetLocalized("UI.NotEnoughGems")));
        Assert.True(mill.productionController.IsIdle());
        Assert.Equal(1, GameController.store.gems);
        Assert.Equal(2, Storage.GetCount(typeof(Wheat)));
        HostScene.Handle("SET StoreInventory.gems " + gems);
        ClosePopups();

        // The last two wheat: the game asks first; cancelled nothing starts, confirmed it does.
        panel = OpenPanel<QueuedProductionBuildingPanel>(mill);
        Drag(RecipeItem(panel, typeof(ChickenFeed)), Path(mill));
        Assert.True(Panel.IsShowing<LastIngredientsDialog>());
        Tap("LastIngredientDialog/Wrapper/CancelButton");
        Assert.True(mill.productionController.IsIdle());
        Assert.Equal(2, Storage.GetCount(typeof(Wheat)));
        panel = OpenPanel<QueuedProductionBuildingPanel>(mill);
        Drag(RecipeItem(panel, typeof(ChickenFeed)), Path(mill));
        Tap("LastIngredientDialog/Wrapper/ConfirmButton");
        Assert.True(mill.productionController.IsInProduction());
        Assert.Equal(0, Storage.GetCount(typeof(Wheat)));
        Empty(mill);
    }

    [Fact]
    public void FullQueueTakesNoMoreUntilTheNextSlotIsBoughtForItsPrice()
    {
        Windmill mill = _farm.Windmill();
        QueuedProductionController queue = mill.productionController;
        SetCount(typeof(Wheat), 30);
        QueuedProductionBuildingPanel panel = OpenPanel<QueuedProductionBuildingPanel>(mill);
        for (int i = queue.GetFreeProductionSlotsCount(); i >= 0; i--) Drag(RecipeItem(panel, typeof(ChickenFeed)), Path(mill));
        Assert.Equal(0, queue.GetFreeProductionSlotsCount());

        int wheat = Storage.GetCount(typeof(Wheat)), used = queue.queueUsage;
        Drag(RecipeItem(panel, typeof(ChickenFeed)), Path(mill));
        Assert.True(Shows(Utils.GetLocalized("UI.ProductionSlotsFull")));
        Assert.Equal(used, queue.queueUsage);
        Assert.Equal(wheat, Storage.GetCount(typeof(Wheat)));

        // The queue's last row sells one more slot, priced per slot already owned.
        int gems = GameController.store.gems, slots = queue.GetCapacity(), price = mill.GetNextProductionSlotPrice();
        Assert.Equal(Params.GetGeneralGameParam<int>("PRODUCTION_PRICE_PER_SLOT") * slots, price);
        Tap("ProductionQueueItem/ExpandButton/Button");
        Assert.Equal(gems - price, GameController.store.gems);
        Assert.Equal(slots + 1, queue.GetCapacity());
        Drag(RecipeItem(panel, typeof(ChickenFeed)), Path(mill));
        Assert.Equal(used + 1, queue.queueUsage);
        Empty(mill);
    }

    [Fact]
    public void SiloIsUpgradedWithThePartsTheDataAsksForAMissingOneBoughtWithGems()
    {
        StorageBuilding silo = GameController.siloBuilding;
        List<Ingredient> parts = silo.GetUpgradeIngredients();
        // Upgrade n takes n of each part (STORAGE_UPGRADE_*_PER_LEVEL is 1); the last part is missing.
        Assert.Equal(new[] { typeof(Hatchet), typeof(Boards), typeof(Screw) }, parts.Select(p => p.type));
        foreach (Ingredient part in parts) SetCount(part.type, part == parts[2] ? 0 : part.count);
        int capacity = Storage.silo.capacity, gems = GameController.store.gems;

        OpenPanel<StorageInfoPanel>(silo);
        Tap("StorageInfoPanel/Wrapper/Header/UpgradeButton");
        Assert.True(Panel.IsShowing<StorageBuildingUpgradePanel>());
        Tap("StorageBuildingUpgradePanel/Wrapper/Content/Part2/RushButton/Button");
        Assert.Equal(gems - parts[2].count * new Screw().GetGemsValue().count, GameController.store.gems);
        Tap("StorageBuildingUpgradePanel/Wrapper/Content/UpgradeButton");

        Assert.Equal(capacity + Building.GetParameter<int>(typeof(Silo), Params.LEVEL_BONUS), Storage.silo.capacity);
        Assert.All(parts, p => Assert.Equal(0, Storage.GetCount(p.type)));
        Assert.True(Panel.IsShowing<StorageInfoPanel>());
        Assert.True(Shows(Storage.silo.count + "/" + Storage.silo.capacity));
        ClosePopups();
    }

    [Fact]
    public void FullBarnLeavesTheFeedAtTheWindmillUntilTheBarnIsUpgraded()
    {
        Windmill mill = _farm.Windmill();
        SetCount(typeof(Wheat), 4);
        QueuedProductionBuildingPanel panel = OpenPanel<QueuedProductionBuildingPanel>(mill);
        Drag(RecipeItem(panel, typeof(ChickenFeed)), Path(mill));
        Tap("ProductionBuildingPanelContent/StatusBar/RushButton/Button");
        ClosePopups();
        Assert.Equal(1, mill.waitingToCollectCount);

        // The barn filled up with axes: the feed stays where it is.
        int filler = Storage.barn.capacity - Storage.barn.count, feed = Storage.GetCount(typeof(ChickenFeed));
        Storage.barn.AwakeForceMode();
        Storage.Add(typeof(Axe), filler);
        Tap(Path(mill));
        Assert.True(Shows(Utils.GetLocalized("UI.BarnIsFull")));
        Assert.Equal(1, mill.waitingToCollectCount);
        Assert.Equal(feed, Storage.GetCount(typeof(ChickenFeed)));
        ClosePopups();

        // The barn upgraded with its parts takes the feed.
        foreach (Ingredient part in GameController.barnBuilding.GetUpgradeIngredients()) SetCount(part.type, part.count);
        OpenPanel<StorageInfoPanel>(GameController.barnBuilding);
        Tap("StorageInfoPanel/Wrapper/Header/UpgradeButton");
        Tap("StorageBuildingUpgradePanel/Wrapper/Content/UpgradeButton");
        ClosePopups();
        Tap(Path(mill));
        Assert.Equal(0, mill.waitingToCollectCount);
        Assert.Equal(feed + RecipesManager.GetRecipe(typeof(ChickenFeed)).quantity, Storage.GetCount(typeof(ChickenFeed)));
        Storage.barn.RemoveProduct(typeof(Axe), filler);
        ClosePopups();
    }

    [Fact]
    public void BoughtHenhouseIsBuiltRushedWithGemsAndOpenedFromItsGiftBox()
    {
        int coins = GameController.store.coins, price = Shop.GetPrice(typeof(Henhouse)).count;
        Buy(typeof(Henhouse), "CameraSpots/Spot1");
        Henhouse henhouse = GameController.buildings.OfType<Henhouse>().Single();
        Assert.Equal(coins - price, GameController.store.coins);
        Assert.False(henhouse.constructionReady);

        // Under construction a tap shows the time left and its rush price.
        OpenPanel<BuildingConstructionPanel>(henhouse);
        int gems = GameController.store.gems, rushPrice = henhouse.constructionController.GetRushPrice();
        Tap("BuildingConstructionPanelContent/StatusBar/RushButton/Button");
        Assert.Equal(gems - rushPrice, GameController.store.gems);
        Assert.True(henhouse.constructionController.IsCompleted());
        Assert.False(henhouse.constructionReady);

        // Built, it waits under its gift box; a tap opens it and the building is ready, with the
        // construction experience.
        int experience = GameController.farmLevelController.totalExperience;
        Tap(Path(henhouse));
        WaitUntil(() => henhouse.constructionReady, 10);
        Assert.True(henhouse.constructionReady);
        Assert.Equal(1, henhouse.currentLevel);
        Assert.Equal(experience + Building.GetParameter<int>(typeof(Henhouse), Params.EXPERIENCE), GameController.farmLevelController.totalExperience);
        ClosePopups();
    }

    [Fact]
    public void BrokenBridgeIsRepairedForItsPriceOverTime()
    {
        Bridge bridge = GameController.buildings.OfType<Bridge>().Single();
        Assert.False(bridge.IsRepaired());
        int coins = GameController.store.coins, price = Building.GetParameter<int>(typeof(Bridge), Params.PRICE);

        UpcomingFeaturePanel panel = OpenPanel<UpcomingFeaturePanel>(bridge);
        Assert.Equal(price.ToString(), panel.transform.Find("Wrapper/ValueButton/Text").GetComponent<Text>().text);
        Tap("UpcomingFeaturePanel/Wrapper/ValueButton");
        Assert.Equal(coins - price, GameController.store.coins);
        Assert.False(bridge.constructionController.IsCompleted());

        PassTime(bridge.GetConstructionTime());
        Assert.True(bridge.constructionController.IsCompleted());
        Assert.NotNull(bridge._buildingGiftBox);
        Tap(Path(bridge));
        WaitUntil(() => bridge.IsRepaired(), 10);
        Assert.True(bridge.IsRepaired());
        Assert.Equal(1, bridge.currentLevel);
        ClosePopups();
    }

    [Fact]
    public void WindmillUpgradeNeedsItsCardThenTakesItsPrice()
    {
        Windmill mill = _farm.Windmill();
        int level = mill.currentLevel;
        Type card = mill.GetCollectibleCards()[level].GetType();
        Assert.False(mill.GetCollectibleCards()[level].IsUnlocked());
        int coins = GameController.store.coins, price = Params.GetGeneralGameParam<int>("BUILDING_UPGRADE_PRICE_LEVEL_" + (level + 1));

        // Without the next level's card the upgrade cannot be bought.
        OpenPanel<QueuedProductionBuildingPanel>(mill);
        Tap("ProductionBuildingPanelContent/UpgradeButton");
        BuildingUpgradePanel panel = UnityEngine.Object.FindObjectOfType<BuildingUpgradePanel>();
        Assert.True(Panel.IsShowing<BuildingUpgradePanel>());
        Assert.False(panel.GetComponentsInChildren<Button>().First(b => b.name == "UpgradeButton").interactable);
        Tap("BuildingUpgradePanel/Wrapper/Layout/UpgradeButton");
        HostScene.Wait(3);
        Assert.Equal(level, mill.currentLevel);
        Assert.Equal(coins, GameController.store.coins);
        ClosePopups();

        // The card's copies collected, the upgrade takes the level's price.
        while (Storage.GetCount(card) < mill.GetCollectibleCards()[level].GetTarget()) HostScene.Handle("collect " + card.Name);
        ClosePopups();
        OpenPanel<QueuedProductionBuildingPanel>(mill);
        Tap("ProductionBuildingPanelContent/UpgradeButton");
        Tap("BuildingUpgradePanel/Wrapper/Layout/UpgradeButton");
        HostScene.Wait(4);
        Assert.Equal(level + 1, mill.currentLevel);
        Assert.Equal(coins - price, GameController.store.coins);
        ClosePopups();
    }
}
