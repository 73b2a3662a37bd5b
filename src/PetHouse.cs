/*
 * A placeable house that finds its rest points at Awake and cannot be moved while any of them is
 * in use. On request it whistles and calls every pet of its exact type to its front. A click opens
 * the info panel, from which the call is made.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class PetHouse : Decoration {

	private RestPoint[] _restPoints;

	protected abstract Type GetPetType();

	protected override void Awake() {
		base.Awake();
		_restPoints = GetComponentsInChildren<RestPoint>();
	}

	protected override string GetShadowPrefab() {
		return Prefabs.SHADOW_SQUARE;
	}

	public override bool IsMovable() {
		return base.IsMovable() && !hasUsedRestPoint;
	}

	public override bool OnLongClick(PointerEventData eventData) {
		if (hasUsedRestPoint) {
			// The toast only explains the refusal; base still decides, and IsMovable already
			// refuses while a rest point is used.
			ToastMessage.Show(Utils.GetLocalized("UI.CantMoveWithPetInside"), transform.position);
		}
		return base.OnLongClick(eventData);
	}

	public void CallPet() {
		SoundManager.instance.Play("whistle");
		var bounds = GetBounds();
		// The target is the front face: for extents.z of 1.5 it lies 1.5 units ahead of the centre
		// along forward.
		var targetPosition = transform.position + transform.forward * bounds.extents.z;

		// GetType equality rather than is, so only pets of exactly that type answer.
		GameController.pets.Where(pet => pet.GetType() == GetPetType()).ForEach(pet => {
			pet.WakeUp();
			pet.CallTo(targetPosition);
			pet.SpeakSound();
		});
	}

	public override bool OnClick(PointerEventData eventData) {
		UIController.instance.ShowPetHouseInfoPanel(this);
		OnFocusGained();
		return base.OnClick(eventData);
	}

	#region Properties

	public RestPoint[] restPoints {
		get { return _restPoints; }
	}

	public bool hasUsedRestPoint {
		get { return _restPoints.Any(r => r.isUsed); }
	}
	#endregion
}
