using System.Collections.Generic;
using System.Linq;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using Xunit;

/// <summary>
/// Settings, language, farm profile, ads, notifications, the service screens offline and
/// the demo farm on a started farm. The signed state is refused on the next start here
/// (app-signature check), so only what the game keeps in PlayerPrefs outlives a restart; the rest
/// is read past the check.
/// </summary>
public class SettingsTests : GameWorld
{
    void Restart()
    {
        HostScene.Setup(dataPath);
    }

    [Fact]
    public void SettingsTogglesTappedTakeEffectAndMusicOffIsKeptInThePrefs()
    {
        StartGame();
        GameSettings settings = GameController.settings;
        UIController.instance.ShowSettingsPanel();
        HostScene.Wait(1f);
        // The labels the panel reads straight from the English table (a missing key would leave them empty).
        Assert.StartsWith("Player ID: ", Device.Find("PlayerIDText").GetComponent<Text>().text);
        Device.Tap("MusicButton");
        Device.Tap("EcoToggle");
        Device.Tap("ConfirmGemsToggle");
        Device.Tap("SnowParticlesToggle");

        Assert.False(settings.musicEnabled);
        Assert.True(settings.ecoModeEnabled);
        Assert.Equal(30, Application.targetFrameRate);
        Assert.True(settings.gemsConfirmation);
        Assert.False(settings.weatherEffects);
        Restart();
        Assert.Equal(2, PlayerPrefs.GetInt("music"));
    }

    [Fact]
    public void ALanguageTappedInTheSettingsChangesTheTextsAndIsKeptForTheNextStart()
    {
        OrdersPlay.Start(dataPath, printed, 300);
        var titles = new List<string>();
        System.Action<LanguageManager> changed = m => titles.Add(m.CurrentlyLoadedCulture.languageCode + " " + Utils.GetLocalized("Panel.Settings.Title"));
        LanguageManager.Instance.OnChangeLanguage += changed;
        OrdersPlay.Tap("SettingsButton");
        OrdersPlay.Tap("Categories/InactiveTabs/Languages");
        LanguageButton[] buttons = Object.FindObjectsOfType<LanguageButton>();
        Assert.Equal(LanguageManager.Instance.GetSupportedLanguages().Count, buttons.Length);
        Assert.Equal("en", buttons.Single(b => b.isChecked).cultureInfo.languageCode);

        // Polski: the texts change, the choice is saved and the game reloads.
        Device.Tap(buttons.Single(b => b.cultureInfo.nativeName == "Polski").gameObject);
        Assert.Equal("pl Ustawienia", titles[0]);
        Assert.Equal("pl", PlayerPrefs.GetString("language"));

        // The reload starts in the device's language; the saved farm that holds the choice is
        // refused by the app-signature check, so the game stops on its farm-state panel.
        Assert.False(HostScene.RunUntilLoaded(HostScene.MaxLoadFrames));
        Assert.Equal("en Settings", titles.Last());
        Assert.True(Object.FindObjectOfType<FarmStateErrorPanel>().IsShowing());
        // Read past the check, the saved controllers bring Polish back, as the next start would.
        ReadControllersPastTheCheck(dataPath);
        LanguageManager.Instance.OnChangeLanguage -= changed;
        Assert.Equal("pl Ustawienia", titles.Last());
        Assert.Equal("pl", GameController.settings.languageCode);
    }

    // The name typed into the diary's farm-name field; an empty name and a bad word leave the farm's name.
    [Fact]
    public void ANameTypedInTheDiaryRenamesTheFarmAndAnEmptyNameOrABadWordIsRefused()
    {
        StartGame();
        Assert.True(HostScene.RunUntilIntroEnds(HostScene.MaxIntroSeconds));
        OrdersPlay.ClosePopups();
        OrdersPlay.Tap("Board/Gate");
        HostScene.Handle(":type FarmersDiaryPlayersPage/Name Sunnyside");
        Assert.Equal("Sunnyside", GameController.farmName);
        HostScene.Handle(":type FarmersDiaryPlayersPage/Name");
        Assert.Equal("Sunnyside", GameController.farmName);
        HostScene.Handle(":type FarmersDiaryPlayersPage/Name shit");
        Assert.Equal("Sunnyside", GameController.farmName);
        Assert.Contains(Utils.GetLocalized("UI.BadWordDetected"), Object.FindObjectsOfType<ToastMessage>().SelectMany(t => t.GetComponentsInChildren<Text>()).Select(t => t.text));
    }

