/*
 * The production panel base for staged buildings, with action indices for water, harvest and plow.
 * While _swiper is set, drag updates go to it instead of the base drag handling. OnDragEnd clears
 * _swiper. The name label shows the product of the current recipe when there is one.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class StagedProductionBuildingPanel : ProductionPanel {

	protected const int ACTION_WATER = 0;
	protected const int ACTION_HARVEST = 1;
	protected const int ACTION_PLOW = 2;

	StagedProductionBuilding _building;

	protected ObjectSwipeDetector _swiper;

	protected override void ApplyObject(object obj) {
		_building = obj as StagedProductionBuilding;
		base.ApplyObject(obj);
		if(_controller.currentRecipe != null) {
			_name.text = _controller.currentRecipe.product.product.GetName();
		}
	}

	protected override void OnProductionStateChanged(ProductionController.State state) {
		base.OnProductionStateChanged(state);
		if(!IsHidden()) {
			// Content is visible only while the building is in production. An anchored panel also
			// shows the watering action.
			_content.gameObject.SetActive(_controller.IsInProduction());
			if(isAnchored) {
				DisplayActions(ACTION_WATER);
			}
		}
	}

	protected override bool OnDrag(DragObject item) {
		if(_swiper != null) {
			return _swiper.Update();
		} else {
			return base.OnDrag(item);
		}
	}

	protected override void OnDragEnd(DragObject item) {
		base.OnDragEnd(item);
		if(IsHidden()) {
			Dismiss();
		}
		_swiper = null;
		if(!IsShowing()) {  // stop it even if object is not in good state
			// The drop result is reset whenever the panel is not showing at drag end.
			item.dropResult = DragObject.DropResult.NONE;
		}
	}

	public class WateringAdapter : SimpleActionAdapter {
		public WateringAdapter() : base(new string[] { "action_rush" }) {
			decorator = (li) => {
				UIController.DisplaySprite((string)li.tagObject, li.GetCachedComponent<Image>("Icon"));
				// The badge shows the water count even when it is zero.
				li.badge.showZeros = true;
				li.badge.badge = Storage.GetCount(typeof(Water)).ToString();
			};
		}
	}
}
