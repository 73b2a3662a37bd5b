/*
 * Fills a floating panel with a building's name, level bar and upgrade button. CreateContentView
 * takes the content from the object pool and caches its child controls. ApplyObject depends on
 * those cached references and writes the building's upgrade state into them, so it has to run
 * after the content exists.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class BuildingInfoPanel : FloatingPanel {

	protected Building _building;
	Text _name;
	ToggleBar _levelBar;
	CheckableButton _upgradeButton;
	Image _upgradeIcon;
	Text _infoText;

	protected override Transform CreateContentView() {
		Transform content = ObjectPool.GetObject<GameObject>("Prefabs/UI/Floating/BuildingPanelContent").transform;
		_levelBar = content.Find("Level").GetComponent<ToggleBar>();
		_name = content.Find("Name").GetComponentInChildren<Text>();
		_upgradeButton = content.Find("UpgradeButton").GetComponent<CheckableButton>();
		// The lambda reads _building when the button is clicked, so it opens the upgrade panel for
		// whichever building was last passed to ApplyObject.
		_upgradeButton.onClick.AddListener(() => UIController.instance.ShowBuildingUpgradePanel(_building, this));
		_upgradeIcon = _upgradeButton.transform.Find("Image").GetComponent<Image>();
		_infoText = _upgradeButton.GetComponentInChildren<Text>();
		return content;
	}

	protected override void ApplyObject(object obj) {
		base.ApplyObject(obj);
		_building = obj as Building;
		_upgradeButton.isChecked = _building.IsReadyForUpgrade();
		_upgradeButton.GetComponent<ButtonTransitionAnimator>().SetPulseEnabled(_upgradeButton.isChecked);
		_name.text = _building.buildingName;
		_levelBar.SetLevel(_building.currentLevel);
		// The icon and the info text never show together: the icon appears while another upgrade
		// is possible, and the text appears once it is not.
		_upgradeIcon.gameObject.SetActive(_building.IsFurtherUpgradePossible());
		_infoText.gameObject.SetActive(!_building.IsFurtherUpgradePossible());
	}
}
