/*
 * Extends the animal panel for pets with four care tabs (fun, feed, heal and energy), each backed
 * by a status bar and a list of products. Tab indices are zero-based while category ids start at
 * 1, so the tab handler adds 1 and ApplyObject subtracts 1. Dragging food, medicine or energizers
 * onto the pet spends one through IngredientsManager, then OnEat animates the points into the
 * matching bar. Dragging a toy instead dismisses the panel and lets the camera follow the pointer;
 * releasing it starts play, and ApplyObject later credits the score through OnPlayedWithToy.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class PetInfoPanel : AnimalInfoPanel {

    public const int ACTIONS_FUN = 3;
    public const int ACTIONS_FEED = 4;
    public const int ACTIONS_HEAL = 5;
    public const int ACTIONS_ENERGY = 6;

	/// <summary>
	/// Toy list that sorts unlocked toys first, then alphabetically by type name, and builds
	/// tooltips showing card progress.
	/// </summary>
	private class ToysAdapter : ProductActionAdapter {
		public ToysAdapter( IEnumerable items ) : base( items ) {
			_items.Sort( Comparator );
		}

		private int Comparator ( Product p1, Product p2 ) {
			if ( p1.IsUnlocked() && !p2.IsUnlocked() ) {
				return -1;
			} else if ( !p1.IsUnlocked() && p2.IsUnlocked() ){
				return 1;
			}

			return p1.GetType().Name.CompareTo( p2.GetType().Name );
		}

		protected override void Decorate( ListItem li ) {
			base.Decorate( li );

			Toy toy = li.tagObject as Toy;

			bool hasTime = toy.GetPlayTime() > 0;
			// Toys with a play time get a second tooltip row for the clock, so itemCount is 2.
			int itemCount = !hasTime ? 1 : 2;
			string subtitle;

			if ( toy.IsUnlocked() ) {
				subtitle = null;
			} else {
				// Cards still needed: a target of 10 with 7 stored shows 3. Unlocked toys get no
				// subtitle.
				subtitle = Utils.GetLocalized( "UI.CardsLeft", toy.GetTarget() - toy.GetStorageCount() );
			}
			
			li.onTooltip = i => {
				Tooltip.Show( i.tooltipAnchor, toy.GetName(), subtitle, itemCount, (int index, Transform t  ) => {
					tooltipFormatter( new Ingredient( toy, 1 ), t, index );
				});
			};
		}
	}


	private Pet _pet;
	private Toy _selectedToy;
	private ProgressBarIndicator _funBarIndicator;
	private ProgressBarIndicator _healthBarIndicator;
	private ProgressBarIndicator _fedBarIndicator;
	private ProgressBarIndicator _energyBarIndicator;

	protected override Transform CreateContentView() {
		Transform result = base.CreateContentView();
        _healthBarIndicator = Utils.GetOrAddComponent<ProgressBarIndicator>( result.Find( "HealthStatus" ).gameObject );
        _fedBarIndicator = Utils.GetOrAddComponent<ProgressBarIndicator>( result.Find( "FeedStatus" ).gameObject );
        _funBarIndicator = Utils.GetOrAddComponent<ProgressBarIndicator>( result.Find( "FunStatus" ).gameObject );
        _energyBarIndicator = Utils.GetOrAddComponent<ProgressBarIndicator>( result.Find( "EnergyStatus" ).gameObject );

		// Each status bar's button opens a tooltip with the category name and the bar's current
		// text.
		InitIndicator( _healthBarIndicator, ACTIONS_HEAL );
		InitIndicator( _fedBarIndicator, ACTIONS_FEED );
		InitIndicator( _funBarIndicator, ACTIONS_FUN );
		InitIndicator( _energyBarIndicator, ACTIONS_ENERGY );

		return result;
	}

	private void InitIndicator(ProgressBarIndicator indicator, int category) {
		indicator.progressBar.SetFormatter( new ProgressBar.PercentFormatter() );
		indicator.GetComponent<CheckableButton>().onTooltip = (CheckableButton b) => {
			ShowStatusTooltip(category, indicator.progressBar as ProgressButton);
		};
	}

	protected override string GetContainerName () {
		return Prefabs.UI_PET_PANEL_CONTENT;
	}

	protected override void Focus(object obj, bool positionChanged) {
		MapObject mapObject = obj as MapObject;
		Bounds bounds = mapObject.GetBounds();
		float zLength = bounds.size.z;

		Vector3 size = bounds.size;
		// The bounds become a cube at 90% of the largest side, so a size of (2, 1, 4) gives 3.6 on
		// each axis.
		float maxSize = Mathf.Max( size.x, size.y, size.z) * 0.9f;
		bounds.size = Vector3.one * maxSize;

		CameraController camera = CameraController.instance;

		// Shifts the focus point to the camera's left by a fifth of the depth, 0.8 for a depth of
		// 4; the result stored in _cameraData lets the base panel zoom back on dismiss.
		Vector3 displacement = mapObject.transform.position + camera.transform.TransformDirection(Vector3.left * zLength / 5f);
		_cameraData = camera.FocusOnTarget(bounds, displacement, GetScreenFreeSpace(), 1);
	}

	protected override void OnActionSwitchSelected(CheckableButton b, int index ) {
        // Tab index 2 maps to ACTIONS_FUN; indices 0 and 1 pass to the base as hats and glasses.
        switch ( index + 1 ) {
            case ACTIONS_FUN:
                OnToysClick();
                break;

            case ACTIONS_FEED:
                OnFeedClick();
                break;

            case ACTIONS_HEAL:
                OnHealClick();
                break;

            case ACTIONS_ENERGY:
                OnEnergyClick();
                break;

            default:
                base.OnActionSwitchSelected( b, index + 1 );
                break;
        }
	}

	protected override RecyclerAdapter GetAdapter (int category) {
		switch ( category ) {
			case ACTIONS_FUN:
				return new ToysAdapter( _pet.GetToys().Where( t => t.IsRevealed() ) ) {
					showBadges = false,
					tooltipFormatter = ( product, transform,index ) => {
						FormatTooltip( product, transform, index, _funBarIndicator.GetComponent<ProgressButton>() );
					}
				};
			case ACTIONS_FEED:
				return new ProductActionAdapter( _pet.GetFoodProducts().Where( p => p.IsUnlocked() ) ) {
					tooltipFormatter = ( product, transform,index ) => {
						FormatTooltip( product, transform, index, _fedBarIndicator.GetComponent<ProgressButton>() );
					}
				};

			case ACTIONS_HEAL:
				return new ProductActionAdapter( _pet.GetMedicines().Where( p => p.IsUnlocked() ) ) {
					tooltipFormatter = ( product, transform,index ) => {
						FormatTooltip( product, transform,index, _healthBarIndicator.GetComponent<ProgressButton>() );
					}
				};
			case ACTIONS_ENERGY:
				return new ProductActionAdapter( _pet.GetEnergizers().Where( p => p.IsUnlocked() ) ) {
					tooltipFormatter = ( product, transform,index ) => {
						FormatTooltip( product, transform, index, _energyBarIndicator.GetComponent<ProgressButton>() );
					}
				};
		}
		return base.GetAdapter( category );
	}

	private void FormatTooltip (Ingredient i, Transform t, int index, ProgressButton pb) {
		// Row 0 shows the bar icon with the points; any other row shows the toy's play time, such
		// as "30s".
		if ( index == 0 ) {
			t.GetComponentInChildren<Image>().sprite = pb.image.sprite;
			t.GetComponentInChildren<Text>().text = string.Format("+{0}", i.product.GetPoints());
		} else {
			UIController.DisplaySprite( "clock_icon", t.GetComponentInChildren<Image>() );
			t.GetComponentInChildren<Text>().text = string.Format("{0}s", (i.product as Toy).GetPlayTime());
		}
	}

	private void ShowStatusTooltip(int category, ProgressButton pb) {
		Tooltip.Show( pb.transform as RectTransform, this.GetCategoryName(category), null, 1, (int i, Transform t) => {
			t.GetComponentInChildren<Image>().sprite = pb.image.sprite;
			t.GetComponentInChildren<Text>().text = pb.text;
		});
	}

	private string GetCategoryName(int category) {
		switch (category) {
		case ACTIONS_FUN: return "Fun";
		case ACTIONS_FEED: return "Fed";
		case ACTIONS_HEAL: return "Health";
		// Any category other than the first three reads as Energy.
		default: return "Energy";
		}
	}

	protected override void DisplayActions ( int category ) {
        // Category 0 asks for the tab chosen from the pet's state.
        if (category == 0) {
            category = GetDefaultAction();
        }
		base.DisplayActions( category );
	}

	protected override void ApplyObject( object obj ) {
		_pet = obj as Pet;
		LazyUpdate();
		
		// Opening the panel stops any toy play in progress; a controller left waiting for
		// attention has its score credited first.
		if ( _pet.toyController != null ) {
			if ( _pet.playing ) {
				_pet.toyController.Stop();
			}

			if ( _pet.toyController.state == ToyController.State.ATTENTION ) {
				OnPlayedWithToy();
			}
		}

		base.ApplyObject( obj );
		// Syncs the tab strip with the category, converted back to a zero-based index.
		_actionSwitches.SetCurrent( _currentCategory - 1, true );
	}

	private int GetDefaultAction () {
		// A playing pet opens on fun. Otherwise the lowest stat wins, and ties go to the earlier
		// check in the order fed, health, energy, fun: fed 0.5, health 0.3 and energy 0.3 picks
		// health.
		if ( _pet.playing ) {
			return ACTIONS_FUN;
		}

		float min = _pet.state.fed;
		int selected = ACTIONS_FEED;

		if ( _pet.state.health < min ) {
			min = _pet.state.health;
			selected = ACTIONS_HEAL;
		}

		if ( _pet.state.energy < min ) {
			min = _pet.state.energy;
			selected = ACTIONS_ENERGY;
		}

		if ( _pet.state.fun < min ) {
			selected = ACTIONS_FUN;
		}

		return selected;
	}

	public void OnHealClick () {
		DisplayActions( ACTIONS_HEAL );
	}

	public void OnToysClick () {
		DisplayActions( ACTIONS_FUN );
	}

	public void OnEnergyClick () {
		DisplayActions( ACTIONS_ENERGY );
	}

	public void OnFeedClick () {
		DisplayActions( ACTIONS_FEED );
	}

	protected override void OnDragStart (DragObject item) {
		if ( _currentCategory == ACTIONS_FUN ) {
			Tooltip.DismissCurrent();
			Toy toy = (item as ListItem).tagObject as Toy;
			// Picking a toy up dismisses the panel at once and hands the camera to the pointer.
			OnToySelected(toy);
		}

		base.OnDragStart(item);
	}

	protected override bool OnFrameEnter (DragObject item) {
		switch ( _currentCategory ) {
			case ACTIONS_FUN:
				return true;
			case ACTIONS_FEED:
			case ACTIONS_HEAL:
			case ACTIONS_ENERGY:
				Product product = (item as ListItem).tagObject as Product;
				// Hover feedback on the pet, cleared again in OnFrameExit.
				_animal.OnProductHover( product, true );
				return true;
		}

		return base.OnFrameEnter(item);
	}

	protected override void OnFrameExit( DragObject item ) {
		switch ( _currentCategory ) {
			case ACTIONS_FUN:
				break;
			case ACTIONS_FEED:
			case ACTIONS_HEAL:
			case ACTIONS_ENERGY:
				Product product = (item as ListItem).tagObject as Product;
				_animal.OnProductHover( product, false );
				break;
		}
	}

	protected override bool OnDragEndInFrame(DragObject item) {
		bool returnToPool = true;

		switch ( _currentCategory ) {
			case ACTIONS_FUN:
				break;

			case ACTIONS_FEED:
			case ACTIONS_HEAL:
			case ACTIONS_ENERGY:
				Product product = ( item as ListItem).tagObject as Product;
				Ingredient ingredient = new Ingredient( product, 1 );
				// The return value tracks whether one unit can be spent; OnEat runs only through
				// the IngredientsManager callback.
				returnToPool = ingredient.CanSpend();

				IngredientsManager.TryToUseIngredients( this, new Ingredient[] { ingredient }, () => {
					OnEat( product );
				});

				break;
		}

		return returnToPool;
	}

	protected override void OnHidden (bool hidden) {
		base.OnHidden (hidden);
		// When the panel reappears while the pet waits for food, the hover state is cleared with a
		// null product.
		if ( !hidden && _animal.isWaitingForFood ) {
			_animal.OnProductHover( null, false );
		}
	}

	protected override void OnDragEnd ( DragObject item ) {
		base.OnDragEnd(item);

		// Releasing a selected toy starts play and stops the camera from following the pointer.
		if ( _currentCategory == ACTIONS_FUN && _selectedToy != null ) {
			Dismiss();

			_pet.PlayWithToy( _selectedToy );
			item.dropResult = DragObject.DropResult.DROPPED;
			CameraController.instance.StopFollowing();
		}
	}

	public void OnEat ( Product product ) {
		Food food = product as Food;
		_animal.OnProductDrop( product );
		// Removes one item of the product's type from storage after the pet receives it.
		Storage.Remove( food.GetType() );
		
		UIController.ShowProductToast( food.GetType(), 1, _animal.transform.position );
		ProgressBarIndicator bar;
		// Medicine feeds the health bar, Energizer the energy bar and anything else the fed bar;
		// the bar's own icon is the sprite flown to it.
		if ( food is Medicine ) {
			bar = _healthBarIndicator;
		} else if ( food is Energizer ) {
			bar = _energyBarIndicator;
		} else {
			bar = _fedBarIndicator;
		}

		Sprite sprite = bar.transform.Find("Image").GetComponent<Image>().sprite;
	
		new ProductCount( new GenericHUDItem( bar.transform, sprite ), (int)product.GetPoints() ).CollectAndAnimate( _pet.transform.position, true );
		_animal.Eat( food );
		SoundManager.instance.Play( "claimReward" );
		bar.LockForAnimation();
	}

	private void OnPlayedWithToy () {
		int points = _pet.toyController.pointsScored;
		_pet.AddFun( points );
		Sprite sprite = _funBarIndicator.transform.Find("Image").GetComponent<Image>().sprite;
		new ProductCount( new GenericHUDItem( _funBarIndicator.transform, sprite ), points ).CollectAndAnimate( _pet.transform.position, true );
		SoundManager.instance.Play( "claimReward" );
		
		// Fires play-finished before the general care event.
		Events.Trigger( GameEvent.Type.PET_PLAY_FINISHED, _pet );
		Events.Trigger( GameEvent.Type.PET_CARE, _pet );

		_funBarIndicator.LockForAnimation();
		UIController.hud.HideAttention();
	}

	protected override void LazyUpdate() {
		base.LazyUpdate();

		AnimalState state = _pet.state;
		_funBarIndicator.SetProgress( state.fun);
		_fedBarIndicator.SetProgress( state.fed );
		_healthBarIndicator.SetProgress( state.health );
		_energyBarIndicator.SetProgress( state.energy );
	}

	protected override void OnDismiss() {
		base.OnDismiss();

		// Stops any bar animation left running by LockForAnimation.
		_funBarIndicator.StopAnimation();
		_fedBarIndicator.StopAnimation();
		_healthBarIndicator.StopAnimation();
		_energyBarIndicator.StopAnimation();
	}

	public void OnToySelected ( Toy toy ) {
		_selectedToy = toy;
		SetDismissWithParent( true );
		Dismiss();
		CameraController.instance.ZoomTo( DEFAULT_HIT_RECT_FACTOR, 1 );

		CameraController.instance.Follow( () => {
			return Utils.PointToGround( Input.mousePosition );
		});
	}
	public CheckableButton GetStatusButton ( int index ) {
		// The index goes straight to the button group, so it is zero-based, one less than the
		// category id.
		return _actionSwitches.GetButton( index );
	}
}
