/*
 * Specializes the animal building for chickens, which lay Egg and eat ChickenFeed.
 */
using System;
using System.Collections.Generic;

public class Henhouse : AnimalBuilding {

	public Henhouse(): base() {

	}

	#region implemented abstract members of AnimalBuilding

	/// <summary>
	/// Only Chicken animals pass CanAssign here.
	/// </summary>
	public override Type GetAnimalType() {
		return typeof(Chicken);
	}

	public override Type GetProductType () {
		return typeof(Egg);
	}

	public override Type GetFeedType() {
		return typeof(ChickenFeed);
	}

	/// <summary>
	/// Returns a fresh list of the three henhouse level cards.
	/// </summary>
	public override List<BuildingCollectible> GetCollectibleCards() {
		List<BuildingCollectible> list = new List<BuildingCollectible>();
		list.Add(new HenhouseLevel1Card());
		list.Add(new HenhouseLevel2Card());
		list.Add(new HenhouseLevel3Card());
		return list;
	}

	#endregion
}
