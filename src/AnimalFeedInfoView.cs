/*
 * Shows a henhouse model and egg models on the 3D UI layer, then plays one of two animator states
 * chosen by the variant passed in. Awake takes a level-1 henhouse and one egg per child of the
 * container from the object pool, stripping the physics and collection components so only the
 * visuals remain. ApplyObject resets every slot's animator through OnAnimatorEvent(0), starts the
 * variant's state frozen and unfreezes it after one second; later animator events then drive
 * single slots. OnDestroy passes the pooled models to ObjectPool.Destroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimalFeedInfoView : HintsView
{
	public enum Variant
	{
		AnimalFeedAnimation,
		AnimalCollectAnimation
	}

	private Animator _animator;

	private Transform _container;

	private Transform _buildingContainer;

	private List<GameObject> _productModels = new List<GameObject>();

	private AnimalFeedInfoView.Variant _animationVariant;

	protected override void Awake()
	{
		base.Awake();
		this._animator = base.transform.Find("Wrapper").GetComponent<Animator>();
		// Animator events reach OnAnimatorEvent: value 0 resets all slots, and a value n above 0
		// targets container child n - 1.
		AnimatorEventListener orAddComponent = this._animator.gameObject.GetOrAddComponent<AnimatorEventListener>();
		orAddComponent.onEvent += this.OnAnimatorEvent;
		this._container = base.transform.Find("Wrapper/Container");
		this._buildingContainer = base.transform.Find("Wrapper/BuildingContainer");
		GameObject @object = ObjectPool.GetObject<GameObject>(Prefabs.GetBuildingLevel(typeof(Henhouse), 1));
		@object.SetLayerRecursively(LayerMask.NameToLayer("UI3D"));
		@object.transform.SetParent(this._buildingContainer, false);
		@object.transform.localPosition = Vector3.zero;
		Type typeFromHandle = typeof(Egg);
		IEnumerator enumerator = this._container.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				object obj = enumerator.Current;
				Transform transform = (Transform)obj;
				Transform transform2 = transform.Find("Product");
				GameObject object2 = ObjectPool.GetObject<GameObject>("Prefabs/Products/" + typeFromHandle.Name);
				object2.name = typeFromHandle.Name;
				// The components are removed before reparenting so the egg is only a visual and
				// takes no part in physics.
				UnityEngine.Object.DestroyImmediate(object2.GetComponent<Collider>());
				UnityEngine.Object.DestroyImmediate(object2.GetComponent<SelfCollectingProduct>());
				UnityEngine.Object.DestroyImmediate(object2.GetComponent<Rigidbody>());
				object2.SetLayerRecursively(LayerMask.NameToLayer("UI3D"));
				object2.transform.SetParent(transform2, false);
				object2.transform.localPosition = Vector3.zero;
				this._productModels.Add(object2);
			}
		}
		finally
		{
			IDisposable disposable;
			if ((disposable = (enumerator as IDisposable)) != null)
			{
				disposable.Dispose();
			}
		}
	}

	protected override void ApplyObject(object obj)
	{
		base.ApplyObject(obj);
		// obj must be a boxed Variant; unboxing any other type throws InvalidCastException.
		this._animationVariant = (AnimalFeedInfoView.Variant)obj;
		this._buildingContainer.gameObject.SetActive(true);
		this._container.gameObject.SetActive(true);
		// The reset runs after _animationVariant is stored because OnAnimatorEvent reads it to
		// decide the ready state.
		this.OnAnimatorEvent(0);
		this._productModels.ForEach(delegate(GameObject m)
		{
			// Eggs are enabled only for the collect variant, but every Product parent is hidden
			// just after, so nothing shows until the Product transform is enabled again.
			m.SetActive(this._animationVariant == AnimalFeedInfoView.Variant.AnimalCollectAnimation);
		});
		Utils.ForEach(this._container, delegate(Transform t)
		{
			t.Find("Product").gameObject.SetActive(false);
		});
		// The state name is the enum name, e.g. "AnimalCollectAnimation".
		this._animator.Play(this._animationVariant.ToString());
		// Speed 0 holds the first frame for one second before playback starts.
		this._animator.speed = 0f;
		base.Invoke(delegate
		{
			this._animator.speed = 1f;
		}, 1f);
	}

	private void OnAnimatorEvent(int value)
	{
		// Reset case: with AnimalFeedAnimation every slot becomes hungry; with
		// AnimalCollectAnimation every slot becomes production-ready.
		if (value == 0)
		{
			bool inProduction = false;
			bool isReady = this._animationVariant == AnimalFeedInfoView.Variant.AnimalCollectAnimation;
			IEnumerator enumerator = this._container.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					object obj = enumerator.Current;
					Transform t = (Transform)obj;
					this.SetProductionState(t.GetComponentInChildren<Animator>(), inProduction, isReady);
				}
				return;
			}
			finally
			{
				IDisposable disposable;
				if ((disposable = (enumerator as IDisposable)) != null)
				{
					disposable.Dispose();
				}
			}
		}
		// Single-slot case: value 2 with the feed variant sets the second child to producing,
		// while with the collect variant both flags are false, so that slot turns hungry. A value
		// above the child count makes GetChild throw.
		bool inProduction2 = this._animationVariant == AnimalFeedInfoView.Variant.AnimalFeedAnimation;
		bool isReady2 = false;
		Animator componentInChildren = this._container.GetChild(value - 1).GetComponentInChildren<Animator>();
		this.SetProductionState(componentInChildren, inProduction2, isReady2);
	}

	private void SetProductionState(Animator animator, bool inProduction, bool isReady)
	{
		// IsHungry is true only when the slot is neither producing nor ready; the Interrupt
		// trigger is set after the three bools.
		animator.SetBool("IsHungry", !inProduction && !isReady);
		animator.SetBool("IsProducing", inProduction);
		animator.SetBool("IsProductionReady", isReady);
		animator.SetTrigger("Interrupt");
	}

	public override void OnPanelDismiss()
	{
		base.OnPanelDismiss();
		// ApplyObject re-enables both containers the next time the view is shown.
		this._buildingContainer.gameObject.SetActive(false);
		this._container.gameObject.SetActive(false);
	}

	private void OnDestroy()
	{
		// Only the first child is passed on, since Awake puts exactly one building there.
		if (this._buildingContainer.childCount > 0)
		{
			ObjectPool.Destroy(this._buildingContainer.GetChild(0).gameObject, 0f);
		}
		this._productModels.ForEach(delegate(GameObject m)
		{
			ObjectPool.Destroy(m, 0f);
		});
		this._productModels.Clear();
	}
}
