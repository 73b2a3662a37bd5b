/*
 * Specializes the animal building for cows, which produce Milk and eat CowFeed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Cowshed : AnimalBuilding {

	public Cowshed(): base() {

	}

	#region implemented abstract members of AnimalBuilding

	/// <summary>
	/// Cow is the type CanAssign accepts and the shop opens for.
	/// </summary>
	public override Type GetAnimalType() {
		return typeof(Cow);
	}

	public override Type GetProductType() {
		return typeof(Milk);
	}

	public override Type GetFeedType() {
		return typeof(CowFeed);
	}

	/// <summary>
	/// Builds a new list of the three level cards on each call.
	/// </summary>
	public override List<BuildingCollectible> GetCollectibleCards() {
		List<BuildingCollectible> list = new List<BuildingCollectible>();
		list.Add(new CowshedLevel1Card());
		list.Add(new CowshedLevel2Card());
		list.Add(new CowshedLevel3Card());
		return list;
	}

	#endregion
}
