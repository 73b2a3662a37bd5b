using System.Linq;
using SmartLocalization;
using UnityEngine;
using VoxelBusters.NativePlugins;
using Xunit;

/// <summary>
/// Issue 21: settings, language, farm name, ads and notifications on a started farm. The signed
/// state is refused on the next start here (app-signature check), so only what the game keeps in
/// PlayerPrefs outlives a restart.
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
    public void AnotherLanguageChangesTheTextsAndIsWrittenToThePrefs()
    {
        StartGame();
        string english = Utils.GetLocalized("Panel.Settings.Title");
        // What LanguagesPanel.SetLanguage does before it saves and reloads.
        LanguageManager.Instance.ChangeLanguage("pl");
        GameController.settings.languageCode = "pl";

        Assert.NotEqual(english, Utils.GetLocalized("Panel.Settings.Title"));
        Assert.Equal("pl", GameController.settings.languageCode);
        Restart();
        Assert.Equal("pl", PlayerPrefs.GetString("language"));
    }

    [Fact]
    public void ARenameIsTakenAndABadWordRefused()
    {
        StartGame();
        HostScene.Submit("CALL GameController.RenameFarm Sunnyside");
        Assert.Equal("Sunnyside", GameController.farmName);
        HostScene.Submit("CALL GameController.RenameFarm shit");
        Assert.Equal("Sunnyside", GameController.farmName);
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
}
