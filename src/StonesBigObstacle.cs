/*
 * Large stones cost one TNT barrel, give the big experience reward, and use the TNT explosive and
 * explosion prefabs.
 */
using UnityEngine;

public class StonesBigObstacle : StonesObstacle {
	public override ProductCount GetResource() {
        return new ProductCount(typeof(Experience),Params.GetGeneralGameParam<int>("OBSTACLE_BIG_EXP"));
	}

	public override ProductCount GetPrice() {
		return new ProductCount(typeof(TNTBarrel), 1);
	}

	protected override string GetExplosivePrefab () {
		return Prefabs.OBJECT_TNTBARREL;
	}

	protected override string GetExplosionPrefab() {
		return Prefabs.EXPLOSION_TNT;
	}
}
