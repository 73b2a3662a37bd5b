/*
 * Base behavior for placeable farm decorations: per-type parameters and localized names, 90-degree
 * rotation on the map grid, storing back to inventory, and click, focus and drag handling.
 * Placement registers the object in GameController.decorations through OnBeforeMapPlace and
 * Dispose removes it, and loading goes through the same registration. Rotation frees the current
 * map sectors first and re-marks them only once a rotated footprint fits. Animated subclasses keep
 * their animator running, while others enable it on interaction and switch it off when input ends
 * or a second after focus is lost.
 */
using UnityEngine;
using System.Collections;
using System;
using Pathfinding;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public abstract class Decoration : MapObject, SerializableObject {

	/// <summary>
	/// Rotation alternates between these two yaw angles; RotateBack depends on there being exactly
	/// two, since one more step returns to the previous angle.
	/// </summary>
	private static readonly int[] ANGLES = new int[] { 0, -90 };

	enum Orientation {
		Vertical,
		Horizontal
	}

	/// <summary>
	/// Index into ANGLES for the current yaw; OnResetState sets it to 0 and ReadState recovers it
	/// from the transform.
	/// </summary>
	private int _angleIndex;
	/// <summary>
	/// Set only in Awake from the unrotated bounds; FindRotationPivot uses it to pick a corner for
	/// non-square footprints.
	/// </summary>
	private Orientation _orientation;

	protected Decoration() {
	}

	public static T GetParameter<T>(Type type, string param) {
		return GameController.parameters.GetParam<T>("Decorations", type.Name, param);
	}

	/// <summary>
	/// Looks up the key Decoration.&lt;TypeName&gt;, e.g. Decoration.Bench, and falls back to the
	/// bare type name when no translation exists.
	/// </summary>
	public static string TypeToName(Type type) {
		string key = String.Format("Decoration.{0}", type.Name);
		if(SmartLocalization.LanguageManager.Instance.HasKey(key)) {
			return SmartLocalization.LanguageManager.Instance.GetTextValue(key);
		}

		return type.Name;
	}

	protected override void Awake() {
		base.Awake();
		SetAnimatorEnabled(IsAnimated());
		ApplyStaticShadow(this.transform.Find("Shadow"), GetShadowPrefab(), false);
		Bounds bounds = GetBounds();
		// A footprint wider in x than in z counts as Horizontal; equal sides count as Vertical.
		if(bounds.size.x > bounds.size.z) {
			_orientation = Orientation.Horizontal;
		}
		else {
			_orientation = Orientation.Vertical;
		}
	}

	protected override void OnAnimatorCreated(Animator animator) {
		base.OnAnimatorCreated(animator);
		AnimatorCullFix fix = animator.GetComponentInChildren<AnimatorCullFix>();
		fix.visibleValue = IsAnimated();
	}

	protected virtual string GetShadowPrefab() {
		return Prefabs.SHADOW_SQUARE_FLAT_SMALL;
	}

	public void ClaimExpForPurchase() {
		int exp = GetParameter<int>(GetType(), Params.EXPERIENCE);
		// Types configured with zero or negative experience grant nothing and show no animation.
		if(exp > 0) {
			ProductCount.Exp(exp).CollectAndAnimate(this.transform.position, true);
		}
	}

	public override int GetFarmMinLevel() {
		return GetParameter<int>(GetType(), Params.MIN_FARM_LEVEL);
	}

	public void Rotate() {
		Map map = GameController.map;
		// Frees the occupied sectors first so the rotated footprint is not blocked by the object
		// itself.
		FreeSpaceOnMap();
		if(RotateAroundPivot()) {
			CancelInvoke(RotateBack);
		}
		else {
			UIController.ShowToastMessage(Utils.GetLocalized("UI.CantPlaceHere"), this.transform.position);
			// On failure, rotates back after 0.2 s so the blocked orientation is briefly visible;
			// a later successful rotation cancels the pending call.
			Invoke(RotateBack, 0.2f);
			SoundManager.instance.PlayFail();
		}
	}

	private bool RotateAroundPivot() {
		Map map = GameController.map;
		Vector3 pivot = FindRotationPivot();
		_angleIndex = (_angleIndex + 1) % ANGLES.Length;
		float currentY;
		currentY = transform.rotation.eulerAngles.y;
		// Example: index 0 at yaw 0 becomes 1 and turns by -90 - 0 = -90; turning back reads yaw
		// 270, so index 0 turns by 0 - 270 = -270, the same as +90.
		this.transform.RotateAround(pivot, Vector3.up, ANGLES[_angleIndex] - currentY);
		Bounds newBounds = GetBounds();
		// Sectors are marked only when the new footprint fits; otherwise they stay free and the
		// caller decides what follows.
		if(map.IsOnFreeSpace(newBounds)) {
			map.MarkSectorsUsed(newBounds, this);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Advances the index once more, which with two angles restores the previous orientation and
	/// re-marks its sectors if they are free.
	/// </summary>
	private void RotateBack() {
		RotateAroundPivot();
	}

	/// <summary>
	/// Collects the min and max sector coordinates under the current bounds, with comparisons
	/// offset by the rounded backward direction; equal x and y spans return the bounds center,
	/// otherwise a corner sector chosen by orientation.
	/// </summary>
	private Vector3 FindRotationPivot() {
		Map map = GameController.map;
		int minX = int.MaxValue;
		int minY = int.MaxValue;
		int maxX = int.MinValue;
		int maxY = int.MinValue;
		Vector3 back = -Utils.Round(this.transform.forward);
		Bounds current = GetBounds();
		map.ForEach(current, (o, x, y) => {
			if(x < minX - back.x) {
				minX = x;
			}
			if(x > maxX - back.x) {
				maxX = x;
			}
			if(y < minY + back.z) {
				minY = y;
			}
			if(y > maxY + back.z) {
				maxY = y;
			}
		});
		if(Mathf.Abs(maxX - minX) == Mathf.Abs(maxY - minY)) {
			return current.center;
		}
		if(_orientation == Orientation.Vertical) {
			return map.GetSectorPosition(minX, maxY);
		}
		else {
			return map.GetSectorPosition(maxX, maxY);
		}
	}

	public virtual bool CanRotate() {
		return true;
	}

	public virtual bool IsAnimated() {
		return false;
	}

	/// <summary>
	/// Plays the Store trigger when an animator exists, then 0.3 s later packs the decoration as
	/// one item, animates it to storage and disposes this object.
	/// </summary>
	public void Store() {
		if(_animator) {
			SetAnimatorEnabled(true);
			_animator.SetTrigger("Store");
		}
		Invoke(() => {
			ProductCount pc = new ProductCount(new PackedDecoration(GetType()), 1);
			pc.CollectAndAnimate(this.transform.position, true);
			Dispose();
		}, 0.3f);
	}

	public override bool IsMovable() {
		return true;
	}

	public virtual bool AttractsBirds() {
		return false;
	}

	public override bool OnClick(PointerEventData eventData) {
		if(AttractsBirds()) {
			FlyingMovementController mc = GetComponentInChildren<FlyingMovementController>();
			if(mc != null) {
				mc.FlyOff();
			}
		}
		PlayDefaultFocusAnimation();
		return false;
	}

	public override bool OnLongClick(PointerEventData eventData) {
		DestroyLongClickArrow();
		// Only movable decorations already on the map react: the first long click focuses and
		// opens the info panel, a later one on a focused decoration starts a drag.
		if(IsMovable() && isPlacedOnMap) {
			if(isFocused) {
				if(!isDragging) {
					StartDrag();
				}
			}
			else {
				OnFocusGained();
				UIController.instance.ShowDecorationInfoPanel(this);
				CameraController.instance.Follow(GetCameraTarget);
				StartCoroutine(DragMonitor(eventData.pointerId));
			}
			return true;
		}
		return false;
	}

	protected override void OnPointerUp() {
		base.OnPointerUp();
		if(isFocused) {
			CameraController.instance.StopFollowing();
		}
	}

	/// <summary>
	/// Runs while the pointer stays pressed and no drag has begun; the check follows the yield, so
	/// it first compares on the next frame, and it starts a drag once the tracked position has
	/// moved at least the touch slop.
	/// </summary>
	IEnumerator DragMonitor(int pointerId) {
		float dragSlop = Utils.GetTouchSlopTolerance();
		Vector3 grabPosition = trackedPosition;
		while(InputModule.GetInputPressed(pointerId) && !isDragging) {
			yield return null;
			if(Vector3.Distance(trackedPosition, grabPosition) >= dragSlop) {
				StartDrag();
				yield break;
			}
		}
	}

	public override void OnFocusGained() {
		base.OnFocusGained();
		_materialModifier.SetOutlineEnabled(true);
	}

	public override void OnFocusLost() {
		base.OnFocusLost();
		_materialModifier.SetOutlineEnabled(false);
		if(!IsAnimated()) {
			// OnPointerInteraction cancels this delayed switch-off if the decoration is touched
			// again within the second.
			Invoke(DisableAnimator, 1f);
		}
	}

	protected override void OnPointerInteraction() {
		CancelInvoke(DisableAnimator);
		SetAnimatorEnabled(true);
		if(isFocused) {
			CameraController.instance.Follow(GetCameraTarget);
			StartCoroutine(DragMonitor(trackedPointerId));
		}
	}

	protected override void OnInputEnd(int pointerId, bool canceled) {
		base.OnInputEnd(pointerId, canceled);
		if(!IsAnimated()) {
			DisableAnimator();
		}
	}

	private void DisableAnimator() {
		SetAnimatorEnabled(false);
	}

	protected override void OnDropSuccessful() {
		if(_animator) {
			SetAnimatorEnabled(true);
			// Rebind resets the animator before the base drop handling runs.
			_animator.Rebind();
		}
		base.OnDropSuccessful();
		SoundManager.instance.Play("dragEnd");
	}

	protected override void OnDragEnd(bool dropped) {
		base.OnDragEnd(dropped);
		_materialModifier.SetOutlineEnabled(isFocused);
	}

	public override void OnBeforeMapPlace() {
		base.OnBeforeMapPlace();
		GameController.decorations.Add(this);
	}

	protected override void OnResetState() {
		base.OnResetState();
		transform.localRotation = Quaternion.identity;
		_angleIndex = 0;
	}

	public override void Dispose() {
		GameController.decorations.Remove(this);
		base.Dispose();
	}

	public override void ReadState(StateReader reader) {
		base.ReadState(reader);
		// Loaded decorations do not pass through normal placement, so they register in
		// GameController.decorations here.
		OnBeforeMapPlace();
		float currentY = transform.rotation.eulerAngles.y;
		for(int i = 0; i < ANGLES.Length; i++) {
			// Euler yaw is read in the 0 to 360 range, so -90 comes back as 270 and 180 - 270 =
			// -90 matches index 1; if nothing matches, _angleIndex keeps its value.
			if(currentY == ANGLES[i] || 180f - currentY == ANGLES[i]) {
				_angleIndex = i;
				break;
			}
		}
	}
}
