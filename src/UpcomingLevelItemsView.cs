/*
 * Lists what becomes available at a given farm level, one row per type with a count. ApplyObject
 * builds a type-to-count dictionary from the level's unlocked objects plus its level-up reward,
 * then runs the base list code. Each row's tag is one dictionary entry, which DisplayUnlockedItem
 * turns into an icon, a NEW and/or +count label, and a tooltip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class UpcomingLevelItemsView : ListView {
    int _forLevel;
    Dictionary<Type, int> _unlockedItems;
    
    protected override void ApplyObject(object obj) {
        _forLevel        = (int)obj;
        _unlockedItems   = GameController.farmLevelController.GetUnlockedObjects(_forLevel);
        
        var upgradeReward = GameController.farmLevelController.GetLevelUpReward(_forLevel);
        if (upgradeReward != null) {
            foreach (var p in upgradeReward.items) {
                // Reward counts overwrite any count already present for the same type.
                _unlockedItems[p.type] = p.count;
            }
        }
        
        GetComponentInParent<Panel>().SetTitle(Utils.GetLocalized("UI.AvailableAtLevel", _forLevel));
        // GetList returns the _unlockedItems filled above, so the dictionary is complete before
        // the base call.
        base.ApplyObject(obj);
    }

    protected override void UpdateRow(ListItem row) {
        var pair = (KeyValuePair<Type, int>)row.tagObject;
        DisplayUnlockedItem(row, pair.Key, pair.Value);
    }

    protected override IEnumerable GetList(object obj) {
        return _unlockedItems;
    }

    protected override void OnCreateRow(ListItem row, object forObject) {
        UpdateRow(row);
    }

    protected override string GetRowPrefabName() {
        return Prefabs.UI_UNLOCKED_ITEM;
    }

    public static void DisplayUnlockedItem(ListItem row, Type type, int count) {
        UIController.DisplaySprite(type, row.GetComponent<Image>());
        bool isNew;
        var    add   = count > 0;
        
        if (typeof(Product).IsAssignableFrom(type)) {
            // Products count as new when their minimum farm level equals the current farm level,
            // not _forLevel.
            isNew = Product.GetParameter<int>(type, Params.MIN_FARM_LEVEL) == GameController.farmLevel;
        } else {
            var globalLimit = InstancesLimitManager.GetInstancesLimitFor(type);
            // Example: a limit of 3 with count 1 is not new and shows +1. A limit of 2 with count
            // 2 shows only the NEW text. An unlimited type (int.MaxValue) shows nothing.
            isNew = globalLimit - count == 0;
            add   &= !isNew && globalLimit < int.MaxValue && globalLimit > count;
        }
        
        var sb = new StringBuilder();
        // A product can show both parts, for example the NEW text followed by +3.
        if (isNew) sb.Append(Utils.GetLocalized("UI.New").ToUpper());
        if (add) sb.Append("+").Append(count);
        row.GetCachedComponent<Text>("Text").text = sb.ToString();

        row.onTooltip = li => {
            Tooltip.Show(li.transform as RectTransform, Utils.GetTypeName(type), Utils.GetTypeDescription(type), null);
        };
    }
}
