/*
 * Runs the daily duty cycle: a daylight window opens, duties with matching rewards are generated,
 * game events are routed to those duties while the window lasts, and the window's end scores the
 * day. RefreshDaylightStatus is the entry point, called after load or once the farm reaches
 * MIN_LEVEL, and it reschedules itself through Invoke at each window boundary. OnDaylightStart
 * generates duties; OnDaylightActive subscribes to their events and schedules OnDaylightEnd, which
 * unsubscribes and records the result. Day numbers wrap over CYCLE_LENGTH completion-flag slots,
 * and the whole state, window times included as ticks, is saved and restored in a fixed order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/*
 * Controller for daily duties.
 */
public class DutyController : LazyMonoBehaviour, SerializableObject {

	public const int MIN_LEVEL = 5;

    /// <summary>
    /// Hour from which a new window may open; windows are also pulled back so they end before this
    /// hour.
    /// </summary>
    public const int DAYLIGHT_START = 6;
    public const int DAYLIGHT_DURATION = 12;
    /// <summary>
    /// Hours of play used to size duty targets, converted to seconds when generating.
    /// </summary>
    public const int DAYLIGHT_TASKS_TIME = 8;
    /// <summary>
    /// Upper limit for a window stretched by ExtendDaytime, one hour per call.
    /// </summary>
    public const int MAX_DAYLIGHT_DURATION = 16;
    /// <summary>
    /// Length of the reward rotation and of the completion-flag array; day numbers wrap modulo
    /// this.
    /// </summary>
    public const int CYCLE_LENGTH = 5;

    private DateTime _daylightStartTime;
	private DateTime _daylightEndTime;
    private int _gameDayNumber;

    /// <summary>
    /// Handlers start as empty delegates so raising the events needs no null check.
    /// </summary>
    private Action _onDaylightStarted = delegate { };
	public event Action onDaylightStarted {
		add {
			_onDaylightStarted += value;
		}
		remove {
			_onDaylightStarted -= value;
		}
	}

	private Action _onDaylightEnd = delegate { };
	public event Action onDaylightEnd {
		add {
			_onDaylightEnd += value;
		}
		remove {
			_onDaylightEnd -= value;
		}
	}

	private Action<Duty> _onDutyUpdated = delegate { };
	public event Action<Duty> onDutyUpdated {
		add {
			_onDutyUpdated += value;
		}
		remove {
			_onDutyUpdated -= value;
		}
	}

	private Action _onRewardCollected = delegate { };
	public event Action onRewardCollected {
		add {
			_onRewardCollected += value;
		}
		remove {
			_onRewardCollected -= value;
		}
	}

    protected override void Awake() {
        GameSerializer.RegisterController(this, true);
        base.Awake();
    }

	protected override void OnGameLoaded() {
        base.OnGameLoaded();

		// When the current player is not this one, no daylight window is scheduled.
		if(GameController.playerManager.IsCurrentPlayerMe())
		{
			if (DutiesUnlocked()) {
				RefreshDaylightStatus();
			} else {
				// Below MIN_LEVEL the clock waits for level-ups; OnNewLevel starts it and
				// unregisters itself once duties unlock.
				Events.Register(OnNewLevel, GameEvent.Type.FARM_LEVEL);
			}
		}
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        Events.Unregister(OnNewLevel, GameEvent.Type.FARM_LEVEL);
    }

    private void OnNewLevel(GameEvent ev) {
        if (DutiesUnlocked()) {
            RefreshDaylightStatus();
            Events.Unregister(OnNewLevel, GameEvent.Type.FARM_LEVEL);
        }
    }

	private List<Duty> 				_duties = new List<Duty>();
	private DutyGenerator		 	_generator = new DutyGenerator();

	private List<Reward>			_rewards = new List<Reward>();
	private bool[] 					_completionFlags = new bool[CYCLE_LENGTH];
	private string 					_rating = string.Empty;

	public bool DutiesUnlocked() {
		return GameController.farmLevel >= MIN_LEVEL;
	}

	/*
	 * Call after loading game state, when FarmLevel is known.
	 */
	public void 		RefreshDaylightStatus() {
		// MinValue means no window has ever started, so one opens immediately.
		if (_daylightStartTime == DateTime.MinValue) {
			OnDaylightStart();
			Invoke(RefreshDaylightStatus, (float) GetTimeToDaylightEnd().TotalSeconds);
		} else {
			DateTime todayTime = Utils.CurrentTime();
			TimeSpan timeToEnd = GetTimeToDaylightEnd();
			if(timeToEnd.TotalSeconds == 0) {//time to end is over, it should start
                DateTime today = todayTime.Date;
                // If the finished window began and ended on today's date, today's start hour is
                // used up and the next start is tomorrow: a 06:00–18:00 window checked at 20:00
                // waits until 06:00 tomorrow, while a window that ended at 05:00 after midnight
                // allows 06:00 today.
                if (_daylightEndTime.Day == _daylightStartTime.Day && _daylightEndTime.Date == todayTime.Date) {
                    today = todayTime.Date.AddDays(1);
                }
				DateTime nextDaylightStartTime = new DateTime(today.Year, today.Month, today.Day, DAYLIGHT_START, 0, 0);
			
				// Past the start hour a new window opens now; otherwise the refresh sleeps until
				// the start hour.
				if(todayTime >= nextDaylightStartTime) {
					OnDaylightStart();
					Invoke(RefreshDaylightStatus, (float) GetTimeToDaylightEnd().TotalSeconds);
				} else {
					Invoke(RefreshDaylightStatus, (float) (nextDaylightStartTime - todayTime).TotalSeconds);
				}
			} else {
				// The window is still running, for example after a reload, so its end is
				// rescheduled and its duties resubscribed.
				Invoke(RefreshDaylightStatus, (float) timeToEnd.TotalSeconds);
				OnDaylightActive();
			}
		}
	}

