using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using CielaSpike;

public class GameSerializer : LazyMonoBehaviour, BackendObserver
{
	public class GameSerializerException : Exception
	{
		private string _stackTrace;
		public GameSerializerException (string message, string stacktrace) : base(message)
		{
			_stackTrace = stacktrace;
		}

		public override string StackTrace	{ get { return _stackTrace; }	}
	}

	public class MalformedStateException : Exception
	{
		public MalformedStateException(string filePath, long size) : this(string.Format("Can't read state from file {0}. Read size is {1}, the file size is {2}",
			filePath,
			size,
			new FileInfo(filePath).Length))
		{ }

		public MalformedStateException(string message) : base(message)
		{ }
	}

	public static readonly string SAVED_GAME_DATA;
	public static readonly string SAVED_OBJECTS;
	public static readonly string TRANSIENT_OBJECTS;
	public static readonly string METADATA;
	private static readonly GameEvent.Type[] GENERAL_SAVE_EVENTS;
	private static readonly GameEvent.Type[] MAP_DATA_EVENTS;
	private static readonly GameEvent.Type[] SYNC_SAVE_EVENTS;

	private static bool _stateSavePerformed = false;
	
	public static GameSerializer instance;
	private static Dictionary<int, SerializableObject> _controllerRegistry = new Dictionary<int, SerializableObject> ();
	private static Dictionary<int, SerializableObject> _transientRegistry = new Dictionary<int, SerializableObject> ();

	private SaveData _saveData;
	private int _objectCount = 0;
	private int _objectsPerFrame = 4;	//number of objects that will be serialized per frame

	/// <summary>
	/// True while waiting for server saved event or unsaved state will be cancelled
	/// </summary>
	private bool _waitForBackendUpdate = false;
	private bool _needsBackendUpdate = false;
	private Coroutine _saveRoutine;
	private StateReader _stateReader;
	private SavedStateMetadata _lastSavedStateMetadata;

	private StateObfuscator _obfuscator = new StateObfuscator(GetObfuscatorKey());

	static GameSerializer ()
	{
		SAVED_GAME_DATA = "BlockyFarmSavedData.txt";
		SAVED_OBJECTS = "BlockyFarmObjects.txt";
		TRANSIENT_OBJECTS = "BlockyFarmTransient.txt";
		METADATA = "BlockyFarmMeta.txt";

		GENERAL_SAVE_EVENTS = new GameEvent.Type[] { GameEvent.Type.ANIMAL_FEED,
			GameEvent.Type.ANIMAL_LEVEL_UP, GameEvent.Type.BUILDING_CONSTRUCTION_STARTED,
			GameEvent.Type.BUILDING_GIFTBOX_OPEN, GameEvent.Type.DISCO_START, GameEvent.Type.FARM_LEVEL, 
			GameEvent.Type.PET_ENERGIZE, GameEvent.Type.PET_FEED, GameEvent.Type.PET_HEAL, GameEvent.Type.PET_PLAY_FINISHED,
			GameEvent.Type.PRODUCTION_STARTED, GameEvent.Type.PRODUCTION_RUSHED, GameEvent.Type.PRODUCT_COLLECTED, GameEvent.Type.PRODUCT_REMOVED, GameEvent.Type.PRODUCTION_ENQUEUED,
			GameEvent.Type.SHOP_ITEM_BOUGHT, GameEvent.Type.TRUCK_LEFT, GameEvent.Type.TRAIN_CARGO_COMPLETED,
			GameEvent.Type.TRUCK_ORDER_COMPLETED, GameEvent.Type.TRACTOR_ORDER_COMPLETED, GameEvent.Type.QUEST_FINISHED,
			GameEvent.Type.TREASURE_CHEST_COLLECTED, GameEvent.Type.TREASURE_CHEST_RECEIVED, GameEvent.Type.SAVE_GAME_LOCAL,
			GameEvent.Type.ROADSHOP_ITEM_ON_SALE, GameEvent.Type.ROADSHOP_ITEM_SALE_CANCELLED, GameEvent.Type.ROADSHOP_ITEM_SOLD,
			GameEvent.Type.ROADSHOP_SHOP_UPGRADED, GameEvent.Type.ROADSHOP_ITEM_PURCHASED, GameEvent.Type.TRUCK_ORDER_REMOVED,
			GameEvent.Type.WEARABLE_PUT_ON, GameEvent.Type.WEARABLE_PUT_OFF, GameEvent.Type.PLAYER_LIKE_CLAIMED,
			GameEvent.Type.MEDAL_GIVEN };

		MAP_DATA_EVENTS = new GameEvent.Type[] { GameEvent.Type.PET_BUILDING_FINISHED,
			GameEvent.Type.BUILDING_FINISHED, GameEvent.Type.ANIMAL_ADDED, GameEvent.Type.FARM_RENAMED,
			GameEvent.Type.OBSTACLE_REMOVED, GameEvent.Type.MAP_OBJECT_PLACED, GameEvent.Type.BUILDING_LEVEL_UP,
			GameEvent.Type.SAVE_GAME_REMOTE};

		SYNC_SAVE_EVENTS = new GameEvent.Type[] { GameEvent.Type.IAP_PURCHASED };

		ES2Init.Init();

		//extend specific classes
		ES2TypeManager.types[typeof(Animal)] = new ES2UserType_Animal ();
		ES2TypeManager.types[typeof(AnimalState)] = new ES2UserType_AnimalState ();

		ES2UserType_Building buildingFormatter = new ES2UserType_Building ();
		ES2TypeManager.types[typeof(Building)] = buildingFormatter;
		ES2TypeManager.types[typeof(Barn)] = buildingFormatter;
		ES2TypeManager.types[typeof(Silo)] = buildingFormatter;
		ES2TypeManager.types[typeof(Home)] = buildingFormatter;
		ES2TypeManager.types[typeof(AppleTree)] = buildingFormatter;
		ES2TypeManager.types[typeof(CherryTree)] = buildingFormatter;
		ES2TypeManager.types[typeof(FruitTree)] = buildingFormatter;
		foreach (Type type in Shop.buildings)
			ES2TypeManager.types[type] = buildingFormatter;
		
		ES2TypeManager.types[typeof(FishingNet)] = buildingFormatter;
		
		ES2TypeManager.types[typeof(Quest)] = new ES2UserType_DailyQuest ();
        ES2TypeManager.types[typeof(Decoration)] = new ES2UserType_Decoration();
        ES2TypeManager.types[typeof(Order)] = new ES2UserType_Order ();
		ES2TypeManager.types[typeof(ProductCount)] = new ES2UserType_ProductCount ();
		ES2TypeManager.types[typeof(Reward)] = new ES2UserType_Reward ();
		ES2TypeManager.types[typeof(Virus)] = new ES2UserType_Virus ();
		ES2TypeManager.types[typeof(Pet)] = new ES2UserType_Pet ();
        ES2TypeManager.types[typeof(Tractor)] = new ES2UserType_Tractor();
        ES2TypeManager.types[typeof(Train)] = new ES2UserType_Train();
		ES2TypeManager.types[typeof(Gate)] = new ES2UserType_Gate();
        ES2TypeManager.types[typeof(Poo)] = new ES2UserType_Poo();
        ES2TypeManager.types[typeof(Duty)] = new ES2UserType_Duty();
        ES2TypeManager.types[typeof(GameStats)] = new ES2UserType_GameStats ();
        ES2TypeManager.types[typeof(WeatherController)] = new ES2UserType_WeatherController();


#if UNITY_EDITOR
        ES2.useDevStage = true;
#endif
	}
	
