/*
 * Adapts the production panel for fishing nets. It hides the level indicator, names the panel
 * after the net's sprite, and shows a hint instead of upgrading. It closes into a results panel
 * when production finishes.
 */
using UnityEngine;

public class FishingNetPanel : ProductionBuildingPanel {
	protected override void Awake() {
		base.Awake();
		_levelIndicator.gameObject.SetActive(false);
	}

	protected override void ApplyObject(object obj) {
		base.ApplyObject(obj);
		// Builds the localization key from the net's sprite name, as in "Product.<name>".
		_name.text = Utils.GetLocalized(string.Format("Product.{0}", (apb as FishingNet).GetNetSpriteName()));
	}

	protected override void UpgradeButtonClick() {
		UIController.instance.ShowNetFishingHintPanel(this, true);
	}

	protected override void OnProductionFinished() {
		base.OnProductionFinished();

		// Dismissed first, then the finished panel is shown with the same net.
		Dismiss();
		UIController.instance.ShowNetFishingFinishedPanel(apb as FishingNet);
	}

	protected override void OnProductionStateChanged(ProductionController.State state) {
		base.OnProductionStateChanged(state);
		// The product icon is always fish fillet, whatever the state.
		DisplayProductIcon(typeof(FishFillet));
	}
}
