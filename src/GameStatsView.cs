/*
 * Shows game statistics as key/value text rows in a recycled list and sets the title through the
 * enclosing panel.
 */
using SmartLocalization;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GameStatsView : RecyclerListView
{

    protected override IEnumerable GetList(object obj) {
        return GameController.stats.GetStatsForDisplay();
    }

    protected override void ApplyObject(object obj) {
        base.ApplyObject(obj);
        Panel panel = GetComponentInParent<Panel>();
        // When the view sits inside a Dialog, the screen-notch adjustment in its children is
        // reset; the title is set on the enclosing Panel in every case.
        if (panel is Dialog) {
            GetComponentInChildren<ScreenNotchFix>().Reset();
        }

        panel.SetTitle(Utils.GetLocalized("Panel.Stats.Title"));
    }

    protected override string GetRowPrefabName() {
        return "Prefabs/UI/ListItems/KeyValueRow";
    }

    protected override void OnCreateRow(ListItem row, object forObject) {
        UpdateRow(row);
    }

    protected override void UpdateRow(ListItem item) {
        // Each entry from GetStatsForDisplay must be a string-to-string KeyValuePair, otherwise
        // this unboxing cast throws.
        var entry = (KeyValuePair<string, string>) item.tagObject;
        item.GetCachedComponent<Text>("Key").text = entry.Key;
        item.GetCachedComponent<Text>("Value").text = entry.Value;
    }
}
