using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Issue 19: fishing on a farm the host started and the player brought to the boat's level with
/// the console; the boat is repaired by taps as the player does.
/// </summary>
public class FishingTests : IClassFixture<FishingTests.Farm>
{
    public class Farm : IDisposable
    {
        readonly string _dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        readonly Action<string> _print = HostScene.Print;
        public readonly List<string> printed = new List<string>();

        public Farm()
        {
            OrdersPlay.Start(_dataPath, printed, 20000);
            // The boat: its repair is bought on its panel, rushed with gems and its gift taken.
            OrdersPlay.Tap("Buildings/Boat");
            OrdersPlay.Tap("UpcomingFeaturePanel/Wrapper/ValueButton");
            OrdersPlay.ClosePopups();
            OrdersPlay.Tap("Buildings/Boat");
            OrdersPlay.Tap("StatusBar/RushButton/Button");
            OrdersPlay.ClosePopups();
            OrdersPlay.Tap("Buildings/Boat");
            OrdersPlay.ClosePopups();
        }

        public void Dispose()
        {
            HostScene.Print = _print;
            Engine.Reset();
            Events.Reset();
            try { Directory.Delete(_dataPath, true); } catch (IOException) { }
        }
    }

    public FishingTests()
    {
        OrdersPlay.ClosePopups();
    }

    const string BoatModel = "Buildings/Boat/Prefabs/Buildings/Boat/BoatLevel1";

    static FishingBoat boat { get { return GameController.boat.fishingBoat; } }

    [Fact]
    public void ALureCastFromTheBoatCatchesAFishThatIsReeledInEnteredInTheBookAndClaimed()
    {
        Assert.True(GameController.boat.IsRepaired());
        HostScene.Handle("collect BlueLure 2");
        int lures = Storage.GetCount(typeof(BlueLure)), fillets = Storage.GetCount(typeof(FishFillet));
        int experience = GameController.farmLevelController.totalExperience;
        int caught = FishingRegistry.instance.GetFishingEntries().Sum(e => e.catchCount);

        // The first tap starts the engine, the next one opens the lures; the player picks one.
        if (!boat.engineOn) OrdersPlay.Tap(BoatModel);
        // The fishing hints the boat shows (not complete here) are closed first.
        for (int i = 0; i < 5 && !Panel.IsShowing<LureSelectionPanel>(); i++)
        {
            if (Panel.IsShowing<PagedHintsPanel>()) { Panel.current.Dismiss(); HostScene.Wait(1); }
            else OrdersPlay.Tap(BoatModel);
        }
        Assert.True(Panel.IsShowing<LureSelectionPanel>(), (Panel.current == null ? "none" : Panel.current.GetType().Name) + " engine " + boat.engineOn);
        OrdersPlay.Tap("LureSelectionPanel/Prefabs/UI/IconicItem");
        Assert.Equal(FishingController.State.Thrown, boat.fishingController.state);
        Assert.False(UIController.boatPanel.Find("Wheel").gameObject.activeSelf);
        HostScene.Wait(7);
        Assert.Equal(FishingController.State.BaitTaken, boat.fishingController.state);

        // The player pulls the rod's slider up, then keeps the fish's resistance in the middle.
        Slider slider = UIController.boatPanel.Find("FishingRodInput/Slider").GetComponent<Slider>();
        for (int i = 0; i < 1800 && boat.fishingController.isFishing; i++)
        {
            slider.value = boat.fishingController.state == FishingController.State.BaitTaken
                ? Mathf.Min(1f, slider.value + 0.05f)
                : Mathf.Clamp01(slider.value + (0.5f - boat.fishingController.fishResistance) * 0.5f);
            HostScene.Frame();
        }
        HostScene.Wait(5);

        Assert.True(Panel.IsShowing<FishCaughtPanel>());
        Assert.Equal(caught + 1, FishingRegistry.instance.GetFishingEntries().Sum(e => e.catchCount));
        Assert.Equal(lures - 1, Storage.GetCount(typeof(BlueLure)));
        int reward = boat.fishingController.reward.Count<Experience>();
        OrdersPlay.Tap("FishCaughtPanel/ClaimButton");
        HostScene.Wait(2);

        // The blue lure's bonus fillet goes to the fishing storage; the boat's controls come back.
        Assert.Equal(fillets + 1, Storage.GetCount(typeof(FishFillet)));
        Assert.Equal(experience + reward, GameController.farmLevelController.totalExperience);
        Assert.True(UIController.boatPanel.Find("Wheel").gameObject.activeSelf);
        Assert.Equal(FishingController.State.Idle, boat.fishingController.state);
    }

    [Fact]
    public void TheConsoleCatchesAFishIntoTheBookWithNoRewardAndTheFirstCatchActivatesItsBronzeReward()
    {
        FishingRegistry.Entry entry = FishingRegistry.instance.GetFish(typeof(Pike));
        int count = entry.catchCount;
        int experience = GameController.farmLevelController.totalExperience;

        Assert.Equal("Catching...", HostScene.Submit("fish Pike 2.5").Split('\n').Last().Trim());
        HostScene.Wait(2);

        Assert.True(Panel.IsShowing<FishCaughtPanel>());
        Assert.Equal("0", Panel.current.transform.Find("ClaimButton/Experience/Text").GetComponent<Text>().text);
        OrdersPlay.Tap("FishCaughtPanel/ClaimButton");
        entry = FishingRegistry.instance.GetFish(typeof(Pike));
        Assert.Equal(count + 1, entry.catchCount);
        Assert.Equal(2.5f, entry.bestMass);
        Assert.True(entry.GetReward(0).active);
        Assert.Equal(experience, GameController.farmLevelController.totalExperience);
    }

    [Fact]
    public void TheConsoleRefusesANameThatIsNoFish()
    {
        Assert.Contains("fish failed", HostScene.Submit("fish RiverFish 1.5"));
    }
}
