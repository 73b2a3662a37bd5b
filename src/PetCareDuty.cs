/// <summary>
/// Care for pets; each food, medicine or energizer given to a pet counts.
/// </summary>
public class PetCareDuty : DutyTemplate {
	public PetCareDuty() : base(GameEvent.Type.PET_CARE) {
	}

	/// <summary>
	/// The feeding and healing a pet needs as its stats wear down: the decrease over the time
	/// divided by what one pet crisps or one health sirup gives back.
	/// </summary>
	public override int GetPossibleExecutionsInTime(int seconds) {
		float feed = new PetCrisps().GetPoints() / 100f;
		float heal = new HealthSirup().GetPoints() / 100f;
		float count = 0f;
		foreach (Pet pet in GameController.pets) {
			count += seconds * FarmAnimal.GetParameter<float>(pet.GetType(), Params.FED_DECREASE) / feed;
			count += seconds * FarmAnimal.GetParameter<float>(pet.GetType(), Params.HEALTH_DECREASE) / heal;
		}
		return (int) count;
	}
}