	public static void TriggerSave()
	{
		if (isGameLoaded)
			Events.Trigger(GameEvent.Type.SAVE_GAME_LOCAL, null);
	}
	
	public static SaveData DefaultSaveData()
	{
		return new SaveData(SAVED_GAME_DATA, SAVED_OBJECTS, false);
	}
	
	public static SaveData DefaultExternalSaveData()
	{
		return new SaveData(Application.persistentDataPath, SAVED_GAME_DATA, SAVED_OBJECTS, false);
	}

	public static SaveData DownloadedSaveData()
	{
		return new SaveData("someonesMap", null, true);
	}

	public static bool HasLocalSaveData()
	{
		return DefaultSaveData().Exists() || DefaultExternalSaveData().Exists();
	}
	
	public static ES2Settings CreateSettings(string name, ES2Settings.SaveLocation location)
	{
		ES2Settings es2Settings = new ES2Settings(name);
        es2Settings.saveLocation = location;
        return es2Settings;
	}

	/// <summary>
	/// Returns metadata about the local player which can be used to determine whether it's safe to load player's stored state
	/// </summary>
	/// <value>The recent local state metadata.</value>
	public static SavedStateMetadata recentLocalStateMetadata
	{
		get
		{
			if (instance != null && instance.lastSavedStateMetadata != null)
				return instance.lastSavedStateMetadata;
			
			return ReadLocalStateMetadata();
		}
	}

	private static SavedStateMetadata ReadLocalStateMetadata()
	{
		SaveData data = DefaultSaveData();
		if (!data.Exists(data.metaDataName))
			return SavedStateMetadata.fromCurrentState();
		
		using (StateReader reader = StateReader.Create(data.metaDataPath, CreateSettings(data.metaDataPath, ES2Settings.SaveLocation.File)))
		{
			return SavedStateMetadata.fromStateReader(reader);
		}
	}

	protected override void Awake ()
	{
		if (instance != null && instance != this)
			DestroyImmediate(instance);
					
		instance = this;
		_saveData = DefaultSaveData();
		_objectCount = _controllerRegistry.Count;
		CloudSerializationProvider.instance.onConflictDetected += OnConflictDetected;
		CloudSerializationProvider.instance.onReloadNeeded += OnReloadNeeded;
		base.Awake();
	}

	public static void RegisterController(SerializableObject obj, bool isTransient = false)
	{
		RegisterController(obj.GetType().Name, obj, isTransient);
	}

	public static void RegisterController(string key, SerializableObject obj, bool isTransient = false)
	{
		int hashCode = Utils.StableHash(key);
		_controllerRegistry[hashCode] = obj;
		if (isTransient)
			_transientRegistry[hashCode] = obj;
	}

	public void DontLoadState()
	{
		//no need to load state but to prevent code from complaining.
		initProgress = 100;
	}
	
