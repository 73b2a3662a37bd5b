/*
 * Fetches the current global event from the backend and builds a competition or a bonus from it.
 * It hands each lifecycle stage to a strategy object chosen by the event type. Each start,
 * still-active or expiry callback finishes the previous strategy and creates a new one before
 * forwarding, and expiry also reports to the shared metrics. It also computes when the next event
 * begins from weekday parameters and restores metrics embedded in older saves.
 */
using System;

public class GlobalEventController : TimedEventController, BackendObserver {

    private EventControllerStrategy _strategy;
    protected GlobalEventMetrics _metrics;

    protected override void Awake() {
        base.Awake();
        _checkForUpdatesOnActiveEvent = true;
        _metrics = GlobalEventMetrics.instance;
    }

    public override void Initialize(Action callback) {
        // With the board locked no fetch happens, yet the callback still runs so callers can
        // continue.
        if (!GameController.eventsBoard.IsUnlocked()) {
            if (Utils.DEBUG_MODE) {
                UnityEngine.Debug.Log("Skip global event fetch");
            }
            callback();
        } else {
            if (Utils.DEBUG_MODE) {
                UnityEngine.Debug.Log("Fetching global event");
            }
            base.Initialize(callback);
        }
    }

    protected override void FindNextEvent(Action<TimedEvent> callback) {
		Backend.instance.GetCurrentEvent((GlobalEventInfo data) => {
            // Event info that carries goals becomes a competition; anything else becomes a global
            // bonus.
            if (data.goals != null) {
                callback(new Competition(data));
            } else {
                callback(new GlobalBonus(data));
            }
        });
	}

    private EventControllerStrategy PrepareControllerStrategy(TimedEvent e) {
        if (_strategy != null) {
            // Dettach previous one
            _strategy.OnFinish();
        }
        return CreateControllerStrategy(e);
    }

    protected virtual EventControllerStrategy CreateControllerStrategy(TimedEvent e) {
        if (e is Competition) {
            return new GlobalEventStrategy();
        } else {
            return new GlobalBonusStrategy();
        }
    }

    public virtual EventsBoard GetEventsBoard() {
        return GameController.eventsBoard;
    }

    protected override void OnEventStarted (TimedEvent ev) {
        _strategy = PrepareControllerStrategy(ev);
        _strategy.OnEventStarted(ev);
        OnPanelNotificationClosed(null); //Because notification panel for active events has nothing to show
    }

    protected override void OnEventStillActive (TimedEvent ev) {
        _strategy = PrepareControllerStrategy(ev);
        _strategy.OnEventStillActive(ev);
    }

    protected override void OnEventExpired (TimedEvent ev) {
        _strategy = PrepareControllerStrategy(ev);
        _strategy.OnEventExpired(ev);
        // Metrics ignore non-competition events and event ids they have already recorded.
        _metrics.OnEventFinished(ev);
    }

    protected override TimedEvent Deserialize(StateReader reader, Type type) {
        // Any saved type other than Competition is read as GlobalBonus.
        if (type.Equals(typeof(Competition))) {
            return new Competition(reader);
        }
        return new GlobalBonus(reader);
    }

    public void OnBackendAvailable () {
        if (_strategy != null) _strategy.OnBackendAvailable();
    }

    public void OnBackendUnreachable () {
        if (_strategy != null) _strategy.OnBackendUnreachable();
    }

    public void GetSpriteForEvent(TimedEvent ev, Action<UnityEngine.Sprite> callback) {
        // Only four actions have icons; for any other action the callback is never invoked.
        switch ((ev as GlobalEventBase).action) {
            case GameEvent.Type.TRUCK_ORDER_COMPLETED:
                UIController.GetSprite("truck_icon", callback);
                break;
            case GameEvent.Type.TRAIN_CARGO_COMPLETED:
                UIController.GetSprite("train__icon", callback);
                break;
            case GameEvent.Type.TRACTOR_ORDER_COMPLETED:
                UIController.GetSprite("tractor_icon", callback);
                break;
            case GameEvent.Type.FISH_CAUGHT:
                UIController.GetSprite("boat_icon", callback);
                break;
        }
    }

    public override void ReadState(StateReader reader) {
        base.ReadState(reader);
        // Saves that pass CanRead(1021) but have a version below 1252 carry the metrics inside
        // this controller's state, read right after the base state.
        if (reader.CanRead(1021) && reader.version < 1252) {
            _metrics.ReadState(reader);
        }
    }

    protected DateTime GetNextEventDate(DayOfWeek eventDay) {
        DateTime ret = Utils.GetDateTimeForNext(eventDay);
        if (currentEvent != null) {
            // The date keeps the next matching weekday but takes the current event's start hour
            // and minute, with seconds zeroed. If that moment has already passed it moves a week
            // later, so a computed Monday 10:00 seen at Monday 11:00 becomes the following Monday.
            ret = new DateTime(ret.Year, ret.Month, ret.Day, currentEvent.startTime.Hour, currentEvent.startTime.Minute, 0);
        }
        DateTime currentTime = Utils.CurrentTime();
        if (currentTime > ret) ret = ret.AddDays(7);
        return ret;
    }

    public virtual DateTime nextEventStartTime {
        get {
            DayOfWeek globalBonusDay = (DayOfWeek) Params.GetGeneralGameParam<int>("GLOBAL_BONUS_START_DAY");
            DayOfWeek competitionDay = (DayOfWeek) Params.GetGeneralGameParam<int>("COMPETITION_START_DAY");
            DateTime globalBonusDate = GetNextEventDate(globalBonusDay);
            DateTime competitionDate = GetNextEventDate(competitionDay);
            // Whichever of the bonus and competition start dates comes first is reported.
            return (competitionDate < globalBonusDate) ? competitionDate : globalBonusDate;
        }
    }

    public TimeSpan timeToNextEvent {
        get {
            DateTime now = Utils.CurrentTime();
            DateTime next = nextEventStartTime;

            // Clamped to zero once the start time has passed.
            if (now < next) {
                return next - now;
            } else {
                return TimeSpan.Zero;
            }
        }
    }

}
