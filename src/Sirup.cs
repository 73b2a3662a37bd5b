/// <summary>
/// A barn product usable as pet medicine, food and drink, with SugarMill as its origin.
/// </summary>
public class Sirup : BarnProduct, Medicine, Food, PetConsumable {
	public override System.Type GetProductOrigin() {
		return typeof(SugarMill);
	}
	public bool IsDrink() {
		return true;
	}
}
