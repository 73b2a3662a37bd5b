/*
 * A pooled production result that collects itself. A fixed delay after being enabled, it animates
 * its recipe reward to the HUD with a +count toast, provided a reward is set and the HUD is
 * active. It then removes this component and returns the object to the pool.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class SelfCollectingProduct : CollisionBouncer
{
	private Recipe _producedGood;

	private void OnEnable()
	{
		Invoke("CollectSelf", Values.PRODUCT_COLLECT_DELAY);
	}
	
	private void CollectSelf()
	{
		if (_producedGood!= null && UIController.hud.isActiveAndEnabled){
			UIController.hudItemAnimator.AnimateReward(_producedGood.reward, transform.position, true, OnProductShow);
			SoundManager.instance.Play("claimReward");
		}
		Destroy(this);
		ObjectPool.Dispose(gameObject);
	}

	private void OnProductShow(ProductCount pc, Vector3 position){
		ToastMessage.Create(string.Format("+{0}", pc.count), t => {
			Vector3 p = position;
			t.fontSize = 12;
			t.Show(p);	
		});
	}

	public Recipe producedGood
	{
		set { _producedGood = value; }
	}
}
