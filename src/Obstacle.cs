/*
 * Base class for removable map obstacles. Each instance registers an ObstacleState keyed by its
 * spawn position. Removal runs BeginDestroy, then the subclass DestroyAnimation, then
 * OnDestroyAnimationEnd, then a short sink into the ground before Dispose. Subclasses supply the
 * price to clear the obstacle, the reward and the animation.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class Obstacle : MapObject {
	[SerializeField] protected bool _remove = false;
	[SerializeField] protected bool _ignoreOutOfPlayBounds = false;

	/// <summary>
	/// ObstacleState saves an obstacle's index in this array as a byte and picks the prefab back by
	/// that index. Reordering the array therefore changes which type a saved game loads.
	/// </summary>
	public static readonly Type[] TYPES = new Type[] { typeof(TreeSmallObstacle), typeof(TreeBigObstacle), typeof(StonesSmallObstacle), typeof(StonesMediumObstacle), typeof(StonesBigObstacle), typeof(TrunkSmallObstacle), typeof(TrunkBigObstacle), typeof(AreaForSale), typeof(FishingSectorLock) };

	/// <summary>
	/// Spawn position, used as the key into GameController.obstacles.
	/// </summary>
	private Vector3 _id;
	protected Collider _collider;

	public abstract ProductCount GetResource();
	public abstract ProductCount GetPrice();
	public abstract void DestroyAnimation();

	protected override void Awake() {
		base.Awake();
		ApplyStaticShadow();
		_collider = GetComponentInChildren<Collider>();
	}

	protected override bool OverwriteSectors(UnityEngine.Object obj) {
		return true;
	}

	/// <summary>
	/// OnInstanceCreated may destroy this component when it lies outside the playable bounds, so
	/// pool registration is then skipped.
	/// </summary>
	protected override void OnGameInitialized() {
		OnInstanceCreated();
		if(!Utils.IsDestroyed(this)) {
			RegisterInObjectPool();
		}
	}

	protected virtual void RegisterInObjectPool() {
		ObjectPool.Register(Prefabs.GetObstacle(GetType()), gameObject);
	}

	protected virtual void OnInstanceCreated() {
		_id = transform.position;
		bool isInPlayableBounds = GameController.map.IsInPlayableBounds(GetBounds());
		// An obstacle outside the playable area is kept only when _ignoreOutOfPlayBounds is set.
		// If _remove is set, SetPresent disposes the new instance straight away.
		if(isInPlayableBounds || _ignoreOutOfPlayBounds) {
			ObstacleState state = new ObstacleState(_id);
			state.SetPresent(this, _remove);
			GameController.obstacles[_id] = state;
			_collider.enabled = true;
		} else {
			DestroyImmediate(this);
		}
	}

	public virtual object GetConfiguration() {
		return null;
	}

	public virtual void OnRestoreConfiguration(object configuration) {
		_id = transform.position;
	}

	public virtual void OnRemoveConfiguration(object configuration) {}
	
	/// <summary>
	/// Turning off the collider stops further clicks. SetDestroyed(false) only detaches the state's
	/// reference, so the animation can keep running; Dispose comes later through OnUnderGround.
	/// </summary>
	public virtual void BeginDestroy() {
		_collider.enabled = false;
		DestroyAnimation();
		GameController.obstacles[_id].SetDestroyed(false);
		Events.Trigger(GameEvent.Type.OBSTACLE_REMOVED, this);
		OnFocusLost();
	}

	/// <summary>
	/// Each subclass calls this when its animation ends. Any reward is collected first, then the
	/// object sinks 2 units along its up axis over 0.3 seconds.
	/// </summary>
	protected virtual void OnDestroyAnimationEnd() {
		ProductCount resource = GetResource();
		if(resource != null) {
			resource.CollectAndAnimate(transform.position);
		}
		TransformInterpolator animator = new TransformInterpolator(transform, new AccelerateInterpolator(1.5f), 0.3f);
		animator.onTransformationEnd = OnUnderGround;
		animator.Transform(transform.position - transform.up * 2);
	}
	
	private void OnUnderGround() {
		_collider.enabled = true;
		Dispose();
	}

	/// <summary>
	/// Passing false detaches the state without calling Dispose on this object a second time.
	/// </summary>
	public override void Dispose() {
		ObstacleState state;
		if(GameController.obstacles.TryGetValue(_id, out state)) {
			state.SetDestroyed(false);
		}
		base.Dispose();
	}

	public override int GetFarmMinLevel() {
        return Params.GetGeneralGameParam<int>("MIN_LEVEL_OBSTACLES");
	}

	private void ApplyStaticShadow() {
		Transform shadow = transform.Find("Shadow");
		// A shadow is added only when a Shadow child exists, is active, has no children and has no
		// StaticShadow. A null shadow name skips it.
		if(shadow != null && shadow.gameObject.activeSelf && shadow.childCount == 0 && shadow.GetComponent<StaticShadow>() == null) {
			string name = GetShadowName();
			if(name != null) {
				ObjectPool.GetObjectAsync<GameObject>(GetShadowName(), o => {
					o.transform.localPosition = new Vector3(0, 0.01f, 0);
					o.transform.SetParent(shadow, false);
                });
			}
		}
	}
	
	protected virtual string GetShadowName() {
		return "Prefabs/Scene/SquareShadow";
	}
	
	/// <summary>
	/// The panel opens only when base.OnClick returns false; this method then returns true.
	/// </summary>
	public override bool OnClick(PointerEventData eventData) {
		if(!base.OnClick(eventData)) {
			OnFocusGained();
			UIController.instance.ShowObstaclePanel(this);
			return true;
		}
		return false;
	}

	/// <summary>
	/// The locked toast names stone for StonesObstacle types and wood for trunks and trees. Other
	/// types show nothing.
	/// </summary>
	protected override void OnClickWhenLocked() {
		if(typeof(StonesObstacle).IsAssignableFrom(GetType())) {
            UIController.ShowToastMessage(Utils.GetLocalized("UI.BuildingUnlocksAtLevel", Utils.GetLocalized("Product.Stone"), GetFarmMinLevel()));
		} else if(typeof(TrunkObstacle).IsAssignableFrom(GetType()) || typeof(TreeObstacle).IsAssignableFrom(GetType())) {
            UIController.ShowToastMessage(Utils.GetLocalized("UI.BuildingUnlocksAtLevel", Utils.GetLocalized("Product.Wood"), GetFarmMinLevel()));
        }
    }

	public override void OnFocusGained() {
		base.OnFocusGained();
		_materialModifier.SetOutlineEnabled(true);
	}

	public override void OnFocusLost() {
		base.OnFocusLost();
		_materialModifier.SetOutlineEnabled(false);
	}

	public virtual string GetPanelPrefab() {
		return Prefabs.UI_OBSTACLE_PANEL;
	}

	public virtual Type GetPanelType() {
		return typeof(ObstaclePanel);
	}
}
