/// <summary>
/// A pet-shop medicine that is also food, and is not a drink.
/// </summary>
public class HealthPill : PetShopProduct, Medicine, Food, PetConsumable {
	public bool IsDrink() {
		return false;
	}
}
