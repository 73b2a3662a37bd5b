/*
 * Small stones cost one dynamite, give the small experience reward, and use the dynamite explosive
 * and explosion prefabs.
 */
using UnityEngine;

public class StonesSmallObstacle : StonesObstacle {
	public override ProductCount GetResource() {
        return new ProductCount(typeof(Experience), Params.GetGeneralGameParam<int>("OBSTACLE_SMALL_EXP"));
	}

	public override ProductCount GetPrice() {
		return new ProductCount(typeof(Dynamite), 1);
	}

	protected override string GetExplosivePrefab () {
		return Prefabs.OBJECT_DYNAMITE;
	}

	protected override string GetExplosionPrefab() {
		return Prefabs.EXPLOSION_DYNAMITE;
	}
}
