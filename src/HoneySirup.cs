/// <summary>
/// A barn product usable as pet medicine and food, reported as a drink.
/// </summary>
public class HoneySirup : BarnProduct, Medicine, Food, PetConsumable {
	public bool IsDrink() {
		return true;
	}
}
