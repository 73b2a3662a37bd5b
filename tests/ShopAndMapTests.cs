using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The shop, decorations, obstacles and land for sale, played on a farm the host started
/// and the player brought to level 9 with the console, by taps and drags on the game's objects.
/// </summary>
public class ShopAndMapTests : IClassFixture<ShopAndMapTests.Farm>
{
    // The farm the tests share: intro skipped, experience and coins from the console.
    public class Farm : SharedFarm
    {
        public Farm()
        {
            Events.Reset();
            HostScene.Print = l => { printed.Add(l); answers.Add(l); };
            HostScene.Setup(dataPath);
            HostScene.Build();
            Assert.True(HostScene.RunUntilLoaded(HostScene.MaxLoadFrames), string.Join("\n", printed));
            HostScene.Wait(1);
            HostScene.Handle(":tap WrapperA/Curtain/Skip");
            Assert.True(HostScene.RunUntilIntroEnds(HostScene.MaxIntroSeconds));
            HostScene.Handle("expmaster 1900");
            HostScene.Handle("coinmaster");
            ClosePopups();
        }
    }

    public ShopAndMapTests(Farm farm)
    {
        ClosePopups();
    }

    // The player closes what the game pops up (level-ups, hints, the new day) until it stays quiet.
    static void ClosePopups()
    {
        for (int i = 0, quiet = 0; i < 60 && quiet < 2; i++)
        {
            HostScene.Wait(1);
            if (Panel.current == null || !Panel.current.IsShowing()) { quiet++; continue; }
            quiet = 0;
            Panel.current.Dismiss();
        }
    }

    static readonly List<string> answers = new List<string>();

    // A line the player types or a touch; a touch must land on an object that shows.
    static void Do(string line, float wait = 1f)
    {
        answers.Clear();
        HostScene.Handle(line);
        Assert.DoesNotContain(answers, a => a.StartsWith("no active object"));
        HostScene.Wait(wait);
    }

    static int coins { get { return GameController.store.coins; } }
    static int gems { get { return GameController.store.gems; } }

    // The shop on the given tab (and decoration category), as the player opens it from the HUD.
    static void OpenShop(string tab, string category = null)
    {
        // A HUD that faded out while the farm was left alone comes back at the first touch.
        if (!UIController.hud.isShowing) Do(":tap ButtonShop");
        Do(":tap ButtonShop");
        Assert.True(Panel.IsShowing<ShopPanel>());
        if (Device.Find("InactiveTabs/" + tab) != null) Do(":tap InactiveTabs/" + tab);
        if (category != null && Device.Find("CategoryPanel/InactiveTabs/" + category) != null) Do(":tap CategoryPanel/InactiveTabs/" + category);
    }

    static ListItem[] rows { get { return Panel.current.GetComponentsInChildren<ListItem>(); } }

    // The row the player reads the item's name on, as a device path.
    static string Row(string name)
    {
        int index = Array.FindIndex(rows, r => r.GetCachedComponent<Text>("Description/Name").text == name);
        Assert.True(index >= 0, name + " is not listed");
        return "ShopItem#" + (index + 1);
    }

    static string RowText(string name, string child)
    {
        Text text = rows.First(r => r.GetCachedComponent<Text>("Description/Name").text == name).GetCachedComponent<Text>("Description/" + child);
        return text.gameObject.activeSelf ? text.text : null;
    }

    static T[] OnMap<T>() where T : MapObject
    {
        return UnityEngine.Object.FindObjectsOfType<T>().Where(o => o.isPlacedOnMap && !o.IsDisposed()).ToArray();
    }

    static Vector3 Spot(int i)
    {
        return Device.Find("CameraSpots/Spot" + i).transform.position;
    }

    static IEnumerable<string> Toasts()
    {
        return UnityEngine.Object.FindObjectsOfType<ToastMessage>().SelectMany(t => t.GetComponentsInChildren<Text>()).Select(t => t.text);
    }

