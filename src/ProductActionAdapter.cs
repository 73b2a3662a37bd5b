using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pie-menu adapter for products: icon, draggable only when unlocked, an optional stock badge and an
/// optional tooltip. A tooltipFormatter turns the tooltip into rows it fills itself.
/// </summary>
public class ProductActionAdapter : PieSliceAdapter<Product>
{
    public Action<Ingredient, Transform, int> tooltipFormatter;

    public bool showBadges { get; set; }

    public bool showTooltips { get; set; }

    public ProductActionAdapter(IEnumerable products) : base(products)
    {
        showBadges = true;
        showTooltips = true;
        decorator = Decorate;
    }

    public ProductActionAdapter(Product product) : this(new Product[] { product })
    {
    }

    protected virtual void Decorate(ListItem li)
    {
        Product product = li.tagObject as Product;
        UIController.DisplaySprite(product.GetType(), li.GetCachedComponent<Image>("Icon"));
        li.dragEnabled = product.IsUnlocked();

        BadgedButton badge = li.badge;
        if (showBadges)
        {
            badge.showZeros = true;
            badge.badge = Storage.GetCount(product.GetType()).ToString();
        }
        else
        {
            badge.HideBadges();
        }

        if (!showTooltips)
        {
            return;
        }
        // Locked products tell the level that unlocks them instead of their description.
        string text = product.IsUnlocked()
            ? product.GetDescription()
            : string.Format(Utils.GetLocalized("UI.UnlocksAtLevel"), product.GetMinLevel());
        if (tooltipFormatter != null)
        {
            string subtitle = product.IsUnlocked() ? null : text;
            li.onTooltip = i => {
                Tooltip.Show(i.tooltipAnchor, product.GetName(), subtitle, 1, (index, t) => {
                    tooltipFormatter(new Ingredient(product, 1), t, index);
                }, product.GetType());
            };
        }
        else
        {
            li.onTooltip = i => {
                Tooltip.Show(i.tooltipAnchor, product.GetName(), text, null, product.GetType());
            };
        }
    }
}
