using UnityEngine;
using System.IO;
#if UNITY_ANDROID
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using GooglePlayGames;
using GooglePlayGames.OurUtils;
#endif
using VoxelBusters.NativePlugins;
using UnityEngine.Events;
using System;


//обертка для сохранени и загрузки на клауд провайдер
public class CloudSerializationProvider : MonoBehaviour {

	private static CloudSerializationProvider _instance;
	public static CloudSerializationProvider instance {
		get {
			if (_instance == null) {
				var go = new GameObject (typeof(CloudSerializationProvider).Name);
				DontDestroyOnLoad (go);
				_instance = go.AddComponent<CloudSerializationProvider> ();
			}
			return _instance;
		}
	}

	public static bool hasInstance => _instance != null;

	public enum SyncState {
		Synced,
		Conflict,
		Reload,
		Disabled
	}

	public enum ConflictResolution {
		Local,
		Cloud
	}

	SyncState _syncState;

	public event Action onConflictDetected {
		add {
			_onConflictDetected += value;
			if (_syncState == SyncState.Conflict) {
				value ();
			}
		}

		remove {
			_onConflictDetected -= value;
		}
	}

	public event Action onReloadNeeded {
		add {
			_onReloadNeeded += value;
			if (_syncState == SyncState.Reload) {
				value ();
			}
		}

		remove {
			_onReloadNeeded -= value;
		}
	}

	private event Action _onConflictDetected = () => { };
	private event Action _onReloadNeeded = () => { };

	public SyncState syncState {
		get {
			return _syncState;
		}

	}

	void OnEnable () {
		Initialize ();
	}

	private void OnDisable () {
		CloudServices.KeyValueStoreDidChangeExternallyEvent -= OnExternalChangeDetected;
		CloudServices.KeyValueStoreDidSynchroniseEvent -= OnSynchronized;
		PlayerManager.onGamingPlatformLogin -= OnPlayGamesLogin;
	}

	private void Initialize () {
		_syncState = SyncState.Disabled;
		PlayerManager.onGamingPlatformLogin += OnPlayGamesLogin;
		return;
	}

	//вызывается при мэнхеттене или триале
	void InitializeIOS () {
		InitializeServices ();
	}

	//либо при старте, либо при мэнхеттене, либо при триале
	void OnPlayGamesLogin (bool forced) {
		if (forced) {
			GameController.serializer.lastSavedStateMetadata.lastResolvedStateTime = DateTime.MinValue;
		}
		if (!NPBinding.CloudServices.IsInitialised ())
			InitializeAndroid ();
		else
			CheckCloudState ();
	}

	//вызывается при мэнхеттене
	void InitializeAndroid () {
		if (GameController.playerManager.IsLoggedToGamingPlatform ()) {
			_syncState = SyncState.Synced;
			InitializeServices ();
		}
	}

	void InitializeServices () {
		CloudServices.KeyValueStoreDidChangeExternallyEvent += OnExternalChangeDetected;
		CloudServices.KeyValueStoreDidSynchroniseEvent += OnSynchronized;
		NPBinding.CloudServices.Initialise ();
		CheckCloudState ();
	}

	void CheckCloudState () {
		if (_syncState != SyncState.Disabled)
			CompareWithLocalState ();
	}

	public void ResolveConflict (ConflictResolution resolution, SaveData data) {
		if (resolution == ConflictResolution.Cloud) {
			if (cloudStateMetadata.playerId != GameController.playerManager.playerId) {
				Debug.LogWarning ("[Player] Changing player id with cloud conflict resolution");
				if (cloudStateMetadata.playerId.IsEmpty ()) {
					Debug.LogError ("[Player] Player id from cloud is empty!");
				}
			}
			ReadState (data);
			PlayerPrefs.SetString ("ID", cloudStateMetadata.playerId);
			PlayerPrefs.Save ();
			_onReloadNeeded ();
		}
		_syncState = SyncState.Synced;
	}