	private void OnDaylightStart() {
		_daylightStartTime = Utils.CurrentTime();
		_daylightEndTime = _daylightStartTime.AddHours(DAYLIGHT_DURATION);

        // A window must end before DAYLIGHT_START. If it crosses midnight and ends at or after
        // that hour, or starts before it, the end moves into hour 5 and the start 12 hours
        // earlier: a 20:30 start ends 08:30, moved by 6-8-1 = -3 hours to 05:30, start 17:30; a
        // 03:00 start ends 15:00, moved by -10 hours to 05:00, start 17:00 the previous day.
        bool crossesDayWithoutSpace = (_daylightEndTime.Day != _daylightStartTime.Day && _daylightEndTime.Hour >= DAYLIGHT_START);
        bool beforeStartingTime = _daylightStartTime.Hour < DAYLIGHT_START;
        if (crossesDayWithoutSpace || beforeStartingTime) {//start must be in the first cycle hour
            _daylightEndTime = _daylightEndTime.AddHours(DAYLIGHT_START - _daylightEndTime.Hour - 1);
            _daylightStartTime = _daylightEndTime.AddHours(-DAYLIGHT_DURATION);
        }

        // A fixed starter set is used only for the very first duties at exactly MIN_LEVEL;
        // otherwise 3 regular and 2 special duties are sized for DAYLIGHT_TASKS_TIME hours.
        if (_duties.Count == 0 && GameController.farmLevel == MIN_LEVEL) {
            _duties = _generator.GenerateFirstDuties();
            _rewards = _generator.GenerateFirstRewards();
        } else {
            _duties = _generator.Generate(3, 2, DAYLIGHT_TASKS_TIME * 3600);
            // Reward day in 1..CYCLE_LENGTH from the count before the increment: day number 7
            // gives (6 % 5) + 1 = 2; day number 0 gives (-1 % 5) + 1 = 0, as the C# remainder
            // keeps the sign.
            int gameDay = (gameDayNumber - 1) % CYCLE_LENGTH + 1;
            _rewards = _generator.GenerateRewards(_duties, gameDay);
        }
        _gameDayNumber++;

		_onDaylightStarted();

		OnDaylightActive();
	}

	private void OnDaylightActive() {
        foreach (Duty d in _duties) {
            // Each action is removed before being added, so calling this again after a reload or
            // an extension starts from a cleared registration.
            Events.Unregister(HandleEvent, d.action);
            Events.Register(HandleEvent, d.action);
        }
		Invoke(OnDaylightEnd, (float) GetTimeToDaylightEnd().TotalSeconds);
	}

	private void OnDaylightEnd() {
        foreach (Duty d in _duties) {
			Events.Unregister(HandleEvent, d.action);
		}
		// A fully completed day was already scored through OnDutyUpdated, so only an unfinished
		// day is scored here, as a failure.
		if (!DutiesCompleted()) {
			OnEndDuties(false);
		}
		_onDaylightEnd();
	}

	private void HandleEvent(GameEvent ev) {
		// Every duty accepting the event raises its own update, so one event can advance several
		// duties.
		foreach(Duty duty in _duties) {
			if(duty.HandleEvent(ev)) {
				OnDutyUpdated(duty);
			}
		}
		
	}

	private void OnDutyUpdated(Duty duty) {
		_onDutyUpdated(duty);
		// Completion of the last open duty scores the day as a success.
		if (GetCompletedCount() == _duties.Count) {
			OnEndDuties(true);
		}
	}

	public bool CompleteNextDuty() {
		// Completes the first unfinished duty through the same update path as event progress;
		// returns false when all are done.
		Duty duty = _duties.Find(d => !d.IsCompleted());

		if(duty != null) {
			duty.Complete();
			OnDutyUpdated(duty);
			return true;
		}

		return false;
	}

	public void SkipDay()
	{
		// Closes the current window and opens a new one at once, whatever the clock says.
		OnDaylightEnd();
		OnDaylightStart();
	}

	private void OnEndDuties(bool completed)
	{
		_rating = _generator.CalculateRating(_duties);
		// The slot uses the count after OnDaylightStart's increment: the first day is 1, slot 0;
		// day 6 reuses slot 0 and overwrites day 1's flag.
		int	gameDay = (gameDayNumber - 1) % CYCLE_LENGTH;
		_completionFlags[gameDay] = completed;
	}

