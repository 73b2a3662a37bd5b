using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Farm animal that lives in an AnimalBuilding and makes a product: feeding starts a production
/// cycle of its product recipe, and the ready product waits on the animal until collected.
/// </summary>
public abstract class ProducingAnimal : FarmAnimal {
	private AnimalProductionController _productionController;
	private AnimalBuilding _building;

	public abstract Type GetProductType();
	public abstract Type GetHomeType();
	/// <summary>
	/// A unit of the feed this animal eats.
	/// </summary>
	public abstract Product GetFood();

	protected override void Awake() {
		_productionController = gameObject.GetOrAddComponent<AnimalProductionController>();
		base.Awake();
	}

	public override void DiscoStart() {
	}

	public override void DiscoEnd() {
	}

	/// <summary>
	/// A tap that dismisses no love cloud opens the animal's own panel, as a pet's does.
	/// </summary>
	public override bool OnClick(PointerEventData eventData) {
		if (!base.OnClick(eventData)) UIController.instance.ShowAnimalInfoPanel(this);
		return true;
	}

	public override bool CanEat() {
		return _productionController.IsIdle();
	}

	/// <summary>
	/// A fed animal starts making its product and gives a love point for the care.
	/// </summary>
	public override void Eat(Food food) {
		if (!CanEat()) return;
		EatingSound(food);
		_productionController.StartProduction(RecipesManager.GetRecipe(GetProductType()));
		OnLove();
		Events.Trigger(GameEvent.Type.ANIMAL_FEED, this);
	}

	/// <summary>
	/// Moves the ready product to storage. With storage full the product stays on the animal.
	/// </summary>
	public void CollectProduct() {
		if (!_productionController.IsProductReady()) return;
		if (!_productionController.CollectProducedGood(true)) {
			UIController.instance.ShowStorageFullAlert(_productionController.currentRecipe.product);
		}
	}

	/// <summary>
	/// Idle: the time one cycle will take. Producing: the time left. Ready: zero.
	/// </summary>
	public string FormatProductionTimeLeft() {
		TimeSpan time;
		if (_productionController.IsIdle()) {
			time = _productionController.GetProductionTime(RecipesManager.GetRecipe(GetProductType()));
		} else {
			time = Utils.TimeSpanFromSeconds(_productionController.GetSecondsLeft());
		}
		return Utils.FormatCompact(time);
	}

	#region placing

	/// <summary>
	/// A new animal can only be dropped into a finished pen of its kind with room left.
	/// </summary>
	protected override bool CanDrop() {
		return FindHome() != null;
	}

	private AnimalBuilding FindHome() {
		foreach (Building b in GameController.buildings) {
			AnimalBuilding home = b as AnimalBuilding;
			if (home != null && home.constructionReady && home.CanAssign(GetType()) && Utils.ContainsXZ(home.GetBounds(), hoverPosition)) {
				return home;
			}
		}
		return null;
	}

	/// <summary>
	/// The dropped animal joins the pen under it, on a free spot of the pen.
	/// </summary>
	protected override void OnDropSuccessful() {
		AnimalBuilding home = isPlacedOnMap ? null : FindHome();
		base.OnDropSuccessful();
		if (home != null) {
			home.AssignAnimal(this);
			Vector3 spot;
			if (home.FindFreeSpot(this, out spot)) {
				transform.position = spot;
			}
		}
	}

	#endregion

	#region production callbacks

	public void OnProductReady() {
		RefreshProductionCloudState(GameController.settings.showAnimalProductionClouds);
	}

	public void OnProductionFinalized() {
		RemoveInfoMessage();
	}

	/// <summary>
	/// A ready product shows a cloud with its icon when clouds are on; clicking it collects.
	/// </summary>
	public void RefreshProductionCloudState(bool show) {
		if (!show || !_productionController.IsProductReady()) {
			RemoveInfoMessage();
			return;
		}
		if (_infoCloudMessage != null) return;

		Type productType = _productionController.currentRecipe.product.type;
		CloudMessage.Create(msg => {
			_infoCloudMessage = msg;
			_infoCloudMessage.Show(this, UIController.GetSprite(productType), OnProductionCloudClicked);
			_infoCloudMessage.interactable = interactable;
			OnLoveCloudStateChanged();
		}, o => _infoCloudMessage == null && _productionController.IsProductReady());
	}

	private void OnProductionCloudClicked() {
		CollectProduct();
		RefreshProductionCloudState(GameController.settings.showAnimalProductionClouds);
	}

	#endregion

	#region state

	public override void WriteState(ES2Writer writer) {
		base.WriteState(writer);
		_productionController.WriteState(writer);
	}

	public override void ReadState(StateReader reader) {
		base.ReadState(reader);
		_productionController.ReadState(reader);
	}

	protected override void OnStateLoaded() {
		base.OnStateLoaded();
		_productionController.RestoreState();
		RefreshProductionCloudState(GameController.settings.showAnimalProductionClouds);
	}

	protected override void OnResetState() {
		base.OnResetState();
		_productionController.OnReset();
	}

	#endregion

	public AnimalBuilding building {
		get { return _building; }
		set { _building = value; }
	}

	public AnimalProductionController productionController {
		get { return _productionController; }
	}
}
