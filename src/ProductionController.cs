/*
 * Runs timed production of one recipe at a time on a game object. StartProduction copies the
 * recipe and starts a coroutine that moves _productionProgress from 0 to 1 using elapsed clock
 * time, productionTime and a speed multiplier supplied by the subclass. When progress reaches 1,
 * the recipe is either finalized at once, optionally followed by the next recipe, or the state
 * moves to DONE until CollectProducedGood or FinalizeProduction is called. Every state change goes
 * through SetState, which raises onStateChanged. After loading (ReadState, then RestoreState) or
 * resuming from a pause, RestoreProductionState adds the seconds that passed while no coroutine
 * was running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class ProductionController : Handler, SerializableObject {

	/// <summary>
	/// IDLE becomes IN_PROGRESS through StartProduction or OnRestoreProduction, and IN_PROGRESS
	/// becomes DONE when production finishes without auto-finalize. FinalizeProduction and Reset
	/// return the state to IDLE, and so does a failed CanProduce check.
	/// </summary>
	public enum State {
		IDLE,
		IN_PROGRESS,
		DONE
	}

	public abstract bool CanProduce();
	public abstract float GetProducingObjectsHeight();
	public abstract void OnProgress(float progress);
	public abstract void OnProductionReady(Recipe producedGood);
	public abstract float GetProductionSpeedMultiplier();

	private Coroutine _productionCoroutine;

	protected float 			_productionProgress;
	protected double 			_lastProgressTime;
	private State 				_state = State.IDLE;
	private bool 				_autoFinalize;
	private bool 				_autoStart = true;
	private GameObject 			_defaultDoneIndicator;
	protected Recipe 			_currentRecipe;
	/// <summary>
	/// Turns a number of remaining seconds into a rush price. StartProduction resets it to the
	/// store default, so an override from OverrideRushPriceProvider only lasts until the next
	/// production starts.
	/// </summary>
	private Func<int, int>		_rushPriceProvider = StoreInventory.GetRushPrice;

	/// <summary>
	/// Production state has changed to provided State.
	/// </summary>
	public event Action<State> onStateChanged = state => { };

	/// <summary>
	/// Does nothing on a null recipe and only logs when the state is not IDLE. The recipe is copied
	/// so that ApplyBonuses changes only this run's copy.
	/// </summary>
	public virtual void StartProduction(Recipe selectedRecipe) {
		if (selectedRecipe == null) return;

		if (_state == State.IDLE) {
			_currentRecipe = selectedRecipe.Copy();
			_rushPriceProvider = StoreInventory.GetRushPrice;
			_productionProgress = 0;;
			SetState(State.IN_PROGRESS);
			// With a production time of zero no coroutine is started, so progress stays where it
			// is until something else finishes the production.
			if (productionTime > 0) {
				StartProductionRoutine();
			}
			Events.Trigger(GameEvent.Type.PRODUCTION_STARTED, this);
			OnProductionStarted();
		} else {
			Debug.Log("You can't start production when not IDLE");
		}
	}

	public void OverrideRushPriceProvider(Func<int, int> provider) {
		_rushPriceProvider = provider;
	}

	/// <summary>
	/// Listeners are only notified on a real change; setting the current state again is silent.
	/// </summary>
	protected void SetState(State newState) {
		if (_state != newState) {
			_state = newState;
			onStateChanged(newState);
		}
	}

	protected virtual void OnProductionStarted() {
		ApplyBonuses(_currentRecipe);
	}

	protected virtual void ApplyBonuses(Recipe recipe) {
		recipe.Reset();
	}

	public void SetAutoFinalize(bool finalize) {
		_autoFinalize = finalize;
	}

	public void SetAutoStart(bool autostart) {
		_autoStart = autostart;
	}

	public virtual Recipe GetNextRecipe() {
		return RecipesManager.GetRecipe(_currentRecipe.product.type);
	}

	/// <summary>
	/// Any running routine is stopped first, so only one Production coroutine advances progress at
	/// a time.
	/// </summary>
	private void StartProductionRoutine() {
		StopProductionRoutine();
		_productionCoroutine = StartCoroutine(Production());	
	}

	private IEnumerator Production() {
		_lastProgressTime = Utils.CurrentTimeSeconds();
		yield return null; // give a change to update time between calling start and invoking routine
		YieldInstruction wait = new WaitForSeconds(0.1f); // check progress 10 times per second
		while (_productionProgress < 1f) {
			if (CanProduce()) {
				double time = Utils.CurrentTimeSeconds();
				// Each tick adds elapsed seconds / productionTime * multiplier. Example:
				// productionTime 60 and multiplier 2 add about 0.1/60*2 ≈ 0.0033 per 0.1 s tick,
				// so production finishes in about 30 s.
				_productionProgress += (float) (time - _lastProgressTime)/productionTime*GetProductionSpeedMultiplier();
				_productionProgress = Mathf.Clamp(_productionProgress, 0f, 1f);
				_lastProgressTime = time;
				OnProgress(_productionProgress);

				if (_productionProgress >= 1f) {
					OnProductionFinished();
					yield break;
				}
				yield return wait;
			} else {
				// The progress is kept when production cannot continue, so OnRestoreProduction can
				// resume from the same point.
				SetState(State.IDLE);
				yield break;
			}
		}
	}

	/// <summary>
	/// With auto-finalize, FinalizeProduction resets the controller to IDLE before StartProduction
	/// runs the next recipe. PRODUCTION_FINISHED fires after either branch, so with auto-start it
	/// fires after the next production has already begun.
	/// </summary>
	protected void OnProductionFinished() {
		OnProductionReady(_currentRecipe);
		if (_autoFinalize) {
			FinalizeProduction(_currentRecipe);
			if (_autoStart) {
				StartProduction(GetNextRecipe());
			}
		} else {
			SetState(State.DONE);
			OnWaitingToCollect();
			StopProductionRoutine();
		}
		Events.Trigger(GameEvent.Type.PRODUCTION_FINISHED, this);
	}

	protected virtual void OnWaitingToCollect() {
		
	}

	public int GetRushPrice() {
		// The remaining seconds are rounded before pricing. Example: productionTime 120 at
		// progress 0.25 passes 90 to the provider.
		return _rushPriceProvider(Mathf.RoundToInt(productionTime*(1f - _productionProgress)));
	}

	public int GetRushPrice(Recipe recipe) {
		// Uses the recipe's full time and always the store price, ignoring any override.
		return StoreInventory.GetRushPrice(Mathf.RoundToInt(recipe.productionTime));
	}

	/// <summary>
	/// Rush production for specified price. Production is automatically complete when retuning;
	/// </summary>
	/// <param name="price">Price to pay. Price can be 0 in which case rush is free</param>
	public void RushProduction(ProductCount price) {
		// Analytics are only logged for a positive price. Progress is then forced to 1 and the
		// normal finish path runs, which also stops or resets the coroutine.
		if (price != null && price.count > 0) {
			MyGameAnalytics.LogResourceSpend(
				price, 
				MyGameAnalytics.RESOURCE_FLOW_WAY.Rushing, 
				currentRecipe.product.type.ToString()
			);
		}
		_productionProgress = 1f;
		OnProgress(_productionProgress);
		OnProductionFinished();
		Events.Trigger(GameEvent.Type.PRODUCTION_RUSHED, this);
	}

	public void SpeedUp(float percent) {
		// The percent value is a fraction of the whole, so 0.25 adds a quarter. It is capped below
		// 1, so a speed-up never completes production itself; the coroutine's next tick crosses 1
		// and runs the finish path.
		_productionProgress = Math.Min(.9999f, _productionProgress + percent);
	}

	private void StopProductionRoutine() {
		if (_productionCoroutine != null) {
			StopCoroutine(_productionCoroutine);
			_productionCoroutine = null;
		}
	}

	/// <summary>
	/// Resumes an IDLE controller with its kept recipe and progress, for example after CanProduce
	/// failed. Bonuses are re-applied, but PRODUCTION_STARTED is not raised again.
	/// </summary>
	public void OnRestoreProduction() {
		if (_state == State.IDLE) {
			SetState(State.IN_PROGRESS);
			ApplyBonuses(_currentRecipe);
			if (_currentRecipe.productionTime > 0) {
				StartProductionRoutine();
			}
		}
	}

	/// <summary>
	/// Returns false unless the state is DONE and the reward can be collected. Every reward item is
	/// then collected, and finalizing is optional.
	/// </summary>
	public bool CollectProducedGood(bool finalize) {
		if (!IsProductReady()) {
			return false;
		}
		if (currentRecipe.reward.CanCollect()) {
			currentRecipe.reward.items.ForEach(pc => pc.Collect());
			if (finalize) {
				FinalizeProduction();
			}
			Events.Trigger(GameEvent.Type.PRODUCTION_RESULT_COLLECTED, currentRecipe);
			return true;
		}
		return false;
	}

	public void FinalizeProduction() {
		FinalizeProduction(_currentRecipe);
	}

	/// <summary>
	/// Calls OnProductionFinalized while the state is already IDLE, then Reset clears progress and
	/// the coroutine. _currentRecipe is kept, so GetNextRecipe still works afterwards.
	/// </summary>
	public void FinalizeProduction(Recipe recipe) {
		if (_defaultDoneIndicator != null) {
			Destroy(_defaultDoneIndicator);
		}
		SetState(State.IDLE);
		OnProductionFinalized(recipe);
		Reset();
	}

	public void Reset() {
		SetState(State.IDLE);
		_productionProgress = 0;
		_lastProgressTime = 0;
		StopProductionRoutine();
	}

	protected abstract void OnProductionFinalized(Recipe result);

	public float productionProgress {
		get { return _productionProgress; }
	}

	public bool IsProductReady() {
		return _state == State.DONE;
	}

	public virtual bool IsInProduction() {
		// Progress of 1 counts as not in production even while the state is still IN_PROGRESS.
		return _state == State.IN_PROGRESS && _productionProgress < 1;
	}

	public Recipe currentRecipe {
		get { return _currentRecipe; }
		set { _currentRecipe = value; }
	}

	public int productionTime {
		get { return _currentRecipe.productionTime; }
	}

	protected double lastProgressTime {
		get { return _lastProgressTime; }
	}

	public State state {
		get { return _state; }
	}

	public bool IsIdle() {
		return _state == State.IDLE;
	}

	public bool IsBusyWith(Type productType) {
		// Producing product is subclass of productType, or productType is interface implemented by producing product type.
		return !IsIdle() && productType.IsAssignableFrom(_currentRecipe.product.type);
	}

	/// <summary>
	/// Progress, timestamp and product type name are written only when the state is not IDLE;
	/// ReadState reads them back in the same order.
	/// </summary>
	public virtual void WriteState(ES2Writer writer) {
		writer.Write((int) _state);
		if (_state != State.IDLE) {
			writer.Write(_productionProgress);
			writer.Write(_lastProgressTime);
			writer.Write(_currentRecipe.product.type.Name);
		}
	}

	public virtual void ReadState(StateReader reader) {
		// The coroutine is stopped first so it cannot advance the progress being loaded. Negative
		// progress is logged and treated as finished. The recipe is rebuilt from RecipesManager,
		// so bonuses have to be applied again, which RestoreState does.
		StopProductionRoutine();
		_state = (State) reader.Read<int>();
		if (_state != State.IDLE) {
			_productionProgress = reader.Read<float>();
			if (_productionProgress < 0) {
				Debug.LogErrorFormat("Production progress for {0} is {1}", name, _productionProgress);
				_productionProgress = 1f;
			}
			_lastProgressTime = reader.Read<double>();
			string productName = reader.Read<string>();
			_currentRecipe = RecipesManager.GetRecipe(Type.GetType(productName));
		} else {
			_productionProgress = 0.0f;
			_lastProgressTime = 0;
		}
	}

	/// <summary>
	/// Meant to run after ReadState: it re-applies bonuses, adds the missed time, and calls
	/// OnProductionStarted only if production is still running after that catch-up.
	/// </summary>
	public virtual void RestoreState() {
		if (_state != State.IDLE) {
			ApplyBonuses(_currentRecipe);
			RestoreAfterComeBack();
			if (IsInProduction()) {
				OnProductionStarted();
			}
		}
	}

	public virtual void OnReset() {
		Reset();
	}

	void OnApplicationPause(bool pause) {
		// Pause events are ignored until the game is loaded. Pausing stops the coroutine, and
		// resuming with production running schedules the time catch-up for the next frame.
		if (!LazyMonoBehaviour.isGameLoaded) return;
		
		if (!pause && IsInProduction()) {
			RunNextFrame(RestoreAfterComeBack);
		} else if (pause) {
			StopProductionRoutine();
		}
	}

	protected void RestoreAfterComeBack() {
		RestoreProductionState();
		// onStateChanged is raised even when the state did not change, so listeners refresh. The
		// coroutine is restarted only if production is still running.
		onStateChanged(_state);
		StopProductionRoutine();
		if (IsInProduction() && _currentRecipe.productionTime > 0) {
			StartProductionRoutine();
		}
	}

	protected virtual void RestoreProductionState() {
		// We need to sink the change of seconds that has been missed while the game was closed
		double secondsPassed = Utils.CurrentTimeSeconds() - _lastProgressTime;

		// seconds to complete production
		double secondsToCompleteProduction = (1 - _productionProgress) * productionTime;
		// With auto-finalize, one whole cycle is finalized and productionTime subtracted each pass
		// while the time left over exceeds what was remaining and CanProduce holds. Example: time
		// 60, progress 0.5 (30 s left), 100 s passed: two finalizes leave -20, so progress becomes
		// clamp(0.5 - 20/60) ≈ 0.17.
		if (_autoFinalize && productionTime > 0) {
			while (secondsPassed - secondsToCompleteProduction > 0 && CanProduce()) {
				OnProductionFinalized(_currentRecipe);
				secondsPassed -= productionTime;
			}
		}
		_productionProgress = Mathf.Clamp(_productionProgress + (float) secondsPassed / productionTime, 0f, 1f);
		
		// After clamping, a progress of exactly 1 takes the same finish path as a natural
		// completion.
		if (_productionProgress == 1f) {
			OnProgress(_productionProgress);
			OnProductionFinished();
		}
	}

	public int GetSecondsLeft() {
		if (_state == State.IN_PROGRESS) {
			// Remaining seconds are rounded up. Example: time 60 at progress 0.51 leaves 29.4,
			// which gives 30. The result is 0 in any state other than IN_PROGRESS.
			return Mathf.CeilToInt(productionTime - productionTime*_productionProgress);
		} else {
			return 0;
		}
	}

	public virtual TimeSpan GetProductionTime(Recipe recipe) {
		return Utils.TimeSpanFromSeconds(recipe.productionTime);
	}

	public TimeSpan GetCurrentProductionTime() {
		return Utils.TimeSpanFromSeconds(currentRecipe.productionTime);
	}
}
