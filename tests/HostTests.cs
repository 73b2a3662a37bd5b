/*
 * Drives the console host through a new farm in the test's own data folder: the scene is set up
 * and built, frames run until the game reports loaded, and the checks read the game's state and
 * the lines it printed. The constructor sends the host's printout into a list, and Dispose puts
 * the earlier printer back before the base disposal runs. Load fails the test with the collected
 * printout if loading stalls. Later tests go on past the intro to console lines, taps and a drag,
 * and a second start in the same folder.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The host starts a new farm the way `dotnet run --project host` does: the game loads through its
/// phases, plays its intro and answers console lines.
/// </summary>
public class HostTests : TestWorld
{
    readonly List<string> _printed = new List<string>();
    /// <summary>
    /// The printer in place before this test; Dispose puts it back so the next test starts with it.
    /// </summary>
    readonly Action<string> _print = HostScene.Print;

    public HostTests()
    {
        HostScene.Print = _printed.Add;
        HostScene.Setup(dataPath);
        HostScene.Build();
    }

    public override void Dispose()
    {
        HostScene.Print = _print;
        base.Dispose();
    }

    void Load()
    {
        if (HostScene.RunUntilLoaded(HostScene.MaxLoadFrames)) return;
        HostScene.PrintStall();
        Assert.Fail(string.Join("\n", _printed));
    }

    [Fact]
    public void NewFarmReachesGameLoadedThroughThePhases()
    {
        Load();

        Assert.True(LazyMonoBehaviour.isGameLoaded);
        // Only the phase lines and the loaded line are kept, in order, with the server-connection
        // phase filtered out so the check does not depend on whether that phase prints.
        Assert.Equal(new[] { "phase: GAME_INIT", "phase: STATE_LOAD", "phase: GAME_LOAD", "phase: GAME_POST_LOAD", "game loaded" },
            _printed.FindAll(l => l == "game loaded" || (l.StartsWith("phase: ") && l != "phase: SERVER_CONNECTION_INIT")));
        Assert.True(Utils.IsCurrentTosAccepted());
        Assert.NotNull(GameController.introMode);
    }

    [Fact]
    public void IntroEndsAndTheFarmStartsWithTheCoinsAndGemsOfTheData()
    {
        Load();
        Assert.True(HostScene.RunUntilIntroEnds(HostScene.MaxIntroSeconds), string.Join("\n", _printed));

        Assert.Null(GameController.introMode);
        Assert.NotNull(GameController.serializer);
        string coins = Params.GetGeneralGameParam<int>("START_AMOUNT_COINS").ToString();
        string gems = Params.GetGeneralGameParam<int>("START_AMOUNT_GEMS").ToString();
        Assert.Equal(int.Parse(coins), GameController.store.coins);
        // With starting amounts of, say, 100 coins and 5 gems, the printout must hold the exact
        // line "HUD: coins 100, gems 5"; only the coins are also checked against the store.
        Assert.Contains("HUD: coins " + coins + ", gems " + gems, _printed);
    }

    [Fact]
    public void ConsoleLinesAreAnsweredByTheGame()
    {
        Load();

        Assert.Contains("Backend status: OFFLINE", HostScene.Submit("netstat"));
        Assert.Contains("Current time:", HostScene.Submit("time"));
        int coins = GameController.store.coins;
        Assert.Contains("coins given", HostScene.Submit("coinmaster"));
        Assert.True(GameController.store.coins > coins);
        HostScene.Submit("SET GameController.canHideHUD false");
        Assert.False(GameController.instance.canHideHUD);
    }

    [Fact]
    public void TapsAndADragRepairTheAbandonedHomeAsThePlayerWould()
    {
        Load();
        Assert.True(HostScene.RunUntilIntroEnds(HostScene.MaxIntroSeconds));
        Assert.False(GameController.home.IsRepaired());

        // The tutorial's instructions may come first; the player reads them and taps the ruin again.
        for (int i = 0; i < 5 && !Panel.IsShowing<AbandonedBuildingPanel>(); i++)
        {
            // An open instruction popup is dismissed first, otherwise the ruin is tapped; each of
            // the at most five tries is followed by a one-second wait.
            if (Panel.IsShowing<InstructionPopup>()) HostScene.Handle(":tap InstructionPopup/Button");
            else HostScene.Handle(":tap Buildings/Home");
            HostScene.Handle(":wait 1");
        }
        Assert.True(Panel.IsShowing<AbandonedBuildingPanel>());

        HostScene.Handle(":drag IconicItem Buildings/Home");
        HostScene.Handle(":wait 2");

        Assert.True(GameController.home.IsRepaired());
        Assert.Contains("dragged", string.Join("\n", _printed));
    }

    [Fact]
    public void TheClockGuardKeepsTheDeviceUptimeAtQuitAndReadsItOnTheNextStart()
    {
        // Assert.Empty requires the collection that ExceptionsDuring returns for this body to be
        // empty.
        Assert.Empty(ExceptionsDuring(() =>
        {
            Load();
            HostScene.Quit();
            long now = Utils.LocalTimeSeconds();
            // After Quit, the saved boot time plus the saved uptime must fall between five seconds
            // before and one second after the current local time.
            Assert.InRange(long.Parse(PlayerPrefs.GetString("lastBootTime")) + long.Parse(PlayerPrefs.GetString("lastUptime")), now - 5, now + 1);

            // An offset stored before the second start; the rebuilt game must read it back into
            // unbiasedTime.
            PlayerPrefs.SetInt("timeOffset", 90);
            PlayerPrefs.Save();
            // The second start reuses the same data folder and runs Setup and Build again.
            HostScene.Setup(dataPath);
            HostScene.Build();
            Load();
            Assert.Equal(90, GameController.unbiasedTime.timeOffset);
        }));
    }
}
