/*
 * Schedules weekly promo guy events: decorations promos from Monday to Thursday and chest promos
 * on Friday and Saturday, each starting at EVENT_START_HOUR. FindNextEvent builds candidate events
 * from the "PromoGuy" parameter sheet only when the stand is unlocked and more than the configured
 * delay has passed since the last event ended. The overridden _lastEventEndTime also counts the
 * end of the last offer, including one ended by a purchase. The base class hooks keep
 * _promoGuyEvent current. Refresh runs after post-load for the local player and on each farm
 * level-up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PromoGuyEventController : TimedEventController, SerializableObject {

	public static readonly DayOfWeek PROMO_DECOR_DAY_START = DayOfWeek.Monday;
	public static readonly DayOfWeek PROMO_CHESTS_DAY_START = DayOfWeek.Friday;
	public static readonly int EVENT_START_HOUR = 18; // 6PM

	private PromoGuyEvent _promoGuyEvent;
	private int _offerDelay;
	private DateTime _lastOfferDate = DateTime.MinValue;
	private string _lastDecorationsPromo = string.Empty;

	protected override void Awake() {
		GameSerializer.RegisterController(this, false);
		base.Awake();
	}

	protected override int GetCacheTime() {
		return 0;
	}

	protected override void InitRemoteProperties() {
		base.InitRemoteProperties();
		// The delay is measured in hours and compared against the time since _lastEventEndTime in
		// FindNextEvent.
		_offerDelay = GameController.parameters.GetParam<int>("General", "SPECIAL_OFFER_DELAY_IN_HOURS", Params.VALUE);
	}

	protected override void OnGameLoaded() {
		base.OnGameLoaded();
		Events.Register(OnNewLevel, GameEvent.Type.FARM_LEVEL);
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		Events.Unregister(OnNewLevel, GameEvent.Type.FARM_LEVEL);
	}

	protected override void OnGamePostLoad() {
		base.OnGamePostLoad();
		// The refresh only happens for the local player, not when another player's farm is loaded.
		if (GameController.playerManager.IsCurrentPlayerMe()) {
			Refresh();
		}
	}

	private void OnNewLevel(GameEvent ev) {
		Refresh();
	}

	protected override void FindNextEvent(Action<TimedEvent> callback) {
		if (GameController.promoGuyStand.IsUnlocked()) {
			// Only create a new Event when the offer delay has passed
			if (Utils.CurrentTime().Subtract(_lastEventEndTime).TotalHours > _offerDelay ) {
				// Example: with a delay of 24, an event that ended 30 hours ago lets these day
				// checks run.
				bool decorationsPromoTime = IsDecorationsPromoTime();
				bool chestPromoTime = IsChestsPromoTime();
				
				if (decorationsPromoTime || chestPromoTime) {
					var sheet = GameController.parameters.GetSheet("PromoGuy");
					var list = new List<PromoGuyEvent>();
					foreach (object o in sheet.Values) {
						var data = (Dictionary<string, object>) o;
						list.Add(new PromoGuyEvent(data));
					}
					// At chest time the first non-decoration row is used. Otherwise a random
					// decoration row is picked whose id differs from _lastDecorationsPromo. First
					// throws if the sheet has no chest row.
					if (chestPromoTime) {
						_promoGuyEvent = list.Where(pge => !pge.IsDecorationsPromo()).First();
					} else {
						_promoGuyEvent = Utils.Random(list.Where(pge => pge.IsDecorationsPromo() && pge.id != _lastDecorationsPromo).ToList());
					}
				}
			}
		}
		// The callback always runs. When no new event was chosen it receives the previous
		// _promoGuyEvent, which may be null.
		callback(_promoGuyEvent);
	}

	private bool IsDecorationsPromoTime() {
		var currentDate = Utils.CurrentTime();
		int currentWeek = System.Globalization.CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(currentDate, System.Globalization.CalendarWeekRule.FirstFullWeek, DayOfWeek.Monday);
		int lastWeek = System.Globalization.CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(_lastEventEndTime, System.Globalization.CalendarWeekRule.FirstFullWeek, DayOfWeek.Monday);
		// DayOfWeek counts Sunday as 0, so this covers Monday to Thursday only. Weeks use
		// FirstFullWeek with Monday as the first day. Example: on a Wednesday, with the last end
		// on the previous Friday, the week numbers differ and the result is true.
		return currentDate.DayOfWeek >= PROMO_DECOR_DAY_START && currentDate.DayOfWeek < PROMO_CHESTS_DAY_START
		       && currentWeek != lastWeek;
	}

	private bool IsChestsPromoTime() {
		var currentDate = Utils.CurrentTime();
		// Covers Friday and Saturday. The last end day must fall between Sunday and Thursday, so
		// an event that ended on a Friday or Saturday blocks another chest promo that weekend.
		return currentDate.DayOfWeek >= PROMO_CHESTS_DAY_START && currentDate.DayOfWeek <= DayOfWeek.Saturday
		       && _lastEventEndTime.DayOfWeek < PROMO_CHESTS_DAY_START; 
	}

	public DateTime GetNextEventDate() {
		var currentDate = Utils.CurrentTime();
		// [MON, FRI) => Chest event, dates: Friday & Sunday
		// [FRI, MON) => Decoration event, dates: Monday & Thursday
		DateTime nextEvent;
		if (currentDate.DayOfWeek >= DayOfWeek.Monday && currentDate.DayOfWeek < DayOfWeek.Friday) {
			nextEvent = Utils.GetDateTimeForNext(DayOfWeek.Friday);
		} else {
			nextEvent = Utils.GetDateTimeForNext(DayOfWeek.Monday);
		}
		// The next start day is moved to EVENT_START_HOUR:00:00.
		nextEvent = new DateTime(nextEvent.Year, nextEvent.Month, nextEvent.Day, EVENT_START_HOUR, 0, 0);
		return nextEvent;
	}

	public TimeSpan GetTimeToNextEvent() {
		if (_promoGuyEvent != null && !_promoGuyEvent.expired && !_promoGuyEvent.started) {
			// There's an event scheduled for later today
			return _promoGuyEvent.timeToStart;
		}
		return GetNextEventDate()-Utils.CurrentTime();
	}

	public PromoGuyEvent activePromo {
		// Null when there is no event or the event is not ongoing.
		get { return _promoGuyEvent != null && _promoGuyEvent.isOngoing ? _promoGuyEvent : null; }
	}

	protected override DateTime _lastEventEndTime {
		get {
			DateTime lastTime = base._lastEventEndTime;
			// The later of the base end time and _lastOfferDate is used, so ending an offer early
			// by buying restarts both the delay and the week checks.
			return lastTime > _lastOfferDate ? lastTime : _lastOfferDate;
		}
	}

	/// <summary>
	/// Nothing happens on activation here; the stand reacts through the controller's events.
	/// </summary>
	protected override void BeginActivation(TimedEvent ev) {}

	protected override void OnEventStarted(TimedEvent ev) {
		_promoGuyEvent = (PromoGuyEvent) ev;
	}

	protected override void OnEventStillActive(TimedEvent ev) {
		_promoGuyEvent = (PromoGuyEvent) ev;
	}

	protected override void OnEventExpired(TimedEvent ev) {
		EndSale(ev as PromoGuyEvent);
	}

	/// <summary>
	/// Records the promo's end date. The finish event carries the _promoGuyEvent field, not the
	/// promo argument.
	/// </summary>
	private void EndSale(PromoGuyEvent promo) {
		if (promo != null) {
			_lastOfferDate = promo.endDate;
			Events.Trigger(GameEvent.Type.PROMO_GUY_EVENT_FINISHED, _promoGuyEvent);
		}
	}

	public void OnItemBought() {
		// A purchase ends the ongoing promo now, records that moment as the last offer date and
		// refreshes the schedule.
		if (_promoGuyEvent != null && _promoGuyEvent.isOngoing) {
			_promoGuyEvent.End();
			_lastOfferDate = _promoGuyEvent.endDate;
			Refresh();
		}
	}

	protected override TimedEvent Deserialize(StateReader reader, Type type) {
		return new PromoGuyEvent(reader);
	}

	public override void WriteState(ES2Writer writer) {
		base.WriteState(writer);
		writer.Write(_lastDecorationsPromo);
		writer.Write(_lastOfferDate.Ticks);
	}

	public override void ReadState(StateReader reader) {
		// Fields are read in WriteState order. The two fields after the base state are read
		// through ReadAfterVersion, with defaults of an empty id and DateTime.MinValue ticks.
		if (reader.CanRead(1015)) {
			base.ReadState(reader);
		}
		_lastDecorationsPromo = reader.ReadAfterVersion<string>(1015, string.Empty);
		_lastOfferDate = new DateTime(reader.ReadAfterVersion(1015, DateTime.MinValue.Ticks));
	}
}