    // Each kind of notification has its toggle in the settings; one switched off stays off, in the saved farm too.
    [Fact]
    public void EachNotificationKindHasItsToggleAndOneSwitchedOffIsKept()
    {
        StartGame();
        Assert.True(HostScene.RunUntilIntroEnds(HostScene.MaxIntroSeconds));
        OrdersPlay.ClosePopups();
        // A HUD that faded out comes back at the first touch.
        if (!UIController.hud.isShowing) OrdersPlay.Tap("SettingsButton");
        OrdersPlay.Tap("SettingsButton");
        OrdersPlay.Tap("InactiveTabs/Notifications");
        Toggle[] toggles = Panel.current.GetComponentsInChildren<Toggle>().Where(t => t.transform.parent.name == "Notifications").ToArray();
        Assert.Equal(System.Enum.GetValues(typeof(Notifications.NOTIF_TYPE)).Length, toggles.Length);
        Assert.All(toggles, t => Assert.True(t.isOn));
        Assert.All(toggles, t => Assert.False(string.IsNullOrEmpty(t.GetComponentInChildren<Text>().text)));

        Device.Tap(toggles[(int)Notifications.NOTIF_TYPE.BUILDINGS_PRODUCTION].gameObject);
        Assert.False(GameController.notifications.GetNotificationsActive(Notifications.NOTIF_TYPE.BUILDINGS_PRODUCTION));
        OrdersPlay.ClosePopups();

        Restart();
        HostScene.Build();
        Assert.False(HostScene.RunUntilLoaded(HostScene.MaxLoadFrames));
        Assert.True(GameController.notifications.GetNotificationsActive(Notifications.NOTIF_TYPE.BUILDINGS_PRODUCTION));
        ReadControllersPastTheCheck(dataPath);
        Assert.False(GameController.notifications.GetNotificationsActive(Notifications.NOTIF_TYPE.BUILDINGS_PRODUCTION));
    }

    [Fact]
    public void NotificationsAreScheduledOnTheDeviceAndASwitchedOffKindIsCancelled()
    {
        StartGame();
        Assert.True(HostScene.RunUntilIntroEnds(HostScene.MaxIntroSeconds));
        Notifications notifications = Object.FindObjectOfType<Notifications>();
        // Coming back to the game rebuilds the reminders (the intro scheduled none).
        HostScene.Submit("CALL Notifications.OnGamePaused False");
        int scheduled = NPBinding.NotificationService.GetScheduledNotifications().Count;
        Assert.True(scheduled > 0);

        notifications.SetNotificationsActive(Notifications.NOTIF_TYPE.MISCELANOUS, false);
        Assert.True(NPBinding.NotificationService.GetScheduledNotifications().Count < scheduled);
    }

    // The player repairs a building of the town: buys the repair, rushes it with gems, taps the gift box open.
    static void Repair(string path, Building building)
    {
        HostScene.Look(path);
        OrdersPlay.Tap(path);
        OrdersPlay.Tap("UpcomingFeaturePanel/Wrapper/ValueButton");
        OrdersPlay.ClosePopups();
        OrdersPlay.Tap(path);
        OrdersPlay.Tap("StatusBar/RushButton/Button");
        OrdersPlay.ClosePopups();
        for (int i = 0; i < 4 && !building.IsRepaired(); i++) { OrdersPlay.Tap(path); HostScene.Wait(2); }
        OrdersPlay.ClosePopups();
        Assert.True(building.IsRepaired());
    }

    [Fact]
    public void WithNoAdReadyTheCinemaAndTheCasinoShowNoAdsAndOfferNothingToWatch()
    {
        OrdersPlay.Start(dataPath, printed, 20000);
        Assert.False(AdManager.instance.IsRewardedAdAvailable(true));
        string noAds = Utils.GetLocalized("UI.NoAds");

        Repair("City/Buildings/Cinema", Town.cinema);
        OrdersPlay.Tap("City/Buildings/Cinema");
        CinemaPanel cinema = Assert.IsType<CinemaPanel>(Panel.current);
        Assert.False(cinema._watchAdButton.interactable);
        Assert.Equal(noAds, cinema.transform.Find("Wrapper/Ticket/TicketUnavailable/Text").GetComponent<Text>().text);
        OrdersPlay.ClosePopups();

        Repair("City/Buildings/Casino", Town.casino);
        OrdersPlay.Tap("City/Buildings/Casino");
        Transform wheel = Assert.IsType<CasinoPanel>(Panel.current).transform.Find("WheelOfFortunePanel/JackpotPanel");
        Assert.Equal(noAds, wheel.Find("FreeSpinLabel").GetComponent<Text>().text);
        Assert.False(wheel.Find("NewSpinButton").gameObject.activeSelf);
        Assert.Equal(0, Town.casino.GetSpins());
    }

