/*
 * Computes farm happiness as a percentage of the love all animals can hold and maps it to a
 * treasure-chest tier. It gates a daily chest on the time since the last claim. Event handlers
 * defer refreshes to the next frame. When no reward is due, RecountLove reschedules itself for the
 * moment one becomes due. The happiness snapshot and the last claim time are saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FarmLoveController : LazyMonoBehaviour, SerializableObject {
	int _farmHappiness;
	int _lastFarmHappiness;
	int _maxFarmLove;
	/// <summary>
	/// Default wait between chests; InitRemoteProperties replaces it with DAILY_REWARD_HOURS.
	/// </summary>
	float _hoursToDailyReward = 8f;
	/// <summary>
	/// Tiers in ascending threshold order: bronze, silver, gold. GetRewardType depends on this
	/// order.
	/// </summary>
	List<Pair<int, System.Type>> _rewards;
	System.DateTime _lastChestDate;
	private float _heartsCount;
	private System.Type _rewardType;

	protected override void OnGameInitialized() {
		base.OnGameInitialized();

		_rewards = new List<Pair<int, System.Type>> {
			new Pair<int, Type>(Params.GetGeneralGameParam<int>("DAILY_REWARD_WOODEN_CHEST_TRESHOLD"), typeof(TreasureChestBronze)),
			new Pair<int, Type>(Params.GetGeneralGameParam<int>("DAILY_REWARD_SILVER_CHEST_TRESHOLD"), typeof(TreasureChestSilver)),
			new Pair<int, Type>(Params.GetGeneralGameParam<int>("DAILY_REWARD_GOLDEN_CHEST_TRESHOLD"), typeof(TreasureChestGold))
		};
	}

	protected override void InitRemoteProperties() {
		base.InitRemoteProperties();
		_hoursToDailyReward = Params.GetGeneralGameParam<int>("DAILY_REWARD_HOURS");
	}

	protected override void OnGamePostLoad() {
		base.OnGamePostLoad();

		// For test
		if(GameController.demoMode) {
			// Sets the last claim to 24 hours and one minute ago, so with a wait of up to 24 hours
			// the chest is due at once.
			_lastChestDate = Utils.CurrentTimeUtc().Subtract(new TimeSpan(24, 1, 0));
		}

		if (GameController.playerManager.IsCurrentPlayerMe()) {
			RefreshLove();
			Events.Register(
				RefreshLove,
				GameEvent.Type.ANIMAL_ADDED,
				GameEvent.Type.WEARABLE_PUT_ON,
				GameEvent.Type.WEARABLE_PUT_OFF
			);

			// Until the first claim, chest pickups are watched so the love hint can be shown once.
			if (!WasEverRewardClaimed()) {
				Events.Register(OnFirstChestCollected, GameEvent.Type.TREASURE_CHEST_COLLECTED);
			}
		}
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		UnregisterFromUpdates();
	}

	protected override void OnResetState() {
		base.OnResetState();
		UnregisterFromUpdates();
	}

	void UnregisterFromUpdates() {
		Events.Unregister(
			RefreshLove,
			GameEvent.Type.ANIMAL_ADDED,
			GameEvent.Type.WEARABLE_PUT_ON,
			GameEvent.Type.WEARABLE_PUT_OFF
		);

		Events.Unregister(OnFirstChestCollected, GameEvent.Type.TREASURE_CHEST_COLLECTED);

		if (UIController.instance != null) {
			// Cancels the self-rescheduled RecountLove so it cannot fire after teardown.
			UIController.instance.CancelInvoke(RecountLove);
		}
	}

	void OnGamePaused(bool paused) {
		if (!paused && GameController.playerManager.IsCurrentPlayerMe()) {
			RefreshLove(null);
		}
	}

	void OnFirstChestCollected(GameEvent ev) {
		Debug.Log(ev.GetObject<TreasureChest>());
		// Reacts only after the first claim has set the claim date and the event carries a chest,
		// then stops listening.
		if (WasEverRewardClaimed() && ev.GetObject<TreasureChest>() != null) {
			UIController.instance.ShowLoveHintPanel(null, true);
			Events.Unregister(OnFirstChestCollected, GameEvent.Type.TREASURE_CHEST_COLLECTED);
		}
	}

	public void OnLove(int amount) {
		Events.Trigger(GameEvent.Type.LOVE_COLLECTED, amount);
		RecountLove();
	}

	void RefreshLove(GameEvent ev) {
		// The event path defers the recount and HUD update by one frame.
		UIController.instance.RunNextFrame(RefreshLove);
	}

	public void RefreshLove() {
		RecountLove();
		UIController.hud.farmLoveIndicator.SetAmount(_farmHappiness);
	}

	void RecountLove() {
		// With no animals or in intro mode, nothing is recomputed and the HUD keeps its last
		// state.
		if (GameController.animals.Count > 0 && !GameController.introMode) {
			_maxFarmLove = GameController.animals.Count * Values.ANIMAL_LOVE_MAX;
			_heartsCount = GameController.animals.Sum(a => a.love);
			// E.g. 3 animals with a per-animal maximum of 10 give 30. With 20 hearts that is
			// floor(66.67) = 66, clamped to 0..100.
			_farmHappiness = Mathf.Clamp(Mathf.FloorToInt(_heartsCount / _maxFarmLove * 100), 0, 100);

			var rewardActive = IsRewardActive();

			// The snapshot updates only while no chest is due. A pending chest therefore keeps the
			// tier earned when it became due. The recheck covers a snapshot that was below the
			// lowest threshold.
			if (!rewardActive) {
				_lastFarmHappiness = _farmHappiness;
				rewardActive = IsRewardActive();
			}

			var rewardType = GetRewardType();

			// Before any claim, reaching a tier shows the button without waiting for the timer.
			if (rewardActive || rewardType != null && !WasEverRewardClaimed()) { // If it's - time for reward to claim
				UIController.hud.ActivateFarmLoveButton(rewardType);
			} else {
				UIController.hud.DeactivateFarmLoveButton();

				// Cancels first so only one pending recount exists. The extra second makes the
				// timer run out before the recount fires.
				UIController.instance.CancelInvoke(RecountLove);
				var timeLeft = Convert.ToSingle(GetTimeToDailyReward().TotalSeconds);
				if (timeLeft > 0) {
					UIController.instance.Invoke(RecountLove, timeLeft + 1); // 1 seconds for mistake
				}
			}
		}
	}

	public float GetHeartValue() {
		_maxFarmLove = GameController.animals.Count * Values.ANIMAL_LOVE_MAX;
		// Percentage points one heart adds: with 4 animals of maximum 5, each heart is 5.
		return 100f / _maxFarmLove;
	}

	public TimeSpan GetTimeToDailyReward() {
		DateTime endTime = _lastChestDate.AddHours(_hoursToDailyReward);
		DateTime currentTime = Utils.CurrentTimeUtc();

		// Never negative. With no claim yet, the MinValue date makes this zero.
		return endTime <= currentTime ? TimeSpan.Zero : (endTime - currentTime);
	}


	public bool IsRewardActive() {
		DateTime currentTime = Utils.CurrentTimeUtc();

		// Requires both the elapsed wait and a tier for the stored snapshot.
		return (currentTime - _lastChestDate).TotalHours >= _hoursToDailyReward && GetRewardType() != null;
	}

	public bool WasEverRewardClaimed() {
		// DateTime.MinValue is the never-claimed marker, which a fresh state and a saved zero tick
		// count both produce.
		return _lastChestDate != DateTime.MinValue;
	}

	public int lastFarmHappiness {
		get { return _lastFarmHappiness; }
	}

	public Type GetRewardType() {
		return GetRewardType(_lastFarmHappiness);
	}

	public Type GetRewardType(int loveValue) {
		Type result = null;

		foreach (var reward in _rewards) {
			// Keeps the last threshold reached. With thresholds 30, 60 and 90, a value of 70 gives
			// silver and 20 gives null.
			if (loveValue >= reward.value1) {
				result = reward.value2;
			}
		}

		return result;
	}

	public List<Pair<int, System.Type>> rewards {
		get { return _rewards; }
	}

	public void ClaimReward() {
		// The claim time is set even when no tier applies, so the wait restarts either way.
		_lastChestDate = Utils.CurrentTimeUtc();
		_rewardType = GetRewardType();

		if (_rewardType != null) {
			GameController.home.SpawnTreasureChest(GetRewardType());
			Events.Trigger(GameEvent.Type.LOVE_COMPLETED, _rewardType);
			// The claim date is already set, so this recount finds the chest inactive and
			// schedules the next check.
			RecountLove();
		}
	}

	public void WriteState(ES2Writer writer) {
		writer.Write(_lastFarmHappiness);
		writer.Write(_lastChestDate.Ticks);
	}

	public void ReadState(StateReader reader) {
		// Reads happen in the same order as WriteState writes: happiness, then date ticks.
		_lastFarmHappiness = reader.Read<int>();
		_lastChestDate = DateTime.FromBinary(reader.Read<long>());
	}

	public int farmHappiness {
		get { return _farmHappiness; }
	}

	public float hoursToDailyReward {
		get { return _hoursToDailyReward; }
	}
}
