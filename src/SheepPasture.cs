/*
 * Specializes the animal building for sheep, which yield Wool and eat SheepFeed.
 */
using System;
using System.Collections.Generic;

public class SheepPasture : AnimalBuilding {

	public SheepPasture(): base() {

	}

	#region implemented abstract members of AnimalBuilding

	/// <summary>
	/// Sheep is the type CanAssign accepts and the shop opens for.
	/// </summary>
	public override Type GetAnimalType() {
		return typeof(Sheep);
	}

	public override Type GetFeedType() {
		return typeof(SheepFeed);
	}

	public override Type GetProductType() {
		return typeof(Wool);
	}

	/// <summary>
	/// Returns a fresh list of the three pasture level cards.
	/// </summary>
	public override List<BuildingCollectible> GetCollectibleCards() {
		List<BuildingCollectible> list = new List<BuildingCollectible>();
		list.Add(new SheepPastureLevel1Card());
		list.Add(new SheepPastureLevel2Card());
		list.Add(new SheepPastureLevel3Card());
		return list;
	}

	#endregion
}