    static void AssertNear(Vector3 expected, Vector3 actual)
    {
        Assert.True(Vector3.Distance(expected, actual) <= 1f, expected + " != " + actual);
    }

    [Fact]
    public void ADecorationIsBoughtForCoinsAndAnotherForGemsByDraggingThemOntoFreeLand()
    {
        OpenShop("Decorations", "Plants");
        int price = int.Parse(RowText("FlowerPlotBlue", "Price"));
        int before = coins, exp = GameController.farmLevelController.totalExperience;
        Do(":drag " + Row("FlowerPlotBlue") + " CameraSpots/Spot3", 2);

        Assert.Equal(Decoration.GetParameter<int>(typeof(FlowerPlotBlue), Params.PRICE), price);
        Assert.Equal(before - price, coins);
        Assert.Equal(exp + Decoration.GetParameter<int>(typeof(FlowerPlotBlue), Params.EXPERIENCE), GameController.farmLevelController.totalExperience);
        AssertNear(Spot(3), OnMap<FlowerPlotBlue>().Single().transform.position);
        Assert.Contains(OnMap<FlowerPlotBlue>().Single(), GameController.decorations);

        OpenShop("Decorations", "Miscellaneous");
        int gemPrice = int.Parse(RowText("Snowman", "Price")), gemsBefore = gems;
        Do(":drag " + Row("Snowman") + " CameraSpots/Spot1", 2);

        Assert.Equal(gemsBefore - gemPrice, gems);
        AssertNear(Spot(1), OnMap<Snowman>().Single().transform.position);
    }

    [Fact]
    public void ABuyWithoutTheGemsOrOntoTakenLandIsRefusedAndCostsNothing()
    {
        OpenShop("Decorations", "Miscellaneous");
        int gemsBefore = gems, coinsBefore = coins;
        Assert.True(gems < int.Parse(RowText("SantasSledge", "Price")));
        Do(":drag " + Row("SantasSledge") + " CameraSpots/Spot2", 0.5f);

        Assert.Contains("Not enough gems", Toasts());
        Assert.Empty(OnMap<SantasSledge>());
        Assert.Equal(gemsBefore, gems);
        // The shop closes and the gem shop opens, offline here.
        HostScene.Wait(3);
        Assert.True(Panel.IsShowing<CurrencyShopPanel>());
        Assert.Contains(BackendManager.instance.offlineReasonText, Panel.current.GetComponentsInChildren<Text>().Select(t => t.text));
        Do(":tap CurrencyShopPanel/Wrapper/CloseButton");

        OpenShop("Decorations", "Miscellaneous");
        int hay = OnMap<Hay>().Length;
        Do(":drag " + Row("Hay") + " Buildings/Home", 0.5f);

        Assert.Contains("You can't place it here", Toasts());
        Assert.Equal(hay, OnMap<Hay>().Length);
        Assert.Equal(coinsBefore, coins);
    }

    [Fact]
    public void ABuildingUsesUpItsLimitAndItsNextCopyCostsMore()
    {
        OpenShop("Buildings");
        Assert.Equal("150", RowText("Henhouse", "Price"));
        Assert.Equal("Used 0/1", RowText("Henhouse", "Used"));
        int before = coins;
        Do(":drag " + Row("Henhouse") + " CameraSpots/Spot6", 2);

        Assert.Equal(before - 150, coins);
        AssertNear(Spot(6), OnMap<Henhouse>().Single().transform.position);
        // With the limit used up the shop closes; opened again it shows the henhouse used and dearer.
        Assert.False(Panel.IsShowing<ShopPanel>());
        OpenShop("Buildings");
        Assert.Equal("Used 1/1", RowText("Henhouse", "Used"));
        Assert.Null(RowText("Henhouse", "Price"));
        Assert.False(rows.First(r => r.GetCachedComponent<Text>("Description/Name").text == "Henhouse").dragEnabled);
        // 150 * (1 + 0.5 * 1), down to tens.
        Assert.Equal(220, Shop.GetPrice(typeof(Henhouse)).count);
    }

