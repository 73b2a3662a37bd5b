/*
 * Decides whether a quest has a task the player can be guided to, and if so moves the camera to
 * the scene object that advances that task, often clicking it too. CanHelpWith filters quests by
 * two toggles, then looks for an unfinished task whose action is in a supported set or that is a
 * trade task. GoToQuestTask takes the first such task and sends trade tasks to GoToProductSource
 * and all other tasks to GoToTask, which has one case per supported action. Scene lookups go
 * through FindBuilding and FindAnimal. Each prefers an object that meets a condition, falls back
 * to any object of the type, and logs a warning if none exists.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class QuestHelper {
	/// <summary>
	/// Each action in this set has a case in GoToTask's switch. A task whose action is missing from
	/// the set can still be helped only if it is a trade task.
	/// </summary>
	private HashSet<GameEvent.Type> _supportedActions = new HashSet<GameEvent.Type> {
		GameEvent.Type.REPAIR_ABANDONED_BUILDING,
		GameEvent.Type.PRODUCT_COLLECTED,
		GameEvent.Type.SEED,
		GameEvent.Type.PRODUCTION_STARTED,
		GameEvent.Type.BUILDING_FINISHED,

		GameEvent.Type.ANIMAL_ADDED,
		GameEvent.Type.ANIMAL_FEED,
		GameEvent.Type.LOVE_COLLECTED,
		
		GameEvent.Type.TRUCK_LEFT,

		GameEvent.Type.PET_FEED,
		GameEvent.Type.PET_HEAL,
		GameEvent.Type.PET_ENERGIZE,
		GameEvent.Type.PET_PLAY_FINISHED,

		GameEvent.Type.WEARABLE_PUT_ON,

		GameEvent.Type.ROADSHOP_ITEM_PURCHASED,
		GameEvent.Type.ROADSHOP_SALE_CREATED,

		GameEvent.Type.SPIN_FORTUNE_WHEEL,
		GameEvent.Type.WATCH_MOVIE,
		GameEvent.Type.OBSTACLE_REMOVED,
		GameEvent.Type.TRUCK_ORDER_COMPLETED,
		GameEvent.Type.DECORATION_BOUGHT,
		GameEvent.Type.REPAIR_BUILDING,
		GameEvent.Type.TREE_WATERED,
		GameEvent.Type.TRAIN_CARGO_COMPLETED,
		GameEvent.Type.TRACTOR_ORDER_COMPLETED,

		GameEvent.Type.FIELD_WATERED,
	
		GameEvent.Type.FISH_CAUGHT
	};
	
	/// <summary>
	/// Both toggles start false. By default only prioritized quests that are not trading quests
	/// qualify.
	/// </summary>
	public bool enableForTradeTasks { get; set; }
	public bool enableForNonPriorityQuests { get; set; }

	/// <summary>
	/// True only when the quest passes both toggles and at least one of its tasks qualifies. A
	/// quest with no tasks gives false.
	/// </summary>
	public bool CanHelpWith(Quest quest) {
		if (!enableForNonPriorityQuests && !quest.isPrioritized) {
			return false;
		}
		if (!enableForTradeTasks && quest.isTradingQuest) {
			return false;
		}
		return quest.tasks.Any(CanHelpWith);
	}

	private bool CanHelpWith(Task task) {
		// Completed tasks never qualify. An unfinished trade task qualifies whatever its action
		// is.
		return !task.completed && (_supportedActions.Contains(task.action) || task.isTradeTask);
	}
	
	public void GoToQuestTask(Quest quest) {
		// Uses the same predicate as CanHelpWith, so it targets the first task that made the quest
		// helpable. If no task qualifies, nothing happens.
		var task = quest.tasks.FirstOrDefault(CanHelpWith);
		if (task == null) {
			return;
		}
		
		if (task.isTradeTask) {
			// For a trade task, task.type is read as a product type, and the player is guided to
			// where that product is made.
			var product = Product.FromType<Product>(task.type);
			GoToProductSource(product);
		} else {
			GoToTask(task, quest);
		}
	}

	private void GoToTask(Task task, Quest quest) {
		switch (task.action) {
		case GameEvent.Type.REPAIR_ABANDONED_BUILDING:
			// Targets the first abandoned building not yet repaired. It is clicked directly,
			// without moving the camera.
			var building = GameController.buildings.FirstOrDefault(b => !b.IsRepaired() && b.GetComponentInChildren<AbandonedBuilding>() != null);
			if (building != null) {
				building.OnClick(null);
			}
			break;

		case GameEvent.Type.SEED:
			var product = Product.FromType<Product>(task.type);
			// The product's origin is the building type that makes it. An idle building is
			// preferred because it can start new production.
			var productionBuildingType = product.GetProductOrigin();
			var productionBuilding = FindBuilding<ProductionBuilding>(productionBuildingType, b => b.productionController.IsIdle());
			if (productionBuilding != null) {
				FocusAndPerformClick(productionBuilding);
			}
			break;

		case GameEvent.Type.FIELD_WATERED:
			// A field is preferred only while it is in production.
			productionBuilding = FindBuilding<ProductionBuilding>(typeof(Field), b => b.productionController.IsInProduction());
			if (productionBuilding != null) {
				FocusAndPerformClick(productionBuilding);
			}
			break;

		case GameEvent.Type.TREE_WATERED:
			// A null task type falls back to FruitTree. FindBuilding compares exact runtime types,
			// so subclasses of FruitTree are not matched.
			productionBuildingType = task.type ?? typeof(FruitTree);
			productionBuilding = FindBuilding<ProductionBuilding>(productionBuildingType, b => b.productionController.IsIdle());
			if (productionBuilding != null) {
				FocusAndPerformClick(productionBuilding);
			}
			break;

		case GameEvent.Type.PRODUCTION_STARTED:
			// With no product named, any idle building whose exact type is
			// QueuedProductionBuilding is sought.
			if (task.type == null) {
				productionBuildingType = typeof(QueuedProductionBuilding);
			} else {
				product = Product.FromType<Product>(task.type);
				productionBuildingType = product.GetProductOrigin();
			}
			productionBuilding = FindBuilding<ProductionBuilding>(productionBuildingType, b => b.productionController.IsIdle());
			if (productionBuilding != null) {
				FocusAndPerformClick(productionBuilding);
			}
			break;

		case GameEvent.Type.BUILDING_FINISHED:
			var buildingType = task.type;
			// Looks for a building of this type that is still under construction. If there is
			// none, the shop opens on that type so the player can buy one.
			building = GameController.buildings.FirstOrDefault(b => b.GetType() == buildingType && !b.constructionReady);
			if (building != null) {
				CameraController.instance.FocusOnTarget(building.gameObject);
			} else {
				UIController.instance.ShowShopPanel(buildingType);
			}
			break;

		case GameEvent.Type.REPAIR_BUILDING:
			buildingType = task.type;
			// There is no state condition here. The first building of the exact type is clicked.
			building = GameController.buildings.FirstOrDefault(b => b.GetType() == buildingType);
			if (building != null) {
				FocusAndPerformClick(building);
			}
			break;

		case GameEvent.Type.TRUCK_LEFT:
		// Truck and tractor tasks (below) both lead to the orders board.
		case GameEvent.Type.TRUCK_ORDER_COMPLETED:
			CameraController.instance.FocusOnTarget(GameController.ordersBoard.gameObject);
			break;
			
		case GameEvent.Type.TRAIN_CARGO_COMPLETED:
			CameraController.instance.FocusOnTarget(GameController.trainStation.gameObject);
			break;
		case GameEvent.Type.TRACTOR_ORDER_COMPLETED:
			CameraController.instance.FocusOnTarget(GameController.ordersBoard.gameObject);
			break;
		case GameEvent.Type.PRODUCT_COLLECTED:
			product = Product.FromType<Product>(task.type);
			GoToProductSource(product);
			break;

		case GameEvent.Type.ANIMAL_ADDED:
			var animalType = task.type;
			UIController.instance.ShowShopPanel(animalType);
			break;

		case GameEvent.Type.ANIMAL_FEED:
			animalType = task.type;
			// Prefers an idle animal of the type and clicks the building it belongs to, not the
			// animal. The as-cast gives null for an animal that is not a ProducingAnimal, and then
			// nothing is clicked.
			var producingAnimal = FindAnimal(animalType, a => ((ProducingAnimal)a).productionController.IsIdle()) as ProducingAnimal;
			if (producingAnimal != null) {
				producingAnimal.building.OnClick(null);
			}
			break;

		case GameEvent.Type.LOVE_COLLECTED:
			// Matches FarmAnimal and its subclasses. An animal with love ready is preferred,
			// otherwise any farm animal is focused.
			var farmAnimal = FindAnimal(typeof (FarmAnimal), a => ((FarmAnimal) a).hasLoveToCollect);
			if (farmAnimal != null) {
				CameraController.instance.FocusOnTarget(farmAnimal.gameObject);
			}
			break;

		case GameEvent.Type.PET_FEED:
		case GameEvent.Type.PET_HEAL:
		case GameEvent.Type.PET_ENERGIZE:
		case GameEvent.Type.PET_PLAY_FINISHED:
		case GameEvent.Type.WEARABLE_PUT_ON:
			// Pets are compared through MinT on their state value for this task's action, cast to
			// decimal. The null check covers the case where MinT returns no pet.
			var pet = GameController.pets.MinT(p => (decimal) p.GetStateValue(task.action));
			if (pet != null) {
				FocusAndPerformClick(pet);
			}
			break;

		case GameEvent.Type.ROADSHOP_ITEM_PURCHASED:
			CameraController.instance.FocusOnTarget(GameController.adsPoint.gameObject);
			break;

		case GameEvent.Type.ROADSHOP_SALE_CREATED:
			CameraController.instance.FocusOnTarget(GameController.roadsideShop.gameObject);
			break;

		case GameEvent.Type.SPIN_FORTUNE_WHEEL:
			CameraController.instance.FocusOnTarget(Town.casino.gameObject);
			break;

		case GameEvent.Type.WATCH_MOVIE:
			CameraController.instance.FocusOnTarget(Town.cinema.gameObject);
			break;

		case GameEvent.Type.OBSTACLE_REMOVED:
			// Only obstacles not yet destroyed are kept. They are sorted by distance from a fixed
			// world position, so the one closest to that point is tried first.
			var obstacles = GameController.obstacles.Values.Where(os => !os.isDestroyed).ToList();
			var refPos = new Vector3(69, 9, 72);
			obstacles.Sort((o1, o2) => Vector3.Distance(refPos, o1.instance.transform.position).CompareTo(Vector3.Distance(refPos, o2.instance.transform.position)));
			if (quest.isPrioritized) {
				var sequence = new[] { typeof (TreeObstacle), typeof (TrunkObstacle), typeof (StonesObstacle) };
				// task.counter picks the obstacle type and is clamped to the last entry. Counter 0
				// gives trees, 1 gives trunks, and 2 or more gives stones. Subclasses also match,
				// through IsAssignableFrom.
				var obstacleType = sequence[Mathf.Min(task.counter, sequence.Length - 1)];
				var obstacle = obstacles.Where(os => !os.isDestroyed && obstacleType.IsAssignableFrom(os.instance.GetType())).Select(os => os.instance).FirstOrDefault();
				if (obstacle != null) {
					FocusAndPerformClick(obstacle);
				}
			} else {
				var tools = Storage.GetProducts<FarmTool>();
				// The negated comparison sorts tools by stored count, largest first. With 5 saws
				// and 2 hatchets, trees are tried before trunks.
				tools.Sort((l, r) => -Storage.GetCount(l.GetType()).CompareTo(Storage.GetCount(r.GetType())));
				foreach (var tool in tools) {
					Obstacle obstacle = null;
					if (tool is Saw) {
						obstacle = obstacles.Where(os => !os.isDestroyed && os.instance is TreeObstacle).Select(os => os.instance).FirstOrDefault();
					} else if (tool is Hatchet) {
						obstacle = obstacles.Where(os => !os.isDestroyed && os.instance is TrunkObstacle).Select(os => os.instance).FirstOrDefault();
					} else if (tool is Dynamite) {
						obstacle = obstacles.Where(os => !os.isDestroyed && os.instance is StonesSmallObstacle).Select(os => os.instance).FirstOrDefault();
					} else if (tool is TNTBarrel) {
						obstacle = obstacles.Where(os => !os.isDestroyed && os.instance is StonesBigObstacle).Select(os => os.instance).FirstOrDefault();
					}
					// The first tool that has a matching obstacle wins, and the break ensures only
					// one obstacle is clicked.
					if (obstacle != null) {
						FocusAndPerformClick(obstacle);
						break;
					}
				}
			}
			break;

		case GameEvent.Type.DECORATION_BOUGHT:
			var decorationType = task.type;
			// With no type named, the shop opens on the general Decoration category.
			if (decorationType == null) {
				decorationType = typeof (Decoration);
			}
			UIController.instance.ShowShopPanel(decorationType);
			break;

		case GameEvent.Type.FISH_CAUGHT:
			CameraController.instance.FocusOnTarget(GameController.boat.fishingBoat.gameObject);
			break;
		}
	}

	private void GoToProductSource(Product product) {
		var productionBuildingType = product.GetProductOrigin();
		// For an animal product, an animal with its product ready is preferred. If the chosen
		// animal is in production it is clicked and the method stops. Otherwise the target becomes
		// the animal's home building type, which the branches below then handle. If no animal of
		// the type exists, the method returns.
		if (typeof(ProducingAnimal).IsAssignableFrom(productionBuildingType)) {
			var animal = FindAnimal(productionBuildingType, a => ((ProducingAnimal)a).productionController.IsProductReady());
			if (animal != null) {
				if (((ProducingAnimal) animal).productionController.IsInProduction()) {
					FocusAndPerformClick(animal);
					return;
				}
				productionBuildingType = ((ProducingAnimal)animal).GetHomeType();
			} else {
				return;
			}
		}

		if (typeof (ProductionBuilding).IsAssignableFrom(productionBuildingType)) {
			// Prefers a building whose product is ready. If none of this type exists, the shop
			// opens so the player can buy one.
			var productionBuilding = FindBuilding<ProductionBuilding>(productionBuildingType, b => b.productionController.IsProductReady());
			if (productionBuilding != null) {
				// A queued building with items waiting to be collected is only focused, not
				// clicked. Every other building found is focused and clicked.
				if (productionBuilding is QueuedProductionBuilding &&
				    ((QueuedProductionBuilding) productionBuilding).waitingToCollectCount > 0) {
					CameraController.instance.FocusOnTarget(productionBuilding.gameObject);
				} else {
					FocusAndPerformClick(productionBuilding);
				}
			} else {
				UIController.instance.ShowShopPanel(productionBuildingType);
			}
		} else if (typeof (AnimalBuilding).IsAssignableFrom(productionBuildingType)) {
			// Prefers an animal building that holds at least one animal with its product ready.
			// The cast assumes every animal in such a building is a ProducingAnimal.
			var building = FindBuilding<AnimalBuilding>(productionBuildingType, b => b.animals.Any(a => ((ProducingAnimal)a).productionController.IsProductReady()));
			if (building != null) {
				building.OnClick(null);
			} else {
				UIController.instance.ShowShopPanel(productionBuildingType);
			}
		} else if (typeof (CityBuilding).IsAssignableFrom(productionBuildingType)) {
			// For a city-building origin, the camera always goes to the town building named
			// "PetPatron", whatever the product is.
			CameraController.instance.FocusOnTarget(Town.GetBuilding("PetPatron").gameObject);
		} else {
			// Any other origin type is only logged, and the player gets no guidance.
			Debug.LogWarningFormat("Unsupported quest helper product source type {0}", productionBuildingType);
		}
	}
	
	private void FocusAndPerformClick(ClickableComponent component) {
		CameraController.instance.FocusOnTarget(component.gameObject);
		
		// The click is scheduled 0.5 seconds later through CameraController's Invoke, so it runs
		// after the focus call instead of in the same step. The closure captures this component.
		CameraController.instance.Invoke(delegate {
			component.OnClick(null);
		}, 0.5f);
	}

	/// <summary>
	/// Matches the exact runtime type, unlike FindAnimal, which also accepts subclasses. The
	/// criteria cast assumes buildings of that type are T. If nothing matches, the warning is
	/// logged and null is returned.
	/// </summary>
	private T FindBuilding<T>(System.Type type, System.Predicate<T> criteria) where T : Building {
		var building = GameController.buildings.FirstOrDefault(b => b.GetType() == type && criteria((T) b));
		if (building == null) {
			building = GameController.buildings.FirstOrDefault(b => b.GetType() == type);
		}
		if (building == null) {
			Debug.LogWarningFormat("Unable to find building of type {0}", type);
		}
		return (T) building;
	}
	
	private Animal FindAnimal(System.Type type, System.Predicate<Animal> criteria) {
		// Accepts the given type and any subclass of it. If no animal meets the criteria, the
		// first animal of the type is used, and null is returned with a warning if there is none.
		var animal = GameController.animals.FirstOrDefault(a => type.IsAssignableFrom(a.GetType()) && criteria(a));
		if (animal == null) {
			animal = GameController.animals.FirstOrDefault(a => type.IsAssignableFrom(a.GetType()));
		}
		if (animal == null) {
			Debug.LogWarningFormat("Unable to find animal of type {0}", type);
		}
		return animal;
	}
}
