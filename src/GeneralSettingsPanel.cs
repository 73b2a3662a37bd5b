/*
 * Drives the settings screen. Awake finds every button, toggle and label under the scroll content,
 * sets their localized captions and wires each control to a handler that writes to
 * GameController.settings, GameController.instance or the player manager. Awake must run before
 * OnEnable, which uses the fields it fills. Each time the panel is shown, OnEnable re-reads the
 * login states, music, sound, HUD and eco flags, the player ID and the version. Toggles pass their
 * new value straight through to storage. Music and sound instead invert the stored flag and then
 * redraw the button, caption and icon from it. Link buttons open web pages or an email, while the
 * redeem and restore buttons hand off to the UI controller and the store.
 */
using SmartLocalization;
using System.Linq;
using VoxelBusters.NativePlugins;
using UnityEngine;
using UnityEngine.UI;

public class GeneralSettingsPanel : MonoBehaviour
{
    /// <summary>
    /// Scroll content transform that every child lookup in Awake is relative to.
    /// </summary>
    private Transform _content;

    private Text _connectionsText;

    private Text _settingsText;

    private Text _infoText;

    /// <summary>
    /// Checked state mirrors the Facebook login; it is set in OnEnable and again after each login
    /// or logout click.
    /// </summary>
    private CheckableButton _facebookLoginButton;
    private Text _facebookLoginText;

    /// <summary>
    /// The icon and caption set in Awake use the play_games sprite and the UI.PlayGames key. The
    /// checked state mirrors IsLoggedToGamingPlatform.
    /// </summary>
    private CheckableButton _gameCenterLoginButton;
    private Text _gameCenterLoginText;

    private CheckableButton _musicButton;
    private Image _musicIcon;
    private Text _musicText;

    private CheckableButton _soundButton;
    private Image _soundIcon;
    private Text _soundText;

    /// <summary>
    /// Each toggle is paired with the first Text found in its children, which serves as its
    /// caption.
    /// </summary>
    private Toggle _allowHideHUDToggle;
    private Text _showHUDToggleText;
    private Toggle _ecoModeToggle;
    private Text _ecoModeToggleText;
    private Toggle _showAnimalProductionCloudsToggle;
    private Text _showAnimalProductionCloudsText;
    private Toggle _weatherEffectsToggle;
    private Text _snowParticlesText;
    private Toggle _confirmGemsToggle;
    private Text _confirmGemsText;

    private Button _privacyPolicyButton;
    private Text _privacyPolicyText;
    private Button _termsOfServiceButton;
    private Text _termsOfServiceText;

    private Button _facebookButton;
    private Button _instagramButton;
    private Button _twitterButton;
    private Button _redditButton;
    private Button _discordButton;
    private Button _contactUsButton;

    private Button _restorePurchasesButton;
    private Text _restorePurchasesText;

    private Text _playerIDText;
    private Text _gameVersion;
    private Button _redeemButton;