	//вызывается перед тем как загрузить стейт с облока
	public void OnStartReload () {
		if (_syncState == SyncState.Reload)
			_syncState = SyncState.Synced;
	}

	//Читает данные из облока, если облачная версия обновлена
	public void ReadStateIfNewer (SaveData data, SavedStateMetadata localStateMetadata) {

		//выходим если требуется вмешательство игрока
		if (_syncState != SyncState.Synced)
			return;

		var metadata = cloudStateMetadata;
		if (!ShouldUserDecide (localStateMetadata, metadata)) {
			if (!metadata.isEmpty) {
				ReadState (data);
			}
		}
		_syncState = SyncState.Synced;
	}

	void ReadState (SaveData data) {
		ExtractFile (data.mapDataName, data.mapDataPath + ".tmp");
		ExtractFile (data.controllersDataName, data.controllersDataPath + ".tmp");
		ExtractFile (data.transientDataName, data.transientDataPath + ".tmp");

		Utils.MoveFile (data.controllersDataPath + ".tmp", data.controllersDataPath, true);
		Utils.MoveFile (data.mapDataPath + ".tmp", data.mapDataPath, true);
		Utils.MoveFile (data.transientDataPath + ".tmp", data.transientDataPath, true);
	}

	//Сохраняет данные на облако
	public void SaveState (SaveData data, SavedStateMetadata metadata) {

		//выходим если требуется вмешательство игрока
		if (_syncState != SyncState.Synced) {
			if (Utils.DEBUG_MODE) {
				Debug.Log ("Cloud provider not in sync!");
			}
			return;
		}

		if (!CanOverwriteState (metadata, cloudStateMetadata)) {
			if (Utils.DEBUG_MODE) {
				Debug.Log ("Can't upload state to the cloud, because current state has less progress");
			}
			return;
		}

		SaveData (data, data.mapDataName);
		SaveData (data, data.controllersDataName);
		SaveData (data, data.transientDataName);

		metadata.Persist (NPBinding.CloudServices);
		NPBinding.CloudServices.Synchronise ();

		if (Utils.DEBUG_MODE) {
			Debug.Log ("Cloud copy saved");
		}
	}

	void SaveData (SaveData data, string name) {
		if (name == null)
			return;

		var path = data.GetFilePath (name);
		var bytes = data.GetData (name);
		if (bytes != null) {
			var s = Convert.ToBase64String (bytes);
			NPBinding.CloudServices.SetString (name, s);
			var time = Utils.CurrentTime ();
			NPBinding.CloudServices.SetLongSafe (name + "_time", time.Ticks);
		} else {
			DeleteData (name);
		}
	}

	void ExtractFile (string name, string targetPath) {
		if (name == null)
			return;

		var target = NPBinding.CloudServices.GetString (name);
		if (target.IsEmpty ()) {
			return;
		}
		byte[] content = Convert.FromBase64String (target);
		File.WriteAllBytes (targetPath, content);
		var info = new FileInfo (targetPath);
		if(info.Length!=content.Length) {
			throw new IOException (string.Format ("File {0} size is {1} bytes, but {2} bytes was written", targetPath, content.Length, info.Length));
		}
	}

	/// <summary>
	/// Очищаем облачные данные, если метод skipped, то кейы на облаке не очистились и при следующей загрузке состояния об
	/// лачное состояние победит локальный прогрес.
	/// </summary>
	/// <param name="name">Name.</param>
	public void DeleteData (string name) {
		NPBinding.CloudServices.RemoveKey (name);
		NPBinding.CloudServices.RemoveKey (name + "_time");
	}

