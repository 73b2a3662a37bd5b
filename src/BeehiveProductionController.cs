/*
 * Production controller for the beehive that advances by delivered nectar steps rather than by
 * time. It auto-finalizes but does not auto-start; the beehive starts each honey run, and
 * finalizing spawns the product on the building. After loading, RestoreProductionStates simulates
 * the bees' trips for the time passed since the last progress.
 */
using UnityEngine;

public class BeehiveProductionController : BuildingProductionController {

	private Beehive _building;

	private int _steps;
	private int _counter;

	#region init

	public BeehiveProductionController(): base() {

	}

	public override void Awake() {
		_building = GetComponent<Beehive>();
		SetAutoFinalize(true);
		SetAutoStart(false);
	}

	#endregion

	/// <summary>
	/// The step count is the first ingredient's count, and the counter restarts with each run.
	/// </summary>
	public override void StartProduction(Recipe selectedRecipe) {
		base.StartProduction(selectedRecipe);
		_steps = selectedRecipe.ingredients[0].count;
		_counter = 0;
	}

	/// <summary>
	/// Progress grows by amount over steps: with 10 steps, delivering 2 adds 0.2, and reaching 1
	/// finishes production.
	/// </summary>
	public void ProgressStep(int amount) {
		_counter += amount;
		_productionProgress += amount * 1.0f / _steps;
		_lastProgressTime = Utils.CurrentTimeSeconds();
		OnProgress(_productionProgress);
		if (_productionProgress >= 1) {
			OnProductionFinished();
		}
	}

	protected override int GetBuildingLevel() {
		return _building.currentLevel;
	}
	
	#region events

	public override void OnProgress (float progress) {
		
	}

	public override void OnProductionReady(Recipe producedGood) {

	}

	protected override void OnProductionFinalized (Recipe result) {
		_building.Spawn (result);
	}

	protected override void OnWaitingToCollect () {
		
	}

	#endregion

	#region restore

	public void RestoreProductionStates() {
		double lastCheckDelta = Utils.CurrentTimeSeconds() - _lastProgressTime;
		if (Utils.DEBUG_MODE) {
			Debug.Log ("Delta time: " + lastCheckDelta + " animals count: " + _building.animals.Count);
			Debug.Log ("Counter before: " + _counter);
		}
		// Each bee replays the full elapsed time on its own. A bee already carrying nectar
		// delivers first. Trips then run while time remains and production continues, switching to
		// the nearest source when one runs dry.
		foreach (Animal animal in _building.animals) {
			Bee bee = animal as Bee;
			double timeLeft = lastCheckDelta;
			NectarSource source = bee.GetNearestNectarSource();
			if (source != null) {
				if (bee.IsCarrying()) {
					source.Take(bee.productivity);
					_building.Collect(bee.productivity);
				}
				float dist = Vector3.Distance(_building.transform.position, source.transform.position);
				// Time per trip, e.g. distance 5, speed 2 and gathering time 3 give 5.5 s, so 60 s
				// allows 11 trips.
				double time = dist / bee.GetMovementSpeed() + bee.NECTAR_GATHERING_TIME;
				// A trip counts while any time is left, so a partial last trip still delivers.
				while (timeLeft > 0 && IsInProduction()) {
					timeLeft -= time;
					source.Take(bee.productivity);
					_building.Collect(bee.productivity);
					if (!source.HasNectar()) {
						source = bee.GetNearestNectarSource();
						if (source != null) {
							dist = Vector3.Distance(_building.transform.position, source.transform.position);
							time = dist / bee.GetMovementSpeed() + bee.NECTAR_GATHERING_TIME;
						} else {
							Debug.Log("No free nectar sources");
							break;
						}
					}
				}
			}
		}
		if (Utils.DEBUG_MODE) {
			Debug.Log ("Counter after: " + _counter);
		}
	}

	protected override void RestoreProductionState() {

	}

	#endregion

	#region getters

	public int steps { get { return _steps; } }
	public int counter { get { return _counter; } }

	#endregion

	#region state

	/// <summary>
	/// Steps and counter follow the base state, and ReadState reads them in the same order.
	/// </summary>
	public override void WriteState (ES2Writer writer) {
		base.WriteState (writer);
		writer.Write (_steps);
		writer.Write (_counter);
	}

	public override void ReadState (StateReader reader) {
		base.ReadState (reader);
		_steps = reader.Read<int> ();
		_counter = reader.Read<int> ();
	}

	#endregion
}