    // The value of a row of the Stats tab of the settings, which the player opens and closes.
    static long StatShown(string key)
    {
        OrdersPlay.Tap("SettingsButton");
        // The tab shown last stands among the active tabs, the others among the inactive ones.
        Device.Tap(Device.Find("InactiveTabs/Stats") ?? Device.Find("Tabs/Stats"));
        HostScene.Wait(0.5f);
        ListItem row = Panel.current.GetComponentsInChildren<ListItem>().Single(r => r.transform.Find("Key").GetComponent<Text>().text == key);
        long value = long.Parse(row.transform.Find("Value").GetComponent<Text>().text);
        OrdersPlay.ClosePopups();
        return value;
    }

    [Fact]
    public void TheStatsCountWhatTheFarmCollectedAndTheDiaryAvatarTappedStepsToTheNextOne()
    {
        OrdersPlay.Start(dataPath, printed, 300);
        long coins = StatShown("Coins collected");
        Assert.Equal(0, StatShown("Truck orders completed"));
        HostScene.Handle("coinmaster");
        Assert.Equal(coins + 50000, StatShown("Coins collected"));

        short avatar = GameController.avatarIndex;
        OrdersPlay.Tap("ButtonFarmersDiary");
        OrdersPlay.Tap("Wrapper/PlayerTab");
        Image picture = Device.Find("FarmersDiaryPlayersPage/Avatar").transform.Find("Image").GetComponent<Image>();
        Assert.EndsWith("Avatar" + avatar, picture.sprite.name);
        OrdersPlay.Tap("FarmersDiaryPlayersPage/Avatar");
        Assert.Equal((avatar + 1) % Player.BASIC_AVATARS_COUNT, GameController.avatarIndex);
        Assert.Equal(GameController.avatarIndex, GameController.playerManager.player.avatarIndex);
        Assert.EndsWith(GameController.avatarIndex.ToString(), picture.sprite.name);
    }

    // DEMO and MAIN on an unsaved farm: ConsoleTests.
    [Fact]
    public void TheDemoFarmHasItsUpgradedBuildingsAndMainReadsThePlayersSavedFarmAgain()
    {
        OrdersPlay.Start(dataPath, printed, 300);
        string player = GameController.playerManager.playerId;
        HostScene.Submit("save on");
        HostScene.Wait(1);

        HostScene.Submit("DEMO");
        Assert.True(HostScene.RunUntilLoaded(HostScene.MaxLoadFrames), string.Join("\n", printed));
        Assert.True(GameController.store.coins >= 124700 && GameController.store.gems >= 358);
        Assert.Equal(3, GameController.siloBuilding.currentLevel);
        Assert.Equal(3, GameController.barnBuilding.currentLevel);
        Assert.Equal(10, GameController.home.currentLevel);
        Assert.True(GameController.trainStation.IsRepaired() && GameController.bridge.IsRepaired());

        // Back to the player's farm: its saved files are read again, up to the app-signature
        // check that refuses them here.
        var refusals = new List<string>();
        Application.LogCallback refused = (c, st, t) => { if (c.Contains("GameSerializer init error")) refusals.Add(st); };
        Application.logMessageReceived += refused;
        HostScene.Submit("MAIN");
        bool loaded = HostScene.RunUntilLoaded(HostScene.MaxLoadFrames);
        Application.logMessageReceived -= refused;
        Assert.False(loaded);
        Assert.Null(GameController.demoMode);
        Assert.Equal(player, GameController.playerManager.playerId);
        Assert.NotEmpty(refusals);
        Assert.True(Object.FindObjectOfType<FarmStateErrorPanel>().IsShowing());
    }

