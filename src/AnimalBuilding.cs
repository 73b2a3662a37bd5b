/*
 * Keeps a list of animals as child objects of a building and carries the building's lifecycle to
 * them: drag, colliders, interactable, placement, save, load and dispose. Animals join through
 * AssignAnimal, through tagged children at Awake, or from saved state. After a load or a resume, a
 * coroutine moves misplaced animals to free spots. It finds those spots with a square search that
 * uses physics overlap tests.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public abstract class AnimalBuilding : Building, IPointerClickHandler {

	private List<Animal> _animals = new List<Animal>();

	protected AnimalBuilding() : base() {

	}

	protected override void Awake() {
		base.Awake();
		// In case we're dealing with animal building with already "living" animals on them
		CheckForExistingAnimals();
	}

    /// <summary>
    /// Adopts children tagged Animal that have a ProducingAnimal component, linking each one back
    /// to this building.
    /// </summary>
    private void CheckForExistingAnimals() {
        foreach (Transform child in transform) {
			if (child.CompareTag("Animal")) {
				ProducingAnimal pr = child.GetComponent<ProducingAnimal>();
				if (pr != null) {
					pr.building = this;
					_animals.Add(pr);
				}
			}
		}
	}

	/// <summary>
	/// Coroutines can't start on an inactive object, so inactive buildings skip the rescue. After a
	/// load, the rescue also checks for animals overlapping each other.
	/// </summary>
	protected override void OnGameLoaded() {
		base.OnGameLoaded();
		if (gameObject.activeSelf) {
			StartCoroutine(AnimalRescue(true));
		}
	}

	void OnApplicationPause(bool paused) {
		if (!paused && gameObject.activeSelf) {
			StartCoroutine(AnimalRescue(false));
		}
	}

	/// <summary>
	/// Handles one animal per frame. An animal is moved if it overlaps another animal (only when
	/// checkBounds is set), lies outside the building's XZ bounds, or sits above local height 0.2.
	/// It first goes back to local (0, 0.1, 0), then to a free spot if one is found.
	/// </summary>
	private IEnumerator AnimalRescue(bool checkBounds) {
		Bounds self = GetBounds();

		bool isColliding = false;
		// In case we have some animals out of bounds, rescue'em by resetting their position
		foreach (Animal animal in _animals) {
			if (checkBounds) {
				isColliding = _animals.Any(a => (animal != a && animal.GetBounds().Intersects(a.GetBounds())));
			}
			if (isColliding || !Utils.ContainsXZ(self, animal.transform.position) || animal.transform.localPosition.y > 0.2f) {
				animal.transform.localPosition = new Vector3(0f, 0.1f, 0f);
				Vector3 spot;
				if (FindFreeSpot(animal as ProducingAnimal, out spot)) {
					animal.transform.position = spot;
					Utils.PhysicsSyncTransforms();
				}
			}

			yield return null;
		}
	}

	/// <summary>
	/// Tries hoverPosition first, then grid points one snap size apart in widening squares around
	/// it, taking the first point whose animal-sized box hits only Ground. The bounds shrink by the
	/// animal's extents so the box stays inside. With snap size 1 and diag 3, widths 0, 1 and 2 are
	/// searched. On failure freeSpot is Vector3.zero.
	/// </summary>
	public bool FindFreeSpot(ProducingAnimal animal, out Vector3 freeSpot) {
		Bounds bounds = GetBounds();
		Bounds animalBounds = animal.GetBounds();
		Vector3 extents = animalBounds.extents;
		bounds.Expand(-extents);
		Vector3 center = animal.hoverPosition;

		Vector3 position = center;
		position.y = 0.1f;

		int layerMask = LayerMask.GetMask("Buildings", "Animals");
		Collider[] results = new Collider[2];

		if (HasFreeSpot(position, extents, results, layerMask)) {
			freeSpot = position;
			return true;
		}
				
		float snapSize = animal.GetSnapSize();
		
		Rect current = new Rect(center, Vector2.zero);
		// Largest distance from the start point to a side of the shrunk bounds; the squares stop
		// growing once their width reaches it.
		float diag = Mathf.Max(bounds.max.x - center.x, bounds.max.z - center.z, center.x - bounds.min.x, center.z - bounds.min.z);

		while (current.width < diag) {
			for (float x = center.x - current.width; x <= center.x + current.width; x += snapSize) {
				for (float z = center.z - current.height; z <= center.z + current.height; z += snapSize) {
					// Check if we're on the outer "ring"
					if (Utils.ContainsXZ(current, x, z) || !Utils.ContainsXZ(bounds, x, z)) continue;

					position.x = x;
					position.z = z;
					
					if (HasFreeSpot(position, extents, results, layerMask)) {
						freeSpot = position;
						return true;
					}
				}
			}

			current.width += snapSize;
			current.height += snapSize;
		}

		freeSpot = Vector3.zero;
		return false;
	}

	/// <summary>
	/// A spot is free when nothing is hit or every hit is tagged Ground; the two-slot buffer limits
	/// the check to two hits.
	/// </summary>
	private bool HasFreeSpot(Vector3 position, Vector3 extents, Collider[] results, int mask) {
		int size = Physics.OverlapBoxNonAlloc(position, extents, results, Quaternion.identity, mask);
		if (size > 0) {
			for (int i = 0; i < size; i++) {
				if (!results[i].CompareTag("Ground")) {
					return false;
				}
			}
			return true;
		}
		return true;
	}

	public override void OnBeforeMapPlace() {
		base.OnBeforeMapPlace();
		_animals.ForEach(a => a.OnBeforeMapPlace());
	}

	#region shadow

	protected override void OnCreateShadow() {
		ApplyStaticShadow(_model.transform.Find("Shadow"), Prefabs.SHADOW_SQUARE_FLAT_BIG, true);
	}

	#endregion

	public override void SetCollidersEnabled(bool enabled) {
		base.SetCollidersEnabled(enabled);
		_animals.ForEach(a => a.SetCollidersEnabled(enabled));
	}

	#region animal management

	/// <summary>
	/// A finished building with no animals opens the shop for its animal type instead of the
	/// default click handling.
	/// </summary>
	public override bool OnClick(PointerEventData eventData) {
		if (constructionReady && _animals.Count == 0) {
			UIController.instance.ShowShopPanel(GetAnimalType());
			return true;
		}
		return base.OnClick(eventData);
	}

    public override Type GetPanelType() {
        return typeof(AnimalBuildingInfoPanel);
    }

	public override string GetPanelPrefab() {
		return Prefabs.UI_ANIMAL_BUILDING_INFO_PANEL;
	}

   	public bool CanAssign(Type animalType) {
		return animalType == GetAnimalType() && IsRoomForAnotherAnimal();
	}

	/// <summary>
	/// Reparents the animal, lifts it by 0.1 and links it to this building. It then reprices that
	/// animal type in the shop from the game's current count of such animals.
	/// </summary>
	public virtual void AssignAnimal(ProducingAnimal animal) {
        animal.transform.SetParent(transform);
		animal.transform.localPosition += Vector3.up * 0.1f;
        animal.building = this;
        _animals.Add(animal);

        int newPrice = FarmAnimal.GetParameter<int>(animal.GetType(), Params.PRICE);
		int count = GameController.instance.GetAnimalsCountForType(animal.GetType());
		Shop.UpdateItemPrice(animal.GetType(), count, newPrice);
    }

	/// <summary>
	/// There is room while the animal count is below the CAPACITY parameter of the concrete
	/// building type.
	/// </summary>
	public bool IsRoomForAnotherAnimal() {
		if (_animals.Count < GetCapacity()) {
			return true;
		}
		return false;
	}

	public bool HasReadyAnimal() {
		return _animals.Any(a => (a as ProducingAnimal).productionController.IsProductReady());
	}

	public bool HasHungryAnimal() {
		return _animals.Any(a => (a as ProducingAnimal).productionController.IsIdle());
	}

	public int GetCapacity() {
		return GetParameter<int>(GetType(), Params.CAPACITY);
	}

	#endregion

	#region drag&drop

	/// <summary>
	/// Animals freeze before the base drag starts and unfreeze only after the base drag ends.
	/// </summary>
	protected override void OnDragStarted () {
		_animals.ForEach(a => { 
			(a as ProducingAnimal).SetFreeze(true);
			a.interactable = false;
		});
		base.OnDragStarted ();
	}

    protected override void OnDragEnd(bool dropped) {
        base.OnDragEnd(dropped);
		_animals.ForEach(a => { 
			(a as ProducingAnimal).SetFreeze(false);
			a.interactable = true;
		});
	}

	#endregion

	#region state

	public List<Animal> animals { 
		get { return _animals; } 
		set { _animals = value; }
	}

	public override void WriteState (ES2Writer writer) {
		base.WriteState (writer);
		writer.Write (_animals);
	}

	/// <summary>
	/// The handler is attached only for the list read, so each animal read there gets this building
	/// as its owner. Each animal is then reparented here and prepared for placement.
	/// </summary>
	public override void ReadState (StateReader reader) {
		base.ReadState (reader);

		reader.onBeforeStateRead += OnBeforeAnimalStateRead;
		_animals = reader.reader.ReadList<Animal>();
		reader.onBeforeStateRead -= OnBeforeAnimalStateRead;

		foreach (ProducingAnimal animal in _animals) {
			animal.transform.SetParent(transform);
			animal.OnBeforeMapPlace();
		}
	}

	private void OnBeforeAnimalStateRead(object obj) {
		(obj as ProducingAnimal).building = this;
	}

	#endregion

	#region selection

	/// <summary>
	/// Also sets interactable on every animal.
	/// </summary>
	public override bool interactable {
		set {
			base.interactable = value;
			foreach (ProducingAnimal animal in _animals) {
				animal.interactable = value;
			}
		}
	}

	#endregion

	public int GetIdleAnimalCount() {
		return _animals.Count (a => (a as ProducingAnimal).productionController.IsIdle());
	}

	public int GetReadyAnimalCount() {
		return _animals.Count (a => (a as ProducingAnimal).productionController.IsProductReady());
	}

	public override void OnUpgrade() {
		base.OnUpgrade();
		AddLevelBonuses(currentLevel);
	}

	/// <summary>
	/// Full bonuses from level 3 up, half at level 2, none below; a BONUS_EXPERIENCE of 0.2 gives
	/// 0.1 at level 2.
	/// </summary>
	public override List<Bonus> GetBonusesOnLevel(int level) {
		List<Bonus> list = new List<Bonus>();
		if (level >= 3) {
			list.Add(new RecipeBonus(typeof(Experience), Params.GetGeneralGameParam<float>("BONUS_EXPERIENCE")));
			list.Add(new RecipeTimeBonus(Params.GetGeneralGameParam<float>("BONUS_PRODUCTION_TIME"), GetType()));
		} else if (level == 2) {
			list.Add(new RecipeBonus(typeof(Experience), Params.GetGeneralGameParam<float>("BONUS_EXPERIENCE") / 2));
			list.Add(new RecipeTimeBonus(Params.GetGeneralGameParam<float>("BONUS_PRODUCTION_TIME") / 2, GetType()));
		}
		return list;
	}

	protected override void PlayFocusSound() {

	}
	
	public override void Dispose() {
		foreach (Animal animal in _animals) {
			animal.Dispose();
		}
		_animals.Clear();
		base.Dispose();
	}

	public abstract Type GetAnimalType();
	public abstract Type GetProductType();
	public abstract Type GetFeedType();
}
