/// <summary>
/// A pet-shop medicine that is also food, and reports itself as a drink.
/// </summary>
public class HealthSirup : PetShopProduct, Medicine, Food, PetConsumable {
	public bool IsDrink() {
		return true;
	}
}
