/*
 * Base for components that initialize over several frames and report progress into a shared static
 * load tracker. Each component created while a load phase is active counts as one object and
 * reports progress from 0 to 100 as deltas. When the summed progress averages exactly 100 and the
 * object pool has nothing pending, the current phase event is triggered once. Setting the phase
 * back to NONE clears those once-only flags. Instances also forward game events to virtual hooks
 * and run Initialize either as a coroutine started in Awake or at once through InitSync.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public abstract class LazyMonoBehaviour : Handler
{
	/// <summary>
	/// Keeps waiting for a random 1 to 4 checks; the counter is read before it is incremented, so
	/// with waitCount 2 the first two checks wait and the third ends it.
	/// </summary>
	private class WaitRandom : CustomYieldInstruction
	{
		private int counter;
		private int waitCount = UnityEngine.Random.Range(1, 5);

		public override bool keepWaiting
		{
			get
			{
				int w;
				counter = (w = counter) + 1;
				return w < waitCount;
			}
		}
	}
	#region VARIABLES    
	/// <summary>
	/// Shared by all instances: _objectCount counts components registered in the current phase and
	/// _overallProgress sums their progress, so completion means the sum is 100 times the count;
	/// onReady fires when this instance reaches 100.
	/// </summary>
	private static int _objectCount, _overallProgress;    public event Action onReady;
	/// <summary>
	/// Events HandleEvent listens for; Awake registers and OnDestroy unregisters this same array.
	/// </summary>
	private static GameEvent.Type[] _events = new GameEvent.Type[] {
		GameEvent.Type.GAME_LOAD,
		GameEvent.Type.STATE_LOAD,
		GameEvent.Type.GAME_INIT,
		GameEvent.Type.SERVER_CONNECTION_INIT,
		GameEvent.Type.GAME_POST_LOAD,
		GameEvent.Type.START_CONTROLLER_STATE_LOAD,
		GameEvent.Type.START_MAP_STATE_LOAD,
		GameEvent.Type.LOCAL_FARM_LOADED,
		GameEvent.Type.REMOTE_FARM_LOADED,
	};

	/// <summary>
	/// Rank and once-only flag per phase: value1 orders phases for IsPhaseCompleted and value2
	/// marks that the phase event already fired; looking up a phase missing from this map throws.
	/// </summary>
	private static Dictionary<GameEvent.Type, Pair<int, bool>> _orderMap = new Dictionary<GameEvent.Type, Pair<int, bool>> {
		{ GameEvent.Type.NONE, new Pair<int, bool>(0, false) },
		{ GameEvent.Type.LOADER, new Pair<int, bool>(1, false)},
		{ GameEvent.Type.GAME_INIT, new Pair<int, bool>(2, false)},
		{ GameEvent.Type.STATE_LOAD, new Pair<int, bool>(3, false)},
		{ GameEvent.Type.GAME_LOAD, new Pair<int, bool>(4, false)},
		{ GameEvent.Type.GAME_POST_LOAD, new Pair<int, bool>(5, false)},
	}; 	private static GameEvent.Type _initPhase;    private int _yieldCounter;
	/// <summary>
	/// Handle of the running InitInternal coroutine, null once it finished or was stopped, so it is
	/// only stopped while still running.
	/// </summary>
	private Coroutine _init;

	/// <summary>
	/// _failed blocks the final 100 report and makes IsInitialized false.
	/// </summary>
	public Action<Exception> onInitError;    protected bool _failed;
	#endregion

	#region METHODS
	static LazyMonoBehaviour()
	{
		// Completion also needs the pool to have no pending loads, so the check is rerun when the
		// pool stops loading.
		ObjectPool.loadCallback += OnObjectPoolLoading;
	}

	/*****************************************************************************/
	public static GameEvent.Type initPhase
	{
		get
		{
			return _initPhase;
		}
		set
		{
			// Returning to NONE resets every once-only flag, so each phase can trigger again in a
			// later load.
			if(value == GameEvent.Type.NONE)
			{
				_orderMap.ForEach(kv => kv.Value.value2 = false);
			}
			_initPhase = value;
		}
	}

	/*****************************************************************************/
	public static int displayProgress
	{
		get
		{
			// Integer division: with 5 objects and a sum of 500 the ratio is 100 and is returned;
			// with a sum of 250 it is 50, so the sum is divided by at least 200 instead, giving 1.
			var displayRatio = _objectCount > 0 ? _overallProgress / _objectCount : 0;
			if (displayRatio != 100)
			{
				displayRatio = _overallProgress / Math.Max(200, _objectCount);
			}

			return displayRatio;
		}
	}

	/*****************************************************************************/
	private static void OnObjectPoolLoading(bool loading)
	{
		if(!loading)
		{
			NotifyIfCompleted();
		}
	}

	/*****************************************************************************/
	private static void OverallProgress(int progress)
	{
		_overallProgress += progress;
		NotifyIfCompleted();
	}

	/*****************************************************************************/
	protected static bool NotifyIfCompleted()
	{
		// Fires at most once per phase until the flags are reset, and returns whether it fired.
		if (ShouldTriggerPhase(initPhase))
		{
			_orderMap[initPhase].value2 = true;
			Events.Trigger(initPhase);
			return true;
		}
		return false;
	}

	/*****************************************************************************/
	private static bool ShouldTriggerPhase(GameEvent.Type phase)
	{
		return phase != GameEvent.Type.NONE && IsObjectLoadFinished() && !_orderMap[phase].value2;
	}

	/*****************************************************************************/
	protected static bool IsPhaseCompleted(GameEvent.Type phase)
	{
		// A phase counts as done when the current phase ranks later in _orderMap, or when it is
		// the current phase and either its objects finished or its event already fired.
		return _orderMap[initPhase].value1 > _orderMap[phase].value1 || initPhase == phase && (IsObjectLoadFinished() || _orderMap[phase].value2);
	}

	/*****************************************************************************/
	private static bool IsObjectLoadFinished()
	{
		// Needs at least one object, so a phase with no registered components never completes
		// here.
		return _objectCount > 0 && _overallProgress / _objectCount == 100 && ObjectPool.pendingLoadCount == 0;
	}

	/*****************************************************************************/
	public static bool isLoadingState
	{
		get
		{
			return initPhase == GameEvent.Type.GAME_LOAD || initPhase == GameEvent.Type.STATE_LOAD;
		}
	}

	/*****************************************************************************/
	public static bool isStateLoaded
	{
		get
		{
			return initPhase == GameEvent.Type.GAME_POST_LOAD || isGameLoaded;
		}
	}

	/*****************************************************************************/
	public static bool isGameLoaded
	{
		get
		{
			return initPhase == GameEvent.Type.NONE;
		}
	}

	/*****************************************************************************/
	public int initProgress
	{
		get ; protected set ;
	} = 0;

	/*****************************************************************************/
	/*PROTECTED*/
	protected void PrepareToLoad(GameEvent.Type phase, bool force = false)
	{
		// Re-entering the same phase without force keeps the current counts, so objects already
		// counted are not lost.
		if (initPhase != phase || force)
		{
			_objectCount = _overallProgress = 0;
			initPhase = phase;
		}
	}

	/*****************************************************************************/
	protected void OnObjectCreated()
	{
		_objectCount++;
	}

	/*****************************************************************************/
	protected virtual void Awake()
	{
		Events.Register(HandleEvent, _events);
		// Counts itself only while a phase is active, which relies on NONE comparing below every
		// load phase.
		if (initPhase > GameEvent.Type.NONE)
		{
			OnObjectCreated();
		}

		Events.Register(OnParamsUpdated, GameEvent.Type.PARAMS_UPDATED);
		_init = StartCoroutine(InitInternal());
	}

	/*****************************************************************************/
	private void HandleEvent(GameEvent ev)
	{
		switch (ev.type)
		{
			case GameEvent.Type.GAME_INIT:
				InitRemoteProperties();
				OnGameInitialized();
				break;
			case GameEvent.Type.STATE_LOAD:
				if(gameObject.activeSelf)
				{
					OnStateLoaded();
				}
				break;
			case GameEvent.Type.GAME_LOAD:
				OnGameLoaded();
				break;
			case GameEvent.Type.SERVER_CONNECTION_INIT:
				OnBackendInitialized();
				break;
			case GameEvent.Type.GAME_POST_LOAD:
				OnGamePostLoad();
				break;
			case GameEvent.Type.START_MAP_STATE_LOAD:
				OnStartMapStateLoad();
				break;
			case GameEvent.Type.START_CONTROLLER_STATE_LOAD:
				OnStartControllerStateLoad();
				break;
			case GameEvent.Type.LOCAL_FARM_LOADED:
				OnLocalFarmLoaded(ev.GetObject<SaveData>());
				break;
			case GameEvent.Type.REMOTE_FARM_LOADED:
				OnRemoteFarmLoaded(ev.GetObject<SaveData>());
				break;
		}
	}

	/*****************************************************************************/
	private IEnumerator InitInternal()
	{
		// With no steps Initialize is never run; otherwise one frame passes before it starts.
		if (GetInitStepsCount() > 0)
		{
			yield return null;
			yield return StartCoroutine(Initialize());
		}

		// During GAME_INIT the event handler calls InitRemoteProperties, so it is skipped here.
		if(initPhase != GameEvent.Type.GAME_INIT)
		{
			InitRemoteProperties();
		}

		if (!_failed)
		{
			ReportProgress(100);
		}
		// Callbacks are dropped after the run; a stopped coroutine never reaches this cleanup.
		onInitError = null;
		onReady = null;
		_init = null;
	}

	/*****************************************************************************/
	protected virtual IEnumerator Initialize()
	{
		yield return null;
	}

	/*****************************************************************************/
	protected virtual int GetInitStepsCount()
	{
		return 0;
	}

	/*****************************************************************************/
	protected virtual void OnInitializationError(Exception e)
	{
		// Stopping the coroutine means InitInternal never reaches its 100 report or cleanup.
		if(_init != null)
		{
			StopCoroutine(_init);
			_init = null;
		}

		_failed = true;

		if (e != null)
		{
			Debug.LogException(e);
		}

		if(onInitError != null)
		{
			onInitError(e);
		}
	}

	/*****************************************************************************/
	public void InitSync()
	{
		if (_init != null)
		{
			StopCoroutine(_init);
			_init = null;
        }

		try
		{
			// Drains the enumerator at once: yielded values, including nested enumerators or
			// waits, are discarded rather than awaited.
			var init = Initialize();
			while (init.MoveNext());
			InitRemoteProperties();
			ReportProgress(100);
		}
		catch (Exception e)
		{
			OnInitializationError(e);
		}
	}

	/*****************************************************************************/
	public IEnumerator CheckIsCoroutineSafe(IEnumerator coroutine)
	{
		if(_failed)
		{
			return null;
		}

		return coroutine;
	}

    /*****************************************************************************/
    /* virtual */
    protected virtual void OnGameInitialized()
	{
		
	}

    /*****************************************************************************/
    /* virtual */
    protected virtual void OnStateLoaded()
	{

	}

    /*****************************************************************************/
    /* virtual */
    protected virtual void OnGameLoaded()
	{

	}

    /*****************************************************************************/
    /* virtual */
    protected virtual void OnBackendInitialized()
	{

	}

    /*****************************************************************************/
    /* virtual */
    protected virtual void OnGamePostLoad() {}

    /*****************************************************************************/
    /* virtual */
    protected virtual void OnStartMapStateLoad()
	{
		OnResetState();
	}

    /*****************************************************************************/
    /* virtual */
    protected virtual void OnStartControllerStateLoad()
	{

	}

    /*****************************************************************************/
    /* virtual */
    protected virtual void OnLocalFarmLoaded(SaveData data) {}

    /*****************************************************************************/
    /* virtual */
    protected virtual void OnRemoteFarmLoaded(SaveData data) {}

    /*****************************************************************************/
    /* virtual */
    protected virtual void OnResetState() {}

    /*****************************************************************************/
    /* virtual */
    protected virtual void OnObjectInitialized() {}

    /*****************************************************************************/
    /* virtual */
    protected virtual void OnParamsUpdated(GameEvent ev)
	{
		InitRemoteProperties();
	}

    /*****************************************************************************/
    /* virtual */
    protected virtual void InitRemoteProperties() { }

    /*****************************************************************************/
    private void ReportProgress(int totalProgress)
	{
		// Reports deltas: going from 33 to 100 adds 67 to the shared sum, so repeated reports
		// never count twice; outside a phase only the local value changes.
		if (initPhase > GameEvent.Type.NONE)
		{
			OverallProgress(totalProgress - initProgress);
		}
		initProgress = totalProgress;
		if (totalProgress == 100)
		{
			OnObjectInitialized();
			if (onReady != null)
			{
				onReady();
			}
		}
	}

	/*********************************************************************/ 
	public bool IsInitialized()
	{
		return initProgress == 100 && !_failed;
	}

	/*****************************************************************************/
	protected CustomYieldInstruction GetYield()
	{
		// One extra step keeps yields below 100: with 2 steps the divisor is 3, yields report 33
		// and 66, and the third would be 100 and is left to the final report. Returning null makes
		// a yield wait one frame.
		var steps = GetInitStepsCount() + 1;
		var progress = (100 * ++_yieldCounter) / steps;
		if (progress < 100)
		{
			ReportProgress(progress);
		}
		return null;
	}

	/*****************************************************************************/
	protected virtual void OnDestroy()
	{
		// Removes both handlers registered in Awake so a destroyed component stops receiving
		// events.
		Events.Unregister(HandleEvent, _events);
		Events.Unregister(OnParamsUpdated, GameEvent.Type.PARAMS_UPDATED);
	}
	#endregion
}
