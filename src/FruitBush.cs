/*
 * Bush form of the fruit tree: one construction stage, and bounds 1.5 sectors wide and deep but
 * only one sector tall, half a tree's height.
 */
using UnityEngine;

public abstract class FruitBush : FruitTree
{
	// BUILDING - OVERRIDES

	public override int GetConstructionStagesCount ()
	{
		return 1;
	}

	#region implemented abstract members of Building

	public override Bounds GetBounds ()
	{
		_cachedBounds.center = this.transform.position;
		_cachedBounds.size = new Vector3 (Map.SECTOR_SIZE * 1.5f, Map.SECTOR_SIZE * 1f, Map.SECTOR_SIZE * 1.5f);
		return new Bounds(_cachedBounds.center, _cachedBounds.size);
	}

	#endregion
}
