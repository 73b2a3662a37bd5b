/*
 * Drives the developer console end to end: each test starts a farm through StartFarm, types lines
 * through Type and then checks both the exact answer text and the game state the command changed.
 * Type goes through HostScene.Submit and keeps only the answer. Many commands are tried in pairs,
 * a valid form and a malformed or unknown one, so the wording of error answers is pinned as well.
 * Commands that change scene (DEMO, MAIN, RESET) are followed by HostScene.RunUntilLoaded before
 * anything is read. Dispose clears the statics the commands leave behind, so each test starts with
 * no time offset and demo mode off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The developer console. Each command is typed into the started farm's console
/// (Canvas/Console) and its answer and effect are read back; grouped by the path they share.
/// </summary>
public class ConsoleTests : GameWorld
{
    /// <summary>
    /// xUnit disposes the test class after each test, so these resets run even when an assertion
    /// throws midway, for example after "time 2d" has left the offset at 172800.
    /// </summary>
    public override void Dispose()
    {
        // Statics the commands set that outlive the engine.
        TimeSync.DEBUG_OFFSET = 0;
        Loader.demoMode = false;
        base.Dispose();
    }

    void StartFarm()
    {
        StartGame();
        // The lines printed so far become the failure message, so an intro that never ends shows
        // what the game logged.
        Assert.True(HostScene.RunUntilIntroEnds(HostScene.MaxIntroSeconds), string.Join("\n", printed));
    }

    // The console's answer to a typed line, without the echoed line.
    static string Type(string line)
    {
        string output = HostScene.Submit(line);
        // Everything up to the first line break is the echoed input and is dropped; output with no
        // line break gives an empty answer.
        int nl = output.IndexOf('\n');
        return nl < 0 ? "" : output.Substring(nl + 1).Trim();
    }

    [Fact]
    public void CallAndSetReachTheFoundObjectOrSayWhatIsMissing()
    {
        StartFarm();
        int experience = GameController.farmLevelController.totalExperience;

        // GainExperience returns nothing, so CALL reports "No object returned" while the call
        // still takes effect: with 120 experience before, the total reads 150.
        Assert.Equal("No object returned", Type("CALL FarmLevelController.GainExperience 30"));
        Assert.Equal(experience + 30, GameController.farmLevelController.totalExperience);
        // A bool result comes back in its ToString form, here "False".
        Assert.Equal("False", Type("CALL DutyController.DutiesUnlocked"));
        Assert.Equal("Property value set", Type("SET CameraController.maxZoom 50"));
        Assert.Equal(50f, CameraController.instance.maxZoom);

        Assert.Equal("Type Nope not found", Type("CALL Nope.Method"));
        Assert.Equal("Type Nope not found", Type("SET Nope.value 1"));
        // DemoMode is a known type but has no instance on a normal farm, which gives a different
        // answer from an unknown type.
        Assert.Equal("No object found of type DemoMode", Type("CALL DemoMode.OnGamePostLoad"));
        // Without its argument the call matches no parameter list of the method.
        Assert.Equal("No matching method found", Type("CALL FarmLevelController.GainExperience"));
        Assert.Equal("Property noSuch not found", Type("SET CameraController.noSuch 1"));
    }

    [Fact]
    public void DemoLoadsTheShowcaseFarmAndMainTheFarmBack()
    {
        StartFarm();
        // Exceptions are gathered rather than thrown, so the check below can look only at those
        // that mention DemoMode.
        List<string> thrown = ExceptionsDuring(() =>
        {
            Assert.Equal("Loading scene...", Type("DEMO"));
            // RunUntilLoaded must return true before the new scene is read; on failure the printed
            // log is the message.
            Assert.True(HostScene.RunUntilLoaded(HostScene.MaxLoadFrames), string.Join("\n", printed));
            Assert.NotNull(GameController.demoMode);
            Assert.Equal(45, GameController.farmLevel);
            Assert.Equal(1, PlayerPrefs.GetInt("demo"));
            // What the demo scene holds for DemoMode: sown fields rushed ready, growing fruit trees,
            // producing animals in their buildings loved and with their food in store, pets half
            // cared for, and the tractor parked by the workshop.
            HostScene.Wait(3);
        });
        Assert.Empty(thrown.Where(e => e.Contains("DemoMode")));
        // Only fields with a defaultTypeIndex of 0 or more count as sown; fields with a negative
        // index are left out of the ready check.
        Field[] sown = GameController.buildings.OfType<Field>().Where(f => f.defaultTypeIndex >= 0).ToArray();
        FruitTree[] trees = GameController.buildings.OfType<FruitTree>().ToArray();
        ProducingAnimal[] animals = GameController.animals.OfType<ProducingAnimal>().ToArray();
        // Guards the All checks below, which would pass on empty arrays.
        Assert.True(sown.Length > 0 && trees.Length > 0 && animals.Length > 0 && GameController.pets.Count > 0);
        Assert.All(sown, f => Assert.True(f.productionController.IsProductReady()));
        Assert.All(trees, t => Assert.True(t.productionController.IsInProduction()));
        Assert.All(animals, a => Assert.True(a.building != null && a.love >= 1 && Storage.GetCount(a.GetFood().GetType()) > 0));
        // Half cared for means fed between 0.2 and 0.7, both ends included.
        Assert.All(GameController.pets, p => Assert.InRange(p.state.fed, 0.2f, 0.7f));
        Workshop workshop = (Workshop)GameController.decorations.Single(d => d is Workshop);
        // The offsets are along world axes, not the workshop's own: a workshop at (10, 0, 5) puts
        // the tractor at (10, 0.4, 5.3).
        Assert.Equal(workshop.transform.position + Vector3.up * 0.4f + Vector3.forward * 0.3f, GameController.tractor.transform.position);

        // MAIN has to give back a farm below the demo's level 45 and set the demo pref to 0, so
        // demo state does not carry over.
        Assert.Equal("Loading scene...", Type("MAIN"));
        Assert.True(HostScene.RunUntilLoaded(HostScene.MaxLoadFrames), string.Join("\n", printed));
        Assert.Null(GameController.demoMode);
        Assert.True(GameController.farmLevel < 45);
        Assert.Equal(0, PlayerPrefs.GetInt("demo"));
    }

    [Fact]
    public void ResetDeletesTheSavedFarmAndStartsANewOne()
    {
        StartFarm();
        // Coins are raised first, so after the reset a count equal to START_AMOUNT_COINS shows a
        // new farm rather than the saved one.
        Type("coinmaster 1000");
        Assert.Equal("Serialization switched on", Type("save on"));
        // The wait gives serialization time to write the save file checked next.
        HostScene.Wait(3);
        Assert.True(File.Exists(Path.Combine(dataPath, "BlockyFarmSavedData.txt")));
        // Counted before the reset, so the check after it measures only the prompt of the new
        // farm.
        int asked = printed.Count(l => l == "terms of service: tap Accept");

        Assert.Equal("Resetting...", Type("RESET"));
        Assert.True(HostScene.RunUntilLoaded(HostScene.MaxLoadFrames), string.Join("\n", printed));

        // The player's prefs went too: the terms are asked for again.
        Assert.Equal(asked + 1, printed.Count(l => l == "terms of service: tap Accept"));
        Assert.Equal(Params.GetGeneralGameParam<int>("START_AMOUNT_COINS"), GameController.store.coins);
    }

    [Fact]
    public void ViewCommandsSwitchWhatTheyName()
    {
        StartFarm();
        int frameRate = Application.targetFrameRate;
        GameObject hud = UIController.hud.gameObject;
        FPSCounter counter = Camera.main.GetComponent<FPSCounter>();
        GameObject gestures = UIController.canvas.transform.Find("CameraGesturesLayer").gameObject;

        // HUD flips the HUD object each time; its answer is not checked.
        Type("HUD");
        Assert.False(hud.activeSelf);
        Type("HUD");
        Assert.True(hud.activeSelf);
        Assert.Equal("FPS counter enabled", Type("fps"));
        Assert.True(counter.enabled);
        Assert.Equal("FPS counter disabled", Type("fps"));
        // With a number, fps sets Application.targetFrameRate instead of toggling the counter.
        Assert.Equal("FPS set to 30", Type("fps 30"));
        Assert.Equal(30, Application.targetFrameRate);
        // A count that does not parse is taken as 0.
        Assert.Equal("FPS set to 0", Type("fps abc"));
        // Restored at once, so the rest of the test runs at the original rate.
        Application.targetFrameRate = frameRate;
        Assert.Equal("Gestures enabled", Type("gestures"));
        Assert.True(gestures.activeSelf);
        Assert.Equal("Gestures disabled", Type("gestures"));
        // The set scale is read on canvas3D, and the default of 1 given with no argument is read
        // on canvas.
        Assert.Equal("Scale set to 2.5", Type("canvasscale 2.5"));
        Assert.Equal(2.5f, UIController.canvas3D.scaleFactor);
        Assert.Equal("Scale set to 1", Type("canvasscale"));
        Assert.Equal(1f, UIController.canvas.scaleFactor);

        StaticShadow[] shadows = UnityEngine.Object.FindObjectsOfType<StaticShadow>();
        // Recorded before the command, so each shadow is compared with its own earlier state:
        // shown ones must become hidden and hidden ones shown.
        bool[] shown = shadows.Select(s => s.meshRenderer.enabled).ToArray();
        Assert.Equal("Done", Type("shadows"));
        Assert.Equal(shown.Select(b => !b), shadows.Select(s => s.meshRenderer.enabled));

        // The sound library is read again from Resources/Audio/SoundsData.csv.
        bool reloaded = false;
        // The handler is attached before the command, and a single frame must be enough for the
        // event to fire.
        SoundManager.instance.GetComponent<AudioLibrary>().OnSoundsReloaded += () => reloaded = true;
        Assert.Equal("Reloading...", Type("SOUNDRELOAD"));
        HostScene.Frame();
        Assert.True(reloaded);
        Assert.NotNull(SoundManager.instance.GetSoundData("click"));

        Assert.Equal("Filter switched on", Type("camerafilter on"));
        Assert.Equal("Unknown option: blur", Type("camerafilter blur"));
        // Only the answer is checked; the test goes on running after it.
        Assert.Equal("Crash!", Type("crash"));
        Assert.Contains("Processor count: " + SystemInfo.processorCount, Type("devinfo"));
        int width = Screen.width, height = Screen.height;
        // resopt must lower the screen height; the old resolution is then put back in full screen.
        Assert.Equal("Executing...", Type("resopt"));
        Assert.True(Screen.height < height);
        Screen.SetResolution(width, height, true);
    }

    [Fact]
    public void CameraShotsMoveToTheSpotsAndTheTractorDrivesToTheField()
    {
        StartFarm();

        // Only known spot numbers are accepted: 9 is refused, while 1 moves the camera.
        Assert.Equal("Unknown option: 9", Type("cm 9 0.07"));
        Assert.Equal("Moving...", Type("cm 1 0.07"));
        // A shot hides the HUD, sets maxZoom to 55 and looks at the spot's position at once.
        Assert.False(UIController.hud.gameObject.activeSelf);
        Assert.Equal(55f, CameraController.instance.maxZoom);
        Assert.Equal(GameObject.Find("CameraSpots/Spot1").transform.position, CameraController.instance.currentLookAt);
        // After 3.5 s the camera must still be in its linear move.
        HostScene.Wait(3.5f);
        Assert.Equal(CameraController.State.LINEAR_MOVEMENT, CameraController.instance.state);

        // After 2 s the zoom must have reached its target of 1.
        Assert.Equal("Zooming...", Type("camerazoom 1 0.07 1"));
        HostScene.Wait(2);
        Assert.Equal(1f, CameraController.instance.zoom);

        Assert.Equal("Driving...", Type("dt 0.8"));
        Tractor tractor = UnityEngine.Object.FindObjectOfType<Tractor>();
        // dt puts the tractor on the field waypoint right away and adds the intro driving
        // controller to its first child.
        Assert.Equal(GameObject.Find("PlayArea/FieldWaypoint").transform.position, tractor.transform.position);
        Assert.NotNull(tractor.transform.GetChild(0).GetComponent<IntroTractorMovementController>());
        // The engine starts after 3 s (a panel the tutorial opens may stop it again).
        TractorController driver = tractor.GetComponentInChildren<TractorController>();
        bool started = false;
        // Polled each fixed step and stopped at the first frame the engine is on, so a panel that
        // stops it again later does not hide the start; 4 s leaves one second over the 3 s delay.
        for (float t = 0; t < 4f && !started; t += Engine.FixedStep)
        {
            HostScene.Frame();
            started = driver.engineOn;
        }
        Assert.True(started);
    }

    [Fact]
    public void CheatsFillTheStoresAndRefuseWhatTheyDoNotKnow()
    {
        StartFarm();
        int coins = GameController.store.coins, gems = GameController.store.gems;
        int experience = GameController.farmLevelController.totalExperience;
        int wheat = Storage.GetCount(typeof(Wheat)), silo = Storage.silo.capacity, barn = Storage.barn.capacity;

        Assert.Equal("250 coins given", Type("coinmaster 250"));
        Assert.Equal("5 gems given", Type("gemmaster 5"));
        Assert.Equal("40 experience given", Type("expmaster 40"));
        // collect answers with the count it spawned; a count that does not parse spawns 0.
        Assert.Equal("Spawned 5 of Wheat", Type("collect Wheat 5"));
        Assert.Equal("Spawned 0 of Wheat", Type("collect Wheat many"));
        // An unknown product name ends as a null type, and the answer is the bare exception
        // message, unlike time and medal below, whose answers begin with the command and "failed".
        Assert.Equal("Value cannot be null. (Parameter 'type')", Type("collect Nope 5"));
        Assert.Equal("No argument specified", Type("collect"));
        HostScene.Wait(3);
        Assert.Equal(coins + 250, GameController.store.coins);
        Assert.Equal(gems + 5, GameController.store.gems);
        Assert.Equal(experience + 40, GameController.farmLevelController.totalExperience);
        Assert.Equal(wheat + 5, Storage.GetCount(typeof(Wheat)));

        int milk = Storage.GetCount(typeof(Milk));
        Assert.Equal("Products given", Type("giveall"));
        // giveall adds 20000 to the capacity of both silo and barn, and must give at least 10
        // milk.
        Assert.Equal(silo + 20000, Storage.silo.capacity);
        Assert.Equal(barn + 20000, Storage.barn.capacity);
        Assert.True(Storage.GetCount(typeof(Milk)) >= milk + 10);

        // wooden is not an accepted chest name; gold answers with the chest's name, and a second
        // later the home holds a gold chest.
        Assert.Equal("Unknown option: wooden", Type("chest wooden"));
        Assert.Equal("Gold Chest", Type("chest gold"));
        HostScene.Wait(1);
        Assert.IsType<TreasureChestGold>(GameController.home.treasureChest);
    }

    [Fact]
    public void TimeWeatherPauseAndDutiesFollowTheirOptions()
    {
        StartFarm();
        // Duties start at their level (a new day also draws tool rewards, which need that level).
        Type("expmaster");
        HostScene.Wait(8);

        Assert.StartsWith("Current time:", Type("time"));
        // The answer prints the offset as a TimeSpan: 1h is 3600 s, shown as 01:00:00, and 2d is 2
        // × 86400 = 172800 s, shown as 2.00:00:00.
        Assert.Equal("Time offset set to 01:00:00", Type("time 1h"));
        Assert.Equal(3600, TimeSync.DEBUG_OFFSET);
        Assert.Equal("Time offset set to 2.00:00:00", Type("time 2d"));
        Assert.Equal(172800, TimeSync.DEBUG_OFFSET);
        // An amount that does not parse throws, the answer starts with "time failed", and the
        // previous offset of 172800 is kept.
        Assert.StartsWith("time failed", Type("time xh"));
        Assert.Equal(172800, TimeSync.DEBUG_OFFSET);
        // The offset goes back to 0, so the rest of the test runs on the real clock.
        Type("time 0");

        Assert.Equal("Weather set to rainy", Type("weather rainy"));
        Assert.Equal(WeatherController.WeatherType.RAINY, GameController.weatherController.currentForecast.weatherType);
        // Weather names are matched with case: Sunny is refused and the rainy forecast stays.
        Assert.Equal("Invalid argument Sunny", Type("weather Sunny"));
        Assert.Equal(WeatherController.WeatherType.RAINY, GameController.weatherController.currentForecast.weatherType);

        Assert.Equal("Game paused", Type("pause on"));
        Assert.Equal(0f, UnityEngine.Time.timeScale);
        // Only "on" pauses.
        Assert.Equal("Game unpaused", Type("pause ON"));
        Assert.Equal(1f, UnityEngine.Time.timeScale);

        DutyController duties = GameController.dutyController;
        Assert.True(duties.AreDutiesActive());
        int done = duties.GetCompletedCount(), day = duties.gameDayNumber;
        // The duty is counted only later: unchanged at once, one more after 2.5 s.
        Assert.Equal("Completed next duty", Type("duties complete"));
        Assert.Equal(done, duties.GetCompletedCount());
        HostScene.Wait(2.5f);
        Assert.Equal(done + 1, duties.GetCompletedCount());
        // Skipping a day raises the day number and sets the completed count back to 0.
        Assert.Equal("Day skipped", Type("duties skipday"));
        HostScene.Wait(2.5f);
        Assert.True(duties.gameDayNumber > day);
        Assert.Equal(0, duties.GetCompletedCount());
        // Options are matched with case, so Complete is not complete.
        Assert.Equal("Unknown option Complete", Type("duties Complete"));
    }

    [Fact]
    public void AchievementMedalFishAndWordsAreRegistered()
    {
        StartFarm();
        AchievementGroup fruit = Achievements.list.First(g => g.groupId == "Production.Fruit");
        // Gold medals are read by decoding the encoded medal score at the current farm level.
        Func<int> gold = () => GlobalEventMetrics.instance.DecodeGoldMedals(GlobalEventMetrics.instance.GetEncodedMedalsScore(GameController.farmLevel));
        int medals = gold();

        Assert.Equal("Achievement Production.Fruit completed", Type("compach Production.Fruit"));
        Assert.Equal(fruit.current.target, fruit.current.counter);
        // Achievement ids are matched with case.
        Assert.Equal("Achievement production.fruit not found", Type("compach production.fruit"));
        Assert.Equal("Gold medal given", Type("medal gold"));
        Assert.Equal(medals + 1, gold());
        // The argument reaches Enum.Parse with its first letter raised, and the exception's
        // message comes back after "medal failed:", so "wood" is reported as 'Wood'.
        Assert.Equal("medal failed: Requested value 'Wood' was not found.", Type("medal wood"));

        // One catch with a mass of 2.5 is registered: a count of 1 and a best mass of 2.5.
        Assert.Equal("Catching...", Type("fish Carp 2.5"));
        FishingRegistry.Entry carp = FishingRegistry.instance.GetFish(typeof(Carp));
        Assert.Equal(1, carp.catchCount);
        Assert.Equal(2.5f, carp.bestMass);

        // Data/badWords: spaced or dotted words are found too.
        Assert.Equal("Bad word found!", Type("bad \"what the f.u.c.k\""));
        // The double quotes keep the phrase as one argument when the console splits the line.
        Assert.Equal("No bad words found", Type("bad \"Happy Farm\""));
        Assert.Equal("Liked farms reset", Type("likereset"));
    }

    [Fact]
    public void ServiceCommandsAnswerOffline()
    {
        StartFarm();

        // With no option gamecenter answers Login; a and l pick achievements and leaderboards.
        Assert.Equal("Login", Type("gamecenter"));
        Assert.Equal("Showing Achievements", Type("gamecenter a"));
        Assert.Equal("Showing Leaderboards", Type("gamecenter l"));
        // off disables the serializer and an unknown option is refused; unlike pause, ON in
        // capitals switches it back on.
        Assert.Equal("Serialziation disabled", Type("save off"));
        Assert.False(GameController.serializer.enabled);
        Assert.Equal("Unknown option: later", Type("save later"));
        Assert.Equal("Serialization switched on", Type("save ON"));
        Assert.True(GameController.serializer.enabled);
        // Both need an argument; with one they are run in the last test.
        Assert.Equal("No argument specified", Type("recovery"));
        Assert.Equal("No argument specified", Type("open b"));

        // The command fires the backend error with no failed request; the game goes offline.
        Assert.Equal("Offline mode triggered", Type("offline"));
        // After offline the backend must report itself unavailable with BACKEND_ERROR as the
        // reason, and netstat must show OFFLINE.
        Assert.Equal(GameEvent.Type.BACKEND_ERROR, BackendManager.instance.offlineReason);
        Assert.False(BackendManager.IsBackendAvailable);
        Assert.Contains("Backend status: OFFLINE", Type("netstat"));

        // The code typed is not used: the panel asks for it, and offline its confirm gives the
        // offline alert. (A popup of the tutorial would take the panel's place later.)
        Assert.Equal("Showing...", Type("redeem code"));
        // Up to 30 frames are allowed for the redeem panel to appear as an AlertDialog.
        for (int i = 0; i < 30 && !Panel.IsShowing<AlertDialog>(); i++) HostScene.Frame();
        AlertDialog dialog = (AlertDialog)Panel.current;
        Assert.IsType<RedeemCodeView>(dialog.contentView);
        // The confirm button stays off until a code has been typed.
        Assert.False(dialog.button.interactable);
        // The player types the code on the keyboard.
        HostScene.Handle(":type RedeemCodeView/InputField SPRING24");
        Assert.True(dialog.button.interactable);
        Device.Tap(dialog.transform.Find("Wrapper/ConfirmButton").gameObject);
        // Up to 30 frames are allowed for the confirm to be answered by a second dialog holding a
        // MessageView, the offline alert.
        for (int i = 0; i < 30 && !(Panel.current is AlertDialog && ((AlertDialog)Panel.current).contentView is MessageView); i++) HostScene.Frame();
        Assert.True(Panel.IsShowing<AlertDialog>());
        Assert.IsType<MessageView>(((AlertDialog)Panel.current).contentView);
    }

    [Fact]
    public void OpenAndRecoverySignTheirCallsAndMeetTheGamesErrorAlert()
    {
        StartFarm();
        // Pop-ups are closed first, so the dialog checked at the end comes from these commands.
        OrdersPlay.ClosePopups();
        Assert.Empty(ExceptionsDuring(() =>
        {
            // Neither command may throw while it runs; after 3 s the game must show its alert with
            // the localized UnableShort text.
            Assert.Equal("Loading...", Type("open b 1234"));
            Assert.Equal("Recovering...", Type("recovery 1234"));
            HostScene.Wait(3);
        }));
        Assert.True(Panel.IsShowing<AlertDialog>());
        Assert.Contains(Utils.GetLocalized("Panel.FarmState.UnableShort"), Panel.current.GetComponentsInChildren<UnityEngine.UI.Text>().Select(t => t.text));
    }
}
