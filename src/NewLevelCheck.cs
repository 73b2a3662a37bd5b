/*
 * A step with no anchor that completes when a new farm level panel is shown, or at once on attach
 * when experience is still below the next level's threshold.
 */
using System;
using UnityEngine;

public class NewLevelCheck : ClickStep
{
	public NewLevelCheck() : base(GameEvent.Type.NONE)
	{
	}

	public override void Run()
	{
		base.Run();

		// Cancels any pending ShowPointer invocation on the GameController, since there is nothing
		// to point at.
		GameController.instance.CancelInvoke(this.ShowPointer);
	}

	protected override void Attach()
	{
		Panel.onPanelShow += OnPanelShown;

		FarmLevelController c = GameController.farmLevelController;

		if(c.experience < c.experienceForNextLevel)
		{
			OnCompleted();
			return;
		}
	}

	protected override void Detach()
	{
		base.Detach();

		Panel.onPanelShow -= OnPanelShown;
		// Also cancels a pending onActivated invocation.
		GameController.instance.CancelInvoke(this.onActivated);
	}

	void OnPanelShown(Panel p)
	{
		if(p is NewFarmLevelPanel)
		{
			OnCompleted();
		}
	}

	protected override Transform GetAnchor()
	{
		return null;
	}
}
