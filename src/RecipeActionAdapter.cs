/*
 * Builds pie-slice menu entries for recipes. The constructor installs a decorator that, for each
 * list item, shows the product sprite, allows dragging only when the product is unlocked, and
 * picks one of three tooltips. The two formatters are public fields. The decorator reads them each
 * time it runs, so replacing them after construction takes effect on the next decoration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SmartLocalization;
using TMPro;
using UnityEngine.UI;

public class RecipeActionAdapter : PieSliceAdapter<Recipe>
{
	public Func<Recipe, string> recipeTimeFormatter;
	public Func<Recipe, string> badgeFormatter;
	
	public RecipeActionAdapter(IEnumerable recipes) : base(recipes)
	{
		recipeTimeFormatter = DefaultTimeFormatter;
		badgeFormatter = DefaultBadgeFormatter;
		decorator = delegate(ListItem li)
		{
			Recipe recipe = li.tagObject as Recipe;
			UIController.DisplaySprite(recipe.product.type, li.GetCachedComponent<Image>("Icon"));
			li.dragEnabled = recipe.product.product.IsUnlocked();
			BadgedButton b = li.badge;
			// The first branch covers unlocked recipes whose first ingredient is the product
			// itself. Those show the stored count as a badge, with zero counts visible, and a
			// plain name and description tooltip.
			if (li.dragEnabled && recipe.ingredients.Length > 0 && recipe.ingredients[0].type.Equals(recipe.product.type)) {
				b.showZeros = true;
				b.badge = badgeFormatter(recipe);
				string title = String.Format("{0} x{1}", recipe.product.product.GetName(), recipe.quantity);
				li.onTooltip = delegate(ListItem i) {
					Tooltip.Show(li.tooltipAnchor, title, recipe.product.product.GetDescription());
				};
			} else {
				b.HideBadges();
				if (li.dragEnabled) {
					// The "xN" suffix is added only when more than one unit is produced.
					string title = (recipe.quantity > 1 
						? String.Format("{0} x{1}", recipe.product.product.GetName(), recipe.quantity) 
						: recipe.product.product.GetName());
					string formattedTime = recipeTimeFormatter(recipe);
					li.onTooltip = delegate(ListItem i) {
						Tooltip.ShowIngredientsTooltip(i.tooltipAnchor, title, formattedTime, recipe.product.type, recipe.ingredients);
					};
				} else {
					// The localized text is used as a format string, with the product's minimum
					// level substituted for {0}.
					string minLevel = String.Format(LanguageManager.Instance.GetTextValue("UI.UnlocksAtLevel"), recipe.product.product.GetMinLevel());
					li.onTooltip = delegate(ListItem i) {
						Tooltip.Show(i.tooltipAnchor, recipe.product.product.GetName(), minLevel);
					};
				}
			}
		};
	}
	
	string DefaultBadgeFormatter(Recipe recipe)
	{
		return Storage.GetCount(recipe.product.type).ToString();
	}
	
	string DefaultTimeFormatter(Recipe recipe)
	{
		TimeSpan time = Utils.TimeSpanFromSeconds(recipe.productionTime);
		return Utils.FormatCompact(time);
	}
}
