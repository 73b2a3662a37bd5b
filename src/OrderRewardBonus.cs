using System;

/// <summary>
/// Global event bonus: adds a share of bonusType (e.g. coins) to the reward of a truck or tractor order.
/// </summary>
public class OrderRewardBonus : Bonus {
	public OrderRewardBonus(Type bonusType, float value) : base(bonusType, value) {
	}

	protected override Reward GetReward(object target) {
		Order order = target as Order;
		return order != null ? order.reward : null;
	}
}
