/*
 * Schedules time-limited discount offers one after another on top of TimedEventController.
 * FindNextEvent picks the highest-level unpurchased Promotions offer for the current farm level
 * and delays its start by SPECIAL_OFFER_DELAY_IN_HOURS after the last offer ended. Level-ups and
 * purchases of the active offer trigger a new Refresh. Purchased offer IDs and the last offer end
 * date are saved after the base state, so a bought offer is not chosen again.
 */
using System;
using System.Linq;

public class TimeLimitedOffersManager : TimedEventController, SerializableObject{
	/// <summary>
	/// End date of the latest offer; _lastEventEndTime returns the later of this value and the base
	/// class's value.
	/// </summary>
	DateTime _lastOfferDate = DateTime.MinValue;
	int _offerDelay;

	System.Collections.Generic.HashSet<string> _purchasedOffers = new System.Collections.Generic.HashSet<string>();

	protected override void Awake(){
		GameSerializer.RegisterController (this);
		base.Awake ();
		Events.Register (OnNewLevel, GameEvent.Type.FARM_LEVEL);
		Events.Register (OnIAPPurchased, GameEvent.Type.IAP_PURCHASED);
	}

	protected override int GetCacheTime(){
		return 0;
	}

	protected override void InitRemoteProperties (){
		base.InitRemoteProperties ();
		_offerDelay =  GameController.parameters.GetParam<int> ("General", "SPECIAL_OFFER_DELAY_IN_HOURS", Params.VALUE);
	}

	protected override void OnDestroy(){
		base.OnDestroy ();
		Events.Unregister (OnNewLevel, GameEvent.Type.FARM_LEVEL);
		Events.Unregister (OnIAPPurchased, GameEvent.Type.IAP_PURCHASED);
	}

	void OnNewLevel(GameEvent ev){
		Refresh ();
	}

	protected override void OnEventStillActive(TimedEvent ev){
		UIController.instance.ShowTimeLimitedOfferButton (!ev.shown);
	}

	protected override void OnEventStarted(TimedEvent ev){
		OnEventStillActive (ev);
		BeginSale (ev as IAPDiscount);
	}

	protected override void OnEventExpired(TimedEvent ev){
		EndSale (ev as IAPDiscount);
	}

	void BeginSale(IAPDiscount discount){
		Invoke (()=>{
			ShowPanel(discount);
		}, Values.SHOW_PANEL_ON_START_DELAY);
	}

	void ShowPanel(IAPDiscount discount){
		UIController.instance.ShowTimeLimitedOfferPanel (discount, OnPanelNotificationClosed);
	}

	void EndSale(IAPDiscount discount){
		if (discount != null) {
			_lastOfferDate = discount.endDate;
		}
	}

	/// <summary>
	/// Only a purchase of the active offer's item counts. The offer is recorded, ended and its end
	/// date kept, then Refresh looks for the next offer.
	/// </summary>
	void OnIAPPurchased(GameEvent ev){
		var product = ev.GetObject<UnityEngine.Purchasing.Product> ();
		var currentOffer = activeDiscount;
		if (currentOffer != null && currentOffer.item.id.Equals(product.definition.id)) {
			_purchasedOffers.Add (currentOffer.id);
			currentOffer.End ();
			EndSale (currentOffer);
			Refresh ();
		}
	}

	protected override void FindNextEvent(Action<TimedEvent> callback){
		var playerLevel = GameController.farmLevel;
		var sheet = GameController.parameters.GetSheet ("Promotions");
		var discounts = new System.Collections.Generic.List<IAPDiscount>();
		foreach (var row in sheet.Values) {
			var rowDict = (System.Collections.Generic.Dictionary<string, object>) row;
			discounts.Add (new IAPDiscount(rowDict));
		}
		// Example: at farm level 12 with offers at minLevel 5, 10 and 15, the 15 offer is too
		// high, so 10 wins unless it was already purchased.
		var discount = discounts.Where (d => d.minLevel <= playerLevel && !_purchasedOffers.Contains(d.id)).MaxT (d => d.minLevel);
		if (discount != null) {
			// The start is the later of the last end plus the delay and the current time. With a
			// 24-hour delay and an offer that ended yesterday at noon, the next start is today at
			// noon, or now if that time has already passed.
			var nextStartTimeBasedOnLastOffer = _lastEventEndTime.AddHours (_offerDelay); 
			var now = Utils.CurrentTime ();
			if (nextStartTimeBasedOnLastOffer < now) {
				nextStartTimeBasedOnLastOffer = now;
			}
			discount.AdjustStartTime (nextStartTimeBasedOnLastOffer);
			discount.UpdateItems ();
		}
		callback (discount);
	}

	protected override void OnResetState(){
		base.OnResetState ();
		UIController.instance.HideTimeLimitedOfferButton ();
	}

	public override void WriteState(ES2Writer writer){
		base.WriteState (writer);
		writer.Write (_lastOfferDate.Ticks);
		// The count is written before the IDs so ReadState knows how many strings follow.
		writer.Write (_purchasedOffers.Count);
		foreach (var id in _purchasedOffers) {
			writer.Write (id);
		}
	}

	public override void ReadState(StateReader reader){
		base.ReadState (reader);
		// Saves older than version 107 lack these fields and read defaults instead: no last offer
		// date and an empty set. Saves older than version 1017 also drop any purchased IDs.
		_lastOfferDate = new DateTime(reader.ReadAfterVersion<long>(107, DateTime.MinValue.Ticks));
		_purchasedOffers.Clear ();
		var count = reader.ReadAfterVersion<int>(107, 0);
		for (var i = 0; i < count; i++) {
			_purchasedOffers.Add (reader.ReadAfterVersion<string>(107, null));
		}
		if (reader.version < 1017) {
			_purchasedOffers.Clear ();
		}
	}

	protected override TimedEvent Deserialize(StateReader reader, Type type){
		return new IAPDiscount (reader);
	}

	protected override DateTime _lastEventEndTime {
		get {
			var time = base._lastEventEndTime;
			if (time < _lastOfferDate) 
				time = _lastOfferDate;
			return time;
		}
	}

	#region public properties
	public bool isDiscountActive {
		get {
			return isEventActive && currentEvent.started;
		}
	}

	public IAPDiscount activeDiscount {
		get {
			return !isDiscountActive ? null : currentEvent as IAPDiscount;
		}
	}
	#endregion
}
