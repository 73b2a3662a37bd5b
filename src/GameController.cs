/*
 * Acts as the scene-wide singleton that links the farm's scene objects, holds the player-level
 * saved values and drives the phased load. Awake registers the instance and starts the base
 * class's phased init. Initialize looks up scene objects and hooks quest and duty callbacks.
 * OnGameInitialized picks a save (primary, then existing backups, else intro) and creates a
 * GameSerializer whose onReady and onInitError callbacks run migration or fall back to the next
 * save. OnGameLoaded and OnBackendInitialized each move to post-load only once the other side is
 * done. ReadState must consume values in exactly the order WriteState wrote them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using UnityEngine;

public class GameController : LazyMonoBehaviour, SerializableObject, BackendObserver
{
    /// <summary>
    /// Assigned in Awake. If a different GameController wakes later, it destroys the earlier
    /// component and takes over, so holders of the old reference see a destroyed object.
    /// </summary>
    public static GameController instance;

    // BEGIN SAVED VARIABLES

    private ProductBank _productBank = new ProductBank();
    /// <summary>
    /// Static, so it survives the controller being replaced. It is set to today's UTC date on a
    /// fresh game, read from the save otherwise, and defaults to the load day for saves below
    /// version 1141.
    /// </summary>
    private static DateTime _firstLaunchDate;
    /// <summary>
    /// Despite the name, this holds the UTC tick count that WriteState stored at the last save, not
    /// a duration; hoursFromLastPlay turns it into a gap. Zero means no save has been read.
    /// </summary>
    private static long _ticksFromLastPlay;
    /// <summary>
    /// Saved value, also editable in the Inspector. OnGameInitialized sets it to 45 in demo mode
    /// and 0 for a new game, and InjectRecoveryState sets it to the recovered player's level.
    /// </summary>
    [SerializeField] private int _farmLevel;
    private string _farmName = "Blocky Farm";
    private short _avatarIndex = 4;

    /// <summary>
    /// Cache for GetVersionNumber. Zero means either not computed yet or the digits failed to
    /// parse, in which case it is recomputed on the next call.
    /// </summary>
    private static int _versionNumber;

    public Dictionary<string, Person> persons
    {
        get { return _persons ; }
    }
    /// <summary>
    /// Keyed by the visitor names from the QuestVisitorDescriptions sheet, plus "PromoGuy" added
    /// last in Initialize. WriteState and ReadState both walk this dictionary in enumeration order,
    /// so its contents must be built the same way before every read.
    /// </summary>
    private Dictionary<string, Person> _persons = new Dictionary<string, Person>();

    private List<FarmAnimal> _animals = new List<FarmAnimal>();
    private List<Pet>        _pets =    new List<Pet>();
    private HashSet<Building>     _buildings =    new HashSet<Building>();
    private List<Decoration> _decorations = new List<Decoration>();
    /// <summary>
    /// Obstacle states keyed by world position; OnSerializerInitialized compares these keys against
    /// live instance positions when migrating old saves.
    /// </summary>
    private Dictionary<Vector3, ObstacleState> _obstacles = new Dictionary<Vector3, ObstacleState>();
    private HashSet<FishingSector> _fishingSectors = new HashSet<FishingSector>();
    private GameStats _stats = new GameStats();
    private BonusesManager _bonusesManager = new BonusesManager();
    private PlayerPreferences _playerPreferences = new PlayerPreferences();
    private bool _canHideHUD = true;

    private Transform _city;
    private Home _home;
    private OrdersBoard _ordersBoard;
    private EventsBoard _eventsBoard;
    private FishingEventsBoard _fishingEventsBoard;
    private PromoGuyStand _promoGuyStand;
    private TimeLimitedOffersManager _discountsManager;
    private TrainStation _trainStation;
    private FarmLevelController _farmLevelController;
    private FarmLoveController _farmLoveController;
    private WeatherController _weatherController;
    private PooController _pooController;
    private Notifications _notifications;
    private GameSettings _settings;
    private DutyController _dutyController;
    private GameSerializer _serializer;
    private DemoMode _demoMode;
    private IntroMode _introMode;
    /// <summary>
    /// Added in OnGameLoadStarted. Intro mode can start it early, which is why
    /// StartInitialStateLoad checks IsInitialized before a save is loaded.
    /// </summary>
    private BackendManager _backendManager;
    private Quests _quests;
    private DailyRewards _dailyRewards;
    private DiscoHummer _discoHummer;
    private Silo _siloBuilding;
    private Barn _barnBuilding;
    private FishingStorage _fishingStorageBuilding;
    private Gate _farmGate;
    private Bridge _bridge;
    private Well _well;
    private TractorController _tractor;
    private TrafficController _trafficController;
    private Boat _boat;
    private Fisherman _fisherman;
    private MyRoadsideShop _roadsideShop;
    private ForeignRoadsideShop _foreignRoadsideShop;
    private AdsPoint _adsPoint;
    private LikesController _likesController;
    private Params _params;
    private RemoteConfigController _remoteConfigController;
    private StoreInventory _store;
    private TimeSync _unbiasedTime;
    private Map _map;
    private PlayerManager _playerManager;
    private FarmVisitorParking _parking;
    private PostTutorialHelper _postTutorialHelper;
    /// <summary>
    /// Loading screen component; it is null whenever DisposeLoader has run or none was found in the
    /// scene.
    /// </summary>
    private Loader _loader;
    private FarmerAtlas _atlas;
    /// <summary>
    /// Each entry receives a continuation that it must call when it is done.
    /// RunSequentialInitializers passes itself as that continuation, so an entry that never calls
    /// it stops the rest of the chain.
    /// </summary>
    private Queue<Action<Action>> _seqInitializers = new Queue<Action<Action>>();
    /// <summary>
    /// True until the end of the first OnGamePostLoad; it gates stats monitoring, the save
    /// migration in OnSerializerInitialized and the sequential initializers, so those run once per
    /// session.
    /// </summary>
    private bool _firstLoad = true;

    /// <summary>
    /// The order of writes here is the save format. ReadState reads the same sequence, so inserting
    /// or reordering a value needs a matching version-gated read there.
    /// </summary>
    public void WriteState(ES2Writer writer)
    {
        // Stores the save moment, which ReadState loads into _ticksFromLastPlay to measure time
        // away.
        writer.Write(Utils.CurrentTimeUtc().Ticks);
        writer.Write(_farmName);
        writer.Write(_farmLevel);
        writer.Write(_canHideHUD);
        // Saves the loaded culture code, so the language chosen on one session is restored on the
        // next.
        writer.Write(SmartLocalization.LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
        _farmLevelController.WriteState  (writer);
        _farmLoveController.WriteState   (writer);
        // One block per visitor in dictionary order. ReadState relies on the dictionary holding
        // the same keys in the same order when it loads.
        foreach (var person in _persons.Values)
        {
            person.WriteState(writer);
        }
        _unbiasedTime.WriteState(writer);
        _playerPreferences.WriteState(writer);
        writer.Write(_firstLaunchDate.Ticks);
        writer.Write(_avatarIndex);
    }

    /// <summary>
    /// Called by the base class when state is reset. Obstacle states are only reset once state has
    /// been loaded, because before that they hold nothing from a save.
    /// </summary>
    protected override void OnResetState()
    {
        base.OnResetState();

        if (isStateLoaded)
        {
            obstacles.ForEach(o => o.Value.Reset());
        }
        // Tutorial pointers belong to the old state, so they are dismissed on every reset.
        TutorialPointer.DismissAll();
    }

    /// <summary>
    /// Mirrors WriteState step by step. Values added after the first format are read through
    /// version checks so older saves still parse.
    /// </summary>
    public void ReadState(StateReader reader)
    {
        // This is the save timestamp written by WriteState, not an elapsed span.
        _ticksFromLastPlay = reader.Read<long>();
        _farmName          = reader.Read<string>();
        _farmLevel         = reader.Read<int>();
        _canHideHUD        = reader.Read<bool>();
        var l = reader.Read<string>();
        // An unsupported or unknown culture code leaves the current language unchanged instead of
        // failing.
        if (SmartLocalization.LanguageManager.Instance.IsCultureSupported(l))
        {
            SmartLocalization.LanguageManager.Instance.ChangeLanguage(SmartLocalization.LanguageManager.Instance.GetCultureInfo(l));
        }
        _farmLevelController.ReadState(reader);
        _farmLoveController.ReadState (reader);
        foreach (var key in _persons.Keys)
        {
            // When reader.CanRead(1015) is false, the PromoGuy block is skipped, because that save
            // holds no data for it and reading it would shift every later value.
            if (key == "PromoGuy" && !reader.CanRead(1015))
            {
                continue;
            }
            _persons[key].ReadState(reader);
        }

        _unbiasedTime.ReadState(reader);
        _playerPreferences.ReadState(reader);

        var gv = GetVersionNumber(); // current game version
        // For saves below version 1141 there is no stored date, so the default is today's UTC
        // date; the avatar index falls back to 0 the same way.
        _firstLaunchDate = new DateTime(reader.ReadAfterVersion(1141, Utils.CurrentTimeUtc().Date.Ticks));
        _avatarIndex = reader.ReadAfterVersion(1141, (short)0);

        // One-time gift: it fires only when the running build is exactly 1255 and the save came
        // from an earlier version. Once the game saves again, the stored version stops matching,
        // so it does not repeat.
        if (gv == 1255 && reader.version < 1255)
        {
            _home.SpawnTreasureChest(typeof(ChristmasGiftBox));
        }
    }

    public static PlayerPreferences playerPreferences { get { return instance._playerPreferences; } }

    public bool canHideHUD
    {
        get { return _canHideHUD; }
        set { _canHideHUD = value; }
    }

    public static DateTime firstLaunchDate
    {
        get { return _firstLaunchDate; }
    }

    /// <summary>
    /// Whole hours since the last save, or 0 if no save was read.
    /// </summary>
    public static int hoursFromLastPlay
    {
        get
        {
            if(_ticksFromLastPlay == 0)
            {
                return 0;
            }

            var time = new TimeSpan(Utils.CurrentTimeUtc().Ticks - _ticksFromLastPlay);
            // Convert.ToInt32 rounds to the nearest integer, with halves going to the even number:
            // 90 minutes (1.5 hours) gives 2, and 2.5 hours also gives 2.
            return Convert.ToInt32(time.TotalHours);
        }
    }

    // END SAVED VARIABLES

    public static Map map
    {
        get { return instance._map; }
    }

	/// <summary>
	/// Like the other static shortcuts below, this dereferences instance, so it throws
	/// NullReferenceException if used before Awake has run.
	/// </summary>
	public static        FarmVisitorParking parking { get { return instance._parking; } }
	public static        FarmLevelController farmLevelController { get { return instance._farmLevelController; } }
	public static        FarmLoveController farmLoveController { get { return instance._farmLoveController; } }
    public static        WeatherController weatherController { get { return instance._weatherController; } }
    public static        PooController pooController { get { return instance._pooController; } }
    public static        Notifications notifications { get { return instance._notifications; } }
    public static        GameSettings settings { get { return instance._settings; } }
    public static        Home home { get { return instance._home; } }
    public static        OrdersBoard ordersBoard { get { return instance._ordersBoard ; } }
    public static        TimeLimitedOffersManager timeLimitedOffersManager { get { return instance._discountsManager; } }
    public static        Quests dailyQuests { get { return instance._quests; } }
    public static        DailyRewards dailyRewards { get { return instance._dailyRewards; } }
    public static        Params parameters { get { return instance._params; } }
    public static        RemoteConfigController remoteConfigController { get { return instance._remoteConfigController; } }
    public static        Gate farmGate { get { return instance._farmGate; } }
    public static        DutyController dutyController { get { return instance._dutyController; } }
    public static        TractorController tractor
    {
        get { return instance._tractor; }
        set { instance._tractor = value; }
    }
    public static        StoreInventory store { get { return instance._store; } }
    public static        TrafficController trafficController { get { return instance._trafficController; } }
    public static string farmName
    {
        get { return instance._farmName; }
        set { instance._farmName = value; }
    }

    public static short avatarIndex
    {
        get { return instance._avatarIndex; }
        set { instance._avatarIndex = value;}
    }
    public static EventsBoard eventsBoard { get { return instance._eventsBoard; } }
    public static FishingEventsBoard fishingEventsBoard { get { return instance._fishingEventsBoard; } }
    public static PromoGuyStand promoGuyStand { get { return instance._promoGuyStand; } }
    /// <summary>
    /// Unlike its neighbours this is an instance property; reach it through
    /// GameController.instance.
    /// </summary>
    public DiscoHummer discoHummer { get { return _discoHummer; } }
    public static        TrainStation trainStation { get { return instance._trainStation; } }
    public static        Silo siloBuilding { get { return instance._siloBuilding; } }
    public static        Barn barnBuilding { get { return instance._barnBuilding; } }
    public static        FishingStorage fishingStorageBuilding { get { return instance._fishingStorageBuilding; } }

    public static Bridge bridge { get { return instance._bridge; } }
    public static Well well { get { return instance._well; } }
    public static PlayerManager playerManager { get { return instance._playerManager; } }
    public static        MyRoadsideShop roadsideShop { get { return instance._roadsideShop; } }
    public static        ForeignRoadsideShop foreignRoadsideShop { get { return instance._foreignRoadsideShop; } }
    public static        AdsPoint adsPoint { get { return instance._adsPoint; } }
    public static        LikesController likesController { get { return instance._likesController; } }

	public static List<FarmAnimal> animals { get { return instance._animals; } }
    public static List<Pet> pets { get { return instance._pets; } }
	public static HashSet<Building> buildings { get { return instance._buildings; } }
    public static List<Decoration> decorations { get { return instance._decorations; } }
    public static Dictionary<Vector3, ObstacleState> obstacles { get { return instance._obstacles; } }
    public static HashSet<FishingSector> fishingSectors { get { return instance._fishingSectors; } }
    /// <summary>
    /// Counts obstacles still standing, meaning not destroyed.
    /// </summary>
    public static int obstaclesCount { get { return obstacles.Values.Count(o => !o.isDestroyed); } }
    /// <summary>
    /// Counts obstacles that are destroyed but not yet marked removed.
    /// </summary>
    public static int removedObstaclesCount { get { return obstacles.Values.Count(o => o.isDestroyed && !o.isRemoved); } }

    public static DemoMode demoMode { get {return instance._demoMode;}}
    public static IntroMode introMode { get {return instance._introMode;}}
    public static bool isInitialGameLoad { get {return instance._firstLoad;}}
    public static GameStats stats { get { return instance._stats; } }
    public static TimeSync unbiasedTime { get { return instance._unbiasedTime; } }
    public static ProductBank productBank{get { return instance._productBank; }}
    public static BonusesManager bonuses{ get { return instance._bonusesManager; }}

    public static FarmerAtlas farmerAtlas{ get { return instance._atlas; } }

    /// <summary>
    /// Fallback saves, tried in list order: the backup set first, then external data, and only
    /// those that existed when they were added.
    /// </summary>
    private List<SaveData> _recoveryStates = new List<SaveData>();

    public static void SetPaused(bool paused)
    {
        // A timeScale of 0 freezes scaled time, such as Update movement and Invoke-style delays
        // that rely on it, while audio is muted through the sound manager.
        Time.timeScale = paused ? 0 : 1;
        SoundManager.instance.SetMute(paused);
    }

    /// <summary>
    /// True while no serializer exists, for example during intro or before a load, as well as when
    /// the serializer itself is read-only.
    /// </summary>
    public static bool readonlyMode
    {
        get { return serializer == null || serializer.readOnly; }
    }

    public static bool showAchievements
    {
        get { return farmLevel >= 4; }
    }

    public static bool showSocialFeatures
    {
        get { return farmLevel >= socialMinLevel; }
    }

    public static int socialMinLevel { get { return 7; } }

    /// <summary>
    /// Starts with an empty delegate so it can be raised without a null check; OnDestroy resets it
    /// because the static event would otherwise keep old subscribers alive.
    /// </summary>
    public static event Action<bool> onApplicationPause = delegate { };

    public void TestDuties()
    {
        DutyGenerator.Test();
    }

    /// <summary>
    /// Debug helper: it disables the serializer, maxes each rod and every fishing sector, then logs
    /// ten generated fish per sector for each rod.
    /// </summary>
    public void TestFish()
    {
        serializer.enabled = false;

        var rods = new FishingRod[] {new MasterRod(), new AdvancedRod()};
        var lure = new PurpleLure();
        foreach (var rod in rods)
        {
            // Keeps upgrading until the registry returns false, which is taken as the maximum
            // level.
            while (FishingRegistry.instance.UpgradeFishingRod(rod.GetType()))
            {}
            foreach (var sect in _fishingSectors)
            {
                sect.UpgradeTo(sect.GetMaxLevel());
                for (var i = 0; i < 10; i++)
                {
                    var fish = sect.GetFish(rod, lure);
                    Debug.LogWarningFormat("Generated fish {0}", fish);
                }
            }
        }
    }

    /// <summary>
    /// Order matters here: console setup, load preparation and serializer registration happen
    /// first, then the singleton is claimed, then the shared services start, and base.Awake runs
    /// last so the base class begins init with all of these in place.
    /// </summary>
    protected override void Awake()
    {
        if (Utils.consoleEnabled)
        {
            Commands.EnableCommands();
            Commands.EnableCheats();
        }
        else
        {
            // Without the console enabled, the console UI object is removed from the canvas
            // altogether.
            Destroy(GameObject.Find("Canvas/Console"));
        }

        PrepareToLoad(GameEvent.Type.GAME_INIT);

        GameSerializer.RegisterController(this);

        Application.targetFrameRate = 60;

        if (Utils.DEBUG_MODE)
        {
            Debug.Log("DPI: " + Screen.dpi);
        }

        // Destroy on the old instance removes that GameController component, not its GameObject.
        if (GameController.instance != null && GameController.instance != this)
        {
            Destroy(GameController.instance);
        }

        instance = this;

        _params = gameObject.GetOrAddComponent<Params>();
        _remoteConfigController = gameObject.GetOrAddComponent<RemoteConfigController>();

        InstancesLimitManager.Init();
        Storage.Init();

        // Reading these singleton properties forces them to be created now; the returned values
        // are discarded.
        var _ = CloudSerializationProvider.instance; // init
        var registry = FishingRegistry.instance;     // init
        var _2 = GlobalEventMetrics.instance;        //init

        base.Awake();
    }

    /// <summary>
    /// Runs after remote properties are available, so shop prices, recipes and the atlas are built
    /// from remote values.
    /// </summary>
    protected override void InitRemoteProperties()
    {
        base.InitRemoteProperties();
        Shop.instance.InitPrices();
        RecipesManager.Init();
        _atlas = new FarmerAtlas();
    }

    /// <summary>
    /// Step count reported to the base class; Initialize below contains three GetYield yields.
    /// </summary>
    protected override int GetInitStepsCount()
    {
        return 3;
    }

    /// <summary>
    /// Coroutine that looks up the scene objects by fixed hierarchy paths and child names, so
    /// renaming any of those objects makes the lookups return null. Time is synced with the network
    /// before anything else.
    /// </summary>
    protected override System.Collections.IEnumerator Initialize()
    {
        if (Utils.DEBUG_MODE)
        {
            Debug.Log("Initializing the game");
            Debug.LogFormat("Game version: {0}", GetVersionNumber());
        }

        var loader = GameObject.Find("LoaderCanvas");
        if (loader != null)
        {
            _loader = loader.GetComponentInChildren<Loader>();
        }

        _unbiasedTime = gameObject.GetOrAddComponent<TimeSync>();
        // Waits for the network time sync to finish before any scene lookups run.
        yield return _unbiasedTime.SyncWithNetwork();

        _map = GameObject.Find("/PlayArea").GetComponent<Map>();

        _dutyController = GetComponent<DutyController>();
        _discountsManager = GetComponent<TimeLimitedOffersManager>();
        _dailyRewards = GetComponent<DailyRewards>();
        _store = GetComponent<StoreInventory>();
        _pooController = GetComponent<PooController>();
        _notifications = GetComponent<Notifications>();
        _settings = GetComponent<GameSettings>();
        _postTutorialHelper = gameObject.GetOrAddComponent<PostTutorialHelper>();

        yield return GetYield();

        _parking = GameObject.Find("Board/Parking").GetComponent<FarmVisitorParking>();
        _farmGate = GameObject.Find("Board/Gate").GetComponent<Gate>();

        var buildings = GameObject.Find("/Buildings").transform;

        _home = buildings.Find("Home").GetComponent<Home>();
        _ordersBoard = buildings.Find("OrdersBoard").GetComponent<OrdersBoard>();
        _trainStation = buildings.Find("Train Station").GetComponent<TrainStation>();
        _siloBuilding = buildings.Find("Silo").GetComponent<Silo>();
        _barnBuilding = buildings.Find("Barn").GetComponent<Barn>();
        _fishingStorageBuilding = buildings.Find("FishingStorage").GetComponent<FishingStorage>();
        // The player's shop and the foreign shop are both children of the same Market object;
        // StartLoading turns on one or the other.
        _roadsideShop =  buildings.Find("Market").GetComponentInChildren<MyRoadsideShop>();
        _bridge =  buildings.Find("Bridge").GetComponent<Bridge>();
        _well = buildings.Find("Well").GetComponent<Well>();
        _fisherman = buildings.Find("Fisherman").GetComponent<Fisherman>();
        _boat = buildings.Find("Boat").GetComponent<Boat>();
        var lake = GameObject.Find("/Lake").transform;

        _foreignRoadsideShop =  buildings.Find("Market").GetComponentInChildren<ForeignRoadsideShop>();
        _adsPoint = buildings.Find("PostBox").GetComponent<AdsPoint>();
        _discoHummer = FindObjectOfType<DiscoHummer>();
        _likesController = gameObject.GetOrAddComponent<LikesController>();

        _trafficController = GetComponent<TrafficController>();
        _weatherController = GetComponent<WeatherController>();
        _city = GameObject.Find("/City").transform;
        _eventsBoard = _city.Find("City/EventsBoard").GetComponent<EventsBoard>();
        _fishingEventsBoard = lake.transform.Find("EventsBoard").GetComponent<FishingEventsBoard>();
        _promoGuyStand = GameObject.Find("Board/PromoGuyStand").GetComponent<PromoGuyStand>();
        _quests = GetComponent<Quests>();
        // A quest that begins starts a visit at the parking, and one loaded already in progress
        // starts its visit again without refreshing the HUD.
        _quests.onBeginQuestStart = (q) =>
        {
            parking.StartVisit(q);
            UIController.hud.UpdateQuestButtons();
        };
        _quests.onStartedQuestLoaded = (q) => { parking.StartVisit(q); };
        _quests.onQuestStarted = (q) => { UIController.hud.UpdateQuestButtons(); };
        _quests.onQuestUpdated += (q) => { UIController.hud.UpdateQuestButtons(); };
        _quests.onQuestRemoved += (oldQuest, newQuest) =>
        {
            UIController.hud.UpdateQuestButtons();

            // The visitor stays only when the replacement quest is prioritized and in the same
            // category. For example, if a Farmer quest is replaced by a prioritized Farmer quest
            // the visit is kept, while a non-prioritized one, another category or no replacement
            // ends it.
            var sameCategory = newQuest != null && newQuest.categoryName.Equals(oldQuest.categoryName);
            if (newQuest == null || !sameCategory || (sameCategory && !newQuest.isPrioritized))
            {
                parking.EndVisit(oldQuest);
            }
        };
        _dutyController.onDaylightStarted += () =>
        {
            UIController.hud.SetFarmersDiaryBadgeActive(true);
            // After the first game day or above level 5, the new-day panel waits until the local
            // player's own farm is loaded (checked with a 1 second interval). Early on it simply
            // appears after 2 seconds.
            if (_dutyController.gameDayNumber > 1 || farmLevel > 5)
            {
                RunWhen(UIController.instance.ShowNewDayPanel,
                        () => _playerManager.IsCurrentPlayerMe() && isGameLoaded,
                        1f);
            }
            else
            {
                Invoke(UIController.instance.ShowNewDayPanel, 2f);
            }
        };

        // Completed duties light the diary badge; every update is animated on the daily task
        // indicator.
        _dutyController.onDutyUpdated += duty =>
        {
            if (duty.IsCompleted())
            {
                UIController.hud.SetFarmersDiaryBadgeActive(true);
            }
            UIController.hud.dailyTaskIndicator.AnimateTask(duty);
        };
        // After collecting, the badge stays on only while another reward is still waiting.
        _dutyController.onRewardCollected += () =>
        {
            UIController.hud.SetFarmersDiaryBadgeActive(_dutyController.HasReward());
        };

        yield return GetYield();

        var lm = SmartLocalization.LanguageManager.Instance;

        yield return GetYield();

        var a = Achievements.instance;
        _playerManager = gameObject.GetOrAddComponent<PlayerManager>();

        // Each sheet key must have a matching City/Visitors/Visitor<key> object. The indexer
        // overwrites, so a repeated key keeps one Person.
        var persons = parameters.GetSheet("QuestVisitorDescriptions");

        foreach (var key in persons.Keys)
        {
            _persons[key] = new Person(key, _city.Find("Visitors/Visitor" + key).GetComponent<FarmVisitor>());
        }
        _persons["PromoGuy"] = new Person("PromoGuy", GameObject.Find("Board/PromoGuy").GetComponent<FarmVisitor>());

        // These registrations are undone in OnDestroy; handlers added here must be removed there
        // too.
        Events.Register(OnAnotherPlayerConnected, GameEvent.Type.ANOTHER_DEVICE_PLAYING);
        Events.Register(AskForRating, GameEvent.Type.LOVE_COLLECTED, GameEvent.Type.QUEST_FINISHED);
        Events.Register(OnSerializerResult, GameEvent.Type.GAME_STATE_SAVED, GameEvent.Type.GAME_STATE_NOT_SAVED);
    }

    private void SetupPostInitializers()
    {
    }

    /// <summary>
    /// Runs after Initialize. It takes the level and love controllers from the HUD, which ReadState
    /// and WriteState need, then chooses what to load: demo, an existing save, or the intro for a
    /// new player.
    /// </summary>
    protected override void OnGameInitialized()
    {
        if(Utils.DEBUG_MODE) Debug.Log("OnGameInitialized");

        _farmLevelController = UIController.hud.farmLevelIndicator.GetComponent<FarmLevelController>();
        _farmLoveController = UIController.hud.farmLoveIndicator.GetComponentInChildren<FarmLoveController>();

        SetupPostInitializers();

        PrepareToLoad(GameEvent.Type.STATE_LOAD);

        // Demo mode sets level 45 and starts loading without any serializer, so nothing is read or
        // saved.
        if(Loader.demoMode)
        {
            Debug.Log("Loading demo");
            _farmLevel = 45;
            _farmLevelController.OnDemoStarted(_farmLevel);
            _demoMode = gameObject.AddComponent<DemoMode>();
            OnGameLoadStarted();
            return;
        }

        SaveData primaryData = GameSerializer.DefaultSaveData();
        // The backup paths are reduced to file names and wrapped in a new SaveData with its final
        // flag false.
        SaveData backupData = new SaveData(
            Path.GetFileName(primaryData.backupMapDataPath),
            Path.GetFileName(primaryData.backupControllersDataPath),
            Path.GetFileName(primaryData.backupTransientDataPath),
            Path.GetFileName(primaryData.backupMetaDataPath),
            false );
        AddBackupSaveData(backupData);

        SaveData externalData = GameSerializer.DefaultExternalSaveData();
        AddBackupSaveData(externalData);

        // Priority goes to the primary save; otherwise the first recovery entry is used and
        // removed from the list, so a later init error moves on to the next one.
        SaveData data = null;
        if (primaryData.Exists())
        {
            data = primaryData;
        }
        else if (_recoveryStates.Count > 0)
        {
            data = _recoveryStates.RemoveAndGet(0);
        }

        // No save anywhere means a new player: level 0, a fresh IntroMode, first launch set to
        // today, and no serializer until OnIntroFinished creates one.
        if(data == null)
        {
            _farmLevel = 0;
            if (_introMode != null)
            {
                Destroy(_introMode);
            }
            _introMode = gameObject.AddComponent<IntroMode>();
            Events.Register(OnIntroFinished, GameEvent.Type.INTRO_FINISHED);

            _firstLaunchDate = Utils.CurrentTimeUtc().Date;
            OnGameLoadStarted();
            return;
        }
        StartInitialStateLoad(data);
        OnGameLoadStarted();
    }

    protected override void OnStateLoaded()
    {
        base.OnStateLoaded();
        obstacles.ForEach(o => o.Value.OnGameStateLoaded());
        if (Utils.DEBUG_MODE) Debug.LogFormat("OnStateLoaded");
        // Moves the base class into the GAME_LOAD phase and lets it check whether that phase is
        // done.
        initPhase = GameEvent.Type.GAME_LOAD;
        NotifyIfCompleted();
    }

    /// <summary>
    /// Keeps only saves that exist on disk and stops them from syncing with the cloud.
    /// </summary>
    void AddBackupSaveData(params SaveData[] saveData)
    {
        foreach (var s in saveData)
        {
            if (s.Exists())
            {
                s.syncWithCloud = false;
                _recoveryStates.Add(s);
            }
        }
    }

    void StartInitialStateLoad(SaveData saveData)
    {
        // The second argument tells PrepareToLoad whether specific save data was supplied.
        PrepareToLoad(GameEvent.Type.STATE_LOAD, saveData != null);

        if (_backendManager != null && !_backendManager.IsInitialized())
        {
            // Intro mode triggers early init of backend, so backendManager is being checked here
            OnObjectCreated();
        }

        // A new serializer component is added for each load attempt; its onReady and onInitError
        // callbacks continue the sequence.
        _serializer = gameObject.AddComponent<GameSerializer>();
        _serializer.onInitError = OnSerializerInitializationError;
        _serializer.onReady += OnSerializerInitialized;
        if (saveData != null)
        {
            _serializer.SetSaveData(saveData);
        }
    }

    void OnGameLoadStarted()
    {
        _backendManager = gameObject.AddComponent<BackendManager>();

        // A non-priority panel left open from before the load is closed; priority panels stay.
        if (Panel.IsShowing<Panel>() && !Panel.current.IsPriorityPanel())
        {
            Panel.DismissCurrent();
        }
    }

    /// <summary>
    /// Fallback chain: each failed load tries the next recovery save. Once none are left, or the
    /// error is an AccessViolationException, the list is cleared and the farm state panel shows the
    /// error.
    /// </summary>
    void OnSerializerInitializationError(Exception exception)
    {
        if(_recoveryStates.Count == 0 || exception is AccessViolationException)
        {
            _recoveryStates.Clear();
            UIController.instance.ShowFarmStatePanel(exception);
        }
        else
        {
            var recoveryData = _recoveryStates.RemoveAndGet(0);
            StartInitialStateLoad(recoveryData);
        }
    }

    void OnLoadOtherFarmError(Player player)
    {
        // The 0.05 second delay lets the alert be built outside the failing callback. Dismissing
        // the alert returns to the player's own farm or reloads it.
        Invoke(() => {
            UIController.instance.CreatePanel<AlertDialog>(Prefabs.UI_ALERT_DIALOG, p =>
                    p.SetDefaultText(Utils.GetLocalized("Panel.FarmState.UnableShort"))
                            .SetPositiveButtonText(Utils.GetLocalized("Panel.FarmState.GoBack"))
                            .AddDismissListener(panel => {
                                LoadBackAfterError(player);
                            })
                            .SetPriorityPanel(true)
                            .Show());
        }, 0.05f);
    }

    /// <summary>
    /// Shows the save-failure button and storage alert on each failed save, and hides the button
    /// after the next successful one.
    /// </summary>
    void OnSerializerResult(GameEvent ev)
    {
        if (ev.type == GameEvent.Type.GAME_STATE_SAVED)
        {
            UIController.hud.saveFailButton.gameObject.SetActive(false);
        }
        else
        {
            UIController.hud.saveFailButton.gameObject.SetActive(true);
            UIController.instance.ShowDeviceStorageFullAlert();
        }
    }

    /// <summary>
    /// If the failed farm was the player's own, the whole game reloads; otherwise it returns to the
    /// player's farm.
    /// </summary>
    void LoadBackAfterError(Player player)
    {
        if (playerManager.IsMe(player))
        {
            ReloadGame();
        }
        else
        {
            LoadBackMyFarm();
        }
    }

    /// <summary>
    /// Returning true reports the web error as handled once the error dialog has been scheduled.
    /// </summary>
    bool WebRequestErrorHandler(UnityEngine.Networking.UnityWebRequest r, Player player)
    {
        OnLoadOtherFarmError(player);
        return true;
    }

    /// <summary>
    /// Runs when the serializer finishes reading. On the first load it applies one-time migrations
    /// and then points the serializer back at the primary save, so a game recovered from a backup
    /// saves to the normal location afterwards.
    /// </summary>
    void OnSerializerInitialized()
    {
        if(isInitialGameLoad)
        {
            // Saves at version 1027 or below give a player who has reached tomato's minimum level
            // six tomatoes, after waking the silo storage so it accepts them.
            if (_serializer.stateVersion <= 1027)
            {
                var tomato = new Tomato();
                if(_farmLevel >= tomato.GetMinLevel())
                {
                    Storage.silo.AwakeForceMode();
                    tomato.Collect(6);
                }
            }
            _serializer.SetSaveData(GameSerializer.DefaultSaveData());
            _recoveryStates.Clear();
        }

        // For saves below version 107, every obstacle is marked destroyed, and those whose
        // position matches a live, non-destroyed obstacle are also set present again.
        if (_serializer.stateVersion < 107)
        {
            var presentObstacleIds = new HashSet<Vector3>(_obstacles.Values.Where(s => !s.isDestroyed).Select(s => s.instance.transform.position));
            _obstacles.Values.ForEach(obstacle => {
                var id = obstacle.id;
                if (presentObstacleIds.Contains(id))
                {
                    obstacle.SetDestroyed(true);
                    obstacle.SetPresent();
                }
                else
                {
                    obstacle.SetDestroyed(true);
                }
            });
        }
    }

    /// <summary>
    /// Post-load starts here only if the backend is already up; otherwise OnBackendInitialized
    /// starts it when the backend finishes. Whichever of the two happens last advances the phase.
    /// </summary>
    protected override void OnGameLoaded()
    {
        if(Utils.DEBUG_MODE) Debug.Log("OnGameLoaded");

        if (_backendManager.IsInitialized())
        {
            if(Utils.DEBUG_MODE) Debug.Log("Backend initialized, switch to post load");
            initPhase = GameEvent.Type.GAME_POST_LOAD;
        }
        else
        {
            if(Utils.DEBUG_MODE) Debug.Log("Backend not ready yet");
        }

        if (_firstLoad)
        {
            _stats.StartMonitoring();
        }

        // Instance limits and shop state are only refreshed on the player's own farm, not while
        // visiting another.
        if (_playerManager.IsCurrentPlayerMe())
        {
            InstancesLimitManager.OnGameLoaded();
            Shop.OnGameLoaded();
        }

        // Stops vehicles from colliding with objects on the IgnoringVehicles layer; it is
        // reapplied after every load.
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Vehicle"), LayerMask.NameToLayer("IgnoringVehicles"), true);

        if (initPhase == GameEvent.Type.GAME_POST_LOAD)
        {
            // The check is deferred by one frame so all OnGameLoaded work has finished first.
            RunNextFrame(() => NotifyIfCompleted());
        }
    }

    /// <summary>
    /// After the intro, the serializer is created here because none was made for a new player. Its
    /// onReady handlers run the quest post-load, the save migration, then recompute reserved map
    /// space and the navigation graph.
    /// </summary>
    void OnIntroFinished(GameEvent ev)
    {
        Destroy(_introMode);
        _introMode = null;
        _serializer = gameObject.AddComponent<GameSerializer>();
        _serializer.onInitError = OnSerializerInitializationError;
        _serializer.onReady += _quests.PostLoadInitialize;
        _serializer.onReady += OnSerializerInitialized;
        _serializer.onReady += () => {
            obstacles.Values.Where(os => !os.isDestroyed).ForEach(os => os.instance.UpdateReservedSpaceOnMap(false));
            buildings.ForEach(b => b.UpdateReservedSpaceOnMap(false));
            map.RescanNavigationGraph();
        };
        _farmLoveController.RefreshLove();
        SoundManager.instance.PlayMusic(true);
    }

    protected override void OnBackendInitialized()
    {
        if(Utils.DEBUG_MODE) Debug.Log("Server initialized");

        // Counterpart of OnGameLoaded: if the game finished loading first, post-load starts now,
        // one frame later.
        if (IsPhaseCompleted(GameEvent.Type.GAME_LOAD))
        {
            if(Utils.DEBUG_MODE) Debug.Log("Game is loaded, start post load");
            initPhase = GameEvent.Type.GAME_POST_LOAD;
            RunNextFrame(() => NotifyIfCompleted());
        }
        else
        {
            if(Utils.DEBUG_MODE) Debug.LogFormat("Game not loaded yet: {0}%", displayProgress);
        }
    }

    public void OnBackendAvailable() { }

    public void OnBackendUnreachable() { }

    /// <summary>
    /// Final load step, run after every load, including visits to other farms. It closes the loader
    /// and clears the phase.
    /// </summary>
    protected override void OnGamePostLoad()
    {
        DisposeLoader();

        initPhase = GameEvent.Type.NONE;
        if(Utils.DEBUG_MODE) Debug.Log("OnGamePostLoad");

        _playerManager.OnGameReadyToPlay();

        var isMe = _playerManager.IsCurrentPlayerMe();
        if (isMe)
        {
            // Time-limited offers are initialized only on the player's own farm.
            _discountsManager.Initialize(() => {});
        }

        if (_firstLoad)
        {
            if (!introMode)
            {
                SoundManager.instance.PlayMusic();
            }
            // Runs only on the first load, and music starts here only when no intro is running.
            RunSequentialInitializers();
        }
        else if (isMe)
        {
            // On later loads that return to the player's own farm, banked products play their
            // collect animation.
            _productBank.AnimateCollect();
        }

        _firstLoad = false;

        // Without a backend and with the console enabled, the console opens and runs the network
        // status command.
        if (!BackendManager.IsBackendAvailable && Utils.consoleEnabled)
        {
            var console = GameObject.Find("Canvas/Console").GetComponentInChildren<Wenzil.Console.ConsoleUI>();
            console.OpenConsole();
            console.OnSubmit(Commands.NetStat.name);
        }
    }

    /// <summary>
    /// Handles a report that the same account is playing elsewhere. It ignores events with no
    /// player, events older than MAX_KICK_EVENT_DELAY seconds and events from this device; for the
    /// same account it stops saving and offers only a quit dialog.
    /// </summary>
    void OnAnotherPlayerConnected(GameEvent ev)
    {
        var bEvent = ev.GetObject<BackendEvent>();
        var span = Utils.CurrentTime() - bEvent.publishTime;
        if (Utils.DEBUG_MODE) Debug.LogFormat("Kick event received with publish time {0}, span: {1}s", bEvent.publishTime, span.TotalSeconds);

        var player = bEvent.player;
        if (player == null)
        {
            Debug.LogErrorFormat("No player object associated with {0} event", ev.type);
            return;
        }

        if (span.TotalSeconds > Values.MAX_KICK_EVENT_DELAY)
        {
            return; // too old event
        }

        if (player.localId == playerManager.player.localId)
        {
            return; // this device event
        }

        if (player.id == playerManager.player.id)
        {
            serializer.enabled = false;
            UIController.instance.ShowAlert(Utils.GetLocalized("Panel.Settings.AnotherDevicePlaying"), Utils.GetLocalized("UI.Quit"), d => Application.Quit());
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Events.Unregister(OnIntroFinished, GameEvent.Type.INTRO_FINISHED);
        Events.Unregister(OnAnotherPlayerConnected, GameEvent.Type.ANOTHER_DEVICE_PLAYING);
        Events.Unregister(AskForRating, GameEvent.Type.LOVE_COLLECTED, GameEvent.Type.QUEST_FINISHED);
        Events.Unregister(OnSerializerResult, GameEvent.Type.GAME_STATE_SAVED, GameEvent.Type.GAME_STATE_NOT_SAVED);
        // Clears subscribers to the static event so they do not outlive this controller.
        onApplicationPause = delegate {  };
    }

    /// <summary>
    /// Runs the queue one entry at a time, 0.05 seconds apart. Each entry calls back into this
    /// method when it finishes, and an empty queue ends the chain.
    /// </summary>
    void RunSequentialInitializers()
    {
        if (_seqInitializers.Count > 0)
        {
            Invoke(() => {
                _seqInitializers.Dequeue().Invoke(RunSequentialInitializers);
            }, 0.05f);
        }
    }

    void AskForRating(GameEvent ev)
    {
        // Stops early once the player preferences no longer allow asking for a rating.
        if (!_playerPreferences.mayAskForRating)
        {
            return;
        }

        if (ev.type == GameEvent.Type.LOVE_COLLECTED)
        {
            // Each threshold fires only when this collection crossed it. For example, with a
            // threshold of 50, going from 48 to 53 with amount 5 gives 53 ≥ 50 and 48 < 50, so it
            // fires; the next collection starts above 50 and does not.
            var amount = (int)ev.GetObject<int>();
            Invoke(() => {
                var love = stats.collectedLove; // collectedLove is set before the event, so stats already contains new value
                if (love >= Values.ASK_FOR_RATING_LOVE_AMOUNT && love - amount < Values.ASK_FOR_RATING_LOVE_AMOUNT)
                {
                    Invoke(UIController.instance.ShowRateUsPanel, 2);
                }
                if (love >= Values.ASK_FOR_RATING_LOVE_AMOUNT_2 && love - amount < Values.ASK_FOR_RATING_LOVE_AMOUNT_2)
                {
                    Invoke(UIController.instance.ShowRateUsPanel, 2);
                }
                if (love >= Values.ASK_FOR_RATING_LOVE_AMOUNT_3 && love - amount < Values.ASK_FOR_RATING_LOVE_AMOUNT_3)
                {
                    Invoke(UIController.instance.ShowRateUsPanel, 2);
                }
                if (love >= Values.ASK_FOR_RATING_LOVE_AMOUNT_4 && love - amount < Values.ASK_FOR_RATING_LOVE_AMOUNT_4)
                {
                    Invoke(UIController.instance.ShowRateUsPanel, 2);
                }
                if (love >= Values.ASK_FOR_RATING_LOVE_AMOUNT_5 && love - amount < Values.ASK_FOR_RATING_LOVE_AMOUNT_5)
                {
                    Invoke(UIController.instance.ShowRateUsPanel, 2);
                }
            }, 0.05f);
        }
        else if (ev.type == GameEvent.Type.QUEST_FINISHED)
        {
            var q = ev.GetObject<Quest>();
            // Two specific prioritized quests, a pet play quest for PetPatron and repairing the
            // train station for Farmer, also prompt for a rating, 3 seconds later.
            if (q.isPrioritized && q.categoryName.Equals("PetPatron") && q.tasks[0].action == GameEvent.Type.PET_PLAY_FINISHED)
            {
                Invoke(UIController.instance.ShowRateUsPanel, 3);
            }
            if (q.isPrioritized && q.categoryName.Equals("Farmer") && q.tasks[0].action == GameEvent.Type.REPAIR_BUILDING && q.tasks[0].type == typeof(TrainStation))
            {
                Invoke(UIController.instance.ShowRateUsPanel, 3);
            }
        }
    }

    /// <summary>
    /// Clears all event registrations and returns to the load scene, which then loads NewScene, so
    /// the whole game restarts.
    /// </summary>
    public void ReloadGame()
    {
        DisposeLoader();
        Events.Reset();
        Loader.levelToLoad = "NewScene";
        UnityEngine.SceneManagement.SceneManager.LoadScene("LoadScene");
    }

    public void LoadOtherFarm(Player player)
    {
        // The player's own farm is saved synchronously before its state is replaced by the visited
        // farm.
        serializer.SaveStateSync();
        LoadFarm(GameSerializer.DownloadedSaveData(), player);
    }

    public void LoadBackMyFarm()
    {
        LoadFarm(GameSerializer.DefaultSaveData(), playerManager.player);
    }

    public void LeaveForeignFarm()
    {
        serializer.SaveStateSync();
        LoadBackMyFarm();
    }

    /// <summary>
    /// Shows and holds a loader, resolves the player's backend id, then loads. A player still
    /// without an id after lookup gets the error dialog instead.
    /// </summary>
    void LoadFarm(SaveData data, Player player)
    {
        CreateLoader(loader => {
            loader.Hold();
            FetchPlayerId(player, p => {
                if (Utils.IsEmpty(p.id))
                {
                    OnLoadOtherFarmError(player);
                    return;
                }
                StartLoading(data, p);
            });
        });
    }

    /// <summary>
    /// Any previous loader is disposed first. The new one is fetched from the object pool
    /// asynchronously, so the callback runs later, not inside this call.
    /// </summary>
    void CreateLoader(Action<Loader> callback)
    {
        DisposeLoader();
        ObjectPool.GetObjectAsync<GameObject>("Prefabs/LoaderCanvas", obj => {
            obj.SetActive(true);
            _loader = obj.GetComponentInChildren<Loader>();
            callback(_loader);
        }, obj => _loader == null);
    }

    /// <summary>
    /// Only an active loader is disposed; an inactive one keeps its reference.
    /// </summary>
    void DisposeLoader()
    {
        if (_loader != null && _loader.gameObject.activeSelf)
        {
            _loader.Dispose();
            _loader = null;
        }
    }

    /// <summary>
    /// A player without an id is looked up by the first non-empty of its two external ids. When
    /// neither is set or the lookup finds nothing, the original player is passed on unchanged.
    /// </summary>
    void FetchPlayerId(Player player, Action<Player> callback)
    {
        if (Utils.IsEmpty(player.id))
        {
            string type, value;
            if (!Utils.IsEmpty(player.facebookId))
            {
                type = "facebookId";
                value = player.facebookId;
            }
            else if (!Utils.IsEmpty(player.gameCenterId))
            {
                type = "gameCenterId";
                value = player.gameCenterId;
            }
            else
            {
                callback(player);
                return;
            }
            var findPlayerRequest = Backend.instance.FindPlayer(type, value, p => {
                if (p == null)
                {
                    callback(player);
                }
                else
                {
                    callback(p);
                }
            });
            // A failed lookup request shows the farm load error dialog.
            findPlayerRequest.request.errorHandler = r => WebRequestErrorHandler(r, player);
        }
        else
        {
            callback(player);
        }
    }

    void StartLoading(SaveData data, Player player)
    {
        playerManager.OnPlayerChanged(player);
        var isMe = playerManager.IsMe(player);
        // Exactly one of the two roadside shops is active: the player's own shop at home, the
        // foreign one when visiting.
        _roadsideShop.gameObject.SetActive(isMe);
        _foreignRoadsideShop.gameObject.SetActive(!isMe);
        var cam = CameraController.instance;
        if (isMe)
        {
            BeginStateLoad(_loader, data);
            cam.RestoreDefault();
        }
        else if (playerManager.IsFakeFriend(player))
        {
            // A fake friend's map comes from a bundled asset written over the downloaded map file,
            // so it loads like any downloaded farm.
            ObjectPool.GetObjectAsync<TextAsset>("Data/fakeFriendMap", map => {
                File.WriteAllBytes(GameSerializer.DownloadedSaveData().mapDataPath, map.bytes);
                BeginStateLoad(_loader, data);
            });
        }
        else
        {
            cam.SetCurrentAsDefault();
            cam.SetLookAt(farmGate.transform.position);
            // A real friend's state is fetched from the backend first, and the camera is aimed at
            // that farm's gate.
            var readStateRequest = Backend.instance.ReadState(player.id, data.mapDataName, () => BeginStateLoad(_loader, data));
            readStateRequest.request.errorHandler = r => WebRequestErrorHandler(r, player);
        }
    }

    /// <summary>
    /// Drops unconfirmed bank entries and transient serializer state, then reloads the player's own
    /// save. During a visit it simply goes home.
    /// </summary>
    public void ReloadState()
    {
        productBank.ResetUnconfirmed();
        _roadsideShop.OnReloadState();
        _serializer.InvalidateTransientState();
        if (_playerManager.IsCurrentPlayerMe())
        {
            CreateLoader(loader => BeginStateLoad(_loader, GameSerializer.DefaultSaveData()));
        }
        else
        {
            LoadBackMyFarm();
        }
    }

    void BeginStateLoad(Loader loader, SaveData data)
    {
        PrepareToLoad(GameEvent.Type.STATE_LOAD);
        _serializer = gameObject.AddComponent<GameSerializer>();
        // Read-only data, meaning a visited farm, sends errors to the dialog that returns home;
        // the player's own data uses the recovery chain.
        if (data.isReadonly)
        {
            _serializer.onInitError = e => OnLoadOtherFarmError(playerManager.currentPlayer);
        }
        else
        {
            _serializer.onInitError = OnSerializerInitializationError;
        }
        _serializer.onReady += OnSerializerInitialized;
        _serializer.SetSaveData(data);
        loader.BeginWithStateLoadOnly();
        OnGameLoadStarted();
    }

    public void RecoverFarm(string playerId)
    {
        // The recovered session keeps this device's local id with the given player id.
        var player = new Player { id = playerId, localId = playerManager.localId };
        var startSessionRequest = Backend.instance.StartSession(player, p => RestoreState(p, req => WebRequestErrorHandler(req, p)));
        startSessionRequest.request.errorHandler = r => WebRequestErrorHandler(r, player);
    }

    public void RecoverPlayer(string  recoveryCode, Func<UnityEngine.Networking.UnityWebRequest, bool> onError)
    {
        var recoveryRequest = Backend.instance.RecoverPlayer(recoveryCode, data => RestoreState(data, onError));
        recoveryRequest.request.errorHandler = onError;
    }

    /// <summary>
    /// Downloads the player's state into the default save. If the controller state cannot be read
    /// or the player is not the current one, an approximate state is injected and saved
    /// synchronously. The game then reloads either way.
    /// </summary>
    void RestoreState(Player player, Func<UnityEngine.Networking.UnityWebRequest, bool> onError)
    {
        var saveData = GameSerializer.DefaultSaveData();
        var readStateData = Backend.instance.ReadState(player.id, saveData.mapDataName, () => {
            saveData.mapDataName = null;
            if (!serializer.TryReadControllerState() || !playerManager.IsMe(player))
            {
                InjectRecoveryState(player);
                serializer.SetSaveData(saveData);
                serializer.SaveStateSync();
            }
            Panel.DismissCurrent();
            ReloadGame();
        });
        readStateData.request.errorHandler = onError;
    }

    /// <summary>
    /// Builds a plausible farm from the level alone. For level 12 that is 24,000 coins, 24 gems and
    /// every product for the level with a random stock. The player id is also stored in PlayerPrefs
    /// under "ID".
    /// </summary>
    void InjectRecoveryState(Player player)
    {
        _store.coins = player.level * 2000;
        _store.gems = player.level * 2;
        _farmLevel = player.level;
        PlayerPrefs.SetString("ID", player.id);
        PlayerPrefs.Save();
        var products = Product.GetProductsForLevel<Product>(player.level);
        foreach (var product in products)
        {
            Storage.ForType(product.GetType()).AwakeForceMode();
            if (product is SiloProduct)
            {
                // The integer Random.Range excludes its maximum, so silo products get 5 to 9 items
                // and others 1 to 4.
                product.Collect(UnityEngine.Random.Range(5, 10));
            }
            else
            {
                product.Collect(UnityEngine.Random.Range(1, 5));
            }
        }
        _quests.quests.Clear();
        Storage.GetProducts<CollectibleProduct>().ForEach(cp => {
            if (cp.GetMinLevel() <= player.level)
            {
                // Between 0 and the target inclusive; collectibles that are both building and
                // common are fixed at 1.
                var numOnFarm = UnityEngine.Random.Range(0, cp.GetTarget() + 1);
                if (cp is BuildingCollectible && cp is CollectibleCommon) numOnFarm = 1;
                Storage.Add(cp.GetType(), numOnFarm);
            }
        });
    }

    void OnApplicationPause(bool pause)
    {
        onApplicationPause(pause);
    }

    public void TestTrainOrders()
    {
        var trainOrders = OrdersGenerator.GenerateTrainOrders();
        trainOrders.ForEach(o => Debug.Log(o));
    }

    /// <summary>
    /// Counts animals whose runtime type is animalType itself or one of its base types.
    /// </summary>
    public int GetAnimalsCountForType(Type animalType)
    {
        return animals.Count(a => a.GetType().IsAssignableFrom(animalType));
    }

    public int GetBuildingsCountForType(Type buildingType)
    {
        return buildings.Count(b => b.GetType().IsAssignableFrom(buildingType));
    }

    /// <summary>
    /// The integer Random.Range excludes fl, so level 9 gives 3 to 8. At level 0 or 1 both bounds
    /// give 0.
    /// </summary>
    public static int GenerateDifficultyLevel()
    {
        var fl = farmLevel;
        var difficulty = UnityEngine.Random.Range(fl / 3, fl);
        return Mathf.Min(difficulty, fl);
    }

    public void ReportCurrentPlayer()
    {
        _playerManager.ReportCurrentPlayer();
    }

    public void RenameFarm(string text)
    {
        // A null name skips Trim and then fails the IsEmpty check below, so nothing is renamed.
        if (text != null)
        {
            text = text.Trim();
        }

        // Unchanged, blank or filtered names are rejected. An accepted name is pushed to the
        // backend only when the backend is available.
        if (text != farmName && !Utils.IsEmpty(text))
        {
            if (BadWordFilter.IsBadWordSafe(text))
            {
                farmName = text;
                if(BackendManager.IsBackendAvailable)
                {
                    playerManager.UpdatePlayer();
                }
            }
            else
            {
                UIController.ShowToastMessage(Utils.GetLocalized("UI.BadWordDetected"));
            }
        }

        // FARM_RENAMED fires on every call, including rejected or unchanged names.
        Events.Trigger(GameEvent.Type.FARM_RENAMED);
    }

    /// <summary>
    /// Keeps only the digits of the bundle version, so "1.25.5" becomes 1255. A string with no
    /// digits, or too many to fit an int, leaves 0 and is parsed again next time.
    /// </summary>
    public static int GetVersionNumber()
    {
        if (_versionNumber == 0)
        {
            var version = GetVersionString();
            var r = new System.Text.RegularExpressions.Regex("[^\\d]");
            var digitsOnly = r.Replace(version, string.Empty);
            int.TryParse(digitsOnly, out _versionNumber);
        }
        return _versionNumber;
    }

    public static string GetVersionString()
    {
        return NPBinding.Utility.GetBundleVersion();
    }

    public static string GetAppName()
    {
        // Only the exact locale string "en-GB" gets the alternate name.
        if (Utils.GetCurrentLocale() == "en-GB")
        {
            return "Bricky Farm";
        }
        return "Blocky Farm";
    }

    public static bool IsGameUpToDate()
    {
        int minVersion = Params.GetGeneralGameParam<int>("GAME_VERSION");
        int thisVersion = GetVersionNumber();
        // The game counts as up to date when its version is at least the remote minimum.
        return thisVersion >= minVersion;
    }

    public static int farmLevel
    {
        get { return instance._farmLevel; }
        set { instance._farmLevel = value; }
    }

    public static GameSerializer serializer { get { return instance._serializer; } }

    /// <summary>
    /// Searches buildings, then animals, then decorations, and returns the first id match. Pets and
    /// obstacles are not searched, and no match returns null.
    /// </summary>
    public MapObject FindMapObjectById(long id)
    {
        MapObject mapObj = buildings.FirstOrDefault(b => b.id == id);
        if (mapObj == null)
        {
            mapObj = animals.FirstOrDefault(b => b.id == id);
        }

        if (mapObj == null)
        {
            mapObj = decorations.FirstOrDefault(b => b.id == id);
        }

        return mapObj;
    }

    public static Boat boat
    {
        get { return instance._boat; }
    }

    public static Fisherman fisherman
    {
        get { return instance._fisherman; }
    }
}
