using System;

/// <summary>
/// Global event bonus: adds a share of bonusType (e.g. coins) to the reward of a quest.
/// </summary>
public class QuestRewardBonus : Bonus {
	public QuestRewardBonus(Type bonusType, float value) : base(bonusType, value) {
	}

	protected override Reward GetReward(object target) {
		Quest quest = target as Quest;
		return quest != null ? quest.reward : null;
	}
}
