using System;

/// <summary>
/// Lives in the SheepPasture, eats SheepFeed and gives wool.
/// </summary>
public class Sheep : ProducingAnimal {
	public override Type GetProductType() {
		return typeof(Wool);
	}

	public override Type GetHomeType() {
		return typeof(SheepPasture);
	}

	public override Product GetFood() {
		return new SheepFeed();
	}
}
