/*
 * Tree obstacle cleared with one saw. The saw is shown, the fall animation plays 2.5 seconds
 * later, and OnDestroyAnimationEnd runs 2 seconds after that. Clicks and hard collisions shake the
 * tree and send away any flying child.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TreeObstacle : Obstacle {
	private Tree _tree;

	protected override void Awake() {
		// _tree is fetched before base.Awake runs.
		_tree = GetComponent<Tree>();
		base.Awake();
    }

    protected override string GetShadowName() {
		return null;
	}

	public override ProductCount GetResource() {
        return new ProductCount(typeof(Experience), Params.GetGeneralGameParam<int>("OBSTACLE_BIG_EXP"));
	}
	
	public override ProductCount GetPrice() {
		return new ProductCount(typeof(Saw), 1);
	}
	
	/// <summary>
	/// When a flying child is present, the click only sends it away and shakes the tree; no panel
	/// opens.
	/// </summary>
	public override bool OnClick(PointerEventData eventData) {
		FlyingMovementController controller = GetComponentInChildren<FlyingMovementController>();
		if(controller != null) {
			controller.FlyOff();
			Shake();
			return false;
		}
		_tree.DropLeaf();
		return base.OnClick(eventData);
	}
	
	private void OnCollisionEnter(Collision collision) {
		if(Utils.Energy(collision) > Values.TREE_SHAKE_IMPACT_ENERGY) {
			Shake();
			FlyingMovementController controller = GetComponentInChildren<FlyingMovementController>();
			if(controller != null) {
				controller.FlyOff();
			}
		}
	}

	public void Shake() {
		_tree.Shake();
	}

	public override void DestroyAnimation() {
		AddSaw();
	}
	
	private void AddSaw() {
		ObjectPool.GetObjectAsync<GameObject>(Prefabs.OBJECT_SAW, s => {
			s.transform.localPosition = new Vector3(transform.position.x + 0.15f, 0.4f, transform.position.z + 0.2f);
			SoundManager.instance.PlayAndDispose("cuttingTree", gameObject);
			// This string must match the AnimateFallingTree method name.
			Invoke("AnimateFallingTree", 2.5f);
			ObjectPool.Dispose(s, 4.7f);
		});
	}
	
	/// <summary>
	/// The sounds fire at 0.5 and 1.3 seconds, within the 2 second wait before removal ends.
	/// </summary>
	private void AnimateFallingTree() {
		Invoke(()=> { SoundManager.instance.PlayAndDispose("fallingTree", gameObject); }, 0.5f);
		Invoke(OnDestroyAnimationEnd, 2);
		Invoke(() => new FallingTreeSound().Trigger(transform.position), 1.3f);
		_tree.animator.enabled = true;
		_tree.animator.Play("FallingTree");
	}
}
