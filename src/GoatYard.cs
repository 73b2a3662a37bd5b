/*
 * Specializes the animal building for goats, which yield GoatMilk and eat GoatFeed.
 */
using System;
using System.Collections.Generic;

public class GoatYard : AnimalBuilding {

	public GoatYard(): base() {

	}

	#region implemented abstract members of AnimalBuilding

	/// <summary>
	/// Only Goat animals pass CanAssign here.
	/// </summary>
	public override Type GetAnimalType() {
		return typeof(Goat);
	}

	public override Type GetProductType () {
		return typeof(GoatMilk);
	}

	public override Type GetFeedType() {
		return typeof(GoatFeed);
	}

	/// <summary>
	/// Returns a fresh list of the three goat yard level cards.
	/// </summary>
	public override List<BuildingCollectible> GetCollectibleCards() {
		List<BuildingCollectible> list = new List<BuildingCollectible>();
		list.Add(new GoatYardLevel1Card());
		list.Add(new GoatYardLevel2Card());
		list.Add(new GoatYardLevel3Card());
		return list;
	}

	#endregion
}
