using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lists the lures and nets in the fishing storage. Picking a lure casts it from the boat and
/// picking a net throws it (using one up); either closes the panel.
/// </summary>
public class LureSelectionPanel : Panel
{
    [SerializeField]
    Transform _container;

    FishingBoat _boat;
    List<ListItem> _items = new List<ListItem>();

    protected override void Awake()
    {
        base.Awake();
        if (_container == null)
        {
            _container = transform.Find("Wrapper/Content");
        }
        if (_container == null)
        {
            _container = transform;
        }
    }

    protected override void ApplyObject(object obj)
    {
        _boat = obj as FishingBoat;
        SetTitle(Utils.GetLocalized("Panel.LureSelection.Title"));

        foreach (ListItem item in _items)
        {
            item.Dispose();
        }
        _items.Clear();

        List<Product> tools = Storage.GetProducts<Product>(typeof(Lure));
        tools.AddRange(Storage.GetProducts<Product>(typeof(FishingNetProduct)));
        foreach (Product tool in tools)
        {
            _items.Add(CreateItem(tool));
        }
    }

    ListItem CreateItem(Product tool)
    {
        ListItem item = ObjectPool.GetObject(Prefabs.UI_ICONIC_ITEM).GetOrAddComponent<ListItem>();
        item.transform.SetParent(_container, false);
        item.tagObject = tool;
        item.dragEnabled = false;

        int count = Storage.GetCount(tool.GetType());
        // Tools that ran out stay listed but greyed and cannot be picked.
        item.interactable = count > 0;
        Image icon = item.GetCachedComponent<Image>("Icon");
        UIController.DisplaySprite(tool.GetType(), icon);
        icon.color = count > 0 ? Color.white : Colors.DISABLED_ITEM;
        Image arrow = item.GetCachedComponent<Image>("Arrow");
        if (arrow != null)
        {
            arrow.gameObject.SetActive(false);
        }
        item.badge.showZeros = true;
        item.badge.badge = count.ToString();

        item.onClick = OnToolClick;
        item.onTooltip = li => Tooltip.Show(li.tooltipAnchor, tool.GetName(), tool.GetDescription(), null, tool.GetType());
        return item;
    }

    /// <summary>
    /// The cast happens before the panel closes, so the boat's dismiss listener already sees the
    /// fishing in progress and keeps its controls hidden.
    /// </summary>
    void OnToolClick(ListItem item)
    {
        Product tool = item.tagObject as Product;
        ProductCount one = new ProductCount(tool, 1);
        if (!one.CanSpend())
        {
            return;
        }

        if (tool is Lure)
        {
            if (!_boat.CanThrow())
            {
                UIController.ShowToastMessage(Utils.GetLocalized("UI.CantThrowLure"));
                return;
            }
            // The lure is used up only when a fish is caught (FishingBoat.OnFishCaught).
            _boat.Throw(tool as Lure);
        }
        else if (tool is FishingNetProduct)
        {
            if (!_boat.ThrowFishingNet(tool as FishingNetProduct))
            {
                return;
            }
            one.Spend();
        }
        Dismiss();
    }
}