    private void Awake()
    {
        // All lookups below assume these child names exist under the content; a missing one makes
        // Find return null and the next call throw.
        _content = transform.Find("ListView/Viewport/Content").transform;

        _connectionsText = _content.Find("ConnectionsLabel").GetComponent<Text>();
        _settingsText = _content.Find("SettingsLabel").GetComponent<Text>();
        _infoText = _content.Find("InfoLabel").GetComponent<Text>();

        _facebookLoginButton = _content.Find("FacebookButton").GetComponent<CheckableButton>();
        _facebookLoginText = _facebookLoginButton.GetComponentInChildren<Text>();
        _gameCenterLoginButton = _content.Find("GameCenterButton").GetComponent<CheckableButton>();
        _gameCenterLoginText = _gameCenterLoginButton.GetComponentInChildren<Text>();
        // This button gets its icon and caption here, before the other labels are set.
        UIController.DisplaySprite("play_games", _gameCenterLoginButton.transform.Find("Image").GetComponent<Image>());
        _gameCenterLoginText.text = LanguageManager.Instance.GetTextValue("UI.PlayGames");

        _musicButton = _content.Find("MusicButton").GetComponent<CheckableButton>();
        _musicIcon = _musicButton.transform.Find("Image").GetComponent<Image>();
        _musicText = _musicButton.GetComponentInChildren<Text>();
        _soundButton = _content.Find("SoundButton").GetComponent<CheckableButton>();
        _soundIcon = _soundButton.transform.Find("Image").GetComponent<Image>();
        _soundText = _soundButton.GetComponentInChildren<Text>();

        _allowHideHUDToggle = _content.Find("HUDToggle").GetComponent<Toggle>();
        _showHUDToggleText = _allowHideHUDToggle.GetComponentInChildren<Text>();
        _ecoModeToggle = _content.Find("EcoToggle").GetComponent<Toggle>();
        _ecoModeToggleText = _ecoModeToggle.GetComponentInChildren<Text>();
        _showAnimalProductionCloudsToggle = _content.Find("AnimalProductionCloudsToggle").GetComponent<Toggle>();
        _showAnimalProductionCloudsText = _showAnimalProductionCloudsToggle.GetComponentInChildren<Text>();
        _weatherEffectsToggle = _content.Find("SnowParticlesToggle").GetComponent<Toggle>();
        _snowParticlesText = _weatherEffectsToggle.GetComponentInChildren<Text>();
        _confirmGemsToggle = _content.Find("ConfirmGemsToggle").GetComponent<Toggle>();
        _confirmGemsText = _confirmGemsToggle.GetComponentInChildren<Text>();

        _restorePurchasesButton = _content.Find("RestorePurchases").GetComponent<Button>();
        _restorePurchasesText = _restorePurchasesButton.GetComponentInChildren<Text>();

        Utils.SetListener(_facebookLoginButton.onClick, () => {
            FacebookLogin();
        });
        Utils.SetListener(_gameCenterLoginButton.onClick, () => {
            GameCenterClick();
        });
        Utils.SetListener(_musicButton.onClick, () => {
            ChangeMusicState();
        });
        Utils.SetListener(_soundButton.onClick, () => {
            ChangeSoundState();
        });

        // Section headers and captions are assigned only here, not in OnEnable.
        _connectionsText.text = LanguageManager.Instance.GetTextValue("Panel.Settings.Connections");
        _settingsText.text = LanguageManager.Instance.GetTextValue("Panel.Settings.Title");
        _infoText.text = LanguageManager.Instance.GetTextValue("UI.Info");
        _facebookLoginText.text = LanguageManager.Instance.GetTextValue("UI.FacebookLogin");
        _privacyPolicyButton = _content.Find("PrivacyPolicy").GetComponent<Button>();
        _privacyPolicyText = _privacyPolicyButton.GetComponentInChildren<Text>();
        _termsOfServiceButton = _content.Find("TermsOfService").GetComponent<Button>();
        _termsOfServiceText = _termsOfServiceButton.GetComponentInChildren<Text>();

        _showHUDToggleText.text = LanguageManager.Instance.GetTextValue("Panel.Settings.AllowToHideHUD");
        // isOn is set before AddListener, so assigning the starting value does not call the
        // handler and write the value back.
        _allowHideHUDToggle.isOn = GameController.instance.canHideHUD;
        // HUD hiding is stored on GameController.instance, unlike the other toggles, which write
        // to GameController.settings.
        _allowHideHUDToggle.onValueChanged.AddListener((value) => GameController.instance.canHideHUD = value);
        _ecoModeToggleText.text = LanguageManager.Instance.GetTextValue("Panel.Settings.EcoMode");
        _ecoModeToggle.isOn = GameController.settings.ecoModeEnabled;
        _ecoModeToggle.onValueChanged.AddListener((value) => SetEcoMode(value));
        _showAnimalProductionCloudsText.text = LanguageManager.Instance.GetTextValue("Panel.Settings.ShowAnimalProductionClouds");
        _showAnimalProductionCloudsToggle.isOn = GameController.settings.showAnimalProductionClouds;
        // Besides storing the flag, this handler also updates every producing animal right away.
        _showAnimalProductionCloudsToggle.onValueChanged.AddListener((value) => OnAnimalProductionCloudsStateChanged(value));
        // The caption uses the weather label key, although the field and child object are named
        // after snow particles.
        _snowParticlesText.text = Utils.GetLocalized("Panel.FarmersDiary.WeatherLabel");
        _weatherEffectsToggle.isOn = GameController.settings.weatherEffects;
        _weatherEffectsToggle.onValueChanged.AddListener((value) => OnWeatherEffectsChange(value));
        _confirmGemsText.text = Utils.GetLocalized("UI.ConfirmGems");
        _confirmGemsToggle.isOn = GameController.settings.gemsConfirmation;
        _confirmGemsToggle.onValueChanged.AddListener((value) => OnGemsConfirmationChange(value));

        // The privacy and terms links go through Application.OpenURL, while the social buttons
        // below use Utils.OpenURL.
        Utils.SetListener(_privacyPolicyButton.onClick, () => {
            Application.OpenURL(Utils.PRIVACY_POLICY);
        });
        _privacyPolicyText.text = LanguageManager.Instance.GetTextValue("Panel.Settings.PrivacyPolicy");

        Utils.SetListener(_termsOfServiceButton.onClick, () => {
            Application.OpenURL(Utils.TERMS_OF_SERVICE);
        });
        _termsOfServiceText.text = LanguageManager.Instance.GetTextValue("Panel.Settings.TermsOfService");

        // The social and contact buttons sit under a nested child named Panel inside the content.
        _facebookButton = _content.Find("Panel/Facebook").GetComponent<Button>();
        _instagramButton = _content.Find("Panel/Instagram").GetComponent<Button>();
        _twitterButton = _content.Find("Panel/Twitter").GetComponent<Button>();
        _redditButton = _content.Find("Panel/Reddit").GetComponent<Button>();
        _discordButton = _content.Find("Panel/Discord").GetComponent<Button>();
        _contactUsButton = _content.Find("Panel/Contact").GetComponent<Button>();

        Utils.SetListener(_facebookButton.onClick, () => {
            Utils.OpenURL(Utils.FACEBOOK_PAGE);
        });
        Utils.SetListener(_instagramButton.onClick, () => {
            Utils.OpenURL(Utils.INSTAGRAM_PAGE);
        });
        Utils.SetListener(_twitterButton.onClick, () => {
            Utils.OpenURL(Utils.TWITTER_PAGE);
        });
        Utils.SetListener(_redditButton.onClick, () => {
            Utils.OpenURL(Utils.REDDIT_PAGE);
        });
        Utils.SetListener(_discordButton.onClick, () => {
            Utils.OpenURL(Utils.DISCORD_PAGE);
        });
        Utils.SetListener(_contactUsButton.onClick, () => {
            // Contact opens an email through Utils.SendEmail, with false and null passed as they
            // stand.
            Utils.SendEmail(false, null);
        });

        Utils.SetListener(_restorePurchasesButton.onClick, () => {
            // Restoring purchases is handed to the store; this panel does nothing with the result.
            GameController.store.RestorePurchases();
        });

        _restorePurchasesText.text = LanguageManager.Instance.GetTextValue("Panel.Settings.RestorePurchases");

        _playerIDText = _content.Find("PlayerIDText").GetComponent<Text>();
        _gameVersion = _content.Find("GameVersion").GetComponent<Text>();
        _redeemButton = _content.Find("RedeemButton").GetComponent<Button>();
        _redeemButton.GetComponentInChildren<Text>().text = Utils.GetLocalized("UI.RedeemCode");

        Utils.SetListener(_redeemButton.onClick, () => {
            // The enclosing Panel is looked up at click time and passed to the redeem code panel.
            UIController.instance.ShowRedeemCodePanel(GetComponentInParent<Panel>());
        });
    }

