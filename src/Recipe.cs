/*
 * Describes how a product is made: the reward (the first item is the product, the second is
 * experience taken from the product's parameters), the ingredients and the production time.
 * RecipesManager lazily loads prototype recipes from the "Recipes" sheet, keyed by product type,
 * and hands out copies. A copy can be changed and later restored to its prototype values with
 * Reset. Recipes sort by the product's minimum farm level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Recipe : IComparable<Recipe> {

	private Ingredient[] _ingredients = new Ingredient[0];
	private Reward _reward;
	private int _productionTime;

	/// <summary>
	/// Apply wraps the source's reward items in a new Reward, but the ingredient array reference is
	/// shared with the source.
	/// </summary>
	private Recipe(Recipe other) {
		Apply(other);
	}

	/// <summary>
	/// Production time starts at 0 and the ingredients start empty until the builder methods set
	/// them.
	/// </summary>
	public Recipe(Type producedGood, int quantity) {
		_reward = new Reward(
			new ProductCount(producedGood, quantity),
			new ProductCount(new Experience(), Product.GetParameter<int>(producedGood, Params.EXPERIENCE)));
	}

	private void Apply(Recipe recipe) {
		_reward = new Reward(recipe.reward.items);
		_ingredients = recipe.ingredients;
		_productionTime = recipe._productionTime;
	}

	public Recipe SetIngredients(params Ingredient[] ingredients) {
		_ingredients = ingredients;
		return this;
	}

	public bool HasAllIngredients() {
		// True when there are no ingredients.
		return _ingredients.All(i => i.CanSpend());
	}

	public Recipe SetProductionTime(int productionTime) {
		_productionTime = productionTime;
		return this;
	}

	public Recipe Copy() {
		return new Recipe(this);
	}

	public void Reset() {
		// Re-applies the prototype's values, which drops any bonus changes made to this copy.
		Recipe original = RecipesManager.GetRecipe(product.type);
		Apply(original);
	}

	public override string ToString() {
		return "Recipe for " + _reward.items[0].type.Name;
	}

	public Ingredient[] ingredients {
		get { return _ingredients; }
	}

	public int quantity {
		get { return _reward.items[0].count; }
	}

	public int productionTime {
		get { return _productionTime; }
	}

	public int singleProductionTime {
		// Integer division. Example: 100 seconds for 3 items gives 33.
		get { return _productionTime / quantity; }
	}

	public Reward reward {
		get { return _reward; }
	}

	public ProductCount product {
		get { return _reward.items[0]; }
	}

	public int minFarmLevel {
		get { return product.product.GetMinLevel(); }
	}

	public int CompareTo(Recipe other) {
		int thisLvl = product.product.GetMinLevel();
		int otherLvl = other.product.product.GetMinLevel();

		if (thisLvl > otherLvl) {
			return 1;
		}
		if (thisLvl < otherLvl) {
			return -1;
		}
		return 0;
	}

	public int GetTotalProductionTime() {
		// Only one level of ingredients is added, using each ingredient's single-item time.
		// Example: time 30 plus 2 of an ingredient whose recipe takes 60 s for 3 (20 each) gives
		// 70. A recipe whose first ingredient is its own product uses only its own time.
		if (this._ingredients.Length == 0 || this._ingredients[0].type == product.type) {
			return _productionTime;
		} else {
			int sum = _ingredients.Sum(i => RecipesManager.GetRecipe(i.type).singleProductionTime * i.count);
			return _productionTime + sum;
		}
	}
}

public static class RecipesManager {

	private static Dictionary<Type, Recipe> recipesDict;

	/// <summary>
	/// The recipes are loaded on the first call. Each lookup returns a copy, so callers cannot
	/// change the prototype. An unknown type is logged and the exception rethrown.
	/// </summary>
	public static Recipe GetRecipe(Type type) {
		if (recipesDict == null) {
			Init();
		}
		try {
			return recipesDict[type].Copy();
		}
		catch (Exception ex) {
			Debug.LogError("No recipe found for type " + type);
			throw ex;
		}
	}

	public static Recipe GetRecipe<T>() {
		return GetRecipe(typeof(T));
	}

	/// <summary>
	/// Rows whose name does not resolve to a type are skipped, and a later row for the same type
	/// overwrites an earlier one.
	/// </summary>
	public static void Init() {
		recipesDict = new Dictionary<Type, Recipe>();
		Dictionary<string, object> sheet = GameController.parameters.GetSheet("Recipes");
		foreach (string productName in sheet.Keys) {
			Dictionary<string, object> data = (Dictionary<string, object>) sheet[productName];
			Type type = Type.GetType(productName);
			if (type == null) {
				continue;
			}
			Recipe recipe = new Recipe(type, Utils.Cast<int>(data[Params.COUNT]))
				.SetProductionTime(Utils.Cast<int>(data[Params.PRODUCTION_TIME]));
			if (data.ContainsKey(Params.INGREDIENTS)) {
				recipe.SetIngredients(GetIngredients(data));
			}
			recipesDict[recipe.product.type] = recipe;
		}
	}

	/// <summary>
	/// Abstract types become AbstractProduct ingredients. Any failure, including an unresolved
	/// type, is logged and the result is null.
	/// </summary>
	private static Ingredient[] GetIngredients(Dictionary<string, object> data) {
		try {
			Dictionary<string, object> ingreDict = (Dictionary<string, object>) data[Params.INGREDIENTS];
			Ingredient[] result = new Ingredient[ingreDict.Count];
			int index = 0;
			foreach (string key in ingreDict.Keys) {
				Type type = Type.GetType(key);
				int count = Utils.Cast<int>(ingreDict[key]);
				if (type == null) {
					throw new ArgumentException("No type found: "+key);
				}
				if (type.IsAbstract) {
					result[index++] = new Ingredient(new AbstractProduct(type), count);
				} else {
					result[index++] = new Ingredient(type, count);
				}
			}
			return result;
		} catch (Exception e) {
			Debug.LogException(e);
			return null;
		}
	}

	public static void RemoveIngredientsFromStorage(IEnumerable<Ingredient> ingredients) {
		// Gems are spent through SpendConfirmed and everything else through Spend. The silo
		// indicator is refreshed once, after all ingredients are spent.
		foreach (Ingredient i in ingredients) {
			if (i.product is Gems) {
				(i.product as Gems).SpendConfirmed(i.count);
			} else {
				i.product.Spend(i.count);
			}
		}
		GameController.siloBuilding.RefreshIndicator();
	}
}
