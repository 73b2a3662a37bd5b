using System;

/// <summary>
/// Lives in the Pigpen, eats PigFeed and gives bacon.
/// </summary>
public class Pig : ProducingAnimal {
	public override Type GetProductType() {
		return typeof(Bacon);
	}

	public override Type GetHomeType() {
		return typeof(Pigpen);
	}

	public override Product GetFood() {
		return new PigFeed();
	}
}