    /// <summary>
    /// Runs each time the panel becomes active, after Awake on first activation, so the state may
    /// have changed elsewhere since it was last shown. Only the HUD and eco toggles are re-read;
    /// the cloud, weather and gems toggles keep whatever they last held. Setting isOn here fires
    /// the Awake listeners only on a change, and they write back the same value just read.
    /// </summary>
    private void OnEnable()
    {
        RefreshMusicLabel();
        RefreshSoundLabel();
        RefreshFacebookButton();
        _gameCenterLoginButton.isChecked = GameController.playerManager.IsLoggedToGamingPlatform();
        _allowHideHUDToggle.isOn = GameController.instance.canHideHUD;
        _ecoModeToggle.isOn = GameController.settings.ecoModeEnabled;

        // Label and value are joined with a colon. For example, a label text "Player ID" and id 42
        // give "Player ID: 42".
        _playerIDText.text = string.Format("{0}: {1}", LanguageManager.Instance.GetTextValue("Panel.Settings.PlayerID"), GameController.playerManager.playerId);
        _gameVersion.text = string.Format("{0}: {1}", Utils.GetLocalized("Panel.Settings.GameVersion"), GameController.GetVersionString());
    }

    /// <summary>
    /// Logout is immediate and unchecks the button. Login is asynchronous, and the button is
    /// checked only when the callback receives a non-null user, so a failed login leaves it
    /// unchanged.
    /// </summary>
    private void FacebookLogin()
    {
        if (GameController.playerManager.facebook.isLoggedIn)
        {
            GameController.playerManager.facebook.Logout();
            _facebookLoginButton.isChecked = false;
        }
        else
        {
            GameController.playerManager.FacebookLogin((user) => {
                if (user != null) _facebookLoginButton.isChecked = true;
            });
        }
    }

