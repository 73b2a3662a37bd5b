/*
 * Checks a list of required ingredients before an action runs. Missing ingredients are offered for
 * purchase with gems through a confirm dialog; if gems themselves are missing, the gem shop opens
 * instead. After buying, or when nothing was missing, UseIngredients may ask for confirmation
 * before the last of an essential crop is used, then runs the caller's action. Nothing here
 * removes the ingredients from storage; that is left to doAction.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using SmartLocalization;

public static class IngredientsManager 
{
	/// <summary>
	/// Overloads without checkForLast default it to true.
	/// </summary>
	public static void TryToUseIngredients(Panel parent, Recipe productRecipe, Action doAction){
		TryToUseIngredients(parent, productRecipe.ingredients, doAction);
    }
	
	public static void TryToUseIngredients(Panel parent, Recipe productRecipe, Action doAction, bool checkForLast){
		TryToUseIngredients(parent, productRecipe.ingredients, doAction, checkForLast);
	}
 	
	public static void TryToUseIngredients(Panel parent, IEnumerable<Ingredient> ingredients, Action doAction){
		TryToUseIngredients(parent, ingredients, doAction, true);
	}

	public static void TryToUseIngredients(Panel parent, IEnumerable<Ingredient> ingredients, Action doAction, bool checkForLast){
		var missing = ingredients.Where(ing =>  ing.product.GetStorageCount() < ing.count).ToList();
		if (missing.Count > 0){
			var gemsPrice = 0;
			var ingsList = string.Empty;
			foreach (var ing in missing){
				// A missing gem ingredient cannot be bought with gems, so the whole attempt is
				// dropped and the gem shop opens after half a second.
				if (ing.product is Gems){
					Action f = delegate(){
						if (parent != null) parent.Dismiss();
						UIController.instance.ShowCurrencyShopPanel(Currency.Gems);		
					};
					UIController.instance.Invoke(f, 0.5f);
					return;
				}
				else {
					// The price of each missing ingredient is its gem value times the shortfall: 2
					// missing units worth 3 gems each add 6.
					gemsPrice += ing.product.GetGemsValue().count * ing.MissingCount();
					ingsList += ing.product.GetType() + " ";
				}
			}
		
			var price = new ProductCount(new Gems(), gemsPrice);
			UIController.instance.ShowConfirmBuyProductDialog(parent, missing, price, (d) => {
				if (price.Spend()){
					MyGameAnalytics.LogResourceSpend(price, MyGameAnalytics.RESOURCE_FLOW_WAY.ProductOrResource, ingsList);
					BuyProductsAndRefresh(parent, missing, price);
					// After a purchase the last-ingredient check is skipped.
					UseIngredients(parent, ingredients, doAction, false);
					return true;
				}
				else {
					Debug.Log ("Not enough gems!");
					return false;
				}
			});
		}
		else {
			UseIngredients(parent, ingredients, doAction, checkForLast);
		}
	}

	private static void UseIngredients(Panel parent, IEnumerable<Ingredient> ingredients, Action doAction, bool checkForLast){
		if (checkForLast){
			var lastIngredients = GetLastIngredients(ingredients);
			if (lastIngredients.Count > 0){
				// The method returns as soon as the dialog is shown; doAction runs only if the
				// player confirms.
				UIController.instance.ShowConfirmUseLastDialog(parent, lastIngredients, (d) => {
					doAction.Invoke();
					return true;
				});
				return;
			}
		}
		doAction.Invoke();
	}

	// List of ingredients that can disappear after we have enough crops ready and growing
	private static List<Ingredient> GetLastIngredients(IEnumerable<Ingredient> ingredients){
		var ll = new List<Ingredient>();
		foreach (var ing in ingredients){
			if (typeof(EssentialProduct).IsAssignableFrom(ing.type)){
				var growing = GetGrowingCropCount(ing.type);
				// Example: needing 3 with 2 stored and 1 growing gives 3 <= 3, so the ingredient
				// is reported.
				if (ing.product.GetStorageCount() + growing <= ing.count){
					ll.Add(ing);
				}
			}
		}
		return ll;
	}

	public static int GetGrowingCropCount(Type cropType){
		return GameController.buildings
			.Where(b => b is Field)
				.Sum(f => GetGrowingCropCount(f, cropType));
	}

	private static int GetGrowingCropCount(Building b, Type productType){
		Field field = b as Field;
		// Only a running field counts, and only when its current recipe yields the requested type;
		// the count is that recipe's output quantity.
		if (!field.productionController.IsIdle()){
			Recipe currentRecipe = field.productionController.currentRecipe;
			if (currentRecipe.product.type.Equals(productType)){
				return currentRecipe.product.count;
			}
		}
		return 0;
	}

	private static void BuyProductsAndRefresh(Panel parent, IEnumerable<Ingredient> ingredients, ProductCount price){
		BuyInsufficientProducts(ingredients, price);
		// The parent is refreshed only if it is still showing, so it reflects the added stock.
		if (parent != null && parent.IsShowing()){
			parent.Refresh();
		}
	}
	
	public static void BuyInsufficientProducts(IEnumerable<Ingredient> ingredients, ProductCount price)
	{
		foreach (var ing in ingredients){
			Storage.Add(ing.type, ing.MissingCount());
		}
	}

}
