/*
 * Passes a hit on a fruit object to its owning building's crop collection.
 */
using UnityEngine;

public class Crop : MonoBehaviour
{
	public StagedProductionBuilding building;

	public void OnHit ()
	{
		if (building != null) {
			building.CollectCrop (this);
		}
	}
}
