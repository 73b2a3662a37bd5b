using System;

/// <summary>
/// Lives in the Henhouse, eats ChickenFeed and lays eggs.
/// </summary>
public class Chicken : ProducingAnimal {
	public override Type GetProductType() {
		return typeof(Egg);
	}

	public override Type GetHomeType() {
		return typeof(Henhouse);
	}

	public override Product GetFood() {
		return new ChickenFeed();
	}
}
