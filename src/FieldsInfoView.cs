/*
 * Shows a stage-3 wheat field and a display-only wheat product in each slot of the container on
 * the 3D UI layer, then plays "CropsAnimation". Awake fills each slot's Crop and Product children
 * from the object pool. ApplyObject hides every Product holder, starts the animation frozen and
 * releases it after one second. The animator event handler is subscribed but does nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FieldsInfoView : HintsView
{
	private Animator _animator;

	private Transform _fieldsContainer;

	private List<GameObject> _productModels = new List<GameObject>();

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
			// Stage 3 of the "WheatField" building under "Field"; the same models are reused each
			// time the view is shown.
			GameObject @object = ObjectPool.GetObject<GameObject>(Prefabs.GetBuildingStage("Field", typeFromHandle.Name + "Field", 3));
			@object.SetLayerRecursively(LayerMask.NameToLayer("UI3D"));
			@object.transform.SetParent(transform, false);
			@object.transform.localPosition = Vector3.zero;
			Transform transform2 = this._fieldsContainer.GetChild(i).Find("Product");
			GameObject object2 = ObjectPool.GetObject<GameObject>("Prefabs/Products/" + typeFromHandle.Name);
			// Collider, SelfCollectingProduct and Rigidbody are removed before reparenting so the
			// product is only a visual.
			UnityEngine.Object.DestroyImmediate(object2.GetComponent<Collider>());
			UnityEngine.Object.DestroyImmediate(object2.GetComponent<SelfCollectingProduct>());
			UnityEngine.Object.DestroyImmediate(object2.GetComponent<Rigidbody>());
			object2.SetLayerRecursively(LayerMask.NameToLayer("UI3D"));
			object2.transform.SetParent(transform2, false);
			object2.transform.localPosition = Vector3.zero;
			this._productModels.Add(object2);
		}
	}

	protected override void ApplyObject(object obj)
	{
		base.ApplyObject(obj);
		this._fieldsContainer.gameObject.SetActive(true);
		this._productModels.ForEach(delegate(GameObject m)
		{
			// The Product holder is hidden, not the model itself, so the model stays enabled
			// inside a hidden parent.
			m.transform.parent.gameObject.SetActive(false);
		});
		this._animator.Play("CropsAnimation");
		// Speed 0 holds the first frame for one second before playback.
		this._animator.speed = 0f;
		base.Invoke(delegate
		{
			this._animator.speed = 1f;
		}, 1f);
	}

	private void OnAnimatorEvent(int value)
	{
	}

	public override void OnPanelDismiss()
	{
		base.OnPanelDismiss();
		this._fieldsContainer.gameObject.SetActive(false);
	}

	/// <summary>
	/// Crop models and wheat products are destroyed through the pool, not returned to it.
	/// </summary>
	private void OnDestroy()
	{
		for (int i = 0; i < this._fieldsContainer.childCount; i++)
		{
			Transform transform = this._fieldsContainer.GetChild(i).Find("Crop");
			// Only the first crop child is passed on, and empty Crop holders are skipped.
			if (transform.childCount > 0)
			{
				ObjectPool.Destroy(transform.GetChild(0).gameObject, 0f);
			}
		}
		this._productModels.ForEach(delegate(GameObject m)
		{
			ObjectPool.Destroy(m, 0f);
		});
		this._productModels.Clear();
	}
}
