/*
 * Info panel for animal buildings that offers two drag actions, feed at index 0 and collect at
 * index 1, but only while the building has animals. Dragging an action out starts a swipe detector
 * that feeds or collects from each animal swiped. The drag counts as dropped if any animal was
 * served. A lazy update enables each action only when some animal is hungry or has a product
 * ready; dragging a disabled action shows a toast instead.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.Events;

public class AnimalBuildingInfoPanel : BuildingInfoPanel {

	private const int ACTION_FEED = 0;
	private const int ACTION_COLLECT = 1;

	private AnimalBuilding _animalBuilding;
	private int _animalsLayer;
	private ObjectSwipeDetector _swipe;

    public AnimalBuildingInfoPanel() : base() {

    }

    protected override void Awake() {
        base.Awake();
        _animalsLayer = LayerMask.GetMask("Animals");
    }

	protected override Transform CreateContentView () {
		Transform content = base.CreateContentView ();
		Button button = content.Find ("HelpButton").GetComponent<Button>();
		button.gameObject.SetActive (true);
		Utils.SetListener (button.onClick, OnHelpClick);
		return content;
	}

	/// <summary>
	/// Shows the collect hint when any animal has a product ready, otherwise the feed hint.
	/// </summary>
	private void OnHelpClick() {
		int readyCount = _animalBuilding.GetReadyAnimalCount();
		if (readyCount > 0) {
			UIController.instance.ShowAnimalCollectHintPanel(this);
		} else {
			UIController.instance.ShowAnimalFeedHintPanel(this);
		}
	}
	
	#region show/dismiss
	
	public override void OnBeforeShow () {
		base.OnBeforeShow();
		// Product removals refresh the actions only while the panel is shown; the handler is
		// removed on dismiss.
		Events.Register(OnProductRemoved, GameEvent.Type.PRODUCT_REMOVED);
	}

	protected override void OnDismiss () {
		base.OnDismiss();
		Events.Unregister(OnProductRemoved, GameEvent.Type.PRODUCT_REMOVED);
	}

	#endregion

	#region event callbacks

	private void OnProductRemoved(GameEvent ev) {
		RefreshActions();
	}

	#endregion

	/// <summary>
	/// A building without animals gets no adapter, so no action list is shown.
	/// </summary>
	protected override RecyclerAdapter GetAdapter(int category) {
		if (_animalBuilding.animals.Count > 0) {
			Type foodType = _animalBuilding.GetFeedType();
			SimpleActionAdapter adapter = new SimpleActionAdapter(UIController.GetSpriteName(foodType), "action_collect");
			adapter.decorator = DecorateDefaultActions;
			return adapter;
		}
		return null;
	}

	/// <summary>
	/// The feed item shows the stored feed count, zero included, and a feed tooltip; the collect
	/// item has neither.
	/// </summary>
	private void DecorateDefaultActions(ListItem item) {
		UIController.DisplaySprite((string) item.tagObject, item.GetCachedComponent<Image>("Icon"));
		item.badge.showZeros = true;
		if (item.index == ACTION_FEED) {
			item.badge.badge = Storage.GetCount(_animalBuilding.GetFeedType()).ToString();
			Type feedType = _animalBuilding.GetFeedType();
			item.onTooltip = (li) => {
				Tooltip.Show(li.tooltipAnchor, Product.GetName(feedType), Product.GetDescription(feedType));
			};
		} else {
			item.onTooltip = null;
			item.badge.HideBadges();
		}
	}

	protected override void ApplyObject(System.Object obj) {
		// Set before the base call so the building is known to anything that call triggers.
		_animalBuilding = obj as AnimalBuilding;
		base.ApplyObject(obj);
	}

	#region drag events

	protected override void OnDragStart(DragObject item) {
		base.OnDragStart(item);

		bool isFeed = (item as ListItem).index == ACTION_FEED;
		// Swipe hit thickness scales with the dragged item's on-screen width.
		float hitRectThickness = item.worldRect.width * DEFAULT_HIT_RECT_FACTOR;

		if (isFeed) {
			_swipe = new AnimalFeeder(this, _animalBuilding.GetAnimalType());
		} else  {
			_swipe = new AnimalCollector(_animalBuilding.GetAnimalType());
		}

		_swipe.raycastThickness = hitRectThickness;
	}

	protected override bool OnDrag(DragObject item) {
		if (_swipe != null) {
			return _swipe.Update();
		} else {
			return base.OnDrag(item);
		}
	}

	// Animal building quick actions
	protected override void OnDragWhenDisabled(DragObject item) {
		if ((item as ListItem).index == ACTION_COLLECT) {
			UIController.ShowToastMessage(Utils.GetLocalized("Panel.Animal.NoReadyAnimals"));
		} else {
			UIController.ShowToastMessage(Utils.GetLocalized("Panel.Animal.NoHungryAnimals"));
		}
	}

	/// <summary>
	/// Marks the drag as dropped once the swipe has served at least one animal.
	/// </summary>
	protected override void OnDragEnd(DragObject item) {
		base.OnDragEnd(item);
		if (_swipe != null && _swipe.actionPerformed) {
			item.dropResult = DragObject.DropResult.DROPPED;
		}
	}

	#endregion

	protected override void LazyUpdate () {
		if (_animalBuilding.animals.Count > 0) {
			// Enable and disable quick actions based on animals state
			_list.GetItem(ACTION_FEED).dragEnabled = _animalBuilding.HasHungryAnimal();
			_list.GetItem(ACTION_COLLECT).dragEnabled = _animalBuilding.HasReadyAnimal();
		}
	}
}
