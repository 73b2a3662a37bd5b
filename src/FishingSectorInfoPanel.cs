/*
 * Adapts the production panel for a fishing sector. It shows a capacity bar and a row of fish
 * toggles. Content components are cached in CreateContentView and read in ApplyObject. Production
 * state changes update the fill, and upgrades open a dedicated panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class FishingSectorInfoPanel : ProductionBuildingPanel {
	private FishingSector _fishingSector;
	private ToggleBar _fishIndicator;
	private ProgressBar _capacity;

	protected override void ApplyObject(object obj) {
		apb = obj as ProductionBuilding;
		// Sector and capacity are set before the base apply, so the fish row and capacity limit
		// are ready first.
		_fishingSector = apb as FishingSector;

		_capacity.maxValue = _fishingSector.capacity;

		DisplayFishInSector(_fishIndicator);

		base.ApplyObject(obj);
	}

	public void DisplayFishInSector(ToggleBar toggleBar) {
		toggleBar.SetLevel(_fishingSector.currentLevel);

		// Loops to the maximum level, so the sector's fish array and the toggle row must each hold
		// that many entries.
		for (int index = 0; index < _fishingSector.GetMaxLevel(); index++) {
			var fish = _fishingSector.fish[index];
			var toggle = toggleBar.toggles[index];
			toggle.targetGraphic.color = FishingRegistry.GetColorForFish(fish);
			// Toggles below the current level are on. E.g. level 2 turns on indices 0 and 1.
			toggle.isOn = index < _fishingSector.currentLevel;

			var graphic = toggle.graphic.GetComponent<Selectable>();
			// Fish that are not yet revealed get a non-interactable icon.
			graphic.interactable = _fishingSector.IsFishRevealed(index);
			UIController.DisplaySprite(fish.GetType(),  graphic.targetGraphic as Image);
		}
	}

	protected override Transform CreateContentView() {
		var contentView = base.CreateContentView();
		_fishIndicator = contentView.Find("Fish").GetComponent<ToggleBar>();
		_capacity = contentView.Find("StatusBar/Capacity").GetComponent<ProgressBar>();
		// Both components are cached here because ApplyObject and OnFillChanged read them.
		_capacity.SetFormatter(new CapacityFormatter(_capacity));

		return contentView;
	}

	protected override void OnProductionStateChanged(ProductionController.State state) {
		base.OnProductionStateChanged(state);
		OnFillChanged();
	}

	private void OnFillChanged() {
		_capacity.SetProgress(_fishingSector.fill);
	}

	protected override void UpgradeButtonClick() {
		UIController.instance.ShowFishingSectorUpgradePanel(_fishingSector, this);
	}

	protected override bool IsPointerOnFocusedObject(Vector3 location) {
		// Only the frame's screen rectangle counts as the focused object.
		return Utils.GetScreenRect(_frame).Contains(location);
	}

	protected override string GetContentPrefab() {
		return "Prefabs/UI/Floating/FishingSectorInfoPanelContent";
	}

	protected override RecyclerAdapter GetAdapter(int category) {
		// Returns null for every category, so no list adapter is supplied.
		return null;
	}

	private class CapacityFormatter : ProgressBar.SlashFormatter {
		public CapacityFormatter(ProgressBar progressBar) : base(progressBar) {

		}

		public override string Format(float progress) {
			// A zero fill shows the localized empty text instead of a slash value.
			if (progress == 0f) {
				return Utils.GetLocalized("UI.Empty");
			}

			return base.Format(progress);
		}
	}
}
