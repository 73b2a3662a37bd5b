using System;
using System.Collections.Generic;

/// <summary>
/// Active bonuses grouped by owner type: a building type for recipes, DeliveryTruck or Tractor
/// for orders, Train, or Quest. Applying runs every bonus of the owner on the target.
/// </summary>
public class BonusesManager {
	private Dictionary<Type, List<Bonus>> _bonuses = new Dictionary<Type, List<Bonus>>();

	public void Add(Type owner, Bonus bonus) {
		List<Bonus> list;
		if (!_bonuses.TryGetValue(owner, out list)) {
			list = new List<Bonus>();
			_bonuses[owner] = list;
		}
		list.Add(bonus);
	}

	/// <summary>
	/// Removes one bonus equal to the given one, not necessarily the same instance.
	/// </summary>
	public void Remove(Type owner, Bonus bonus) {
		List<Bonus> list;
		if (_bonuses.TryGetValue(owner, out list)) {
			list.Remove(bonus);
		}
	}

	public void RemoveAll(Type owner) {
		_bonuses.Remove(owner);
	}

	public void RemoveAll() {
		_bonuses.Clear();
	}

	/// <summary>
	/// The first bonus of the owner with the given kind, or null.
	/// </summary>
	public Bonus Find(Type owner, Type bonusType) {
		return GetBonuses(owner).Find(b => b.bonusType == bonusType);
	}

	public void Apply(Type owner, Recipe recipe) {
		ApplyAll(owner, recipe);
	}

	public void Apply(Type owner, Order order) {
		ApplyAll(owner, order);
	}

	public void Apply(Type owner, Train train) {
		ApplyAll(owner, train);
	}

	public void Apply(Type owner, Quest quest) {
		ApplyAll(owner, quest);
	}

	/// <summary>
	/// How much of BonusT the owner's bonuses add to the recipe (seconds for Time).
	/// </summary>
	public int GetBonusTypeCount<BonusT>(Type owner, Recipe recipe) {
		return CountAll(typeof(BonusT), owner, recipe);
	}

	public int GetBonusTypeCount<BonusT>(Type owner, Order order) {
		return CountAll(typeof(BonusT), owner, order);
	}

	public int GetBonusTypeCount(Type bonusType, Type owner, Quest quest) {
		return CountAll(bonusType, owner, quest);
	}

	private void ApplyAll(Type owner, object target) {
		foreach (Bonus bonus in GetBonuses(owner)) {
			bonus.Apply(target);
		}
	}

	private int CountAll(Type bonusType, Type owner, object target) {
		int count = 0;
		foreach (Bonus bonus in GetBonuses(owner)) {
			if (bonusType.IsAssignableFrom(bonus.bonusType)) {
				count += bonus.GetCount(target);
			}
		}
		return count;
	}

	private List<Bonus> GetBonuses(Type owner) {
		List<Bonus> list;
		return _bonuses.TryGetValue(owner, out list) ? list : new List<Bonus>();
	}
}
