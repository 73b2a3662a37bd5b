using System;

/// <summary>
/// Global event bonus: adds a share of bonusType (e.g. coins) to the main reward of a train cargo.
/// </summary>
public class TrainRewardBonus : Bonus {
	public TrainRewardBonus(Type bonusType, float value) : base(bonusType, value) {
	}

	protected override Reward GetReward(object target) {
		Train train = target as Train;
		return train != null ? train.mainReward : null;
	}
}
