using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Counts purchases of the listed shop items, reported by the action's event with the bought
/// object as payload.
/// </summary>
public class BuyFromShopDuty : DutyTemplate {
	private List<Type> _types;

	public BuyFromShopDuty(GameEvent.Type action, List<Type> types) : base(action) {
		_types = types;
	}

	public override bool VerifyEvent(GameEvent e) {
		object bought = e.GetObject();
		return base.VerifyEvent(e) && bought != null && _types.Any(t => t.IsAssignableFrom(bought.GetType()));
	}

	/// <summary>
	/// Items unlocked at the current level can be bought as often as there is room: an animal
	/// needs a free place in a built pen of its kind, anything else counts once.
	/// </summary>
	public override int GetPossibleExecutionsInTime(int seconds) {
		int farmLevel = GameController.farmLevel;
		int count = 0;
		foreach (Type type in _types) {
			if (Shop.GetMinLevel(type) > farmLevel) continue;
			if (typeof(FarmAnimal).IsAssignableFrom(type)) {
				count += GameController.buildings.OfType<AnimalBuilding>()
					.Where(b => b.IsRepaired() && b.GetAnimalType() == type)
					.Sum(b => Math.Max(0, b.GetCapacity() - b.animals.Count));
			} else {
				count++;
			}
		}
		return count;
	}
}
