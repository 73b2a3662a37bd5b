using UnityEngine;

/// <summary>
/// Production cycle of one producing animal, with the bonuses of its building and the disco
/// speed-up. The ready product waits on the animal until it is collected.
/// </summary>
public class AnimalProductionController : ProductionController {
	private ProducingAnimal _animal;

	public virtual void Awake() {
		_animal = GetComponent<ProducingAnimal>();
	}

	public override bool CanProduce() {
		return true;
	}

	public override float GetProducingObjectsHeight() {
		return _animal.GetBounds().size.y;
	}

	protected override void ApplyBonuses(Recipe recipe) {
		base.ApplyBonuses(recipe);
		if (_animal.building != null) {
			System.Type buildingType = _animal.building.GetType();
			_animal.building.bonuses.Apply(buildingType, recipe);
			GameController.bonuses.Apply(buildingType, recipe);
		}
	}

	public override void OnProgress(float progress) {
	}

	public override void OnProductionReady(Recipe producedGood) {
		_animal.OnProductReady();
	}

	protected override void OnProductionFinalized(Recipe result) {
		_animal.OnProductionFinalized();
	}

	/// <summary>
	/// While disco runs the speed is 1 + productionBonus; otherwise 1.
	/// </summary>
	public override float GetProductionSpeedMultiplier() {
		var discoHummer = GameController.instance.discoHummer;
		if (discoHummer != null && discoHummer.DiscoStarted()) {
			return 1 + discoHummer.productionBonus;
		}
		return 1;
	}
}