    // The alert the game shows in front, with its message.
    static void AssertAlertShows(string message)
    {
        HostScene.Wait(0.5f);
        AlertDialog alert = Assert.IsType<AlertDialog>(Panel.current);
        Assert.Contains(alert.GetComponentsInChildren<Text>(), t => t.text == message);
        OrdersPlay.ClosePopups();
    }

    [Fact]
    public void OfflineTheServiceScreensShowTheirOfflineOrSignedOutState()
    {
        OrdersPlay.Start(dataPath, printed, 2000);
        // The terms shown at the first start were accepted, and that is kept in the prefs.
        Assert.Contains("terms of service: tap Accept", printed);
        Assert.True(Utils.IsCurrentTosAccepted());
        Assert.True(GameController.showSocialFeatures);
        string offline = BackendManager.instance.offlineReasonText;
        int gems = GameController.store.gems;

        // With the server down the HUD shows the offline button in place of the social one.
        Assert.Null(Device.Find("ButtonSocial"));
        OrdersPlay.Tap("OfflineButton");
        AssertAlertShows(offline);
        string netstat = HostScene.Submit("netstat");
        Assert.Contains("Backend status: OFFLINE", netstat);
        Assert.Contains("Cloud Serializer status: Disabled", netstat);

        // The social panel (from the console, its button being hidden): no Facebook tab, and the
        // global leaderboard, not signed in to the game services, holds the player's row alone.
        HostScene.Submit("CALL UIController.ShowSocialPanel");
        HostScene.Wait(1);
        SocialPanel social = Assert.IsType<SocialPanel>(Panel.current);
        Assert.False((social.transform.Find("Tabs/Facebook") ?? social.transform.Find("InactiveTabs/Facebook")).gameObject.activeSelf);
        ListItem row = Assert.Single(social.GetComponentsInChildren<ListItem>());
        Assert.Equal(GameController.farmName, row.transform.Find("Name").GetComponent<Text>().text);
        // The likes ranking comes from the server alone: no row; the medals one from the game
        // services: the player's row alone.
        Text title = social.transform.Find("Wrapper/Header/Title").GetComponent<Text>();
        OrdersPlay.Tap("InactiveTabs/Likes");
        HostScene.Wait(2);
        Assert.Equal(Utils.GetLocalized("Panel.Events.LikesLeaderboard.Title"), title.text);
        Assert.Empty(social.GetComponentsInChildren<ListItem>());
        OrdersPlay.Tap("InactiveTabs/Medals");
        row = Assert.Single(social.GetComponentsInChildren<ListItem>());
        Assert.Equal(GameController.farmName, row.transform.Find("Name").GetComponent<Text>().text);
        OrdersPlay.ClosePopups();

        // A code redeemed in the settings meets the offline alert; nothing is granted.
        OrdersPlay.Tap("SettingsButton");
        OrdersPlay.Tap("RedeemButton");
        HostScene.Handle(":type RedeemCodeView/InputField FREEGEMS");
        OrdersPlay.Tap("AlertDialog/Wrapper/ConfirmButton");
        // The alert waits its turn behind the settings, which stay open.
        Assert.IsType<HomePanel>(Panel.current);
        OrdersPlay.Tap("HomePanel/Wrapper/CloseButton");
        AssertAlertShows(offline);
        Assert.Equal(gems, GameController.store.gems);

        // The rating prompt: "Nope" counts an attempt.
        int attempts = GameController.playerPreferences.askForRatingAttempts;
        HostScene.Submit("CALL UIController.ShowRateUsPanel");
        HostScene.Wait(1);
        OrdersPlay.Tap("RateUsPanel/Wrapper/Nope");
        Assert.Equal(attempts + 1, GameController.playerPreferences.askForRatingAttempts);

        // A refused farm offers recovery by code, which meets the offline alert as well.
        HostScene.Submit("save on");
        HostScene.Setup(dataPath);
        HostScene.Build();
        Assert.False(HostScene.RunUntilLoaded(HostScene.MaxLoadFrames));
        OrdersPlay.Tap("FarmStateErrorPanel/Wrapper/RecoverButton");
        HostScene.Handle(":type RecoveryCodeView/InputField RECOVER1");
        OrdersPlay.Tap("AlertDialog/Wrapper/ConfirmButton");
        AssertAlertShows(offline);
    }
}
