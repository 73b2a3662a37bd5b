/*
 * List panel for a storage building. ApplyObject takes the building, fills the capacity bar and
 * its count/capacity text, sets the upgrade button's checked state, pulse and visibility, and
 * titles the panel after the building's class name. The base list then shows one row per storage
 * item. Dismissing the panel ends the building's focus.
 */
using System.Collections;
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class StorageInfoPanel : ListViewPanel {
    private ProgressBar _capacity;
    private StorageBuilding _building;
    private CheckableButton _upgradeButton;

    protected override void Awake() {
        base.Awake();

        _capacity = transform.Find("Wrapper/Header/CapacityPanel/ProgressBar").GetComponent<ProgressBar>();
        _capacity.SetFormatter(new ProgressBar.SlashFormatter(_capacity));

        _upgradeButton = transform.Find("Wrapper/Header/UpgradeButton").GetComponent<CheckableButton>();
        Utils.SetListener(_upgradeButton.onClick, ShowUpgradePanel);

        Button infoButton = transform.Find("Wrapper/Header/InfoButton").GetComponent<Button>();
        Utils.SetListener(infoButton.onClick, () => {
            UIController.instance.ShowToolsHintPanel(this);
        });


        // On iPhone X the right anchor moves in by 5% of the parent's width.
        if (Utils.IsIphoneX()) {
            RectTransform rect = transform as RectTransform;
            rect.anchorMax = new Vector2(rect.anchorMax.x - 0.05f, rect.anchorMax.y);
        }
    }

    protected override void ApplyObject(object obj) {
        // Assigned before the base call in case that call builds the list through GetList, which
        // reads _building.
        _building = obj as StorageBuilding;
        base.ApplyObject(obj);

        Storage storage = _building.GetStorage();

        _upgradeButton.isChecked = _building.IsReadyForUpgrade();
        _upgradeButton.GetComponentInChildren<ButtonTransitionAnimator>().SetPulseEnabled(_upgradeButton.isChecked);
        _upgradeButton.gameObject.SetActive(_building.IsFurtherUpgradePossible());
        _capacity.maxValue = storage.capacity;
        _capacity.SetProgress(storage.count);
        _capacity.text = string.Format("{0}/{1}", storage.count, storage.capacity);
        SetTitle(LanguageManager.Instance.GetTextValue("Building." + _building.GetType().Name));
    }

    public void ShowUpgradePanel() {
        UIController.instance.ShowStorageBuildingUpgradePanel(_building, this);
    }

    protected override IEnumerable GetList(object obj) {
        return _building.GetStorage().GetItems();
    }

    protected override void OnCreateRow(ListItem row, object forObject) {
        UpdateRow(row);
    }

    protected override string GetRowPrefabName() {
        return Prefabs.UI_STORAGE_LIST_ITEM;
    }

    protected override void UpdateRow(ListItem item) {
        // Rows are tagged with type-to-count pairs as yielded by the storage's item list.
        var pair = (KeyValuePair<System.Type, int>)item.tagObject;

        UIController.DisplaySprite(pair.Key, item.GetCachedComponent<Image>("Avatar"));
        item.GetCachedComponent<Text>("Count").text = pair.Value.ToString();
        // The tooltip closure captures this row's pair, so each row shows its own product.
        item.onTooltip = (li) => {
            Tooltip.Show(li.tooltipAnchor, Product.GetName(pair.Key), Product.GetDescription(pair.Key));
        };
    }

    protected override void OnDismiss() {
        base.OnDismiss();
        // Closing the panel ends the building's focus, which plays the door close animation for
        // the barn and the fishing storage.
        _building.OnFocusLost();
    }
}
