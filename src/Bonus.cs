using System;
using UnityEngine;

/// <summary>
/// A percentage bonus of one kind (bonusType, e.g. Experience or Coins) on a target such as a
/// recipe, an order, a train or a quest. The value is a fraction: 0.1 adds 10%.
/// </summary>
public abstract class Bonus {
	private Type _bonusType;
	private float _value;

	protected Bonus(Type bonusType, float value) {
		_bonusType = bonusType;
		_value = value;
	}

	/// <summary>
	/// The reward of the target this bonus adds to, or null when the target is of another kind.
	/// </summary>
	protected abstract Reward GetReward(object target);

	/// <summary>
	/// How much of bonusType the bonus adds to the target, without changing it.
	/// </summary>
	public virtual int GetCount(object target) {
		Reward reward = GetReward(target);
		if (reward == null) return 0;
		int count = 0;
		foreach (ProductCount pc in reward.items) {
			if (_bonusType.IsAssignableFrom(pc.type)) count += GetAddOn(pc.count);
		}
		return count;
	}

	public virtual void Apply(object target) {
		Reward reward = GetReward(target);
		if (reward == null) return;
		var items = reward.items;
		for (int i = 0; i < items.Count; i++) {
			if (_bonusType.IsAssignableFrom(items[i].type)) {
				items[i] = new ProductCount(items[i].product, items[i].count + GetAddOn(items[i].count));
			}
		}
	}

	protected int GetAddOn(int amount) {
		return Mathf.RoundToInt(amount * _value);
	}

	public Type bonusType {
		get { return _bonusType; }
	}

	public float value {
		get { return _value; }
	}

	public int percentValue {
		get { return Mathf.RoundToInt(_value * 100f); }
	}

	/// <summary>
	/// Bonuses of the same class, kind and value are equal, so a fresh copy can remove one.
	/// </summary>
	public override bool Equals(object obj) {
		Bonus other = obj as Bonus;
		return other != null && other.GetType() == GetType() && other._bonusType == _bonusType && Mathf.Approximately(other._value, _value);
	}

	public override int GetHashCode() {
		return GetType().GetHashCode() ^ (_bonusType != null ? _bonusType.GetHashCode() : 0) ^ _value.GetHashCode();
	}
}
