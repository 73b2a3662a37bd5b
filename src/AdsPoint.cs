/*
 * Keeps a cached list of roadside shop ads from other players and refreshes it on a fixed interval
 * through a swappable fetcher that defaults to the backend. RefreshIfNeeded fetches at once when
 * _nextUpdateTime has passed, or otherwise schedules FetchAds for the remaining time. OnAdsFetched
 * drops the player's own ad, stores a non-empty result, raises onNewAdsFetched, then sets the next
 * update time and schedules the next fetch. _pendingLoad is set while a backend request is
 * outstanding so that refreshes do not overlap. Saved state holds the next update time and the
 * shop list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AdsPoint : NetworkComponent, SerializableObject {
	private DateTime _nextUpdateTime;
	private int _refreshInterval;
	private Coroutine _pendingLoad;
	private List<RoadsideShopInfo> _currentShopList = new List<RoadsideShopInfo>();
	private Action<Action<List<RoadsideShopInfo>>> _adsFetcher;
	public event Action onNewAdsFetched;

	protected override void Awake() {
		_adsFetcher = FetchFromBackend;
		GameSerializer.RegisterController(this);
		_animator = GetComponentInChildren<Animator>();
		base.Awake();
	}

	protected override void InitRemoteProperties() {
		base.InitRemoteProperties();
		_refreshInterval = Params.GetGeneralGameParam<int>("ROADSIDE_SHOP_ADS_REFRESH_INTERVAL");
	}

	protected override void OnGameInitialized() {
		base.OnGameInitialized();
		_nextUpdateTime = Utils.CurrentTimeUtc();
	}

	protected override void OnObjectUnlocked(bool duringGameplay) {
		base.OnObjectUnlocked(duringGameplay);
		if (duringGameplay) {
			RefreshIfNeeded();
		}
	}

	public override bool IsInteractableInReadOnlyMode() {
		return true;
	}

	public override bool OnClick(PointerEventData eventData) {
		if (!base.OnClick(eventData)) {
			UIController.instance.ShowAdsPanel(this);
			RemoveNotification();
		}
		return true;
	}

	public override void OnBackendAvailable() {
		RefreshIfNeeded();
	}

	public override void OnBackendUnreachable() {
		CancelInvoke(FetchAds);
	}

	public override int GetFarmMinLevel() {
		return Params.GetGeneralGameParam<int>("MIN_LEVEL_ROADSIDE_SHOP");
	}

	private int GetAdsCount() {
		return Params.GetGeneralGameParam<int>("NEWSPAPER_ADS_COUNT");
	}

	/// <summary>
	/// Passing null restores the backend fetcher; either way a fetch starts right away, ignoring
	/// both _nextUpdateTime and _pendingLoad.
	/// </summary>
	public void OverrideAdsFetcher(Action<Action<List<RoadsideShopInfo>>> fetcher) {
		if (fetcher == null) {
			_adsFetcher = FetchFromBackend;
		} else {
			_adsFetcher = fetcher;
		}
		FetchAds();
	}

	public void RefreshIfNeeded() {
		// Still waiting for response, do nothing
		if (_pendingLoad != null) return;

		if (CanFetchNewAds()) {
			FetchAds();
		} else {
			// For example, if 90 seconds remain until _nextUpdateTime, FetchAds runs 90 seconds
			// from now.
			Invoke(FetchAds, (float) timeToNextFetch.TotalSeconds);
		}
	}

	public void FetchAds() {
		_adsFetcher(OnAdsFetched);
	}

	/// <summary>
	/// When the server is unavailable nothing is requested and the callback never runs, so no next
	/// fetch is scheduled; OnBackendAvailable calls RefreshIfNeeded again later.
	/// </summary>
	private void FetchFromBackend(Action<List<RoadsideShopInfo>> callback) {
		if (BackendManager.instance.IsServerAvailable()) {
			int farmLevel = GameController.farmLevel;
			_pendingLoad = Backend.instance.ListAds(farmLevel, GetAdsCount(), callback).coroutine;
		}
	}

	public bool CanFetchNewAds() {
		return Utils.CurrentTimeUtc() >= _nextUpdateTime;
	}

	private void Filter(List<RoadsideShopInfo> ads) {
		string ownerId = GameController.playerManager.playerId;
		// Walks from the end and stops at the first match, so only the last entry with the
		// player's id is removed.
		for (int i = ads.Count - 1; i >= 0; i--) {
			// Always remove current player's ad from the list
			if (ads[i].player.id.Equals(ownerId)) {
				ads.RemoveAt(i);
				break;
			}
		}
	}

	private void OnAdsFetched(List<RoadsideShopInfo> ads) {
		Filter(ads);
		// An empty result keeps the previous list, but the timer below is still advanced.
		if (ads.Count == 0){
			Debug.LogWarning("Backend returned empty shop list");
		} else {
			_currentShopList = ads;
			_animator.SetTrigger("Focus");

			RefreshNotification();

			if (onNewAdsFetched != null) {
				onNewAdsFetched();
			}
		}
		// With an interval of 300, the next update is five minutes from now; clearing _pendingLoad
		// lets RefreshIfNeeded run again.
		_nextUpdateTime = Utils.CurrentTimeUtc().AddSeconds(_refreshInterval);
		_pendingLoad = null;
		Invoke(FetchAds, _refreshInterval);
	}

	private void RefreshNotification() {
		if (GameController.playerManager.IsCurrentPlayerMe() && !Panel.IsShowing<AdsPanel>()) {
			ShowNotification();
		}
	}

	/// <summary>
	/// Writes ticks, then count, then each shop; ReadState reads them back in this same order.
	/// </summary>
	public override void WriteState(ES2Writer writer) {
		writer.Write(_nextUpdateTime.Ticks);
		writer.Write(_currentShopList.Count);
		foreach(RoadsideShopInfo shop in _currentShopList) {
			shop.WriteState(writer);
		}
	}

	public override void ReadState(StateReader reader) {
		List<RoadsideShopInfo> shops = new List<RoadsideShopInfo>();
		DateTime nextUpdateTime = new DateTime(reader.Read<long>());
		int count = reader.Read<int>();
		for(int i = 0; i < count; i++) {
			RoadsideShopInfo info = new RoadsideShopInfo();
			info.ReadState(reader);
			shops.Add(info);
		}

		// Only override current data if it's empty
		if (_currentShopList.Count == 0) {
			_currentShopList.AddRange(shops);
			_nextUpdateTime = nextUpdateTime;
		}
	}

	public List<RoadsideShopInfo> ads {
		// Returns a new list so callers cannot add or remove entries in the cached one.
		get { return new List<RoadsideShopInfo>(_currentShopList); }
	}

	public DateTime nextUpdateTime {
		get { return _nextUpdateTime; }
	}

	public TimeSpan timeToNextFetch {
		get {
			if (CanFetchNewAds()) return TimeSpan.Zero;
			return _nextUpdateTime - Utils.CurrentTimeUtc();
		}
	}
}