    [Fact]
    public void ADecorationIsRotatedMovedStoredAndPlacedAgainForFree()
    {
        OpenShop("Decorations", "Miscellaneous");
        Do(":drag " + Row("Bench") + " CameraSpots/Spot5", 2);
        Do(":tap ShopPanel/CloseButton");
        Bench bench = OnMap<Bench>().Single();
        string path = HostScene.PathOf(bench.transform);

        // A long press opens its panel.
        Do(":hold " + path);
        Assert.True(Panel.IsShowing<DecorationInfoPanel>());
        Do(":tap ButtonRotate");
        Assert.Equal(270f, bench.transform.rotation.eulerAngles.y, 1);
        Do(":drag " + path + " CameraSpots/Spot7", 2);
        AssertNear(Spot(7), bench.transform.position);

        int stored = Storage.decorationsStorage.Count(typeof(Bench));
        Do(":tap ButtonStorage", 2);
        Assert.Empty(OnMap<Bench>());
        Assert.Equal(stored + 1, Storage.decorationsStorage.Count(typeof(Bench)));

        OpenShop("Decorations", "Miscellaneous");
        Assert.Null(RowText("Bench", "Price"));
        int before = coins;
        Do(":drag " + Row("Bench") + " CameraSpots/Spot5", 2);
        Assert.Equal(before, coins);
        Assert.Equal(stored, Storage.decorationsStorage.Count(typeof(Bench)));
        AssertNear(Spot(5), OnMap<Bench>().Single().transform.position);
    }

    [Fact]
    public void ATreeIsClearedWithASawAndGivesItsExperience()
    {
        Do("collect Saw 1");
        ClosePopups();
        int saws = Storage.GetCount(typeof(Saw)), exp = GameController.farmLevelController.totalExperience;
        Do(":tap Obstacles/Tree");
        Assert.True(Panel.IsShowing<ObstaclePanel>());
        Do(":drag IconicItem Obstacles/Tree", 7);

        Assert.Equal(saws - 1, Storage.GetCount(typeof(Saw)));
        Assert.Empty(OnMap<TreeSmallObstacle>());
        Assert.True(GameController.obstacles[new Vector3(-20, 0, -30)].isDestroyed);
        Assert.Equal(exp + Params.GetGeneralGameParam<int>("OBSTACLE_BIG_EXP"), GameController.farmLevelController.totalExperience);
    }

    [Fact]
    public void WithoutAHatchetTheStumpStaysAndTheGameOffersTheToolForGems()
    {
        Assert.Equal(0, Storage.GetCount(typeof(Hatchet)));
        int gemsBefore = gems;
        Do(":tap Obstacles/Stump");
        Do(":drag IconicItem Obstacles/Stump", 2);

        Assert.True(Panel.IsShowing<AlertDialog>());
        string[] texts = Panel.current.GetComponentsInChildren<Text>().Select(t => t.text).ToArray();
        Assert.Contains("You are missing", texts);
        Assert.Contains(new Hatchet().GetGemsValue().count.ToString(), texts);
        // The player declines by tapping beside the dialog.
        Do(":tap PlayArea");
        Assert.False(Panel.IsShowing<AlertDialog>());
        Assert.Single(OnMap<TrunkSmallObstacle>());
        Assert.Equal(gemsBefore, gems);
    }

