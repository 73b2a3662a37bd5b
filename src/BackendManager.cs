/*
 * Tracks whether the game server can be reached and starts up the backend-dependent systems in
 * order. Lazy initialization runs only when the network is reachable and the game version is
 * current. It syncs time, queues fetch and initialize steps and runs them as a chain of delayed
 * callbacks, then waits for the queue and the concurrent counter to drain before going ONLINE.
 * Backend error events, network changes polled once a second and parameter updates move the state
 * to OFFLINE or CONNECTING. CONNECTING starts a coroutine that reruns initialization with a
 * growing delay, and registered observers hear only the ONLINE and OFFLINE transitions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using UnityEngine;
using UnityEngine.Networking;

public class BackendManager : LazyMonoBehaviour {
	private static readonly float REFRESH_INTERVAL = 1f;

	/// <summary>
	/// Singleton slot. Awake replaces any earlier instance, so this always points at the newest
	/// manager.
	/// </summary>
	private static BackendManager _instance = null;

	/// <summary>
	/// Both events start as no-op delegates so they can be raised without a null check. OnDestroy
	/// resets them to no-ops rather than null for the same reason.
	/// </summary>
	private event Action OnBackendAvailable = new Action(() => { });
	private event Action OnBackendUnavailable = new Action(() => { });

	private Queue<Initializer> _initializers = new Queue<Initializer>();
	/// <summary>
	/// Counts initializers started with waitForFinish false that have not yet called back.
	/// Initialize waits until this reaches zero and the queue is empty.
	/// </summary>
	private int _pendingConcurrentInitializers = 0;
	/// <summary>
	/// Each callback captures this value when its initializer starts. ResetInitializers increments
	/// it, so late callbacks from an aborted run cannot decrement the counter of a newer run.
	/// </summary>
	private int _initializerGeneration = 0;

	/// <summary>
	/// Last reachability seen. It is compared with Application.internetReachability to detect
	/// changes.
	/// </summary>
	private NetworkReachability _networkState;

	private BackendState _backendState = BackendState.OFFLINE;
	private GameEvent.Type _offlineReason = GameEvent.Type.NONE;
	
	private Coroutine _networkMonitor = null, _connectionRetry = null;
	/// <summary>
	/// Seconds to wait before the next retry: 1, 2, 4, 8, 16, 32, then capped at 60.
	/// </summary>
	private int _retryTimer = 0;

	private long _lastFailedRespose = 0;
	private string _lastFailedUrl = null;
	
	public static BackendManager instance {
		get { return _instance; }
	}

	public static bool IsBackendAvailable {
		get { return _instance != null && _instance.IsServerAvailable(); }
	}

	/// <summary>
	/// Reading this property has a side effect. When reachability differs from the cached value, it
	/// runs OnNetworkStateChanged, which can set OFFLINE or start a retry.
	/// </summary>
	public static bool isNetworkAvailable {
		get {
			NetworkReachability state = Application.internetReachability;
			if (_instance != null && _instance._networkState != state) {
				_instance.OnNetworkStateChanged(state);
			}
			return state != NetworkReachability.NotReachable;
		}
	}

	protected override void Awake() {
		// Another live instance hands over its backend state and is destroyed at once, so only one
		// manager stays subscribed to the error events.
		if (_instance != null && _instance != this) {
			_backendState = _instance._backendState;
			DestroyImmediate(_instance);
		}
		_instance = this;

		Events.Register(OnBackendError, GameEvent.Type.BACKEND_ERROR, GameEvent.Type.INCOMPATIBLE_VERSION_ERROR);

		_networkState = Application.internetReachability;
		
		base.Awake();
	}

	protected override void OnDestroy() {
		base.OnDestroy();

		ResetInitializers();

		Events.Unregister(OnBackendError, GameEvent.Type.BACKEND_ERROR, GameEvent.Type.INCOMPATIBLE_VERSION_ERROR);

		OnBackendAvailable = () => { };
		OnBackendUnavailable = () => { };
	}
	
	#region LazyMonoBehaviour

	protected override int GetInitStepsCount() {
		return 1;
	}

	protected override IEnumerator Initialize() {
		PlayerManager pm = GameController.playerManager;
		// The player manager is unregistered here and re-registered by OnInitializationComplete on
		// success, so reruns do not subscribe it twice.
		UnregisterCallbacks(pm);

		// OnInitializationComplete starts a new monitor, so the old one is stopped first to avoid
		// two polling loops.
		if (_networkMonitor != null) {
			StopCoroutine(_networkMonitor);
		}

		yield return null;

		if (isNetworkAvailable && GameController.IsGameUpToDate()) {
			_offlineReason = GameEvent.Type.NONE;
			DateTime start = DateTime.Now;
			// Time sync and the remote config and parameter fetches run only when not already
			// ONLINE, so a rerun while online just re-initializes the player-dependent systems.
			if (_backendState != BackendState.ONLINE) {
				yield return GameController.unbiasedTime.SyncWithNetwork();
				
				if (!Application.isEditor) {
					Enqueue(GameController.remoteConfigController.FetchDataAsync);
				}
				
				Enqueue(GameController.parameters.FetchRemoteParams);
			}

			Enqueue(pm.Initialize);

			Enqueue(CloudMessagingClient.instance.Initialize);
			
			// The shop and event initializers are queued without waiting, so they run concurrently
			// with each other.
			if (pm.IsCurrentPlayerMe()) {
				Enqueue(GameController.roadsideShop.Initialize, false);
				Enqueue(GameController.eventsBoard.eventController.Initialize, false);
			} else {
				Enqueue(GameController.foreignRoadsideShop.Initialize, false);
			}
			
			RunSequentialInitializers();
			// A backend error clears the queue and zeroes the counter through ResetInitializers,
			// which also ends this wait.
			while (_initializers.Count > 0 || _pendingConcurrentInitializers > 0) {
				yield return null;
			}

			OnInitializationComplete();

			if (Utils.BACKEND_LOGS && _backendState == BackendState.ONLINE) {
				Debug.LogFormat("Backend initialized in {0}s", (DateTime.Now - start).TotalMilliseconds / 1000D);
			}
		} else {
			OnInitializationComplete();
		}
	}

	protected override void OnParamsUpdated(GameEvent ev) {
		base.OnParamsUpdated(ev);
		
		// Retry starts only after the game has loaded; before that, initialization itself decides
		// the state.
		if (!IsServerAvailable() && isGameLoaded) {
			RetryConnection();
		}
	}
	
	protected override void OnObjectInitialized() {
		base.OnObjectInitialized();
		
		Events.Trigger(GameEvent.Type.SERVER_CONNECTION_INIT);
	}
	
	#endregion
	
	#region Initializers

	/// <summary>
	/// Each initializer receives a completion callback. With waitForFinish true, the next
	/// initializer starts only when that callback is called.
	/// </summary>
	private void Enqueue(Action<Action> initializer, bool waitForFinish = true) {
		_initializers.Enqueue(new Initializer { initDelegate = initializer, waitForFinish = waitForFinish });
	}

	/// <summary>
	/// Dequeues one initializer per call and starts it 0.05s later. A waiting one gets this method
	/// as its callback, so the chain continues on completion. A non-waiting one is counted and the
	/// method recurses at once. Example: with a queue of A (wait), B and C (no wait), A runs; its
	/// callback dispatches B and C with the counter at 2, and Initialize waits for both callbacks
	/// to bring it back to 0.
	/// </summary>
	private void RunSequentialInitializers() {
		if (_initializers.Count == 0) {
			return;
		}

		Initializer init = _initializers.Dequeue();
		if (init.waitForFinish) {
			Invoke(() => { init.initDelegate(RunSequentialInitializers); }, 0.05f);
		} else {
			++_pendingConcurrentInitializers;
			int generation = _initializerGeneration;
			Invoke(() => {
				init.initDelegate(() => {
					if (generation == _initializerGeneration) {
						--_pendingConcurrentInitializers;
					}
				});
			}, 0.05f);
			RunSequentialInitializers();
		}
	}

	private void ResetInitializers() {
		++_initializerGeneration;
		_pendingConcurrentInitializers = 0;
		_initializers.Clear();
	}

	#endregion
	#region Status

	/// <summary>
	/// ONLINE requires that no error was recorded during the run. Otherwise the state goes OFFLINE,
	/// unless it is CONNECTING, which is left alone so the retry loop keeps running.
	/// </summary>
	private void OnInitializationComplete(Action action = null) {
		bool isGameUpToDate = GameController.IsGameUpToDate();
		if (isNetworkAvailable && isGameUpToDate && _offlineReason == GameEvent.Type.NONE) {
			OnBackendAvailabilityChanged(BackendState.ONLINE);
			RegisterCallbacks(GameController.playerManager);
			_offlineReason = GameEvent.Type.NONE;
		} else if (_backendState != BackendState.CONNECTING) {
			OnBackendAvailabilityChanged(BackendState.OFFLINE);
			if (!isGameUpToDate) {
				_offlineReason = GameEvent.Type.INCOMPATIBLE_VERSION_ERROR;
			}
		}

		if(Utils.BACKEND_LOGS) {
			Debug.Log("BackendManager initialization complete");
			Debug.Log(ToString());
		}
		
		// The monitor is restarted after every initialization attempt, successful or not.
		_networkMonitor = StartCoroutine(NetworkMonitor());
	}

	/// <summary>
	/// Records the error type as the offline reason, aborts any running initialization and goes
	/// OFFLINE. Unsaved state then forces a state reload; otherwise a retry starts if allowed.
	/// </summary>
	private void OnBackendError(GameEvent ev) {
		_offlineReason = ev.type;
		// The console's offline command fires the error with no failed request.
		if (_offlineReason == GameEvent.Type.BACKEND_ERROR && ev.GetObject() != null) {
			UnityWebRequest request = ev.GetObject<UnityWebRequest>();
			_lastFailedRespose = request.responseCode;
			_lastFailedUrl = request.url;
		}

		if (Utils.BACKEND_LOGS) {
			Debug.Log(ToString());
		}

		// Without this, Initialize would keep waiting on initializers that may never report back.
		ResetInitializers();

		if (_backendState != BackendState.OFFLINE) {
			OnBackendAvailabilityChanged(BackendState.OFFLINE);
		}

		if (Backend.instance.HasUnsavedState() && isGameLoaded) {
			GameController.instance.ReloadState();
		} else if (CanRetryConnection()) {
			RetryConnection();
		}
	}
    
	public void RetryConnection() {
		OnBackendAvailabilityChanged(BackendState.CONNECTING);
	}

	/// <summary>
	/// Retry is blocked by no network, a version mismatch, unsaved backend state, or a game that is
	/// not yet loaded.
	/// </summary>
	private bool CanRetryConnection() {
		return isNetworkAvailable && _offlineReason != GameEvent.Type.INCOMPATIBLE_VERSION_ERROR
									 && !Backend.instance.HasUnsavedState() && isGameLoaded;
	}

	/// <summary>
	/// Setting the same state again does nothing, so observers are not notified twice. Entering
	/// CONNECTING replaces any running retry coroutine.
	/// </summary>
	private void OnBackendAvailabilityChanged(BackendState state) {
		if (_backendState == state) {
			return;
		}

		_backendState = state;

		if(Utils.BACKEND_LOGS) {
			Debug.LogFormat("Backend state changed: {0}", state);
		}

		switch (state) {
			case BackendState.ONLINE:
				OnBackendAvailable();
				break;
			case BackendState.OFFLINE:
				OnBackendUnavailable();
				break;
			case BackendState.CONNECTING: {
				if(_connectionRetry != null) {
					StopCoroutine(_connectionRetry);
				}
				
				_connectionRetry = StartCoroutine(ConnectionRetry());
			}
			break;
		}
	}

	/// <summary>
	/// With callNow, the observer immediately gets the current status. CONNECTING counts as
	/// unreachable.
	/// </summary>
	public void RegisterCallbacks(BackendObserver callbacks, bool callNow = true) {
		OnBackendAvailable += callbacks.OnBackendAvailable;
		OnBackendUnavailable += callbacks.OnBackendUnreachable;

		if (callNow) {
			if (_backendState == BackendState.ONLINE) {
				callbacks.OnBackendAvailable();
			} else {
				callbacks.OnBackendUnreachable();
			}
		}
	}

	public void UnregisterCallbacks(BackendObserver callbacks) {
		OnBackendAvailable -= callbacks.OnBackendAvailable;
		OnBackendUnavailable -= callbacks.OnBackendUnreachable;
	}

	public bool IsServerAvailable() {
		return _backendState == BackendState.ONLINE;
	}

	/// <summary>
	/// Alternates a wait with a full Initialize. The loop ends once OnInitializationComplete sets
	/// ONLINE or something sets OFFLINE. A failed attempt leaves CONNECTING in place, so the delays
	/// run 1, 2, 4, … 60, 60 seconds.
	/// </summary>
	private IEnumerator ConnectionRetry() {
		_retryTimer = 1;
		while (_backendState == BackendState.CONNECTING) {
			if (Utils.BACKEND_LOGS) {
				Debug.LogFormat("Retrying backend connection in {0} seconds", _retryTimer);
			}

			yield return new WaitForSeconds(_retryTimer);
			
			_retryTimer = Mathf.Min(_retryTimer * 2, 60);

			yield return Initialize();
		}
	}

	/// <summary>
	/// Checks reachability every REFRESH_INTERVAL seconds. It also retries whenever the manager is
	/// OFFLINE and a retry is allowed, even if nothing changed.
	/// </summary>
	private IEnumerator NetworkMonitor() {
		while (true) {
			WaitForSeconds wait = new WaitForSeconds(REFRESH_INTERVAL);
			NetworkReachability state = Application.internetReachability;
			if (state != _networkState) {
				OnNetworkStateChanged(state);
			}

			if (state != NetworkReachability.NotReachable && _backendState == BackendState.OFFLINE && CanRetryConnection()) {
				RetryConnection();
			}

			yield return wait;
		}
	}

	private void OnNetworkStateChanged(NetworkReachability state) {
		if (Utils.BACKEND_LOGS) {
			Debug.LogFormat("Network state changed to {0}", state);
		}

		_networkState = state;

		if (_networkState != NetworkReachability.NotReachable) {
			OnNetworkAvailable();
		} else {
			OnNetworkUnavailable();
		}
	}

	private void OnNetworkAvailable() {
		if (_backendState == BackendState.OFFLINE && CanRetryConnection()) {
			RetryConnection();
		}
	}

	private void OnNetworkUnavailable() {
		OnBackendAvailabilityChanged(BackendState.OFFLINE);
	}

	public GameEvent.Type offlineReason {
		get { return _offlineReason; }
	}

	/// <summary>
	/// Message priority is version mismatch first, then no network, then server down.
	/// </summary>
	public string offlineReasonText {
		get {
			bool displayUpdateError = offlineReason == GameEvent.Type.INCOMPATIBLE_VERSION_ERROR;
			if (displayUpdateError) {
				return Utils.GetLocalized("Panel.Offline.UpdateDescription");
			}

			if (!isNetworkAvailable) {
				return Utils.GetLocalized("Panel.Offline.Description");
			}

			return Utils.GetLocalized("Panel.ServerOffline.Description");
		}
	}

	public NetworkReachability networkReachability {
		get { return _networkState; }
	}

	public override string ToString() {
		StringBuilder sb = new StringBuilder();
		sb.AppendFormat("Network status: {0}\n", Application.internetReachability);
		sb.AppendFormat("Backend status: {0}\n", _backendState);
		if (_lastFailedUrl != null) {
			sb.AppendFormat("Last failed request: {0} {1}\n", _lastFailedRespose, _lastFailedUrl);
		}
		return sb.ToString();
	}

	#endregion
	#region Helpers

	/// <summary>
	/// One queued startup step together with whether the chain waits for its completion callback.
	/// </summary>
	private class Initializer {
		public Action<Action> initDelegate = null;
		public bool waitForFinish = true;
	}
	
	private enum BackendState {
		CONNECTING,
		ONLINE,
		OFFLINE
	}

	#endregion
}
