/*
 * Drives in-app purchase sales on top of TimedEventController: the base class schedules and tracks
 * the event, while this subclass fetches the next sale from the backend, shows the sale button and
 * panel, and saves the time of its last fetch after the base state. Everything is gated by
 * CanShowSales. While it is false, Initialize runs the caller's callback at once and the component
 * listens for FARM_LEVEL events, initializing itself and unregistering on the first level-up where
 * sales can be shown.
 */
using UnityEngine;
using System;
using SmartLocalization;
using UnityEngine.UI;

public class IAPSaleManager: TimedEventController, SerializableObject{
	
	/// <summary>
	/// Stamped each time the backend answers a sale request; saved as ticks in WriteState and
	/// restored in ReadState.
	/// </summary>
	DateTime _lastRefreshTime;

	protected override void Awake(){
		GameSerializer.RegisterController (this);
		base.Awake ();
	}

	protected override void OnGameLoaded(){
		base.OnGameLoaded ();
		if (!CanShowSales()) {
			Events.Register (OnNewLevel, GameEvent.Type.FARM_LEVEL);
		}
	}

	public override void Initialize(Action callback){
		if (!CanShowSales()) {
			callback ();
		} else {
			base.Initialize (callback);
		}
	}

	protected override int GetCacheTime(){
		// 60 * 60 * 24 = 86400 seconds, one day.
		return 60 * 60 * 24;
	}

	private void OnApplicationPause(bool pause){
		// Refreshes only when the app resumes, and only while the player is viewing their own
		// farm.
		if(!pause && CanShowSales() && GameController.playerManager.IsCurrentPlayerMe()){
			Refresh ();
		}
	}

	protected override void OnDestroy(){
		base.OnDestroy ();
		Events.Unregister (OnNewLevel, GameEvent.Type.FARM_LEVEL);
	}

	void OnNewLevel(GameEvent ev){
		if (CanShowSales ()) {
			Initialize (() => {
			});
			Events.Unregister (OnNewLevel, GameEvent.Type.FARM_LEVEL);
		}
	}

	public bool CanShowSales() {
		return false;
	}

	protected override void OnEventStillActive(TimedEvent ev){
		UIController.instance.ShowIAPSaleButton (!ev.shown);
	}

	protected override void OnEventStarted(TimedEvent ev){
		OnEventStillActive (ev);
		BeginSale (ev as IAPDiscount);
	}

	protected override void OnEventExpired(TimedEvent ev){
		
	}

	void BeginSale(IAPDiscount discount){
		Invoke (ShowPanel, Values.SHOW_PANEL_ON_START_DELAY);
	}

	void ShowPanel(){
		UIController.instance.ShowIapSalePanel (activeSale);
	}

	protected override void FindNextEvent(Action<TimedEvent> callback){
		Backend.instance.GetCurrentSale ((data) => {
			// The time is stamped before the callback runs, so it is recorded even if building or
			// handling the IAPSale fails.
			_lastRefreshTime = Utils.CurrentTime();
			callback(new IAPSale(data));
		});
	}

	protected override void OnResetState(){
		base.OnResetState ();
		UIController.instance.HideIAPSaleButton ();
	}

	public override void WriteState(ES2Writer writer){
		base.WriteState (writer);
		writer.Write (_lastRefreshTime.Ticks);
	}

	public override void ReadState(StateReader reader){
		base.ReadState (reader);
		_lastRefreshTime = new DateTime (reader.Read<long> ());
	}

	protected override TimedEvent Deserialize(StateReader reader, Type type){
		return new IAPSale (reader);
	}

	public bool IsOnSale(string iapId) {
		return isSaleActive && activeSale.IsOnSale(iapId);
	}


	#region public properties
	public bool isSaleActive {
		get {
			// A sale counts as active only once the current event has started, so activeSale and
			// IsOnSale give null and false for a sale that is scheduled but not yet running.
			return isEventActive && currentEvent.started;
		}
	}

	public IAPSale activeSale {
		get {
			return !isSaleActive ? null : currentEvent as IAPSale;
		}
	}
	#endregion
}
