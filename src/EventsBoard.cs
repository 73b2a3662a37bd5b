/*
 * Drives the map building that fronts global events. It listens to the event controller's start,
 * active and expiry notifications, toggles the poster and town decorations, raises notifications,
 * and opens or refreshes the events panel. It also ties the controller's backend callbacks to
 * backend availability: it registers them when the backend is reachable and removes them when it
 * is not or when state resets. Awake must run before any of this, because it subscribes the
 * handlers and finds the poster child.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EventsBoard : NetworkComponent {

    private GameObject _competitionPoster;
    private GlobalEventController _eventController;

    protected override void Awake() {
        GameSerializer.RegisterController(this);
        base.Awake();

        _eventController = GetComponent<GlobalEventController>();
        _eventController.onEventActive += OnEventStatusChanged;
        _eventController.onEventStarted += OnEventStarted;
        _eventController.onEventExpired += OnEventFinished;

        _competitionPoster = transform.Find("Poster").gameObject;
    }

    public override void OnBackendAvailable() {
        base.OnBackendAvailable();
        // An already initialized controller is only registered; otherwise initialization, and
        // registration after it completes, happens only when the current player is the local one.
        if (_eventController.isInitialized) {
            BackendManager.instance.RegisterCallbacks(_eventController, true);
        } else if (GameController.playerManager.IsCurrentPlayerMe()) {
            _eventController.Initialize(() => {
                BackendManager.instance.RegisterCallbacks(_eventController, true);
            });
        }
    }

    public override void OnBackendUnreachable() {
        base.OnBackendUnreachable();
        BackendManager.instance.UnregisterCallbacks(_eventController);
    }

    protected override void OnResetState() {
        base.OnResetState();
        BackendManager.instance.UnregisterCallbacks(_eventController);
    }

    protected override void OnGamePostLoad () {
	    base.OnGamePostLoad();
	    if (_eventController.currentEvent == null) {
	        SetVisualsEnabled(false);
	    }
	}
	
	public override bool OnClick(PointerEventData eventData) {
        // The panel opens only when the base click handling did not take the click, and the click
        // is always reported as handled.
        if (!base.OnClick(eventData)) {
            ShowPanel();
        }
		return true;
	}

    public void ShowPanel() {
        RemoveNotification();

        // Tab 0 is requested while the current event has not been shown yet; otherwise -1 is
        // passed.
        int tab = -1;
        if (_eventController.currentEvent != null && !_eventController.currentEvent.shown) {
            tab = 0;
        }

        UIController.instance.ShowEventsPanel(_eventController, tab);
    }

    private void OnEventStarted(TimedEvent ev) {
        Notify();
        OnEventStatusChanged(ev);
        RunWhen(() => UIController.instance.ShowGlobalEventStartedPanel(_eventController), () => LazyMonoBehaviour.isGameLoaded);
    }

    private void OnEventFinished(TimedEvent ev) {
        // Notifies only for a competition whose id differs from the last one the metrics recorded
        // for its type.
        bool openMetricPanels = ev is Competition && ev.eventId != GlobalEventMetrics.instance.GetLastEventId(ev.GetType());
        if (openMetricPanels) Notify();
        OnEventStatusChanged(ev);
    }

    private void OnEventStatusChanged(TimedEvent ev) {
        SetVisualsEnabled(ev.isOngoing && ev.started);

        if (Panel.IsShowing<EventsPanel>() || Panel.IsShowing<GlobalBonusPanel>()) {
            // An open panel of the same event type is rebuilt for this event; a panel of any other
            // type is closed and the events panel reopened.
            if (ev.GetType().Equals(Panel.current.contextObject.GetType())) {
                Panel.current.Recreate(ev);
            } else {
                // if current page is not the same event type as active event, close the event panels
                Panel.current.Dismiss();
                ShowPanel();
            }
        }
    }

    private void SetVisualsEnabled(bool enabled) {
        _competitionPoster.SetActive(enabled);
        Town.SetEventDecorActive(enabled);
    }

    private void Notify() {
        ShowNotification();
        SoundManager.instance.PlayNotification();
    }

    public override float GetHeight() {
		Bounds bounds = GetBounds();
		Vector3 size = bounds.size;
		// Example: a bounds height of 4 with its bottom at 1 gives (4 + 1) * 0.7 = 3.5.
		return (size.y + bounds.min.y) * 0.7f;
	}

	public GlobalEventController eventController {
		get { return _eventController; }
	}

	public override bool IsMovable() {
		return false;
	}

	public override int GetFarmMinLevel() {
	    return Params.GetGeneralGameParam<int>("MIN_LEVEL_EVENTS_BOARD");
	}

    public bool hasGlobalBonus {
        get { return IsUnlocked() && _eventController.isEventActive && _eventController.currentEvent is GlobalBonus; }
    }

    public bool hasCompetition {
        get { return IsUnlocked() && _eventController.isEventActive && _eventController.currentEvent is Competition; }
    }

}
