/*
 * Wraps a product amount as a recipe ingredient, reporting the units storage lacks and styling a
 * quantity label by whether the amount can be spent.
 */
using System;
using UnityEngine.UI;

public class Ingredient : ProductCount {
    public Ingredient(Type t, int count) : base(t, count) { }

    public Ingredient(Product p, int count) : base(p, count) { }

    public Ingredient(ProductCount pc) : base(pc.type, pc.count) { }

    public int MissingCount() {
        // Clamped at zero, so a surplus counts as none missing: needing 5 with 8 stored gives 0.
        return Math.Max(0, count - product.GetStorageCount());
    }
    
    public static void FormatQuantity(ProductCount ingredient, Text text) {
        text.text = ingredient.FormatCount();
        if (text is CheckableText) {
            (text as CheckableText).isChecked = ingredient.CanSpend();
        } else {
            text.color = !ingredient.CanSpend() ? Colors.NEGATIVE : Colors.TEXT_DEFAULT_LIGHT;
        }
    }
}
