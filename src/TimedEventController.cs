/*
 * Tracks one current TimedEvent for the local player. Refresh asks a cached AsyncDataLoader for
 * the next event through the subclass's FindNextEvent, and OnNewEventAvailable decides whether
 * that event replaces the current one now or is scheduled. DispatchCallbacks then fires the
 * expired, begin-activation or active hooks once the game has loaded. Refresh re-runs on a timer
 * one second after a scheduled event starts or a running event ends, and Initialize's callback
 * fires once, when the first pass finishes.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

public abstract class TimedEventController : LazyMonoBehaviour, SerializableObject {

	public event Action<TimedEvent> onBeginEventActivation;
	public event Action<TimedEvent> onEventStarted;
	public event Action<TimedEvent> onEventActive;
	public event Action<TimedEvent> onEventExpired;

	TimedEvent _currentEvent;
	protected bool _initialized;
	Action _initializerCallback;
	/// <summary>
	/// Wraps FindNextEvent with the cache time from GetCacheTime so repeated Refresh calls can
	/// reuse a result.
	/// </summary>
	AsyncDataLoader<TimedEvent> _cachedEventLoader;

	protected bool _checkForUpdatesOnActiveEvent = false;

	public TimedEvent currentEvent { get { return _currentEvent; } }
	public bool isInitialized { get { return _initialized; } }
	public bool isEventActive { get { return _currentEvent != null && _currentEvent.isOngoing; } }

	protected abstract void FindNextEvent(Action<TimedEvent> callback);
	protected abstract void OnEventStarted(TimedEvent ev);
	protected abstract TimedEvent Deserialize(StateReader reader, Type type);

	protected virtual DateTime _lastEventEndTime {
		get {
			return _currentEvent != null ? _currentEvent.endDate : DateTime.MinValue;
		}
	}

	protected override void Awake() {
		GameSerializer.RegisterController(this, false);
		_cachedEventLoader = new AsyncDataLoader<TimedEvent>(FindNextEvent, GetCacheTime());
		base.Awake();
	}

	protected virtual int GetCacheTime() {
		return 3600;
	}

	public virtual void Initialize(Action callback) {
		_initializerCallback = callback;
		Refresh();
	}

	protected void Refresh() {
		// Does nothing unless the current player is me; in that case the initializer callback is
		// not called either.
		if(!GameController.playerManager.IsCurrentPlayerMe()) return;

		// A still-valid event is only refetched when _checkForUpdatesOnActiveEvent is set.
		if (_checkForUpdatesOnActiveEvent || _currentEvent == null || _currentEvent.expired) {
			_cachedEventLoader.GetData(OnNewEventAvailable);
		} else {
			DispatchCallbacks(null);
		}
	}

	private void OnNewEventAvailable(TimedEvent nextEvent) {
		TimedEvent scheduledEvent = null;
		if (nextEvent != null) {
			// An expired event is kept only when nothing else is current; it is marked started,
			// and dispatch reports it as expired.
			if (nextEvent.expired) {
				if (_currentEvent == null) {
					_currentEvent = nextEvent;
					_currentEvent.started = true;
				}
			} else {
				// A matching event keeps the existing instance and its started flag.
				if (_currentEvent == null || !_currentEvent.Matches(nextEvent))
				{
					if (nextEvent.timeToActivate.TotalSeconds == 0) {
						_currentEvent = nextEvent;
					} else {
						scheduledEvent = nextEvent;
					}
				}
			}
		}
		DispatchCallbacks(scheduledEvent);
	}

	private void DispatchCallbacks(TimedEvent scheduledEvent) {
		if(_currentEvent != null || scheduledEvent != null) {
			RunWhenGameLoaded(() =>
			{
				if(_currentEvent != null) {
					// Dispatch order matters: expired or not yet begun wins, then unstarted, then
					// ongoing.
					if(_currentEvent.expired || _currentEvent.timeToActivate.TotalSeconds > 0)
						DispatchEventExpired(_currentEvent);
					else if(!_currentEvent.started)
						DispatchBeginActivation(_currentEvent);
					else if(_currentEvent.isOngoing)
						DispatchEventActive(_currentEvent);
				}

				if (scheduledEvent != null)
				{
					Events.Trigger(GameEvent.Type.EVENT_SCHEDULED, scheduledEvent);
					Invoke(Refresh, (float) scheduledEvent.timeToActivate.TotalSeconds + 1f);
				}
			});
		}
		// Runs right away, outside RunWhenGameLoaded, so initialization does not wait for the game
		// to load.
		DispatchInitializedCallback();
	}

	protected virtual void BeginActivation(TimedEvent ev) {
		StartEvent(ev);
	}

	public void StartEvent(TimedEvent ev) {
		ev.started = true;
		DispatchEventStarted(ev);
		// Example: 30 minutes left schedules Refresh 30 minutes and one second later, after the
		// end, so the next pass sees the event as expired.
		Invoke(Refresh, (float) ev.timeLeft.TotalSeconds + 1f);
		Events.Trigger(GameEvent.Type.EVENT_STARTED, ev);
	}

	private void DispatchBeginActivation(TimedEvent ev) {
		BeginActivation(ev);
		if (onBeginEventActivation != null) onBeginEventActivation(ev);
	}

	private void DispatchEventStarted(TimedEvent ev) {
		OnEventStarted(ev);
		if (onEventStarted != null) onEventStarted(ev);
	}

	private void DispatchEventActive(TimedEvent ev) {
		OnEventStillActive(ev);
		if (onEventActive != null) onEventActive(ev);

		Invoke(Refresh, (float) ev.timeLeft.TotalSeconds + 1f);
	}

	private void DispatchEventExpired(TimedEvent ev) {
		OnEventExpired(ev);
		if (onEventExpired != null) onEventExpired(ev);
	}

	protected void OnPanelNotificationClosed(Panel panel) {
	}

	private void DispatchInitializedCallback() {
		_initialized = true;
		if (_initializerCallback != null) {
			_initializerCallback();
			_initializerCallback = null;
		}
	}

	protected virtual void OnEventStillActive(TimedEvent ev) {
	}

	protected virtual void OnEventExpired(TimedEvent ev) {
	}

	public virtual void WriteState(ES2Writer writer) {
		writer.Write(_currentEvent != null);
		if(_currentEvent != null) {
			writer.Write(_currentEvent.GetType().Name);
			_currentEvent.WriteState(writer);
		}
	}

	public virtual void ReadState(StateReader reader) {
		bool hasEvent = reader.Read<bool>();
		if(hasEvent) {
			Type t = Type.GetType(reader.Read<string>());
			TimedEvent timedEvent = Deserialize(reader, t);
			// A saved event replaces the current one only when none is set or the two match;
			// otherwise the current event stays.
			if (_currentEvent == null || _currentEvent.Matches(timedEvent))
				_currentEvent = timedEvent;
		}
	}
}
