using System;

/// <summary>
/// Broken bridge of the farm that the player repairs; once repaired it can be walked across.
/// </summary>
public class Bridge : Building, UnlockableFeature
{
	protected override void OnRepairFinished()
	{
		if (GameController.playerManager == null || GameController.playerManager.IsCurrentPlayerMe())
		{
			Events.Trigger(GameEvent.Type.REPAIR_BUILDING, this);
		}
		UpdateNavigationGraph(GetBounds());
	}

	public override Type GetPanelType()
	{
		return null;
	}

	public override bool IsMovable()
	{
		return false;
	}
}
