/// <summary>
/// A pet-shop product marked as an energizer, as food and as a drink.
/// </summary>
public class EnergyDrink : PetShopProduct, Energizer, Food, PetConsumable {
	public bool IsDrink() {
		return true;
	}
}