	public bool CollectReward(int index)
    {
		// A reward can be collected once, after which it is inactive; an index out of range
		// throws.
		if (_rewards[index].active)
        {
			_rewards[index].Collect();
			_rewards[index].SetActive(false);
            _onRewardCollected();
            return true;
        }
        return false;
	}

    public bool HasReward() {
        // One reward unlocks per completed duty, inactive rewards counting as collected: 3
        // completed and 2 collected gives true.
        return GetCompletedCount() > _rewards.Count(r => !r.active);
    }

    public int GetCompletedCount() {
		return _duties.Count(d => d.IsCompleted());
	}

	public bool DutiesCompleted() {
		return GetCompletedCount() == _duties.Count;
	}

	public bool DutiesCompletedOnDay(int day)
	{
		int	index = (day - 1) % CYCLE_LENGTH;
		// Day 0 maps to index -1 and reports false.
		return index >= 0 && _completionFlags[index];
	}

	public 	List<Duty>	todaysDuties
	{
		get
		{
			return _duties;
		}
	}

	public 	List<Reward>	rewards
	{
		get
		{
			// A copy, so callers cannot add to or reorder the controller's own list.
			return new List<Reward>(_rewards);
		}
	}

    public 	DateTime	daylightStartDate
    {
        get
        {
            return _daylightStartTime;
        }
    }

	public 	DateTime	daylightEndDate
	{
		get
		{
			return _daylightEndTime;
		}
	}

	public 	TimeSpan	daylightDuration
	{
		get
		{
			return _daylightEndTime - _daylightStartTime;
		}
	}

	public 	string		rating
	{
		get
		{
			return _rating;
		}
	}

	public TimeSpan GetTimeToDaylightEnd() {
		DateTime now = Utils.CurrentTime();
		if(now >= _daylightEndTime) {
			return TimeSpan.Zero;
		} else {
			return _daylightEndTime - now;
		}
	}

	public bool IsDaylightActive() {
		return GetTimeToDaylightEnd().TotalSeconds > 0;
	}

	public float GetDaytimeProgress() {
		// 0 at the window's start, 1 once it has ended: 3 of 12 hours left gives 0.75.
		return 1 - (float) (GetTimeToDaylightEnd().TotalSeconds / daylightDuration.TotalSeconds);
	}

	public bool CanExtendDaytime() {
		// Needs an active unfinished window under 16 hours that stays within one date or ends
		// early enough for one more hour to stay before DAYLIGHT_START: an end at 04:00 allows it,
		// 05:00 does not.
		return AreDutiesActive() && daylightDuration.TotalHours < MAX_DAYLIGHT_DURATION && (_daylightStartTime.Date == _daylightEndTime.Date || _daylightEndTime.Hour + 1 < DAYLIGHT_START);
	}

	public int GetDaytimeExtendPrice() {
		if (CanExtendDaytime()) {
			// The price grows with each hour added: a 12-hour window costs 5 - (16 - 12) = 1, a
			// 15-hour window costs 4.
			return CYCLE_LENGTH - (MAX_DAYLIGHT_DURATION - (int) daylightDuration.TotalHours);
		}
		return 0;
	}

	public bool ExtendDaytime() {
		if (CanExtendDaytime()) {
			_daylightEndTime = _daylightEndTime.AddHours(1);
			// Scheduling the same calls again through Invoke replaces the earlier ones, so they
			// follow the new end time.
			RefreshDaylightStatus();
			return true;
		}
		return false;
	}
    
    public 	void		WriteState(ES2Writer writer)
	{
		// ReadState reads these fields back in exactly this order.
		writer.Write(_duties.Count);
		foreach(Duty duty in _duties)
		{
			duty.WriteState(writer);
		}
		writer.Write(_rewards);
        writer.Write(_rating);
		writer.Write(_daylightStartTime.Ticks);
		writer.Write(_daylightEndTime.Ticks);
		writer.Write(_completionFlags);
        writer.Write(_gameDayNumber);
	}

	public 	void		ReadState(StateReader reader)
	{
		_duties.Clear();
		int	count = reader.Read<int>();
		for (int i = 0; i < count; ++i)
			_duties.Add(new Duty(reader));

		_rewards = reader.reader.ReadList<Reward>();
        _rating = reader.Read<string>();
        _daylightStartTime = new DateTime(reader.Read<long>());
		_daylightEndTime = new DateTime(reader.Read<long>());
        _completionFlags = reader.reader.ReadArray<bool>();
        _gameDayNumber = reader.Read<int>();

        // After loading, an ongoing window resumes; for a finished one the end handler
        // unsubscribes and scores it, and RefreshDaylightStatus decides when the next window
        // opens.
        if (IsDaylightActive()) {
            OnDaylightActive();
        } else {
            OnDaylightEnd();
        }

	}

	public int gameDayNumber {
		get {
			return _gameDayNumber;
		}
	}

    public bool AreDutiesActive() {
        return IsDaylightActive() && !DutiesCompleted();
    }
}
