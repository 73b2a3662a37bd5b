/*
 * Cycles through a fixed five-entry sequence of treasure chest types, spawning one at home per
 * call and persisting the position of the last one spawned.
 */
using UnityEngine;
using System;

public class DailyRewards : LazyMonoBehaviour, SerializableObject {

	private static Type[] CHEST_TYPES = new Type[] {
		typeof(TreasureChestSilver), typeof(TreasureChestSilver), typeof(TreasureChestGold), typeof(TreasureChestGold), typeof(TreasureChestPurple)
	};

	public int currentRewardIndex {
		get {
			// Starting from -1, the first chest is index 0; after index 4 the next is 0 again.
			return (_lastRewardIndex + 1) % CHEST_TYPES.Length;
		}
	}

	private int _lastRewardIndex = -1;

	protected override void Awake() {
		GameSerializer.RegisterController(this);
		base.Awake();
	}

	public void SpawnReward() {
		GameController.home.SpawnTreasureChest(CHEST_TYPES[currentRewardIndex]);
		// The index advances only after the chest is spawned.
		_lastRewardIndex = currentRewardIndex;
		Events.Trigger(GameEvent.Type.DAILY_REWARD_SPAWNED);
	}

	public Type GetNextRewardType() {
		// Returns the chest after the current one, wrapping: with current index 4, the result is
		// CHEST_TYPES[0].
		if (currentRewardIndex + 1 >= CHEST_TYPES.Length) {
			return CHEST_TYPES[0];
		}
		return CHEST_TYPES[currentRewardIndex + 1];
	}

	public void WriteState(ES2Writer writer) {
		writer.Write(_lastRewardIndex);
	}

	public void ReadState(StateReader reader) {
		_lastRewardIndex = reader.Read<int>();
	}
}
