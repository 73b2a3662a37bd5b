/// <summary>
/// Extends AnimalInfoPanel for producing animals
/// </summary>
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Panel for producing animals: feed and collect by dragging actions onto the field, plus rushing
/// production.
/// </summary>
public class ProducingAnimalPanel : AnimalInfoPanel
{
	/// <summary>
	/// Category index of the feed/collect action list, and also the list position of the feed
	/// action.
	/// </summary>
	const int ACTION_FEED = 0;
	/// <summary>
	/// List position of the collect action inside the feed category.
	/// </summary>
	const int ACTION_COLLECT = 1;

	ProducingAnimal _producingAnimal;

	/// <summary>
	/// State seen on the last LazyUpdate, used to refresh drag status only when the state changes.
	/// </summary>
	ProductionController.State _previousState;

	// UI
	ProgressBar _productionBar;
	RushButton _rushButton;
	GameObject _idleBar;
	Image _productIcon;
	Text _idleText;

	// Drag operations
	ObjectSwipeDetector _swipe = null;

	/// <summary>
	/// Looks up status bar, rush and help controls by path, so the prefab hierarchy names must
	/// match.
	/// </summary>
	protected override Transform CreateContentView() {
		var transform = base.CreateContentView();

		// Production controls
		_idleBar = transform.Find( "StatusBar/Idle" ).gameObject;
		_idleText = _idleBar.GetComponentInChildren<Text>();

		_productIcon = transform.Find( "StatusBar/Product/Image" ).GetComponent<Image>();
		_productionBar = transform.Find( "StatusBar/ProgressBar" ).GetComponent<ProgressBar>();
		_productionBar.gameObject.SetActive( true );
		_rushButton = transform.Find( "StatusBar/RushButton" ).GetComponent<RushButton>();
		_rushButton.onRush = OnRush;

		// Help button
		Button helpButton = transform.Find( "HelpButton" ).GetComponent<Button>();
		helpButton.gameObject.SetActive( true );
		Utils.SetListener( helpButton.onClick, OnHelpClick );
			
		return transform;
	}

	/// <summary>
	/// The hint shown depends on production state: the feed hint while idle, otherwise the collect
	/// hint.
	/// </summary>
	void OnHelpClick() {
		// Feed help panel?
		if( productionController.IsIdle() ) {
			UIController.instance.ShowAnimalFeedHintPanel( this );
		}
		// Animal ready help panel
		else {
			UIController.instance.ShowAnimalCollectHintPanel( this );
		}
	}

	protected override string GetContainerName() {
		return Prefabs.UI_ANIMAL_PANEL_CONTENT;
	}

	/// <summary>
	/// The product icon is filled before the base apply, so it needs _producingAnimal set first.
	/// </summary>
	protected override void ApplyObject( object obj ) {
		// Cast object
		_producingAnimal = obj as ProducingAnimal;

		// Fill product picture
		DisplayProductIcon( _producingAnimal.productionController.IsIdle() ? null : _producingAnimal.GetProductType() );

		// Apply object (boom!)
		base.ApplyObject( obj );

		// Equivalent to trigger a "default" category
		_actionSwitches.SetCurrent( _currentCategory, true );
		// Drag flags depend on the list items created by SetCurrent, so this must run after it.
		UpdateStatus();
	}

	/// <summary>
	/// A null type hides the icon and clears its sprite, for example while the animal is idle.
	/// </summary>
	private void DisplayProductIcon(System.Type type) {
		// Hide image if not available
		_productIcon.gameObject.SetActive( type != null );

		if( type == null ) {
			UIController.RemoveSprite( _productIcon );
		} else {
			UIController.DisplaySprite( type, _productIcon );
		}
	}

	/// <summary>
	/// The feed category builds its own two-item list: food sprite at index 0, collect at index 1.
	/// </summary>
	protected override RecyclerAdapter GetAdapter(int category) {
		// Animal actions are custom for each animal type
		if( category == ACTION_FEED ) {
			System.Type foodType = _producingAnimal.GetFood().GetType();
			SimpleActionAdapter adapter = new SimpleActionAdapter( new string[] {
				UIController.GetSpriteName(foodType),
				"action_collect"
			} );

			adapter.decorator = DecorateDefaultActions;
			return adapter;
		}

		// Otherwise let's do it as usual
		return base.GetAdapter( category );
	}

	// <summary>
	// Decorator method for ListItems shown by the SimpleActionAdapter
	// </summary>
	/// <param name="item">The list item.</param>
	void DecorateDefaultActions( ListItem item ) {
		// Reuse same sprite as shop/collections.
		UIController.DisplaySprite( (string)item.tagObject, item.GetCachedComponent<Image>("Icon") );

		// Badge
		item.badge.showZeros = true;

		// For the feeding panel
		if( item.index == ACTION_FEED ) {
			// Show how much we can feed with current available food
			item.badge.badge = _producingAnimal.GetFood().GetStorageCount().ToString();

			// Same tooltip as shop
			var feedType = _producingAnimal.GetFood().GetType();
			// feedType is captured here, so the tooltip keeps showing this food even after the
			// list is rebuilt.
			item.onTooltip = (li) => Tooltip.Show( li.tooltipAnchor, Product.GetName(feedType), Product.GetDescription(feedType) );
		}
		// For the collecting action
		else {
			// No badge
			item.badge.HideBadges();

			// No tooltip
			item.onTooltip = null;
		}
	}

