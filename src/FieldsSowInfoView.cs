/*
 * Fills each slot of the container with a stage-1 wheat field model on the 3D UI layer and, one
 * second after being shown, plays "PlowAnimation". Unlike the crops view, it adds no product
 * models and never sets the animator speed. OnDestroy passes each slot's crop model to
 * ObjectPool.Destroy.
 */
using System;
using UnityEngine;

public class FieldsSowInfoView : HintsView
{
	private Animator _animator;

	private Transform _fieldsContainer;

	protected override void Awake()
	{
		base.Awake();
		this._animator = base.transform.Find("Wrapper").GetComponent<Animator>();
		AnimatorEventListener orAddComponent = this._animator.gameObject.GetOrAddComponent<AnimatorEventListener>();
		orAddComponent.onEvent += this.OnAnimatorEvent;
		this._fieldsContainer = base.transform.Find("Wrapper/Container");
		Type typeFromHandle = typeof(Wheat);
		for (int i = 0; i < this._fieldsContainer.childCount; i++)
		{
			Transform transform = this._fieldsContainer.GetChild(i).Find("Crop");
			GameObject @object = ObjectPool.GetObject<GameObject>(Prefabs.GetBuildingStage("Field", typeFromHandle.Name + "Field", 1));
			@object.SetLayerRecursively(LayerMask.NameToLayer("UI3D"));
			@object.transform.SetParent(transform, false);
			@object.transform.localPosition = Vector3.zero;
		}
	}

	protected override void ApplyObject(object obj)
	{
		base.ApplyObject(obj);
		// The state starts one second after the panel applies its object; nothing is played before
		// then.
		base.Invoke(delegate
		{
			this._animator.Play("PlowAnimation");
		}, 1f);
	}

	private void OnAnimatorEvent(int value)
	{
	}

	private void OnDestroy()
	{
		for (int i = 0; i < this._fieldsContainer.childCount; i++)
		{
			Transform transform = this._fieldsContainer.GetChild(i).Find("Crop");
			// Crop holders without a child are skipped.
			if (transform.childCount > 0)
			{
				ObjectPool.Destroy(transform.GetChild(0).gameObject, 0f);
			}
		}
	}
}
