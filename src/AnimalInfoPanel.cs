/*
 * Drives a floating panel for one farm animal: renaming it, showing its love as hearts, and
 * putting on or pulling off hats and glasses. Subclasses supply the content prefab name.
 * CreateContentView wires the widgets, ApplyObject binds and focuses the animal, and OnDismiss
 * unfocuses it and undoes any camera zoom stored in _cameraData. The selected tab sets a category,
 * and the category picks the adapter listing unlocked Glasses or Hat products; dropping an item on
 * the animal equips it. Swiping a worn item starts a coroutine that drags it off under the pointer
 * and drops it as a bouncing object.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Linq;
using System;

public abstract class AnimalInfoPanel : FloatingPanel {

	/// <summary>
	/// Category ids shared by _currentCategory, the tab handler and GetAdapter; a subclass
	/// continues the numbering from 3.
	/// </summary>
	public const int ACTIONS_HATS = 1;
	public const int ACTIONS_GLASSES = 2;

	protected FarmAnimal _animal;

	private InputField _animalNameText;
	private Image _glassesIcon;
	private Image _hatIcon;
	protected bool _isDraggingWearable;
	private ToggleBar _hearts;
	protected CheckableButtonGroup _actionSwitches;
	/// <summary>
	/// Camera data saved by a subclass's Focus; OnDismiss zooms back to value2 and clears it, so
	/// the restore happens once per focus.
	/// </summary>
	protected Pair<Vector3, float> _cameraData;

	protected abstract string GetContainerName ();

	protected override Transform CreateContentView() {
		Transform contents = ObjectPool.GetObject<GameObject>( GetContainerName() ).transform;

		_animalNameText = contents.Find("Name").GetComponent<InputField>();
		_animalNameText.characterLimit = Values.ANIMAL_NAME_CHARACTER_LIMIT;
		_animalNameText.onEndEdit.AddListener( OnAnimalNameChanged );

		Button button = contents.Find("ActionSwitch/Glasses").GetComponent<Button>();
		_glassesIcon = button.transform.GetChild(0).GetComponent<Image>();

		button = contents.Find("ActionSwitch/Hats").GetComponent<Button>();
		_hatIcon = button.transform.GetChild(0).GetComponent<Image>();

		_hearts = contents.Find("Hearts").GetComponent<ToggleBar>();
		_actionSwitches = contents.GetComponent<CheckableButtonGroup>();
		_actionSwitches.onTabChanged = OnActionSwitchSelected;

        return contents;
	}

	protected override void ApplyObject(object obj) {
		_animal = obj as FarmAnimal;
		_animal.OnFocus(true);
		_animalNameText.text = _animal.animalName;
		
		RefreshHearts();

		base.ApplyObject(obj);
	}

	private void RefreshHearts() {
		_hearts.SetLevel(_animal.love);
	}

	public override void OnBeforeShow() {
		base.OnBeforeShow();
		// Registered here and unregistered in OnDismiss, so the action list is rebuilt whenever a
		// product is removed while the panel is shown.
		Events.Register( OnProductRemoved, GameEvent.Type.PRODUCT_REMOVED );
	}

	protected override void OnDismiss() {
		base.OnDismiss();
		_animal.OnFocus(false);
		Events.Unregister( OnProductRemoved, GameEvent.Type.PRODUCT_REMOVED );

		if ( _cameraData != null ) {
			CameraController.instance.ZoomTo(_cameraData.value2, 1);
			_cameraData = null;
		}
	}

	private void OnProductRemoved(GameEvent ev) {
		RefreshActions();
	}

	protected virtual void OnActionSwitchSelected(CheckableButton b, int index) {
        switch (index) {
            case ACTIONS_GLASSES:
                OnGlassesClick();
                break;

            case ACTIONS_HATS:
                OnHatsClick();
                break;
        }
    }

	protected override RecyclerAdapter GetAdapter (int category) {

		switch ( category ) {
			case ACTIONS_GLASSES:
				// The glasses category lists unlocked Glasses; every other category, hats
				// included, falls to the default branch with unlocked Hats.
				return new ProductActionAdapter( Storage.GetProducts<Product>( typeof(Glasses) ).Where( w => w.IsUnlocked() ) ) {
					tooltipFormatter = ( product, transform, index ) => {
						FormatTooltip(product, transform);
					},
					showBadges = false
				};
			
			default:
				return new ProductActionAdapter( Storage.GetProducts<Product>( typeof(Hat) ).Where( w => w.IsUnlocked() ) ) {
					tooltipFormatter = ( product, transform, index ) => {
						FormatTooltip(product, transform);
					},
					showBadges = false
				};
		}
	}
	private void FormatTooltip (Ingredient i, Transform t) {
		UIController.DisplaySprite( "Heart_Icon", t.GetComponentInChildren<Image>() );
		// Tooltip row with a heart icon and the product's points; a product worth 5 points shows
		// "+5".
		t.GetComponentInChildren<Text>().text = string.Format("+{0}", i.product.GetPoints());
	}

	private void OnAnimalNameChanged (String newName) {
		// An empty name is rejected, and the field is reset to the animal's current name.
		if ( newName.Length > 0 ) {
			_animal.animalName = newName;
		} else {
			_animalNameText.text = _animal.animalName;
		}
	}

	public void OnGlassesClick () {
		DisplayActions(ACTIONS_GLASSES);
	}

	public void OnHatsClick () {
		DisplayActions( ACTIONS_HATS );
	}

	protected override void OnInputOnFocusedObjectStarted ( int pointerIndex ) {
		// A press starts a pan recognizer only when the animal already wears an item of the shown
		// kind; the camera stays disabled until the touch ends or the swipe starts the drag.
		if ( _currentCategory == ACTIONS_GLASSES  || _currentCategory == ACTIONS_HATS ) {
			Wearable wearable = _animal.GetWearable( GetCurrentWearableKind() );
			if (wearable != null) {
				TKPanRecognizer r = new TKPanRecognizer(0.5f);
				r.gestureRecognizedEvent += OnAnimalSwipe;
                r.touchEndedEvent += (TKAbstractGestureRecognizer recognizer) => {
                    CameraController.Enable(true);
                    TouchKit.removeGlobalGestureRecognizer(recognizer);
                };
                TouchKit.addGlobalGestureRecognizer( r );

				CameraController.Enable(false);
			}
		}
	}

	protected override bool ShouldDismissOnFocusedObjectDrag () {
		// && binds tighter than ||, so the panel stays open while a wearable is being dragged, or
		// while the animal wears the kind shown on the current tab.
		if ( _isDraggingWearable 
			|| _currentCategory == ACTIONS_GLASSES && _animal.GetWearable(Glasses.KIND) != null
			|| _currentCategory == ACTIONS_HATS && _animal.GetWearable(Hat.KIND) != null ) {
			return false;
		}

		return true;
	}

	protected override bool IsPointerOnFocusedObject ( Vector3 location ) {
		if ( _list.isDragging ) {
			if ( _currentCategory == ACTIONS_GLASSES || _currentCategory == ACTIONS_HATS ) {
				Bounds bounds = _animal.GetBounds();
				// Setting min keeps max, so only the upper 65% of the bounds counts as a drop
				// target: min.y 0 with size.y 2 becomes min.y 0.7.
				bounds.min = new Vector3( bounds.min.x, bounds.min.y + bounds.size.y * 0.35f, bounds.min.z );
				Ray ray = Camera.main.ScreenPointToRay(location);

				return bounds.IntersectRay( ray );
			}
		}

		// Otherwise the pointer is on the animal only when its ray meets the main collider within
		// the far clip plane.
		Collider collider = _animal.mainCollider;
		Ray mouseRay = Camera.main.ScreenPointToRay( location );
		RaycastHit hit;
		return collider.Raycast ( mouseRay, out hit, Camera.main.farClipPlane );
	}

	private string GetCurrentWearableKind () {
		return _currentCategory == ACTIONS_GLASSES ? Glasses.KIND : Hat.KIND;
	}

	private void OnAnimalSwipe ( TKPanRecognizer recognizer ) {
		TouchKit.removeGlobalGestureRecognizer(recognizer);
		// The drag coroutine runs on UIController.instance rather than on this panel's object.
		UIController.instance.StartCoroutine( WearableDrag( GetCurrentWearableKind() ) );
	}

	private IEnumerator WearableDrag ( string kind ) {
		_isDraggingWearable = true;
		Transform obj = _animal.GetWearableObject(kind);

		CollisionBouncer bounce = null;
		// Waits for the pooled bouncer before using it; bounce is only assigned inside the
		// callback.
		yield return ObjectPool.GetObjectAsync<GameObject>( "Prefabs/Objects/BouncingObject", b => {
			bounce = b.GetComponent<CollisionBouncer>();
		});
		bounce.rigidbody.isKinematic = true;
		bounce.SetModel( obj );

		// The bouncer's screen-space depth is kept fixed, so the item follows the pointer at a
		// constant distance from the camera.
		Vector3 d = Camera.main.WorldToScreenPoint( bounce.transform.position );
		float distance = d.z;
	
		while ( Input.GetMouseButton(0) ) {
			yield return null;
			bounce.MoveToPosition( Camera.main.ScreenToWorldPoint (new Vector3( Input.mousePosition.x, Input.mousePosition.y, distance)) );
		}

		// After release, the item comes off the animal, the hearts refresh and the model falls
		// freely; it goes back to the pool two seconds later.
		_animal.RemoveWearable( kind );
		RefreshHearts();

		bounce.OnFreeFall();
		_isDraggingWearable = false;
		CameraController.Enable(true);

		yield return new WaitForSeconds( 2f );

		bounce.Dispose();
	}

	protected override bool OnFrameEnter (DragObject item) {
		switch ( _currentCategory ) {
			case ACTIONS_GLASSES:
			case ACTIONS_HATS:
				// Entering the frame equips the dragged wearable at once and marks it dropped;
				// other categories return true.
				_animal.SetWearable( (item as ListItem).tagObject as Wearable );
				item.dropResult = DragObject.DropResult.DROPPED;
				RefreshHearts();
				
				return false;
		}

		return true;
	}

    public FarmAnimal animal {
        get { return _animal; }
    }
}
