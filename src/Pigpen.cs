/*
 * Specializes the animal building for pigs, which yield Bacon and eat PigFeed.
 */
using System;
using System.Collections.Generic;

public class Pigpen : AnimalBuilding {

	public Pigpen(): base() {

	}

	#region implemented abstract members of AnimalBuilding

	/// <summary>
	/// Only Pig animals pass CanAssign here.
	/// </summary>
	public override Type GetAnimalType() {
		return typeof(Pig);
	}

	public override Type GetProductType () {
		return typeof(Bacon);
	}

	public override Type GetFeedType() {
		return typeof(PigFeed);
	}

	/// <summary>
	/// Returns a fresh list of the three pigpen level cards.
	/// </summary>
	public override List<BuildingCollectible> GetCollectibleCards() {
		List<BuildingCollectible> list = new List<BuildingCollectible>();
		list.Add(new PigpenLevel1Card());
		list.Add(new PigpenLevel2Card());
		list.Add(new PigpenLevel3Card());
		return list;
	}

	#endregion
}
