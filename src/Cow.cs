using System;

/// <summary>
/// Lives in the Cowshed, eats CowFeed and gives milk.
/// </summary>
public class Cow : ProducingAnimal {
	public override Type GetProductType() {
		return typeof(Milk);
	}

	public override Type GetHomeType() {
		return typeof(Cowshed);
	}

	public override Product GetFood() {
		return new CowFeed();
	}
}
