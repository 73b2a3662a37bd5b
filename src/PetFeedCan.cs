/// <summary>
/// Pet shop product counted as food, pet feed and pet consumable, not a drink.
/// </summary>
public class PetFeedCan : PetShopProduct, Food, PetFeed, PetConsumable {
	public bool IsDrink() {
		return false;
	}
}
