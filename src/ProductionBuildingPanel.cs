/*
 * Adds a level indicator and an upgrade button to the production panel. CreateContentView builds
 * the base content first and then caches these controls from it. ApplyObject fills them from the
 * ProductionBuilding before passing the object to the base class. Clicking the button goes through
 * the virtual UpgradeButtonClick, which opens the upgrade panel for the current building.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProductionBuildingPanel : ProductionPanel {

	protected ProductionBuilding apb;
	protected ToggleBar _levelIndicator;
	CheckableButton _upgradeButton;
	Image _upgradeIcon;
	Text _infoText;

	protected override void ApplyObject(object obj) {
		apb = obj as ProductionBuilding;
		_name.text = apb.buildingName;
		_levelIndicator.SetLevel(apb.currentLevel);
		_upgradeIcon.gameObject.SetActive(apb.IsFurtherUpgradePossible());
		_upgradeButton.isChecked = apb.IsReadyForUpgrade();
		_upgradeButton.GetComponent<ButtonTransitionAnimator>().SetPulseEnabled(_upgradeButton.isChecked);
		_infoText.gameObject.SetActive(!apb.IsFurtherUpgradePossible());
		// This class's controls are filled before the base class applies the object, and _name
		// comes from the base class.
		base.ApplyObject(obj);
	}

	protected override Transform CreateContentView() {
		Transform content = base.CreateContentView();
		_levelIndicator = content.Find("Level").GetComponent<ToggleBar>();
		_upgradeButton = content.Find("UpgradeButton").GetComponent<CheckableButton>();
		_upgradeButton.onClick.AddListener(delegate {
			UpgradeButtonClick();
		});
		_upgradeIcon = _upgradeButton.transform.Find("Image").GetComponent<Image>();
		_infoText = _upgradeButton.GetComponentInChildren<Text>();
		return content;
	}

	protected virtual void UpgradeButtonClick() {
		UIController.instance.ShowBuildingUpgradePanel(apb, this);
	}

	protected override RecyclerAdapter GetAdapter(int category) {
		// No list adapter is supplied for any category.
		return null;
	}

	protected override string GetContentPrefab() {
		return Prefabs.UI_PRODUCTION_BUILDING_PANEL_CONTENT;
	}
}