    [Fact]
    public void LandDeedsBoughtAtTheMayorsHouseBuyThePlotForSale()
    {
        AreaForSale area = OnMap<AreaForSale>().Single();
        Bounds plot = area.GetBounds();
        int price = area.GetPrice().count;
        Do(":tap Obstacles/AreaForSale");
        Assert.True(Panel.IsShowing<AreaForSalePanel>());
        Assert.Contains("0/" + price, Panel.current.GetComponentsInChildren<Text>().Select(t => t.text));

        // Short of deeds the panel sends the player to the mayor's shop.
        Do(":tap AreaForSalePanelContent/BuyButton");
        Assert.True(Panel.IsShowing<MajorShopPanel>());
        int before = coins, deedPrice = new LandDeed().GetSellPrice();
        for (int i = 0; i < price; i++) Do(":tap MajorShopPanel/Wrapper/Content/BuyButton", 0.2f);
        Assert.Equal(price, Storage.GetCount(typeof(LandDeed)));
        Assert.Equal(before - price * deedPrice, coins);
        Do(":tap MajorShopPanel/Wrapper/CloseButton");

        int exp = GameController.farmLevelController.totalExperience;
        Do(":tap Obstacles/AreaForSale");
        Assert.Contains(price + "/" + price, Panel.current.GetComponentsInChildren<Text>().Select(t => t.text));
        Do(":drag IconicItem Frame/DropTarget", 4);

        Assert.Equal(0, Storage.GetCount(typeof(LandDeed)));
        Assert.Empty(OnMap<AreaForSale>());
        Assert.True(GameController.map.IsOnFreeSpace(plot));
        Assert.Equal(exp + Params.GetGeneralGameParam<int>("OBSTACLE_BIG_EXP"), GameController.farmLevelController.totalExperience);
    }

    // The shape a path or fence piece took from its neighbours: the index of the mesh it shows.
    static int Shape(BasePathDecoration piece)
    {
        string mesh = piece.GetComponentInChildren<MeshFilter>().sharedMesh.name;
        return int.Parse(mesh.Substring(piece.GetType().Name.Length));
    }

    [Fact]
    public void PathPiecesLaidSideBySideJoinAndTakeTheirShapesFencesJoinOnlyFencesAndAMovedPieceLetsGo()
    {
        OpenShop("Decorations", "PathsFences");
        int price = int.Parse(RowText("PathStone", "Price")), before = coins;
        // A corner: a piece, one beside it and one below it, each dragged out of the shop.
        foreach (string to in new[] { "CameraSpots/Spot3@5,0", "CameraSpots/Spot3@6.5,0", "CameraSpots/Spot3@5,1.5" })
            Do(":drag " + Row("PathStone") + " " + to, 2);

        Assert.Equal(before - 3 * price, coins);
        PathStone[] path = OnMap<PathStone>().OrderBy(p => p.transform.position.x).ThenBy(p => p.transform.position.z).ToArray();
        Assert.Equal(3, path.Length);
        PathStone corner = path[0], below = path[1], beside = path[2];
        Assert.Same(beside, corner.left);
        Assert.Same(below, corner.bottom);
        Assert.Same(corner, beside.right);
        Assert.Same(corner, below.top);
        Assert.Equal(3, Shape(corner));
        Assert.Equal(1, Shape(beside));
        Assert.Equal(90f, beside.GetComponentInChildren<MeshFilter>().transform.localRotation.eulerAngles.y, 1);
        Assert.Equal(0, Shape(below));

        // Fences beside the path join each other, not the path.
        Do(":drag " + Row("FenceWooden") + " CameraSpots/Spot3@3.5,0", 2);
        Do(":drag " + Row("FenceBrown") + " CameraSpots/Spot3@2,0", 2);
        FenceWooden wooden = OnMap<FenceWooden>().Single();
        FenceBrown brown = OnMap<FenceBrown>().Single();
        Assert.Null(corner.right);
        Assert.Same(brown, wooden.right);
        // The piece on the right draws the shared length; the other stays a post.
        Assert.Equal(3, Shape(brown));
        Assert.Equal(0, Shape(wooden));
        Do(":tap ShopPanel/CloseButton");

        // Moved away, the piece beside lets go and the corner becomes a straight piece.
        string piece = HostScene.PathOf(beside.transform);
        piece += "#" + Enumerable.Range(1, 3).First(n => Device.Find(piece + "#" + n) == beside.gameObject);
        Do(":hold " + piece);
        Do(":drag " + piece + " CameraSpots/Spot3@8,0", 2);
        AssertNear(Spot(3) + new Vector3(8f, 0f, 0f), beside.transform.position);
        Assert.True(beside.isSingle);
        Assert.Null(corner.left);
        Assert.Equal(0, Shape(corner));
    }

