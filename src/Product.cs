/*
 * Base type for every game item. Most data comes from per-type rows in the Products parameter
 * sheet keyed by class name: price, experience, minimum level, draw chance, points and gem value.
 * Stock goes through Storage keyed by runtime type unless a subclass overrides Spend, Collect and
 * GetStorageCount. Static helpers list, instantiate and randomly pick product types from the
 * sheet's keys via reflection, and build localized names and descriptions. Two products are equal
 * when they share a runtime type.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public abstract class Product {
	public int GetMaxProductCountPerOrder(){
		int max = GetParameter<int>(GetType(), Params.QUANTITY_MAX);
		// A QUANTITY_MAX of 0 means the value is derived: a wait-time maximum of 3600 and a
		// production time of 120 give round(12.6)+1 = 14, which is then clamped to the seed or
		// product bounds.
		if (max == 0){
			max = Mathf.RoundToInt(
								Params.GetGeneralGameParam<int>("ORDER_CARGO_WAIT_TIME_MAX") 
								* 0.42f / RecipesManager.GetRecipe(GetType()).productionTime)
							+ 1;
			if (typeof(EssentialProduct).IsAssignableFrom(GetType())){
				max = Mathf.Clamp(max, Params.GetGeneralGameParam<int>("ORDER_SEED_QUANTITY_MIN"), Params.GetGeneralGameParam<int>("ORDER_SEED_QUANTITY_MAX"));
			}
			else {
				max = Mathf.Clamp(max, Params.GetGeneralGameParam<int>("ORDER_PRODUCT_QUANTITY_MIN"), Params.GetGeneralGameParam<int>("ORDER_PRODUCT_QUANTITY_MAX"));
			}
		}
		return max;
	}

	public static Type RandomizeProduct(int forLevel, Type productType, Predicate<Type> filter = null){
		return RandomizeProduct(0, forLevel, productType, filter);
	}

	public static Type RandomizeProduct(int minLevel, int maxLevel, Type productType, Predicate<Type> filter = null){
		return RandomizeProduct(minLevel, maxLevel, productType, "Products", filter);
	}
	

	public static Type RandomizeProduct(int minLevel, int maxLevel, Type productType, string sheetName, Predicate<Type> filter = null){
		Dictionary<string, object> sheet = GameController.parameters.GetSheet(sheetName);
		var names = new List<string>();
		int iterationLevel = maxLevel;
		// Each pass keeps sheet types that are productType, are not construction resources, fall
		// between minLevel and the current ceiling, and pass the filter; the ceiling drops by one
		// after each empty pass.
		while (names.Count == 0){
			names = sheet.Keys.Where(typeName => {
				var type = System.Type.GetType(typeName);
				var level = GetParameter<int>(type, Params.MIN_FARM_LEVEL);
				return productType.IsAssignableFrom(type) 
					&& !typeof(ConstructionResource).IsAssignableFrom(type) 
					&& level <= iterationLevel
					&& level >= minLevel
					&& (filter == null || filter(type));
			}).ToList();
			iterationLevel--;
			// With minLevel 0 and maxLevel 3, ceilings 3, 2 and 1 are tried before Wheat is
			// returned.
			if (names.Count == 0 && iterationLevel <= minLevel){
				return typeof(Wheat);
			}
		}
		return System.Type.GetType(Utils.Random(names));
	}

	public static List<Product> GetProducts<T>(Predicate<Product> filter){
		return GetProducts(typeof(T), filter);
	}

	public static List<Product> GetProducts(Type commonType, Predicate<Product> filter){
		Dictionary<string, object> sheet = GameController.parameters.GetSheet("Products");
		var list = new List<Product>();
		foreach (var name in sheet.Keys){
			// Every sheet key is instantiated, and the filter is called without a null check.
			Product p = FromName<Product>(name);
			if (commonType.IsAssignableFrom(p.GetType()) && filter(p)){
				list.Add(p);
			}
		}
		return list;
	}
	
	public static List<Type> GetProductsOfType(Type categoryType){
		Dictionary<string, object> sheet = GameController.parameters.GetSheet("Products");
		var list = new List<Type>();
		foreach (var name in sheet.Keys){
			var t = System.Type.GetType(name);
			if (categoryType.IsAssignableFrom(t)){
				list.Add(t);
			}
		}
		return list;
	}
	
	public static List<Product> GetProductsForLevel<T>(int level){
		return GetProductsForLevel(typeof(T), level);
	}	

	public static List<Product> GetProductsForLevel(Type commonType, int level){
		return GetProducts(commonType, p => p.GetMinLevel() <= level);
	}
	
	/// <summary>
	/// Activator needs a public parameterless constructor, and the cast throws if the instance is
	/// not a T.
	/// </summary>
	public static T FromType<T>(Type type){
		return (T)Activator.CreateInstance(type);
	}

	public static T FromName<T>(string name){
		return FromType<T>(System.Type.GetType(name));
	}

	public static T GetParameter<T>(Type type, string param) {
		return GameController.parameters.GetParam<T>("Products", type.Name, param);
	}

	public static int GetSellPrice(Type type) {
		return GetParameter<int>(type, Params.SELL_PRICE);
	}

	public int GetSellPrice() {
		return GetSellPrice(GetType());
	}

	public virtual int GetExpPoints() {
		return GetParameter<int>(GetType(), Params.EXPERIENCE);
	}

	public virtual int GetMinLevel() {
		return GetParameter<int>(GetType(), Params.MIN_FARM_LEVEL);
	}

	public virtual bool IsUnlocked()
	{
		return GetMinLevel() <= GameController.farmLevel;
	}

	public static string GetName(Type t)
	{
		// Fishing rods read their names under Rod., everything else under Product., keyed by the
		// short class name.
		if (typeof(FishingRod).IsAssignableFrom(t)) {
			return Utils.GetLocalized (string.Format("Rod.{0}", t.Name));
		}
		else {
			return Utils.GetLocalized (string.Format("Product.{0}", t.Name));
		}
	}

	public static string GetName(string typeName)
	{
		return LanguageManager.Instance.GetTextValue("Product."+typeName);
	}
	
	public virtual string GetName()
	{
		return GetName(GetType());
	}	

	public abstract Transform GetAnimationTarget();
	
	public virtual Type GetProductOrigin() {
		return null;
	}
	
	public virtual string GetDescription()
	{
		return GetDescription(this);
	}

	public static string GetDescription(Type t)
	{
		// Product types are instantiated and sent to the static helper, so instance overrides of
		// GetDescription are not used on this path; other types use their full name plus
		// .Description.
		if (typeof(Product).IsAssignableFrom(t)){
			Product p = Activator.CreateInstance(t) as Product;
			return GetDescription(p);
		}
		else {
			return LanguageManager.Instance.GetTextValue(t+".Description");
		}
	}
	
	private static string GetDescription(Product p){
		string key = string.Empty;
		string keyResource = string.Empty;
		// Branch order matters: Wheat is both EssentialProduct and, through FieldProduct,
		// Producable, and the first matching branch wins.
		if (p is EssentialProduct){
			var recipe = RecipesManager.GetRecipe(p.GetType());
			// The shown time is the recipe's production time minus any Time bonus for fields; for
			// example, 300 with a bonus of 60 formats 240 seconds.
			int productionTimeMod = GameController.bonuses.GetBonusTypeCount<Time>(typeof(Field), recipe);
			var ts = Utils.TimeSpanFromSeconds(recipe.productionTime - productionTimeMod);
			return Utils.GetLocalized("EssentialProduct.Description", Utils.FormatCompact(ts));
		}
		else if (p is AnimalProduct){
			key = "AnimalProduct.";
			keyResource = "Animal.";
		}
		else if (p is Fruit) {
			key = "Fruit.";
			keyResource = "Building.";
		}
		else if (p is Producable) {
			key = "Producable.";
			keyResource = "Building.";
		}
		else if (p is FarmTool){
			return string.Format("{0} {1}", Utils.GetLocalized("UI.GetFromChests"), Utils.GetLocalized("Product."+p.GetType()+".Description"));
		}
		else if (p is FishingRod){
			return p.GetDescription();
		}
		else {
			return LanguageManager.Instance.GetTextValue("Product."+p.GetType()+".Description");
		}

		// Animal, fruit and producable items fill the description template with the localized name
		// of their origin, looked up by the origin type's full name.
		var resourceName = LanguageManager.Instance.GetTextValue(keyResource + p.GetProductOrigin());
		return string.Format(LanguageManager.Instance.GetTextValue(key+"Description"), resourceName);
	}

	public string FormatCount(int count) {
		return string.Format("{0}/{1}", GetStorageCount(), count);
	}

	/// <summary>
	/// Default stock handling goes through Storage keyed by runtime type; currency-like subclasses
	/// override these methods to use their own counters.
	/// </summary>
	public virtual bool Spend(int amount) {
		return Storage.Remove(GetType(), amount);
	}

	public bool Collect() {
		return Collect(1);
	}

	public virtual bool Collect(int amount) {
		return Storage.Add(GetType(), amount);
	}

	public virtual bool CanCollect(int amount) {
		return Storage.CanAdd(GetType(), amount);
	}

	public virtual int GetStorageCount() {
		return Storage.GetCount(GetType());
	}
	
	public virtual int GetRandomQuantity() {
		// Unity's integer Range excludes its maximum, so a chest maximum of 5 yields 1 to 4.
		return UnityEngine.Random.Range(1, Params.GetGeneralGameParam<int>("TREASURE_CHEST_MAX_AMOUNT_PER_COMMON_ITEM"));
	}

	public virtual float GetDrawChance() {
		// Products without a draw-chance entry default to 1.
		if (GameController.parameters.HasParam("Products", GetType().Name, Params.DRAW_CHANCE)){
			return GetParameter<float>(GetType(), Params.DRAW_CHANCE);
		}
		return 1;
	}

	public virtual float GetPoints() {
		return GetParameter<float>(GetType(), Params.POINTS);
	}

	public virtual void DisplaySprite(Image image) {
		UIController.DisplaySprite(GetType(), image);
	}

	public virtual ProductCount GetGemsValue() {
		var val = GetParameter<int>(GetType(), Params.GEMS);
		// A GEMS value of 0 or less falls back to the minimum level: level 7 with no gem value
		// costs 7 gems.
		return new ProductCount(new Gems(), val <= 0 ? GetMinLevel() : val);
	}

	private static int Compare(int l, int r) {
		if (l > r) {
			return 1;
		}
		else if (l < r) {
			return -1;
		}
		else {
			return 0;
		}
	}
	
	/// <summary>
	/// Both comparers sort ascending, by sell price or by stored count.
	/// </summary>
	public abstract class ProductComparer : IComparer<Product> {
		public abstract int Compare(Product x, Product y);
	}
	
	public class PriceComparer : ProductComparer {
		public override int Compare(Product x, Product y) {
			return x.GetSellPrice().CompareTo(y.GetSellPrice());
		}
	}
	
	public class CountComparer : ProductComparer {
		public override int Compare(Product x, Product y) {
			return x.GetStorageCount().CompareTo(y.GetStorageCount());
		}
	}

	public override bool Equals(object obj)
	{
		// Equality is by runtime type only, so any two instances of the same class are equal
		// regardless of state, and the hash matches that.
		return obj != null && GetType().Equals(obj.GetType());
	}

	public override int GetHashCode()
	{
		return GetType().GetHashCode() * 31;
	}

}
