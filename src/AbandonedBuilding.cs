using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Ruin of a farm building at the start of a new farm. A click opens the repair panel, and the
/// dropped repair action brings the building back at level 1.
/// </summary>
public class AbandonedBuilding : MonoBehaviour
{
	private Building _building;
	private bool _repairing;

	void OnEnable()
	{
		// Ruin models come back from the pool when a building is set back to level 0.
		_repairing = false;
		_building = null;
	}

	public void OnClick(PointerEventData eventData)
	{
		if (building == null || building.IsRepaired() || _repairing)
		{
			return;
		}
		building.OnFocusGained();
		UIController.instance.ShowPanel<AbandonedBuildingPanel>(Prefabs.UI_OBSTACLE_PANEL, building);
	}

	public void StartRepair()
	{
		if (_repairing || building.IsRepaired())
		{
			return;
		}
		_repairing = true;

		Building repaired = building;
		Events.Trigger(GameEvent.Type.BEGIN_REPAIR_ABANDONED_BUILDING, repaired);
		SoundManager.instance.Play("constructionStarted", repaired.gameObject);
		// The instant repair swaps this ruin for the level 1 model.
		repaired.Repair(true);
		Events.Trigger(GameEvent.Type.REPAIR_ABANDONED_BUILDING, repaired);
	}

	private Building building
	{
		get
		{
			if (_building == null)
			{
				_building = GetComponentInParent<Building>();
			}
			return _building;
		}
	}
}