	//Проверяет и выкидывает ивент в случае расхождения сохранений
	void CompareWithLocalState () {
		SavedStateMetadata cloudStateTimeStamp = cloudStateMetadata;
		SavedStateMetadata localstateMetadata = GameSerializer.recentLocalStateMetadata;

		if (cloudStateTimeStamp.isEmpty || localstateMetadata.lastResolvedStateTime == cloudStateTimeStamp.lastPlay) {
			_syncState = SyncState.Synced;
			return;
		}

		bool conflict = ShouldUserDecide (localstateMetadata, cloudStateTimeStamp);
		if (conflict) {
			_syncState = SyncState.Conflict;
			_onConflictDetected ();
		} else {
			if (localstateMetadata.lastPlay < cloudStateTimeStamp.lastPlay
			    && (LazyMonoBehaviour.isLoadingState || LazyMonoBehaviour.isGameLoaded)) {
				_syncState = SyncState.Reload;
				_onReloadNeeded ();
			} else {
				_syncState = SyncState.Synced;
			}
		}
		if (Utils.BACKEND_LOGS) {
			Debug.LogFormat ("Compare state result: {0}", _syncState);
		}
	}

	void OnExternalChangeDetected (eCloudDataStoreValueChangeReason reason, string[] changedKeys) {
		if (Utils.BACKEND_LOGS) {
			Debug.LogFormat ("ICLOUD: External change event {0}", reason);
		}
		switch (reason) {
		case eCloudDataStoreValueChangeReason.EXTERNAL_CHANGE: {
				if (_syncState == SyncState.Synced) {
					CheckCloudState ();
				}
				break;
			}
		case eCloudDataStoreValueChangeReason.QUOTA_EXCEEDED: {
				_syncState = SyncState.Conflict;
				_onConflictDetected ();
				break;
			}
		case eCloudDataStoreValueChangeReason.SYNC: {
				CompareWithLocalState ();
				break;
			}
		case eCloudDataStoreValueChangeReason.UNKNOWN: {
				break;
			}
		}
	}

	///Решает, отдавать ли игроку выбор сохранения
	private bool ShouldUserDecide (SavedStateMetadata localMetadata, SavedStateMetadata cloudMetadata) {
		bool timesMissmatch = localMetadata.lastPlay < cloudMetadata.lastPlay;
		if (!timesMissmatch) {
			timesMissmatch = localMetadata.localId != cloudMetadata.localId;
		}
		bool idMissmatch = localMetadata.playerId != cloudMetadata.playerId;
		bool nameMissmatch = localMetadata.farmName != cloudMetadata.farmName;
		bool notNew = localMetadata.farmLevel != 0;
		bool saveMissmatch = (localMetadata.farmLevel != cloudMetadata.farmLevel)
		                      || (localMetadata.experience != cloudMetadata.experience);

		return (idMissmatch || nameMissmatch || timesMissmatch || !notNew || saveMissmatch);
	}

	///Решает, можно ли перезаписывать облочный сейв
	private bool CanOverwriteState (SavedStateMetadata localMetadata, SavedStateMetadata cloudMetadata) {
		bool levelCheck = localMetadata.farmLevel > cloudMetadata.farmLevel;
		bool expCheck = (localMetadata.farmLevel == cloudMetadata.farmLevel)
		                && (localMetadata.experience > cloudStateMetadata.experience);
		return levelCheck || expCheck;
	}

	private void OnSynchronized (bool success) {
		if ((_syncState == SyncState.Disabled) && (success == true)) {
			_syncState = SyncState.Synced;
			CompareWithLocalState ();
		} else if (!success) {
			_syncState = SyncState.Disabled;
		}
		if (Utils.DEBUG_MODE) {
			Debug.Log ("ICLOUD: Synchronization result: " + success);
		}
	}

	public bool isSynced {
		get { return _syncState == SyncState.Synced; }
	}

	public SavedStateMetadata cloudStateMetadata {
		get {
			return SavedStateMetadata.fromKeyValueStorage (NPBinding.CloudServices);
		}
	}

}

public static class CloudServicesEditorFix {

	public static void SetLongSafe (this CloudServices storage, string key, long value) 	{
		storage.SetLong (key, value);
	}

	public static long GetLongSafe (this CloudServices storage, string key) {
		return storage.GetLong (key);
	}

}