	private void RegisterForEvents ()
	{
		Events.Register (SaveLocalState, GENERAL_SAVE_EVENTS);
		Events.Register (SaveStateWithBackend, MAP_DATA_EVENTS);
		Events.Register (OnSyncSave, SYNC_SAVE_EVENTS);
		Events.Register (OnBackendRequestFinished, new GameEvent.Type[]{GameEvent.Type.REST_REQUEST_FINISHED});
	}
	
	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		CancelSave(true);
		Events.Unregister(SaveLocalState, GENERAL_SAVE_EVENTS);
		Events.Unregister(SaveStateWithBackend, MAP_DATA_EVENTS);
		Events.Unregister(OnSyncSave, SYNC_SAVE_EVENTS);
		Events.Unregister (OnBackendRequestFinished, new GameEvent.Type[]{GameEvent.Type.REST_REQUEST_FINISHED});
		BackendManager.instance.UnregisterCallbacks(this);
		if (CloudSerializationProvider.hasInstance)
		{
			CloudSerializationProvider.instance.onConflictDetected -= OnConflictDetected;
			CloudSerializationProvider.instance.onReloadNeeded -= OnReloadNeeded;
		}
	}

	private void OnLogMessage(string condition, string stackTrace, LogType type)
	{
		if (initProgress < 100 && type == LogType.Exception)	//exception occured before initialization was finished
		{
			OnInitializationError (new GameSerializerException ("GameSerializer init error: " + condition, stackTrace));
		}
	}

	protected override void OnInitializationError(Exception e)
	{
		//need to remove callback, because exception thrown in other scripts also will be catched and our save data overwritten
		Application.logMessageReceived -= OnLogMessage;
		base.OnInitializationError(e);
	}

	protected override int GetInitStepsCount ()
	{
		return Mathf.CeilToInt (_objectCount * 1.0f / _objectsPerFrame);
	}

	public bool GamePlayed ()
	{
		return _saveData.mapDataName != null && _saveData.Exists(_saveData.mapDataName);
	}

	private void OnConflictDetected()
	{
		//no conflict resolution for a read-only map
		if (_saveData.isReadonly)
			return;
		
		RunWhen (() => {
			UIController.instance.ShowCloudStateConflictPanel();
			enabled = false;	//don't save untill the conflict is resolved
		}, () => {
			//when the game is in cross-promo mode or is not loaded yet
			//the changes will be applied upon game restart anyway.
			return IsInitialized() && isGameLoaded;
		});
	}

	private void OnReloadNeeded()
	{
		if (_saveData.isReadonly)
			return;
		
		RunWhen(() => {
			CloudSerializationProvider.instance.OnStartReload();
			SavedStateMetadata meta = CloudSerializationProvider.instance.cloudStateMetadata;

			//this case can only occur if download  from cloud has overwritten the local state. In that case player will still be the same.
			if (meta.playerId == recentLocalStateMetadata.playerId)
				GameController.instance.ReloadState();
			else
				GameController.instance.ReloadGame();
		}, () => IsInitialized() && isGameLoaded);	//when game is in cross-promo mode or it's not yet initialized
	}

	public void ResolveCloudConflict(CloudSerializationProvider.ConflictResolution resolution)
	{
		enabled = true;
		CloudSerializationProvider serializationProvider = CloudSerializationProvider.instance;
		SavedStateMetadata freshMetadata = currentStateMetadata;
		if (resolution == CloudSerializationProvider.ConflictResolution.Cloud)
			freshMetadata = SavedStateMetadata.MigrateCurrentToCloud(freshMetadata, serializationProvider.cloudStateMetadata);
		else
			freshMetadata.lastResolvedStateTime = serializationProvider.cloudStateMetadata.lastPlay;

		WriteMetadata(_saveData.metaDataName, freshMetadata, Utils.GetCurrentStateVersion(), true);
		if (!_failed)
			serializationProvider.ResolveConflict(resolution, _saveData);
		else
			Debug.LogError("Can't resolve conflict due to serialization error");
	}

	protected override IEnumerator Initialize()
	{
		Application.logMessageReceived += OnLogMessage;

		if (initProgress == 100)	//state is not to be loaded
		{
			if (Utils.DEBUG_MODE)
				Debug.Log("Skipping state load");
			yield break;
		}

		bool hasLocalState = _saveData.Exists();
		if (_saveData.syncWithCloud)
		{
			if (hasLocalState)
			{
				try
				{
					_lastSavedStateMetadata = ReadLocalStateMetadata();
				}
				catch(Exception e)
				{
					OnInitializationError(e);
					yield break;
				}
			}
		}

		if (Utils.DEBUG_MODE)
			Debug.Log ("Game serializer initialize");

		DateTime start = DateTime.Now;

		if (!_failed && _saveData.mapDataName != null && _saveData.Exists(_saveData.mapDataName))	//if there is already saved game
		{
			_saveData.mapData = ReadStateBytes(_saveData.mapDataPath);
			Events.Trigger(GameEvent.Type.START_MAP_STATE_LOAD, null);
			using (StateReader reader = StateReader.Create(_saveData.mapData,
				CreateSettings(_saveData.mapDataName, ES2Settings.SaveLocation.File)))
			{
				_saveData.version = reader.version;
				_stateReader = reader;
				CheckStateVersion(reader);
				_objectCount += reader.Read<int>();
				//we need to read buildings first, since controllers may need to access them in Init method
				yield return CheckIsCoroutineSafe(ReadObjects<Building>(reader, (Building o) => o.interactable = !_saveData.isReadonly));
				yield return CheckIsCoroutineSafe(ReadObjects<Decoration>(reader, (Decoration o) => o.interactable = !_saveData.isReadonly));
				yield return CheckIsCoroutineSafe(ReadObjects<Pet>(reader, (Pet o) => o.interactable = !_saveData.isReadonly));
				yield return CheckIsCoroutineSafe(ReadObjects<GameStats>(reader, null));
				yield return CheckIsCoroutineSafe(ReadObjectsState<Vector3, ObstacleState>(reader, GameController.obstacles, new ObstacleState.DummyReader(), (ObstacleState o) => o.interactable = !_saveData.isReadonly));
				if (reader.CanRead((int)StateReader.VerificationMarker.WEATHER_CONTROLLER))
				{
					yield return CheckIsCoroutineSafe(ReadObjects<WeatherController>(reader, null));
				}

				VerifyPlayerObject(reader);
				VerifyStateSignature(reader);
			}
		}
		
		if (!_failed && _saveData.controllersDataName != null && _saveData.Exists(_saveData.controllersDataName))	//if there is already saved game
		{
			_saveData.controllersData = ReadStateBytes(_saveData.controllersDataPath);
			Events.Trigger(GameEvent.Type.START_CONTROLLER_STATE_LOAD, null);

			using (StateReader reader = StateReader.Create(_saveData.controllersData,
				CreateSettings(_saveData.controllersDataName, ES2Settings.SaveLocation.File)))
			{
				_stateReader = reader;
				_saveData.version = reader.version;
				CheckStateVersion(reader);
				yield return CheckIsCoroutineSafe(ReadObjectsState(reader, _controllerRegistry, null));
				VerifyPlayerObject(reader);
				VerifyStateSignature(reader);
			}
		}

		if (!_failed && _saveData.transientDataName != null && _saveData.Exists(_saveData.transientDataName))
		{
			_saveData.transientData = ReadStateBytes(_saveData.transientDataPath);
			using (StateReader reader = StateReader.Create(_saveData.transientData,
				CreateSettings(_saveData.transientDataName, ES2Settings.SaveLocation.File)))
			{
				_stateReader = reader;
				CheckStateVersion(reader);
				yield return CheckIsCoroutineSafe(ReadObjectsState(reader, _transientRegistry, null));
			}
		}

		if (!_failed && _saveData.isReadonly && _saveData.Exists(_saveData.mapDataName))
		{
			//no need to keep map state in the readonly mode, we can always download it again from the backend
			_saveData.Delete(_saveData.mapDataName);
		}

		if (Utils.DEBUG_MODE)
			Debug.LogFormat ("State loaded in {0}s", (DateTime.Now - start).TotalMilliseconds / 1000);

		Events.Trigger(_saveData.isReadonly ? GameEvent.Type.REMOTE_FARM_LOADED : GameEvent.Type.LOCAL_FARM_LOADED, _saveData);
		//fix flags that are missing due to not yet defined readonly flag
		Utils.ForEach(_controllerRegistry.Values, PostProcessDeserializedController);
		RegisterForEvents ();
		Application.logMessageReceived -= OnLogMessage;
	}

	private void CheckStateVersion(StateReader reader)
	{
		int currentStateVersion = Utils.GetCurrentStateVersion();
		if(reader.version > currentStateVersion)
			OnInitializationError(new MalformedStateException(string.Format("State version is {0}, but current version is {1}", reader.version, currentStateVersion)));
	}

	private void VerifyPlayerObject(StateReader reader)
	{
		if (_failed || !reader.CanRead((int)StateReader.VerificationMarker.PLAYER_VERIFIER))
			return;	//previous version doesn't have the player id

		//need to read this object explicitly since we need to be sure that player id
		//will be properly validated even if some of the objects in the controller state are errorneous
		Player savedPlayer = new Player();
		savedPlayer.ReadState(reader);

		if (Application.isEditor)
			return;

		PlayerManager playerManager = GameController.playerManager;
		Player current = playerManager.currentPlayer;

		if (Utils.IsEmpty(savedPlayer.id))
		{
			Debug.LogErrorFormat("[Player] Deserialized player object doesn't have a valid id!");
		}
		else if (!Utils.DEBUG_MODE && !playerManager.IsCurrentPlayer(savedPlayer))
		{
			OnInitializationError (new AccessViolationException (string.Format (
				"Can't read state of a different player. Expected id: {0}, found: {1}",
				playerManager.currentPlayer.id, savedPlayer.id)));
		}
	}

	private void VerifyStateSignature(StateReader reader)
	{
		if (_failed || !reader.CanRead((int)StateReader.VerificationMarker.SIGNATURE_VERIFIER))
			return;

		string[] hashes = reader.reader.ReadArray<string>();

		if (_saveData.isReadonly || Application.isEditor)
			return;

		//keep similar logic of handling multiple signatures to our android code here
		string[] appHashes = AntiHackHelper.GetAndroidSignatures();
		bool hashesMatch = hashes.Length == appHashes.Length;
		for (int i = 0; i < appHashes.Length && i < hashes.Length; i++)
		{
			int index = Array.IndexOf(appHashes, hashes[i]);
			hashesMatch &= index >= 0;
		}
		
		if (!hashesMatch)
		{
			OnInitializationError(new AccessViolationException("Unable to validate state data."));
		}
	}

	private byte[] ReadStateBytes(string path)
	{
		byte[] bytes = File.ReadAllBytes(path);
		if (bytes.Length == 0)
			throw new MalformedStateException(path, bytes.Length);

		return _obfuscator.Deobfuscate(bytes);
	}

	private void WriteStateBytes(string path, byte[] bytes, bool obfuscate)
	{
		if (bytes.Length == 0)
			throw new MalformedStateException("Attempt to write empty byte array to file " + path);

		byte[] obfBytes = bytes;
		if(obfuscate)
			obfBytes = _obfuscator.Obfuscate(bytes, StateObfuscator.ObfuscatorType.XOR);

		File.WriteAllBytes(path, obfBytes);
		FileInfo info = new FileInfo(path);
		if (info.Length != obfBytes.Length)
			throw new MalformedStateException(string.Format("File {0} size is {1} bytes, but {2} bytes was written", path, obfBytes.Length, info.Length));
	}

	public bool TryReadControllerState()
	{
		if (_saveData.controllersDataName == null || !_saveData.Exists(_saveData.controllersDataName))	//if there is no saved game
			return false;

		try
		{
			ReadControllerState();
			return true;
		}
		catch (Exception)
		{
			return false;
		}
	}

	/// <summary>
	/// this method has been used by game selector to incrementally load all saves at once to refresh pet information.
	/// To maintain the code is blocking the serializer until execution is done
	/// </summary>
	private void ReadControllerState()
	{		
		ES2Settings settings = CreateSettings(_saveData.controllersDataPath, ES2Settings.SaveLocation.File);
		using (StateReader reader = StateReader.Create(_saveData.controllersDataPath, settings))
		{
			_stateReader = reader;
			_saveData.version = reader.version;
			int count = reader.Read<int> ();
			for (int i = 0; i < count; ++i)
			{
				int key = reader.Read<int>();
				if (_controllerRegistry.ContainsKey(key))
					_controllerRegistry[key].ReadState (reader);
			}
		}
	}

	protected override void OnBackendInitialized ()
	{
		BackendManager.instance.RegisterCallbacks(this, true);
	}

	private void OnBackendRequestFinished(GameEvent ev)
	{
		//wait for synchronization finished and save otherwise the state maybe cancelled
		if (_waitForBackendUpdate && !Backend.instance.HasUnsavedState () && BackendManager.instance.IsServerAvailable())
		{
			//server just became available, may be the game will be closed untill we save the data so do it now
			_waitForBackendUpdate = false;
			SaveState();
		}
	}

	private void PostProcessDeserializedController(SerializableObject o)
	{
		//post-process all deserialized objects
		if (o is ClickableComponent)
		{
			ClickableComponent clickable = o as ClickableComponent;
			//readonly state can only be determined in the end of the initialize routine, so we need special flag to define this
			if (!clickable.IsInteractableInReadOnlyMode())
				clickable.interactable = !_saveData.isReadonly;
		}
	}

	private void OnApplicationPause(bool pause)
	{
		//onApplicationQuit might not get called if the application is destroyed on iOS
		if (pause && !IsInitialized())
			return;

		if (!pause && isGameLoaded && _failed)
		{
			//attempt to serialize the state once again if serialization failed previously
			//that might have occured due to the fact that android encrypts user files and decrypts them only when app is in the foreground
			_failed = false;
			SaveGameState();
		}
		else if (pause)
		{
			SaveStateSync();
		}
	}

	/// <summary>
	/// This method is called to reload a state when it has been adjusted, but not saved yet (e.g. same kind of upgrade has applied twice).
	/// Must only be called right before PlayerManager.QueueSelectPlayerOperation is called from ReloadState method or CrashIfStateChanged will actually crash (executed in monolith)
	/// </summary>
	private void CheckIfReloadNeeded()
	{
		if (IsInvoked(SaveState))
		{
			if (Utils.DEBUG_MODE)
				Debug.Log ("State change occured, reloading!");

			CancelInvoke(SaveState);
			CancelSave(true);
            GameController.instance.ReloadState ();
		}
	}

	void OnApplicationQuit()
	{
		if (IsInitialized())
			SaveStateSync();
	}

	public void SetSaveData(SaveData data)
	{
		_saveData = data;
		if (data.controllersDataName == null)
			_objectCount = 0;
	}

	private void SaveLocalState(GameEvent ev)
	{
		SaveGameState ();
	}

	private void SaveStateWithBackend(GameEvent ev)
	{
		_needsBackendUpdate = true;
		SaveGameState();
	}

	public void SaveGameState()
	{
		if(!_needsBackendUpdate)
			_needsBackendUpdate = !_stateSavePerformed;	//set to true if this is a very first save on the current device
		//save the game delayed in case some more events will trigger saving
		Invoke (SaveState, 1);
	}

	private void SaveState()
	{
		if (!IsInitialized())
		{
			Debug.LogError("Can't save state, game serializer is not initialized properly!");
			return;
		}

		if(!enabled || !isStateLoaded)	//serializer is disabled due to unresolved conflict or some other error
			return;
		
		CancelSave(false);

		//prefer saving local state in case of unread state (which is tagged as unsaved)
		//because either it will be properly processed upon acknowledge, or state will be passed to the server
		if (!_saveData.isReadonly && Backend.instance.HasUnsavedState())
		{
			_waitForBackendUpdate = true;
			return;
		}

		_saveRoutine = StartCoroutine(Save(_needsBackendUpdate && !_saveData.isReadonly && _saveData.mapDataName != null));
		if (BackendManager.instance.IsServerAvailable())
			_needsBackendUpdate = false;
	}

	private void OnSyncSave(GameEvent ev)
	{
		//iap_purchased event is sent from the main thread
		SaveStateSync();
	}

	public void SaveStateSync()
	{
		if(!enabled || !isStateLoaded)	//serializer is disabled due to unresolved conflict or some other error
			return;

		//prefer saving local state in case of unread state (which is tagged as unsaved)
		//because either it will be properly processed upon acknowledge, or state will be passed to the server
		if (!_saveData.isReadonly && Backend.instance.HasUnsavedState())
		{
			_waitForBackendUpdate = true;
			return;
		}
		
		if (Utils.DEBUG_MODE)
			Debug.Log("Saving state synchronously!");
		
		//in rare cases we may have unconfirmed products at this point which might be lost, hence restore them.
		GameController.productBank.RestoreUnconfirmed ();
		CancelSave(true);
		IEnumerator routine = Save(false, false);

		//route can't be executed in parallel thread since we need to block the serializer until unity engine is closed completely.
		RunEnumerator (routine);
	}

	private void RunEnumerator(IEnumerator enumerator)
	{
		while (enumerator.MoveNext()) {
			if (enumerator.Current is IEnumerator) {
				RunEnumerator (enumerator.Current as IEnumerator);
			}
		}
	}

	/// <summary>
	/// Saves the game.
	/// </summary>
	/// <param name="mirrorToBackend">If set to <c>true</c> the full map data will be uploaded to the backend</param>
    private IEnumerator Save(bool mirrorToBackend, bool asyncIO=false)
	{
		if(!_stateSavePerformed)
			_stateSavePerformed = true;

		DateTime start = DateTime.Now;
		int version = Utils.GetCurrentStateVersion();
		_saveData.version = version;

		if (_saveData.isReadonly)
		{
			//only transient data is serialized for readonly mode since no other state will be saved anyway
			using (ES2Writer writer = ES2Writer.Create(CreateSettings(_saveData.transientDataName, ES2Settings.SaveLocation.Memory)))
			{
				writer.Write (version);
				yield return CheckIsCoroutineSafe(SaveObjectsState<int, SerializableObject>(writer, _transientRegistry));
				writer.Save();
				_saveData.transientData = writer.stream.ReadAllBytes();
			}
		}
		else
		{
			if (_saveData.controllersDataName != null)
			{
				using (ES2Writer writer = ES2Writer.Create (CreateSettings (_saveData.controllersDataName, ES2Settings.SaveLocation.Memory)))
				{
					writer.Write (version);
					yield return CheckIsCoroutineSafe(SaveObjectsState<int, SerializableObject> (writer, _controllerRegistry));
					WritePlayerVerificationObject(writer);
					WriteSignatureVerification(writer);
					writer.Save();
					_saveData.controllersData = writer.stream.ReadAllBytes();
				}
			}
			
			if (_saveData.mapDataName != null)
			{
				using (ES2Writer writer = ES2Writer.Create (CreateSettings (_saveData.mapDataName, ES2Settings.SaveLocation.Memory)))
				{
					writer.Write (version);
					//building count, decoration count + 2
					int total = GameController.buildings.Count + GameController.decorations.Count + GameController.obstacles.Count + GameController.pets.Count +
						2; //Stats + WeatherController

					writer.Write (total);
					yield return CheckIsCoroutineSafe(SaveObjects(writer, Utils.ToList (GameController.buildings)));
					yield return CheckIsCoroutineSafe(SaveObjects(writer, Utils.ToList (GameController.decorations)));
					yield return CheckIsCoroutineSafe(SaveObjects(writer, Utils.ToList (GameController.pets)));
					yield return CheckIsCoroutineSafe(SaveObjects(writer, GameController.stats));
					yield return CheckIsCoroutineSafe(SaveObjectsState(writer, GameController.obstacles));
					yield return CheckIsCoroutineSafe(SaveObjects(writer, GameController.weatherController));
					WritePlayerVerificationObject(writer);
					WriteSignatureVerification(writer);
					writer.Save();
					_saveData.mapData = writer.stream.ReadAllBytes();
				}
			}

			InvalidateTransientState();
		}

		if (!_saveData.isReadonly && !_failed)
		{
			SavedStateMetadata meta = currentStateMetadata;
			WriteMetadata(_saveData.metaDataName, meta, _saveData.version);
			if (!_failed)
				CloudSerializationProvider.instance.SaveState(_saveData, meta);
		}

		byte[] mapData = _saveData.mapData;	//arrays will be overridden by save operation in the main thread (in this thread if rollback happens)
		yield return ApplyStateSave(asyncIO);

		if (_failed)
			yield break;
		
		yield return null;
		if (mirrorToBackend && !BackendManager.instance.IsServerAvailable())
		{
			mirrorToBackend = false;
			_needsBackendUpdate = true;	//upload to backend when server becomes available
		}

		if (mirrorToBackend && mapData != null)
			Backend.instance.SaveState(() => mapData, (id) =>
				{
					if (Utils.DEBUG_MODE)
						Debug.Log("Map data saved with id: " + id);
				});
		
		if(Utils.DEBUG_MODE)
			Debug.LogFormat ("State saved in {0}s", (DateTime.Now - start).TotalMilliseconds / 1000);
	}

	private void WritePlayerVerificationObject(ES2Writer writer)
	{
		Player playerCache = GameController.playerManager.player;
		if (!playerCache.IsValid())
		{
			Debug.LogErrorFormat("[Player] Player object is not valid! Expected id: {0}. Actual object: {1}", GameController.playerManager.playerId, playerCache);
			playerCache = new Player();
			playerCache.id = GameController.playerManager.playerId;
		}
		playerCache.WriteState(writer);
	}

	private void WriteSignatureVerification(ES2Writer writer)
	{
		string[] hashes = AntiHackHelper.GetAndroidSignatures();
		writer.Write(hashes);
	}

	private void WriteMetadata(string fileName, SavedStateMetadata metadata, int stateVersion, bool flushImmediately=false)
	{
		try
		{
			using (ES2Writer writer = ES2Writer.Create(CreateSettings(fileName, ES2Settings.SaveLocation.Memory)))
			{
				writer.Write (stateVersion);
				metadata.WriteState(writer);
				writer.Save();
				_saveData.metaData = writer.stream.ReadAllBytes();
			}

			if (flushImmediately)
			{
				Utils.OverwriteFileIfNewer (_saveData.metaDataPath, _saveData.backupMetaDataPath);
				WriteStateBytes(_saveData.metaDataPath, _saveData.metaData, false);
			}

			_lastSavedStateMetadata = metadata;
		}
		catch(Exception e)
		{
			RollbackStateSave(e);
		}
	}

	private IEnumerator SaveObjects<T>(ES2Writer writer, ICollection<T> objects) where T : SerializableObject
	{
		return SaveObjects (writer, objects, objects.Count);
	}

	private IEnumerator SaveObjects<T>(ES2Writer writer, params T[] objects) where T : SerializableObject
	{
		return SaveObjects (writer, objects, objects.Length);
	}

	private IEnumerator SaveObjects<T>(ES2Writer writer, IEnumerable<T> objects, int count) where T : SerializableObject
	{
		yield return null;
		writer.Write (count);
		ES2Type es2Type = ES2TypeManager.types[typeof(T)];
		
		Exception exception = null;
		int i = 0;
		foreach (T o in objects)
		{
			try
			{
				es2Type.Write (o, writer);
			}
			catch (Exception e)
			{
				exception = e;
			}

			if (exception != null)
			{
				RollbackStateSave (exception);
				break;
			}
			
			if (++i % _objectsPerFrame == 0)
				yield return null;
		}
	}
	
	
	private Coroutine ApplyStateSave(bool asyncIO)
	{
		if (_failed)	//rolled back
			return null;

		if (asyncIO) {
			return this.StartCoroutineAsync (OnSaveFinished (true));
		} else {
			RunEnumerator(OnSaveFinished (true));
			return null;
		}
	}
	
	private void RollbackStateSave(Exception e)
	{
		CancelSave(true);
		Debug.LogException(e);
		_failed = true;
		Events.Trigger(GameEvent.Type.GAME_STATE_NOT_SAVED, this);
	}
	
	/// <summary>
	/// Cancels the save routine and deletes all tmp files
	/// </summary>
	private void CancelSave(bool deleteFiles)
	{
		if (_saveRoutine != null)
		{
			StopCoroutine(_saveRoutine);
			_saveRoutine = null;
			if(deleteFiles)
				RunEnumerator(OnSaveFinished(false));
		}
	}
	
	private IEnumerator OnSaveFinished(bool success)
	{
		yield return null;	//principal part of save was finished, rest can be done async, continue in the next frame

		if (success)
		{
			Exception exception = null;
			try
			{
				if (_saveData.isReadonly)
				{
					Utils.OverwriteFileIfNewer (_saveData.transientDataPath, _saveData.backupTransientDataPath);
					//do encryption in the other thread since DESCripto is slow if it wasn't dont with async version
					WriteStateBytes ( _saveData.tmpTransientDataPath, _saveData.transientData, true);
					Utils.MoveFile (_saveData.tmpTransientDataPath, _saveData.transientDataPath, true);
				}
				else
				{
					//first save all files created from the current recent state, then time-consuming metadata

					Utils.OverwriteFileIfNewer (_saveData.controllersDataPath, _saveData.backupControllersDataPath);
					Utils.OverwriteFileIfNewer (_saveData.mapDataPath, _saveData.backupMapDataPath);
					Utils.OverwriteFileIfNewer (_saveData.metaDataPath, _saveData.backupMetaDataPath);

					//do encryption in the other thread since DESCripto is slow if it wasn't dont with async version
					WriteStateBytes(_saveData.tmpControllersDataPath, _saveData.controllersData, true);
					WriteStateBytes(_saveData.tmpMapDataPath, _saveData.mapData, true);
					//metadata file will be encrypted explicitly
					WriteStateBytes (_saveData.tmpMetaDataPath, _saveData.metaData, false);
					
					Utils.MoveFile(_saveData.tmpControllersDataPath, _saveData.controllersDataPath, true);
					Utils.MoveFile(_saveData.tmpMapDataPath, _saveData.mapDataPath, true);
					Utils.MoveFile(_saveData.tmpMetaDataPath, _saveData.metaDataPath, true);
				}
			}
			catch(Exception e)
			{
				exception = e;
			}

			//trigger events from the main thread since IO operations are slow
			yield return Ninja.JumpToUnity;
			if(exception == null)	//no errors while writing state files
				Events.Trigger(GameEvent.Type.GAME_STATE_SAVED, this);
			else
				RollbackStateSave(exception);
		}
		else
		{
			_saveData.Clear();
			Utils.DeleteFile (_saveData.tmpControllersDataPath);
			Utils.DeleteFile (_saveData.tmpMapDataPath);
			Utils.DeleteFile(_saveData.tmpTransientDataPath);
			Utils.DeleteFile(_saveData.tmpMetaDataPath);
		}
	}
	
	private IEnumerator ReadObjects<T>(StateReader reader, Action<T> hook) where T : SerializableObject
	{
		yield return null;
		Type type = typeof(T);
		int count = reader.Read<int> ();
		if (Utils.DEBUG_MODE)
			Debug.Log ("Reading objects for type: " + type);

		ES2Type es2Type = ES2TypeManager.types[type];

		Exception exception = null;
		for (int i = 0; i < count; ++i)
		{
			try
			{
				object obj = es2Type.Read (reader.reader);
				if (hook != null)
					hook (Utils.Cast<T> (obj));
			}
			catch (Exception e)
			{
				exception = e;
			}
						
			if (exception != null)
			{
				OnInitializationError(exception);
				yield break;
			}
			
			if ((i + 1) % _objectsPerFrame == 0)
				yield return GetYield();
		}
	}
	
	private IEnumerator SaveObjectsState<KeyT, ValueT>(ES2Writer writer, Dictionary<KeyT, ValueT> objects) where ValueT : SerializableObject
	{
		yield return null;
		writer.Write (objects.Count);
		
		Exception exception = null;
		int i = 0;
		foreach (var pair in objects)
		{
			try
			{
				writer.Write (pair.Key);
				pair.Value.WriteState (writer);
			}
			catch (Exception e)
			{
				exception = e;
			}
			
			if (exception != null)
			{
				RollbackStateSave (exception);
				break;
			}
			
			if (++i % _objectsPerFrame == 0)
				yield return null;
		}
	}
	
	private IEnumerator ReadObjectsState<KeyT, ValueT>(StateReader reader, Dictionary<KeyT, ValueT> objects, SerializableObject dummyReader, Action<ValueT> hook = null)
		where ValueT : SerializableObject
	{
		yield return null;
		int count = reader.Read<int> ();
		Exception exception = null;
		for (int i = 0; i < count; ++i)
		{
			try
			{
				KeyT key = reader.Read<KeyT>();
				if (objects.ContainsKey(key))
				{
					objects[key].ReadState(reader);
					if (hook != null)
						hook(Utils.Cast<ValueT>(objects[key]));
				}
				//this may happen due to a error during upgrade process. Used for migration of a tmp state files and during player switching.
				//handle the error but continue reading all possible objects
				else if (dummyReader != null)
				{
					dummyReader.ReadState(reader);
				}
				else if(Utils.DEBUG_MODE)
				{
					Debug.LogErrorFormat("No object found for deserialization with key {0}", key);
				}
			}
			catch (Exception e)
			{
				exception = e;
			}

			if (exception != null)
			{
				OnInitializationError(exception);
				yield break;
			}

			if ((i + 1) % _objectsPerFrame == 0)
				yield return GetYield();
		}
	}
	
	private SerializableObject[] ExtractComponents<T>(params GameObject[] objects) where T : SerializableObject
	{
		SerializableObject[] array = new SerializableObject[objects.Length];
		int i = 0;
		foreach (GameObject obj in objects)
			array[i++] = obj.GetComponentInChildren<T>();
		
		return array;
	}

	public void InvalidateTransientState()
	{
		if (_saveData.transientDataName != null && !_failed)
		{
			CloudSerializationProvider.instance.DeleteData(_saveData.transientDataName);	//so other instances of the serializer doesn't read stale state
			_saveData.Delete(_saveData.transientDataName);
			File.Delete(_saveData.backupTransientDataPath);
			_saveData.transientData = null;
		}
	}
	
	public void ResetGameState()
	{
		_saveData.Delete(SAVED_GAME_DATA);
		_saveData.Delete(SAVED_OBJECTS);
		_saveData.Delete(TRANSIENT_OBJECTS);
		_saveData.Delete(METADATA);
		File.Delete(_saveData.backupMapDataPath);
		File.Delete(_saveData.backupControllersDataPath);
		File.Delete(_saveData.backupMetaDataPath);
		File.Delete(_saveData.backupTransientDataPath);
		PlayerPrefs.DeleteAll ();
		Destroy(SoundManager.instance.gameObject);
		Loader.levelToLoad = "NewScene";
		SceneManager.LoadScene("LoadScene");
	}
	
	public void OnBackendAvailable()
	{
		if (_needsBackendUpdate && _saveData.mapData != null)
		{
			byte[] mapData = _saveData.mapData;
			Backend.instance.SaveState(() => mapData, (id) =>
			{
				if (Utils.DEBUG_MODE)
					Debug.Log("Map data synced with backend");
			});
		}
	}

	public void OnBackendUnreachable()
	{
	}

	private static byte[] GetObfuscatorKey()
	{
		byte[] intmp = new byte[48];	//placeholder key

		return intmp;
	}

	public StateReader backwardCompatibleReader
	{
		get
		{
			return _stateReader;
		}
	}

	public DateTime lastSaveTime
	{
		get { return _saveData.GetLastWriteTime (_saveData.mapDataPath);	}
	}

	public bool readOnly
	{
		get	{ return _saveData.isReadonly; }
	}

	public int stateVersion
	{
		get { return _saveData != null ? _saveData.version : Utils.GetCurrentStateVersion(); }
	}

	public SavedStateMetadata currentStateMetadata
	{
		get	{ return SavedStateMetadata.fromCurrentState(); }
	}

	public SavedStateMetadata lastSavedStateMetadata
	{
		get { return _lastSavedStateMetadata; }
	}
}