    // The HUD's coins open the coins tab, a button a chest or coin pack; a coin pack is paid in gems.
    [Fact]
    public void TheCoinsTabListsItsPacksAndAPackTradesItsGemsForItsCoins()
    {
        if (!UIController.hud.isShowing) Do(":tap CoinsIndicator/Button");
        Do(":tap CoinsIndicator/Button");
        Assert.True(Panel.IsShowing<CurrencyShopPanel>());
        int price = Params.GetGeneralGameParam<int>("IAP_COINS_PACK1_PRICE"), amount = Params.GetGeneralGameParam<int>("IAP_COINS_PACK1_AMOUNT");
        Transform pack = Device.Find("AdditionalShopView/CoinsPack1").transform;
        Assert.Equal(amount.ToString(), pack.Find("Amount").GetComponent<Text>().text);
        Assert.Equal(price.ToString(), pack.Find("Price/Text").GetComponent<Text>().text);
        Assert.Null(Device.Find("AdditionalShopView/ChestSilver/Price"));

        int coinsBefore = coins, gemsBefore = gems;
        Assert.True(gems >= price);
        Do(":tap AdditionalShopView/CoinsPack1", 2);
        Assert.False(Panel.IsShowing<CurrencyShopPanel>());
        Assert.Equal(gemsBefore - price, gems);
        Assert.Equal(coinsBefore + amount, coins);
    }

    // No code of the game opens the gate choice (UIController.ShowChangeFarmGatePanel has no caller and
    // Gate.ChangeModel runs only on a load): the gate's sign opens the diary where the farm is named,
    // as the tutorial's renaming quest leads the player.
    [Fact]
    public void TheFarmGateOpensTheDiaryWhereTheFarmIsNamedAndItsSignShowsTheName()
    {
        Do(":tap Board/Gate", 2);
        Assert.True(Panel.IsShowing<FarmersDiaryPanel>());
        InputField name = ((FarmersDiaryPanel)Panel.current).GetFarmNameInputField();
        Assert.Same(Device.Find("FarmersDiaryPlayersPage/Name"), name.gameObject);

        // The player types the name into the field and closes the diary.
        Do(":type FarmersDiaryPlayersPage/Name Sunny Acres");
        Do(":tap FarmersDiaryPanel/Wrapper/CloseButton", 2);

        Assert.False(Panel.IsShowing<FarmersDiaryPanel>());
        Assert.Equal("Sunny Acres", GameController.farmName);
        Assert.Equal("Sunny Acres", GameController.farmGate.textMesh.text);
        Assert.Equal(1, Storage.decorationsStorage.Count(typeof(DefaultGate)));
    }

    [Fact]
    public void ALockedFishingSectorIsRefusedWhileTheFishermanIsARuin()
    {
        Assert.False(GameController.fisherman.IsRepaired());
        Do(":tap FishingSectorLocks/Lock2");

        Assert.Contains("Repair the Boat first.", Toasts());
        Assert.False(Panel.IsShowing<FishingSectorLockPanel>());
        Assert.Equal(0, GameController.fishingSectors.Single(s => s.index == 2).currentLevel);
    }

    [Fact]
    public void CollectedCloversAreStoredAndNotCountedAsCoins()
    {
        int clovers = GameController.store.clovers;
        long coinsCollected = GameController.stats.playerStats.totalCoins;
        Do("collect Clover 1");

        Assert.Equal(clovers + 1, GameController.store.clovers);
        Assert.Equal(coinsCollected, GameController.stats.playerStats.totalCoins);
    }
}

