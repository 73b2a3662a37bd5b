/*
 * Drives the fishing side of a running farm through taps, finger moves on the rod's slider and
 * console lines sent to HostScene, then checks storage counts, experience, panels and the fishing
 * book's entries. The class fixture starts the farm once and repairs the boat, so every test
 * shares that farm and its stock. Each test reads the counts it needs before acting and compares
 * them afterwards rather than assuming fixed totals. Helpers build tap paths, with a "#n" suffix
 * picking the n-th matching row counted from 1, and move the game clock through the console's time
 * command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Fishing on a farm the host started and the player brought to the boat's level with
/// the console; the boat is repaired and the fisherman's gift taken by taps as the player does.
/// </summary>
public class FishingTests : IClassFixture<FishingTests.Farm>
{
    /// <summary>
    /// xUnit builds this once for the class; the repaired boat and opened fisherman it leaves
    /// behind are state every test relies on instead of repeating these steps.
    /// </summary>
    public class Farm : SharedFarm
    {
        public Farm()
        {
            OrdersPlay.Start(dataPath, printed, 20000);
            // The boat: its repair is bought on its panel, rushed with gems and its gift taken.
            OrdersPlay.Tap("Buildings/Boat");
            OrdersPlay.Tap("UpcomingFeaturePanel/Wrapper/ValueButton");
            // Each ClosePopups clears whatever panels the previous tap raised, so the next tap
            // lands on the building rather than on a panel in front of it.
            OrdersPlay.ClosePopups();
            OrdersPlay.Tap("Buildings/Boat");
            OrdersPlay.Tap("StatusBar/RushButton/Button");
            OrdersPlay.ClosePopups();
            OrdersPlay.Tap("Buildings/Boat");
            OrdersPlay.ClosePopups();
            // The fisherman, built with the boat, gives his gift too; his sector, shop and book open.
            OrdersPlay.Tap("Buildings/Fisherman");
            OrdersPlay.ClosePopups();
        }
    }

    /// <summary>
    /// xUnit creates a new instance for every test, so this runs before each one and clears panels
    /// an earlier test left open.
    /// </summary>
    public FishingTests()
    {
        OrdersPlay.ClosePopups();
    }

    /// <summary>
    /// Path of the boat's model inside the boat building; OpenLures and the hints test tap it to
    /// start the engine and reach the lure panel.
    /// </summary>
    const string BoatModel = "Buildings/Boat/Prefabs/Buildings/Boat/BoatLevel1";

    /// <summary>
    /// A property rather than a field, so every use reads the fishing boat the boat building holds
    /// at that moment.
    /// </summary>
    static FishingBoat boat { get { return GameController.boat.fishingBoat; } }

    [Fact]
    public void ALureCastFromTheBoatCatchesAFishThatIsReeledInEnteredInTheBookAndClaimed()
    {
        Assert.True(GameController.boat.IsRepaired());
        // Two blue lures are added by console so the cast has one to spend whatever earlier tests
        // used up.
        HostScene.Handle("collect BlueLure 2");
        int lures = Storage.GetCount(typeof(BlueLure)), fillets = Storage.GetCount(typeof(FishFillet));
        int experience = GameController.farmLevelController.totalExperience;
        // Catches summed over all book entries; a landed fish raises this sum by exactly one
        // whatever species bites.
        int caught = FishingRegistry.instance.GetFishingEntries().Sum(e => e.catchCount);

        OpenLures();
        // The path without "#n" taps the first lure row; the BlueLure count dropping by one
        // afterwards shows that row is the blue lure here.
        OrdersPlay.Tap("LureSelectionPanel/Prefabs/UI/IconicItem");
        Assert.Equal(FishingController.State.Thrown, boat.fishingController.state);
        // The wheel hides while a cast is out; the end of the test checks it is back once fishing
        // is over.
        Assert.False(UIController.boatPanel.Find("Wheel").gameObject.activeSelf);
        // Waiting 7 gives a fish time to take the bait before the state is checked.
        HostScene.Wait(7);
        Assert.Equal(FishingController.State.BaitTaken, boat.fishingController.state);

        // The player's finger pulls the rod's slider up, then keeps the fish's resistance in the middle.
        Slider slider = UIController.boatPanel.Find("FishingRodInput/Slider").GetComponent<Slider>();
        // Pressing the slider at 0 puts a finger down that the following :move lines slide.
        HostScene.Handle(":press FishingRodInput/Slider 0");
        // At most 1800 moves, stopping as soon as isFishing is false. While the bait is taken the
        // slider rises by 0.05 a move up to 1; once the fish is on it steers toward the middle:
        // resistance 0.7 gives (0.5 - 0.7) * 0.5 = -0.1, lowering the slider, and 0.3 raises it by
        // 0.1, always clamped to 0..1.
        for (int i = 0; i < 1800 && boat.fishingController.isFishing; i++)
            Move(boat.fishingController.state == FishingController.State.BaitTaken
                ? Mathf.Min(1f, slider.value + 0.05f)
                : Mathf.Clamp01(slider.value + (0.5f - boat.fishingController.fishResistance) * 0.5f));
        HostScene.Handle(":release");
        HostScene.Wait(5);

        Assert.True(Panel.IsShowing<FishCaughtPanel>());
        Assert.Equal(caught + 1, FishingRegistry.instance.GetFishingEntries().Sum(e => e.catchCount));
        Assert.Equal(lures - 1, Storage.GetCount(typeof(BlueLure)));
        // The experience reward is read from the controller before the claim, because the claim is
        // what adds it to the farm's total checked below.
        int reward = boat.fishingController.reward.Count<Experience>();
        OrdersPlay.Tap("FishCaughtPanel/ClaimButton");
        HostScene.Wait(2);

        // The blue lure's bonus fillet goes to the barn; the boat's controls come back.
        Assert.Equal(fillets + 1, Storage.GetCount(typeof(FishFillet)));
        Assert.Equal(experience + reward, GameController.farmLevelController.totalExperience);
        Assert.True(UIController.boatPanel.Find("Wheel").gameObject.activeSelf);
        Assert.Equal(FishingController.State.Idle, boat.fishingController.state);
    }

    // The finger on the slider slides to x in one frame.
    static void Move(float x)
    {
        // The invariant culture writes the value with a dot, so 0.35 never becomes 0,35 on a
        // machine whose locale uses a comma.
        HostScene.Handle(":move " + x.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }

    [Fact]
    public void AFishLeftToPullOnASlackLineBreaksItAndTheLureIsKept()
    {
        HostScene.Handle("collect BlueLure 1");
        int lures = Storage.GetCount(typeof(BlueLure));
        int caught = FishingRegistry.instance.GetFishingEntries().Sum(e => e.catchCount);
        OpenLures();
        OrdersPlay.Tap("LureSelectionPanel/Prefabs/UI/IconicItem");
        HostScene.Wait(7);
        // The rest of the test needs the fish on the bait, so the state is checked before the
        // finger touches the slider.
        Assert.Equal(FishingController.State.BaitTaken, boat.fishingController.state);

        // The finger pulls the slider halfway up and the fish is on; while the finger rests the fish
        // pulls the resistance. Then the finger lets the line go slack and lifts, and the fish pulls
        // the resistance out of the rod's band.
        HostScene.Handle(":press FishingRodInput/Slider 0");
        HostScene.Handle(":move 0.5 0.5");
        Assert.Equal(FishingController.State.FishTaken, boat.fishingController.state);
        float resistance = boat.fishingController.fishResistance;
        HostScene.Frame();
        Assert.NotEqual(resistance, boat.fishingController.fishResistance);
        HostScene.Handle(":move 0 0.5");
        HostScene.Handle(":release");
        // Up to 60 waits of 0.5 for the line to break; the loop ends early once isFishing turns
        // false.
        for (int i = 0; i < 60 && boat.fishingController.isFishing; i++) HostScene.Wait(0.5f);
        // The toast comes out of the pool some frames after the break.
        HostScene.Wait(0.5f);

        Assert.Equal(FishingController.State.Idle, boat.fishingController.state);
        // Toasts() joins the texts of every toast shown, so Contains finds the key anywhere among
        // them.
        Assert.Contains("UI.LineBroken", Toasts());
        Assert.Equal(caught, FishingRegistry.instance.GetFishingEntries().Sum(e => e.catchCount));
        // Both counts equal their values from before the cast: a broken line records no catch and
        // spends no lure.
        Assert.Equal(lures, Storage.GetCount(typeof(BlueLure)));
        Assert.False(UIController.boatPanel.Find("FishingRodInput/Slider").gameObject.activeSelf);
        Assert.True(UIController.boatPanel.Find("Wheel").gameObject.activeSelf);
    }

    [Fact]
    public void TheConsoleCatchesAFishIntoTheBookWithNoRewardAndTheFirstCatchActivatesItsBronzeReward()
    {
        FishingRegistry.Entry entry = FishingRegistry.instance.GetFish(typeof(Pike));
        int count = entry.catchCount;
        int experience = GameController.farmLevelController.totalExperience;

        // The fish command lands a pike of mass 2.5 with no cast; only the last line of its reply,
        // trimmed, is compared.
        Assert.Equal("Catching...", HostScene.Submit("fish Pike 2.5").Split('\n').Last().Trim());
        HostScene.Wait(2);

        Assert.True(Panel.IsShowing<FishCaughtPanel>());
        // The claim button shows 0 experience, and the unchanged total at the end confirms the
        // console catch gives none.
        Assert.Equal("0", Panel.current.transform.Find("ClaimButton/Experience/Text").GetComponent<Text>().text);
        OrdersPlay.Tap("FishCaughtPanel/ClaimButton");
        entry = FishingRegistry.instance.GetFish(typeof(Pike));
        Assert.Equal(count + 1, entry.catchCount);
        Assert.Equal(2.5f, entry.bestMass);
        // Reward 0 of the entry is the one the first catch activates; the monument test claims
        // such a reward.
        Assert.True(entry.GetReward(0).active);
        Assert.Equal(experience, GameController.farmLevelController.totalExperience);
    }

    // The first tap on the boat starts the engine, the next one opens the lures and nets; the
    // fishing hints the boat shows are closed first.
    static void OpenLures()
    {
        if (!boat.engineOn) OrdersPlay.Tap(BoatModel);
        // At most five rounds: each either dismisses a hints panel or taps the boat again,
        // stopping once the lure panel shows.
        for (int i = 0; i < 5 && !Panel.IsShowing<LureSelectionPanel>(); i++)
        {
            if (Panel.IsShowing<PagedHintsPanel>()) { Panel.current.Dismiss(); HostScene.Wait(1); }
            else OrdersPlay.Tap(BoatModel);
        }
        // On failure the message names the panel in front, or "none", and whether the engine is
        // on.
        Assert.True(Panel.IsShowing<LureSelectionPanel>(), (Panel.current == null ? "none" : Panel.current.GetType().Name) + " engine " + boat.engineOn);
    }

    // The row of the tool in the lure selection (lures first, then nets).
    static string ToolItem(Type tool)
    {
        // Untagged rows are left out; the tool's place among the rest, counted from 1, becomes the
        // "#n" suffix, and a tool not listed gives FindIndex -1 and so "#0".
        List<ListItem> rows = Panel.current.GetComponentsInChildren<ListItem>().Where(li => li.tagObject != null).ToList();
        return "LureSelectionPanel/Prefabs/UI/IconicItem#" + (rows.FindIndex(li => li.tagObject.GetType() == tool) + 1);
    }

    static void PassTime(int seconds)
    {
        // The time command takes DEBUG_OFFSET minus the seconds to pass, so PassTime(300) sends
        // DEBUG_OFFSET - 300.
        HostScene.Handle("time " + (TimeSync.DEBUG_OFFSET - seconds));
        HostScene.Wait(2);
    }

    static string Toasts()
    {
        return string.Join("|", UnityEngine.Object.FindObjectsOfType<ToastMessage>().SelectMany(t => t.GetComponentsInChildren<Text>()).Select(t => t.text));
    }

    [Fact]
    public void ANetThrownFromTheBoatFillsOverTimeAndItsCatchIsClaimedIntoTheFishingStorage()
    {
        // Two nets: one to throw and one to try a second throw into the same sector.
        HostScene.Handle("collect RegularNet 2");
        int nets = Storage.GetCount(typeof(RegularNet)), experience = GameController.farmLevelController.totalExperience;
        OpenLures();
        OrdersPlay.Tap(ToolItem(typeof(RegularNet)));
        // Single() also checks that exactly one net is out after the throw.
        FishingNet net = GameController.buildings.OfType<FishingNet>().Single();
        Assert.Equal(boat.GetCurrentSector().index, net.fishingSectorIndex);
        Assert.Equal(nets - 1, Storage.GetCount(typeof(RegularNet)));

        // One net a sector: a second one is refused and kept.
        OpenLures();
        OrdersPlay.Tap(ToolItem(typeof(RegularNet)));
        Assert.Contains("UI.CantThrowNet", Toasts());
        Assert.Equal(nets - 1, Storage.GetCount(typeof(RegularNet)));
        OrdersPlay.ClosePopups();

        // After the catch recipe's time the net holds one entry per ingredient unit (3 fillets, a lure).
        PassTime(RecipesManager.GetRecipe<RegularNetCatch>().productionTime + 60);
        Assert.True(net.productionController.IsProductReady());
        List<ProductCount> caught = net.catchResult.ToList();
        Assert.Equal(4, caught.Count);
        // The count of each distinct caught type is taken before the claim, so each can be checked
        // to rise by exactly its caught amount.
        Dictionary<Type, int> before = caught.Select(c => c.type).Distinct().ToDictionary(t => t, t => Storage.GetCount(t));
        // The fishing storage total is read separately because the lure goes there while the
        // fillets go to the barn.
        int stored = Storage.fishingStorage.count;

        OrdersPlay.Tap("FishingNet");
        Assert.True(Panel.IsShowing<NetFishingFinishedPanel>());
        // The expected experience comes from a new RegularNetCatch, and the claim button's text
        // must show that number.
        int reward = new RegularNetCatch().GetExpPoints();
        Assert.Equal(reward.ToString(), Panel.current.transform.Find("ClaimButton/Experience/Text").GetComponent<Text>().text);
        OrdersPlay.Tap("NetFishingFinishedPanel/ClaimButton");
        HostScene.Wait(2);

        foreach (KeyValuePair<Type, int> kind in before)
            Assert.Equal(kind.Value + caught.Where(c => c.type == kind.Key).Sum(c => c.count), Storage.GetCount(kind.Key));
        // The lure goes to the fishing storage, the fillets to the barn.
        Assert.Equal(stored + caught.Where(c => c.product is Lure).Sum(c => c.count), Storage.fishingStorage.count);
        Assert.Equal(experience + reward, GameController.farmLevelController.totalExperience);
        // Claiming the catch takes the net off the buildings list.
        Assert.Empty(GameController.buildings.OfType<FishingNet>());
    }

    // The button of the rod's row in the fishing shop; rows of rods not yet found show none.
    static string RodButton(Type rod, string button)
    {
        // Only rows whose named button is active count, so "#n" is the rod's place among rows that
        // show that button.
        List<ListItem> rows = Panel.current.GetComponentsInChildren<ListItem>().Where(li => li.tagObject is FishingRod && li.transform.Find(button).gameObject.activeInHierarchy).ToList();
        return "FishingShopPanel/ScrollRect/Viewport/Content/Prefabs/UI/Fishing/FishingProductShopItem/" + button + "#" + (rows.FindIndex(li => li.tagObject.GetType() == rod) + 1);
    }

    [Fact]
    public void TheFishingShopUpgradesARodWithItsCopiesAndCoinsAndEquipsItOnTheBoat()
    {
        // Level and copy counts are read through this new instance; the assertions below expect
        // them to follow what the shop does to the rod.
        RegularRod rod = new RegularRod();
        try
        {
            // One copy short of the next level: the upgrade button does nothing.
            while (rod.GetRelativeCountInCurrentLevel() < rod.level)
            {
                HostScene.Handle("collect RegularRod");
                OrdersPlay.ClosePopups();
            }
            int level = rod.level, coins = GameController.store.coins, price = rod.GetUpgradePrice().count;
            OrdersPlay.Tap("Buildings/FishingShop");
            Assert.True(Panel.IsShowing<FishingShopPanel>());
            OrdersPlay.Tap(RodButton(typeof(RegularRod), "UpgradeButton"));
            Assert.Equal(level, rod.level);
            Assert.Equal(coins, GameController.store.coins);
            OrdersPlay.ClosePopups();

            HostScene.Handle("collect RegularRod");
            OrdersPlay.ClosePopups();
            OrdersPlay.Tap("Buildings/FishingShop");
            OrdersPlay.Tap(RodButton(typeof(RegularRod), "UpgradeButton"));
            Assert.Equal(level + 1, rod.level);
            Assert.Equal(coins - price, GameController.store.coins);
            // Right after the upgrade no further upgrade is available with the copies left.
            Assert.False(rod.CanUpgrade());

            OrdersPlay.Tap(RodButton(typeof(RegularRod), "EquipButton"));
            Assert.True(boat.IsRodEquipped(rod));
            Assert.True(Device.Find(RodButton(typeof(RegularRod), "EquipButton/Status")).GetComponent<CheckableButton>().isChecked);
        }
        finally
        {
            boat.EquipRod(new RookieRod());
            OrdersPlay.ClosePopups();
        }
    }

    [Fact]
    public void TheFishingHintsPageThroughTheBoatTheRodsAndTheNets()
    {
        if (!boat.engineOn) OrdersPlay.Tap(BoatModel);
        // The engine is started and any hints panel the boat raised is closed first, so the info
        // button's tap opens the hints fresh at the boat's page.
        if (Panel.IsShowing<PagedHintsPanel>()) { Panel.current.Dismiss(); HostScene.Wait(1); }
        OrdersPlay.Tap(HostScene.PathOf(UIController.boatPanel.Find("InfoButton")));
        Assert.True(Panel.IsShowing<PagedHintsPanel>());
        // A function rather than a value, so each call reads the title of the page shown at that
        // moment.
        Func<string> title = () => Panel.current.transform.Find("Wrapper/Title").GetComponent<Text>().text;
        Assert.Equal(Utils.GetLocalized("Building.Boat"), title());
        OrdersPlay.Tap("PagedHintsPanel/Wrapper/RightButton");
        Assert.Equal(Utils.GetLocalized("Panel.FishingShop.Title"), title());
        // Back from the first page wraps round to the last.
        OrdersPlay.Tap("PagedHintsPanel/Tabs/Page0");
        // From the first page, LeftButton wraps to the last page, which is the fishing net's.
        OrdersPlay.Tap("PagedHintsPanel/Wrapper/LeftButton");
        Assert.Equal(Utils.GetLocalized("Building.FishingNet"), title());
        Panel.current.Dismiss();
        HostScene.Wait(1);
    }

    [Fact]
    public void ASectorIsUpgradedOnlyWithItsToolsAndThenHoldsOneMoreFish()
    {
        const string Upgrade = "FishingSectorInfoPanel/Prefabs/UI/FloatingPanel/Panel/Prefabs/UI/Floating/FishingSectorInfoPanelContent/UpgradeButton";
        FishingSector sector = GameController.fishingSectors.Single(s => s.index == 1);
        // Level, fill, coins and price are taken before any attempt so the refused and the
        // accepted upgrade can both be compared with them.
        int level = sector.currentLevel, fill = sector.fill, coins = GameController.store.coins, price = sector.GetUpgradePrice().count;
        List<Ingredient> tools = sector.GetUpgradeIngredients();

        // Without the hatchets and barrels the upgrade cannot be bought.
        foreach (Ingredient tool in tools) Storage.ForType(tool.type).RemoveProduct(tool.type, Storage.GetCount(tool.type));
        OrdersPlay.Tap("FishingSectors/Sector1");
        OrdersPlay.Tap(Upgrade);
        Assert.True(Panel.IsShowing<FishingSectorUpgradePanel>());
        OrdersPlay.Tap("FishingSectorUpgradePanel/Wrapper/Content/UpgradeButton");
        // The refused upgrade leaves the level unchanged.
        Assert.Equal(level, sector.currentLevel);
        OrdersPlay.ClosePopups();

        // Exactly the required count of each tool is collected, so a successful upgrade must leave
        // none behind.
        foreach (Ingredient tool in tools) HostScene.Handle("collect " + tool.type.Name + " " + tool.count);
        OrdersPlay.Tap("FishingSectors/Sector1");
        OrdersPlay.Tap(Upgrade);
        OrdersPlay.Tap("FishingSectorUpgradePanel/Wrapper/Content/UpgradeButton");
        HostScene.Wait(2);

        Assert.Equal(level + 1, sector.currentLevel);
        Assert.Equal(fill + 1, sector.fill);
        Assert.Equal(coins - price, GameController.store.coins);
        // The upgrade consumes all the tools it was given, leaving zero of each type.
        foreach (Ingredient tool in tools) Assert.Equal(0, Storage.GetCount(tool.type));
        OrdersPlay.ClosePopups();
    }

    [Fact]
    public void TheBooksBronzeRewardIsClaimedOnceFromTheMonument()
    {
        FishingRegistry.Entry entry = FishingRegistry.instance.GetFish(typeof(Salmon));
        HostScene.Submit("fish Salmon 1");
        HostScene.Wait(2);
        OrdersPlay.Tap("FishCaughtPanel/ClaimButton");
        OrdersPlay.ClosePopups();
        Assert.True(entry.GetReward(0).active);

        // The book opens at the first fish with a reward waiting; the player claims the rewards
        // of the fish before it until the salmon's page shows.
        int gems = 0;
        // At most five visits to the monument, stopping once the salmon's first reward is no
        // longer active.
        for (int i = 0; i < 5 && entry.GetReward(0).active; i++)
        {
            OrdersPlay.Tap("Buildings/FishingBookMonument");
            Assert.True(Panel.IsShowing<FishingBookPanel>());
            HostScene.Wait(2);
            List<ListItem> pages = Panel.current.GetComponentsInChildren<ListItem>().Where(li => li.name.EndsWith("FishPage")).ToList();
            // The salmon's page is found by its formatted name; failing that, the first page with
            // its reward info showing is used, and claiming that fish's reward moves the book on.
            ListItem page = pages.FirstOrDefault(li => li.transform.Find("Name").GetComponent<Text>().text == Utils.FormatHeaderText(entry.nameKey))
                ?? pages.FirstOrDefault(li => li.transform.Find("RewardInfo").gameObject.activeSelf);
            Assert.NotNull(page);
            // Gems are read just before each claim, so after the loop they hold the count from
            // before the salmon's claim.
            gems = GameController.store.gems;
            OrdersPlay.Tap(HostScene.PathOf(page.transform.Find("RewardInfo/ClaimButton")));
            HostScene.Wait(2);
            OrdersPlay.ClosePopups();
        }

        Assert.Equal(gems + entry.GetReward(0).Count<Gems>(), GameController.store.gems);
        Assert.False(entry.GetReward(0).active);
        // A claimed reward cannot be taken again.
        FishingRegistry.instance.ClaimReward(typeof(Salmon), 0, Vector3.zero);
        Assert.Equal(gems + entry.GetReward(0).Count<Gems>(), GameController.store.gems);
    }

    [Fact]
    public void TheCompetitionBoardShowsTheOfflineAlertAndHoldsNoEvent()
    {
        OrdersPlay.Tap("Lake/EventsBoard");
        // IsType requires the panel in front to be exactly an AlertDialog, not a subclass.
        Assert.IsType<AlertDialog>(Panel.current);
        Assert.Equal("UI.YoureOffline", Panel.current.transform.Find("Wrapper/Title").GetComponent<Text>().text);
        Assert.False(Panel.IsShowing<FishingEventPanel>());
        FishingEventController competitions = GameController.fishingEventsBoard.eventController as FishingEventController;
        Assert.Null(competitions.currentEvent);
        // With no current event the board's poster stays hidden.
        Assert.False(GameController.fishingEventsBoard.transform.Find("Poster").gameObject.activeSelf);
        Panel.current.Dismiss();
        HostScene.Wait(1);
    }

    [Fact]
    public void TheConsoleRefusesANameThatIsNoFish()
    {
        // RiverFish is not a fish type the command accepts, so the reply contains "fish failed".
        Assert.Contains("fish failed", HostScene.Submit("fish RiverFish 1.5"));
    }
}
