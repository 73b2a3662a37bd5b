/*
 * Panel for a fruit tree whose tools follow the production state. Idle offers watering, in
 * progress a plain action, and done a collect action. Dragging a tool into the frame picks the
 * matching swiper and hides the panel while it is in use.
 */
using UnityEngine;
using System;

/// <summary>
/// Fruit tree panel.
/// </summary>
public class FruitTreePanel : StagedProductionBuildingPanel {
	
	private FruitTree _tree;

	protected override void ApplyObject (System.Object obj)
	{
		// Stores the tree before base setup, which may need it.
		_tree = obj as FruitTree;
		base.ApplyObject (obj);
	}

	// TABZONE - Platform impl.

	protected override RecyclerAdapter GetAdapter (int category)
	{
		switch (_controller.state) {
		// Idle, and any state not listed, offers the watering tool.
		case ProductionController.State.IDLE: 
				return new StagedProductionBuildingPanel.WateringAdapter ();
		case ProductionController.State.IN_PROGRESS:
			return new SimpleActionAdapter();
		case ProductionController.State.DONE:
			return new SimpleActionAdapter("action_collect");
		default:
			return new StagedProductionBuildingPanel.WateringAdapter ();
		}
	}

	protected override bool OnDrag (DragObject item)
	{
		return base.OnDrag (item);
	}

	protected override bool OnFrameEnter (DragObject item)
	{
		switch (_controller.state) {
		// Finished fruit is harvested by swiping across the tree.
		case ProductionController.State.DONE:
			// Harvest way (clear cotton)
			_swiper = new Harvester <FruitTree> {
				raycastThickness = item.worldRect.width * FloatingPanel.DEFAULT_HIT_RECT_FACTOR
			};
			break;
		// Watering way
		case ProductionController.State.IDLE:
		default:
			// The swipe hit width scales with the dragged item's on-screen width.
			_swiper = new WaterDispenser (this) {
				raycastThickness = item.worldRect.width * FloatingPanel.DEFAULT_HIT_RECT_FACTOR
			};
			break;
		}
		
		// Hides the panel so it does not cover the tree during the swipe.
		if (this.IsShowing())
			SetHidden (true);

		return base.OnFrameEnter (item);
	}

}