/// <summary>
/// A fishing sector of the lake bought with land deeds, on a farm past the fisherman's
/// level whose fisherman the player repaired by taps.
/// </summary>
public class FishingSectorLockTests : IClassFixture<FishingSectorLockTests.Lake>
{
    public class Lake : SharedFarm
    {
        // The price the repair panel showed and the coins the tap on it took.
        public readonly int shown, paid;

        public Lake()
        {
            OrdersPlay.Start(dataPath, printed, 20000);
            // The fisherman's repair is bought on its panel, rushed with gems and its gift taken.
            OrdersPlay.Tap("Buildings/Fisherman");
            shown = int.Parse(Device.Find("UpcomingFeaturePanel/Wrapper/ValueButton/Text").GetComponent<Text>().text);
            int coins = GameController.store.coins;
            OrdersPlay.Tap("UpcomingFeaturePanel/Wrapper/ValueButton");
            paid = coins - GameController.store.coins;
            OrdersPlay.ClosePopups();
            OrdersPlay.Tap("Buildings/Fisherman");
            OrdersPlay.Tap("StatusBar/RushButton/Button");
            OrdersPlay.ClosePopups();
            OrdersPlay.Tap("Buildings/Fisherman");
            OrdersPlay.ClosePopups();
        }
    }

    readonly Lake lake;

    public FishingSectorLockTests(Lake lake)
    {
        this.lake = lake;
        OrdersPlay.ClosePopups();
    }

    static string[] PanelTexts() { return Panel.current.GetComponentsInChildren<Text>().Select(t => t.text).ToArray(); }

    [Fact]
    public void LandDeedsFromTheMayorOpenTheNextSectorOfTheLake()
    {
        Assert.True(GameController.fisherman.IsRepaired());
        // The fisherman's panel shows the boat, whose repair price it charged.
        Assert.Equal(GameController.boat.GetRepairPrice().count, lake.shown);
        Assert.Equal(lake.shown, lake.paid);
        FishingSector sector = GameController.fishingSectors.Single(s => s.index == 2);
        FishingSectorLock sectorLock = Device.Find("FishingSectorLocks/Lock2").GetComponent<FishingSectorLock>();
        Assert.Equal(0, sector.currentLevel);
        Assert.False(sector.mainCollider.enabled);
        int price = sectorLock.GetPrice().count, exp = GameController.farmLevelController.totalExperience;
        Vector3 place = sectorLock.transform.position;

        OrdersPlay.Tap("FishingSectorLocks/Lock2");
        Assert.True(Panel.IsShowing<FishingSectorLockPanel>());
        Assert.Contains("0/" + price, PanelTexts());
        // Short of deeds the panel sends the player to the mayor's shop.
        OrdersPlay.Tap("FishingSectorLockPanelContent/BuyButton");
        Assert.True(Panel.IsShowing<MajorShopPanel>());
        for (int i = 0; i < price; i++) OrdersPlay.Tap("MajorShopPanel/Wrapper/Content/BuyButton");
        OrdersPlay.Tap("MajorShopPanel/Wrapper/CloseButton");
        OrdersPlay.Tap("FishingSectorLocks/Lock2");
        Assert.Contains(price + "/" + price, PanelTexts());
        HostScene.Handle(":drag IconicItem Frame/DropTarget");
        HostScene.Wait(4);

        Assert.Equal(0, Storage.GetCount(typeof(LandDeed)));
        Assert.True(GameController.obstacles[place].isDestroyed);
        Assert.Null(Device.Find("FishingSectorLocks/Lock2"));
        // The sector opens at its first level with its first fish in.
        Assert.Equal(1, sector.currentLevel);
        Assert.Equal(1, sector.fill);
        Assert.True(sector.mainCollider.enabled);
        Assert.Equal(exp + sectorLock.GetResource().count, GameController.farmLevelController.totalExperience);
    }
}