    /// <summary>
    /// The logged-in test reads NPBinding's local user, while the state shown after login is read
    /// from the player manager.
    /// </summary>
    private void GameCenterClick()
    {
        //Logout
        if (NPBinding.GameServices.LocalUser.IsAuthenticated)
        {
            GameController.playerManager.GamingPlatformLogout();
            _gameCenterLoginButton.isChecked = false;
        }
        else
        {
            // The callback ignores its user argument and re-reads the login state from the player
            // manager to set the check.
            GameController.playerManager.GamingPlatformLogin((user) =>
            {
                _gameCenterLoginButton.isChecked = GameController.playerManager.IsLoggedToGamingPlatform();
            }, tryToLogin: true);
        }
    }

    /// <summary>
    /// Inverts the stored flag, then redraws from it. For example, musicEnabled true becomes false,
    /// and the button unchecks and shows the Off word and the Music_off sprite.
    /// </summary>
    private void ChangeMusicState()
    {
        GameController.settings.musicEnabled = !GameController.settings.musicEnabled;
        RefreshMusicLabel();
    }

    /// <summary>
    /// Same flow as music: invert soundEnabled, then redraw from the new value.
    /// </summary>
    private void ChangeSoundState()
    {
        GameController.settings.soundEnabled = !GameController.settings.soundEnabled;
        RefreshSoundLabel();
    }

    private void RefreshFacebookButton()
    {
        _facebookLoginButton.isChecked = GameController.playerManager.facebook.isLoggedIn;
    }

    /// <summary>
    /// Check state, caption and icon all come from this one settings value, so they stay in step
    /// with each other.
    /// </summary>
    private void RefreshMusicLabel()
    {
        var enabled = GameController.settings.musicEnabled;
        _musicButton.isChecked = enabled;
        // The caption is the localized Music word, a space, then the localized On or Off word.
        _musicText.text = string.Format("{0} {1}", Utils.GetLocalized("Panel.Settings.Music"), enabled ? Utils.GetLocalized("UI.On") : Utils.GetLocalized("UI.Off"));
        // The sprite name is built from the flag: Music_on or Music_off.
        UIController.DisplaySprite("Music_" + (enabled ? "on" : "off"), _musicIcon);
    }

    private void RefreshSoundLabel()
    {
        var enabled = GameController.settings.soundEnabled;
        _soundButton.isChecked = enabled;
        _soundText.text = string.Format("{0} {1}", Utils.GetLocalized("Panel.Settings.Sound"), enabled ? Utils.GetLocalized("UI.On") : Utils.GetLocalized("UI.Off"));
        // The sprite name is Sound_on or Sound_off, chosen by the same flag.
        UIController.DisplaySprite("Sound_" + (enabled ? "on" : "off"), _soundIcon);
    }

    /// <summary>
    /// Only stores the flag; nothing in this panel applies eco mode.
    /// </summary>
    private  void SetEcoMode(bool value)
    {
        GameController.settings.ecoModeEnabled = value;
    }

    /// <summary>
    /// Saves the flag, then pushes it to each animal in GameController.animals that is a
    /// ProducingAnimal. The Where filter runs before the cast, so the cast only ever sees
    /// ProducingAnimal instances.
    /// </summary>
    private void OnAnimalProductionCloudsStateChanged(bool state)
    {
        GameController.settings.showAnimalProductionClouds = state;
        Utils.ForEach(GameController.animals.Where((a) => a is ProducingAnimal), (a) =>
        {
            ((ProducingAnimal)a).RefreshProductionCloudState(state);
        });
    }

    /// <summary>
    /// Only stores the flag; this panel applies no weather change itself.
    /// </summary>
    private void OnWeatherEffectsChange(bool state)
    {
        GameController.settings.weatherEffects = state;
    }

    /// <summary>
    /// Only stores the flag; this panel never reads it again.
    /// </summary>
    private void OnGemsConfirmationChange(bool state)
    {
        GameController.settings.gemsConfirmation = state;
    }
}
