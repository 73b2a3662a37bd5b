using UnityEngine;

/// <summary>
/// Tractor building on the map. Once repaired, its model is the drivable tractor that harvests
/// fields and delivers the tractor orders of the board.
/// </summary>
public class Tractor : VehicleBuilding, UnlockableFeature
{
	protected override void SetupVehicle(MapVehicle vehicle)
	{
		TractorController controller = vehicle as TractorController;
		controller.AttachToInputPanel(UIController.tractorPanel);
		GameController.tractor = controller;
	}

	protected override void OnRepairFinished()
	{
		base.OnRepairFinished();

		// Only a repair made while playing shows the hint, not one restored from the save.
		if (GameController.playerManager.IsCurrentPlayerMe() && isGameLoaded)
		{
			ShowTractorHint();
		}
	}

	protected override void OnObjectUnlocked(bool duringGameplay)
	{
		base.OnObjectUnlocked(duringGameplay);

		if (duringGameplay)
		{
			ShowTractorHint();
		}
	}

	private void ShowTractorHint()
	{
		// Delayed so the UI pushes of the repair or unlock are processed first.
		UIController.instance.Invoke(delegate {
			CameraController.instance.FocusOnTarget(gameObject, 0, 1f);
			UIController.instance.ShowTractorHintPanel(null, true);
		}, 2f);
	}
}
