/*
 * Holds the settings shown in the settings banner as private flags exposed through properties.
 * Most setters apply the change right away (music playback, frame rate and vsync, weather effects,
 * locale-based units) and then call GameSerializer.TriggerSave. Awake registers the object with
 * GameSerializer and seeds the language from the culture LanguageManager has loaded. ReadState and
 * WriteState share one fixed field order, and fields added in later save versions are read with
 * ReadAfterVersion so older saves get defaults.
 */
using UnityEngine;
using SmartLocalization;

//some global flags reside in PlayerPrefs: music & language.

//this class holds the basic game settings that are accessible in the settings banner.
public class GameSettings : LazyMonoBehaviour, SerializableObject 
{
    private bool _ecoModeEnabled = false;

    private bool _gemsConfirmation = false;

    private bool _convertToLbs = false;

    private bool _musicEnabled = true;

    private bool _soundEnabled = true;

    private bool _showAnimalProductionClouds = true;

    private bool _weatherEffects = true;

    private string _languageCode = "en";

    private bool _gamingPlatformEnabled = true;

    protected override void Awake() {
        base.Awake();
        GameSerializer.RegisterController(this, false);
        // Gives _languageCode and _convertToLbs values before any saved state exists; a later
        // ReadState overwrites both.
        SetLanguageCode(LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
    }

    private void SetLanguageCode(string code) {
        this._languageCode = code;
        
        // The pound flag comes from the device locale, not from the code passed in: "en-US" or
        // "en_US" in any letter case gives true, while "en-GB" or an empty locale gives false.
        string currentCultureCode = Utils.GetCurrentLocale();
        _convertToLbs = !Utils.IsEmpty(currentCultureCode) && 
                       (currentCultureCode.ToLower().Equals("en-us") || 
                        currentCultureCode.ToLower().Equals("en_us"));
    }

    //music 
    public bool musicEnabled {
        get { return _musicEnabled; }
        set 
        {
            _musicEnabled = value;
            // The event fires before playback starts or stops, so listeners see the new flag
            // value.
            Events.Trigger(GameEvent.Type.SOUND_STATE_CHANGED);

            if (_musicEnabled) {
                SoundManager.instance.PlayMusic(false);
            }
            else {
                SoundManager.instance.StopMusic();
            }

            // On is stored as 1 and off as 2. Save flushes PlayerPrefs right away instead of
            // waiting for the application to quit.
            PlayerPrefs.SetInt("music", value ? 1 : 2);
            PlayerPrefs.Save();
            GameSerializer.TriggerSave();
        }
    }

    //sound 
    public bool soundEnabled {
        get { return _soundEnabled; }
        set 
        {
            _soundEnabled = value;
            Events.Trigger(GameEvent.Type.SOUND_STATE_CHANGED);
            // Only switching off acts on the sound manager; switching on just lets later sounds
            // play.
            if (!_soundEnabled) {
                SoundManager.instance.StopSounds();
            }
            GameSerializer.TriggerSave();
        }
    }

    //ecomode
    public bool ecoModeEnabled {
        get { return _ecoModeEnabled; }
        set {
            _ecoModeEnabled = value;
            // Eco mode gives 30 fps with vSyncCount 2, and normal mode gives 60 fps with
            // vSyncCount 1. ReadState goes through this setter, so a loaded value also takes
            // effect.
            Application.targetFrameRate = _ecoModeEnabled ? 30 : 60;
            QualitySettings.vSyncCount = _ecoModeEnabled ? 2 : 1;
            GameSerializer.TriggerSave();
        }
    }

    public bool showAnimalProductionClouds {
        get { return _showAnimalProductionClouds; }
        set {
            _showAnimalProductionClouds = value;
            GameSerializer.TriggerSave();
        }
    }

    public bool weatherEffects {
        get { return _weatherEffects; }
        set {
            _weatherEffects = value;
            // ReadState uses this setter too, so loading pushes the flag to the weather controller
            // and also requests a save.
            GameController.weatherController.SetWeatherEffectsEnabled(_weatherEffects);
            GameSerializer.TriggerSave();
        }
    }

    //gems popup
    public bool gemsConfirmation {
        get { return _gemsConfirmation; }
        set {
            _gemsConfirmation = value;
            GameSerializer.TriggerSave();
        }
    }

    //language
    public string languageCode {
        get { return _languageCode; }
        set {
            // This setter does not call LanguageManager.ChangeLanguage. Only ReadState applies the
            // language to LanguageManager.
            SetLanguageCode(value);
            PlayerPrefs.SetString("language", value);
            PlayerPrefs.Save();
            GameSerializer.TriggerSave();
        }
    }

   public bool gamingPlatformEnabled {
       get { return _gamingPlatformEnabled; }
       set {
           // Unlike the other setters, this one requests no save.
           _gamingPlatformEnabled = value;
       }
   }

   public bool convertToLbs {
        get { return _convertToLbs; }
    }

    public void ReadState(StateReader reader)
    {
        // The read order must match WriteState. Music and sound are set through the fields, so
        // loading neither starts music nor fires SOUND_STATE_CHANGED.
        _musicEnabled = reader.Read<bool>();
        _soundEnabled = reader.Read<bool>();
        ecoModeEnabled = reader.Read<bool>();
        // Saves older than version 104 lack this field and get true.
        _showAnimalProductionClouds = reader.ReadAfterVersion(104, true);
        string languageCode = reader.ReadAfterVersion(1011, "en");
        SetLanguageCode(languageCode);
        LanguageManager.Instance.ChangeLanguage(_languageCode);
        bool weatherEffects = reader.ReadAfterVersion(1028, true);
        // A false value from a save older than 1141 is forced back to true. For example, a version
        // 1100 save holding false loads as true, while a version 1141 save holding false stays
        // false.
        if(!weatherEffects && reader.version < 1141)
            weatherEffects = true;

        this.weatherEffects = weatherEffects;

        gamingPlatformEnabled = reader.ReadAfterVersion(1033, true);

        _gemsConfirmation = reader.ReadAfterVersion(1145, false);
    }

    public void WriteState(ES2Writer writer)
    {
        // The write order must match ReadState: music, sound, eco, clouds, language, weather,
        // platform, gems.
        writer.Write(_musicEnabled);
        writer.Write(_soundEnabled);
        writer.Write(_ecoModeEnabled);
        writer.Write(_showAnimalProductionClouds);
        writer.Write(_languageCode);
        writer.Write(_weatherEffects);
        writer.Write(_gamingPlatformEnabled);
        writer.Write(_gemsConfirmation);
    }
}
