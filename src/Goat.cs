using System;

/// <summary>
/// Lives in the GoatYard, eats GoatFeed and gives goat milk.
/// </summary>
public class Goat : ProducingAnimal {
	public override Type GetProductType() {
		return typeof(GoatMilk);
	}

	public override Type GetHomeType() {
		return typeof(GoatYard);
	}

	public override Product GetFood() {
		return new GoatFeed();
	}
}