	/// <summary>
	/// The feed switch skips the base handling and shows the custom feed/collect list directly.
	/// </summary>
	protected override void OnActionSwitchSelected(CheckableButton b, int index) {
		// If it's the feeding switch, go to the feeding panel
		if( index == ACTION_FEED ) {
			DisplayActions( ACTION_FEED );
			return;
		}

		// Otherwise do default behaviour
		base.OnActionSwitchSelected( b, index );
	}

	// <summary>
	// The "rush" button has been pressed!
	// </summary>
	void OnRush( ProductCount price ) {
		// Let the production go!
		_producingAnimal.productionController.RushProduction( price );

		// If there are other animals in production, set as current switch current
		Animal animalInProduction = _producingAnimal.building.animals.Find(
			(a) => (a as ProducingAnimal).productionController.IsInProduction()
		);

		// Focus moves to another animal of the same building that is still producing, if there is
		// one.
		if( animalInProduction != null) {
			SwitchFocusedObject( animalInProduction );
		}
	}

	protected override void OnCategoryChanged(int current) {
		UpdateStatus();
	}

	/// <summary>
	/// Runs only while the panel is active. It toggles rush or idle UI and refreshes drag status
	/// when the state changes.
	/// </summary>
	protected override void LazyUpdate() {
		if( gameObject.activeSelf ) {
			AnimalProductionController p = _producingAnimal.productionController;

			// Store status
			ProductionController.State state = p.state;
			float prod = p.productionProgress;
			int secondsLeft = p.GetSecondsLeft();				
			bool productionActive = p.IsInProduction();

			// Show UI for "in production" or "animal idle"
			_rushButton.gameObject.SetActive( productionActive );
			_productionBar.gameObject.SetActive( productionActive );
			_idleBar.SetActive( !productionActive );

			// Refresh rush price
			if( productionActive ) {
				_rushButton.rushPriceAmount = p.GetRushPrice();
			} else {
				_idleText.text = _producingAnimal.FormatProductionTimeLeft();
			}

			SetProgress( prod, secondsLeft );

			// Update category if state has changed
			if( _previousState != state ) {
				// Drag enablement follows state changes, for example idle to in production.
				UpdateStatus();
			}

			// Store last update
			_previousState = state;
		}
	}

	/// <summary>
	/// secondsLeft is not used, the text comes from FormatProductionTimeLeft.
	/// </summary>
	void SetProgress( float productionProgress, int secondsLeft ) {
		_productionBar.SetProgress( productionProgress );
		_productionBar.text = _producingAnimal.FormatProductionTimeLeft();
	}

	/// <summary>
	/// Updates the status of the _animal. Specially the drag status.
	/// </summary>
	protected virtual void UpdateStatus() {
		// Only feed or collect if we are in the right category!
		if( _currentCategory == ACTION_FEED ) {
			// Activate feed drag if there is at least one hungry animal
			_list.GetItem( 0 ).dragEnabled = _producingAnimal.building.HasHungryAnimal();

			// Activate collect drag if there is at least one collectable product
			_list.GetItem( 1 ).dragEnabled = _producingAnimal.building.HasReadyAnimal();
		}
	}

	#region dragging

	/// <summary>
	/// A swipe is created only in the feed category, and the raycast width is scaled from the
	/// item's width.
	/// </summary>
	protected override void OnDragStart( DragObject item ) {
		// Start the drag operation
		if( _currentCategory == ACTION_FEED ) {
			// The item is an ListItem, so the index is associated to the action
			bool feedAction = (item as ListItem).index == 0;

			// Extend rect size for easier raycasting
			float thickness = item.worldRect.width * DEFAULT_HIT_RECT_FACTOR;

			// Create the swipe object
			if( feedAction ) {
				// Feeding needs this panel reference, collecting needs only the animal type.
				_swipe = new AnimalFeeder( this, _animal.GetType() ) { raycastThickness = thickness };
			} else {
				_swipe = new AnimalCollector( _animal.GetType() ) { raycastThickness = thickness };
			}
		}

		// Call the base class
		base.OnDragStart( item );
	}

	/// <summary>
	/// While a swipe exists it drives the drag result, and the base drag is skipped.
	/// </summary>
	protected override bool OnDrag( DragObject item ) {
		// Update the local swipe
		if( _swipe != null ) return _swipe.Update();

		// Fallback to the base class
		return base.OnDrag( item );
	}

	/// <summary>
	/// The base end runs first, then a performed swipe marks the item as dropped.
	/// </summary>
	protected override void OnDragEnd( DragObject item ) {
		// Call the base class
		base.OnDragEnd( item );

		// Set the local swipe as performed
		if( _swipe != null && _swipe.actionPerformed ) {
			item.dropResult = DragObject.DropResult.DROPPED;
		}

		// Always release the local swipe
		_swipe = null;
	}

	/// <summary>
	/// Index 1 is collect, so the toast names the missing ready animals. Otherwise no animal is
	/// hungry.
	/// </summary>
	protected override void OnDragWhenDisabled(DragObject item) {
		// Help message for collecting action
		if( (item as ListItem).index == 1 ) {
			UIController.ShowToastMessage( Utils.GetLocalized("Panel.Animal.NoReadyAnimals"));
		}

		// Help message for feeding action
		else {
			UIController.ShowToastMessage( Utils.GetLocalized("Panel.Animal.NoHungryAnimals"));
		}
	}

	#endregion

	public RushButton rushButton { get { return _rushButton; } }
	/// <summary>
	/// Throws if no animal has been applied yet.
	/// </summary>
	public ProductionController productionController { get { return _producingAnimal.productionController; } }
}
