/*
 * Trunk obstacle cleared with one hatchet for the small experience reward. The hatchet appears
 * beside the trunk, removal ends 2.1 seconds later, and the hatchet goes back to the pool at 3.6
 * seconds.
 */
using UnityEngine;

public class TrunkObstacle : Obstacle {
	public override ProductCount GetResource() {
        return new ProductCount(typeof(Experience), Params.GetGeneralGameParam<int>("OBSTACLE_SMALL_EXP"));
	}
	
	public override ProductCount GetPrice() {
		return new ProductCount(typeof(Hatchet), 1);
	}
	
	public override void DestroyAnimation() {
		AddHatchet();
	}
	
	private void AddHatchet() {
		ObjectPool.GetObjectAsync<GameObject>(Prefabs.OBJECT_HATCHET, hatchet => {
			hatchet.transform.position = new Vector3(transform.position.x - 1f, 0.82f, transform.position.z);
			SoundManager sm = SoundManager.instance;
			sm.Play("hatchetHit", gameObject);
			Invoke(OnDestroyAnimationEnd, 2.1f);
			ObjectPool.Dispose(hatchet, 3.6f);
		});
	}
	
	/// <summary>
	/// Plays the stump sound after the base has collected the reward and started the sink.
	/// </summary>
	protected override void OnDestroyAnimationEnd() {
		base.OnDestroyAnimationEnd();
		SoundManager.instance.Play("cuttingStump", gameObject);
	}
}
