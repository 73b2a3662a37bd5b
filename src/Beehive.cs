/*
 * Beehive whose bees gather nectar into a step-counted honey production instead of eating feed.
 * Finished honey is spawned as a pooled object under the model's SpawnPoint, and that point's
 * active state marks a product waiting. Clicking collects the product, restarts production and
 * resets the bees. The spawned flag is saved with the state and respawns the product on load.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class Beehive: AnimalBuilding {

	private BeehiveProductionController _productionController;

	protected Transform _spawnPoint;
	private Transform _spawnedProduct;

	public Beehive(): base() {

	}

	/// <summary>
	/// The controller is fetched before base.Awake so it exists for anything the base setup calls.
	/// </summary>
	protected override void Awake() {
		_productionController = GetComponent<BeehiveProductionController>();
		base.Awake();
	}

	protected override void OnGameLoaded() {
		base.OnGameLoaded();
		_productionController.RestoreProductionStates();
	}

	protected override void OnModelChanged(GameObject model) {
		base.OnModelChanged(model);
		_spawnPoint = _model.transform.Find("SpawnPoint");
		_spawnPoint.gameObject.SetActive(false);
	}

	public override void AssignAnimal(ProducingAnimal animal) {
		base.AssignAnimal(animal);
		(animal as Bee).StartDoingThings();
	}

	/// <summary>
	/// While a product waits, the click is consumed even if collecting fails; production restarts
	/// only after a successful collect.
	/// </summary>
	public override bool OnClick(PointerEventData eventData) {
		if (_spawnPoint.childCount > 0) {
			if (_spawnPoint.GetChild(0).GetComponent<ProductComponent>().Collect()) {
				_spawnPoint.gameObject.SetActive(false);
				_productionController.StartProduction(RecipesManager.GetRecipe(typeof(Honey)));
				FireBees(true);
			}
			return true;
		}
		return base.OnClick(eventData);
	}

	/// <summary>
	/// Starts honey only if nothing is producing or waiting, then sends the bees out. It also
	/// restarts the bees, without a reset, whenever a nectar source is watered.
	/// </summary>
	public override void OnConstructionFinished() {
		if (!_productionController.IsInProduction() && !IsProductSpawned()) {
			_productionController.StartProduction(RecipesManager.GetRecipe(typeof(Honey)));
		}
		FireBees(true);
		Events.Register((e) => { FireBees(false); }, GameEvent.Type.NECTAR_SOURCE_WATERED);
		base.OnConstructionFinished();
	}

	/// <summary>
	/// Loads the product prefab by recipe type name asynchronously. The first product sits under
	/// the spawn point and shows it; later ones go under the spawn point's parent.
	/// </summary>
	public void Spawn(Recipe result) {
		string prop = "Prefabs/Products/" + result.product.type.Name;
		ObjectPool.GetObjectAsync<GameObject>(
			prop, 
			delegate (GameObject obj) { 
				if (_spawnPoint.childCount == 0) {
					obj.transform.SetParent(_spawnPoint, false);
					_spawnPoint.gameObject.SetActive(true);
				} else {
					obj.transform.SetParent(_spawnPoint.parent, false);
				}
				ProductComponent product = Utils.GetOrAddComponent<ProductComponent>(obj);
				product.producedStuff = result;
			});
	}

	private void FireBees(bool resetState) {
		foreach (Animal animal in animals) {
			Bee bee = animal as Bee;
			if (resetState) {
				bee.ResetState();
			}
			bee.StartDoingThings();
		}
	}

	#region getters

	public override Type GetAnimalType() {
		return typeof(Bee);
	}

	public override Type GetProductType() {
		return typeof(Honey);
	}

	public override Type GetFeedType() {
		return typeof(Honey);
	}

	/// <summary>
	/// Bees deliver nectar here; each amount advances production by that many steps.
	/// </summary>
	public void Collect(int amount) {
		_productionController.ProgressStep(amount);
	}

	public bool IsProductSpawned () {
		return _spawnPoint.gameObject.activeSelf;
	}

	public bool IsAnyBeeActive() {
		foreach (Bee bee in animals) {
			if (bee.IsBusy()) {
				return true;
			}
		}
		return false;
	}

	public override List<BuildingCollectible> GetCollectibleCards() {
		List<BuildingCollectible> list = new List<BuildingCollectible>();
		list.Add(new BeehiveLevel1Card());
		list.Add(new BeehiveLevel2Card());
		list.Add(new BeehiveLevel3Card());
		return list;
	}
    
    public override Type GetPanelType() {
        return typeof(BeehivePanel);
    }

	public override string GetPanelPrefab() {
		return Prefabs.UI_PRODUCTION_BUILDING_PANEL;
	}

	#endregion

	#region getters/setters

	public BeehiveProductionController productionController { 
		get {  return _productionController; }
	}

	#endregion

	#region state

	public override void WriteState (ES2Writer writer) {
		base.WriteState (writer);
		_productionController.WriteState (writer);
		writer.Write (IsProductSpawned());
	}

	/// <summary>
	/// Reads in the same order as WriteState: base, controller, then the spawned flag.
	/// </summary>
	public override void ReadState (StateReader reader) {
		base.ReadState (reader);
		_productionController.ReadState (reader);
		if (reader.Read<bool>()) {
			Spawn(_productionController.currentRecipe);
		}
	}

	#endregion
}
