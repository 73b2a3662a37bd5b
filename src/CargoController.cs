/*
 * Runs a tractor delivery order as a small state machine. StartDelivery moves it to LOAD, and each
 * time the tractor stops in the active MissionMarker, OnMarkerReached advances one Step and
 * BeginStepInteraction enables the next marker. When a step has no marker, including COLLECTED,
 * which has no case, the mission finishes: the reward is collected, bonuses are queued on the
 * tractor with delays and the step returns to NONE. Engine start and stop re-attach or drop the
 * marker without changing the step, and only the step, order and start time are saved.
 */
using System;
using UnityEngine;

public class CargoController : SerializableObject
{
    /// <summary>
    /// Upper bound for the accumulated collision penalty; AddPenalty clamps the total into 0 to
    /// this value.
    /// </summary>
    static readonly float MAX_PENALTY = 0.8f;
    static readonly float MAX_ENERGY = 1000f;

    /// <summary>
    /// Values are consecutive ints so OnMarkerReached can advance by adding one; reordering or
    /// inserting members changes the flow and the saved int values.
    /// </summary>
    public enum Step
    {
        NONE = 0,
        LOAD,
        DELIVER,
        COLLECT_REWARD,
		COLLECTED,
    }

    Step _currentStep = Step.NONE;
	Order _order;
	MissionMarker _currentMarker;

	// Penalty       
	float _collisionPenalty;
    
    // Time controle
    DateTime _startTime;
    DateTime _endTime;

	public TractorController tractor { get { return GameController.tractor; } }
	public Order order { get { return _order; } }
	/// <summary>
	/// True in every step except NONE, including COLLECT_REWARD and COLLECTED.
	/// </summary>
	public bool hasCargo { get { return _currentStep != Step.NONE; } }
    public Vector3 currentTarget { get { return _currentMarker == null ? Vector3.zero : _currentMarker.transform.position; } }
    public Step step { get { return _currentStep; } }
    public float penalty { get { return _collisionPenalty; } }
    /// <summary>
    /// Only meaningful after OnMissionFinished sets _endTime; _endTime is not saved, so ReadState
    /// does not restore it.
    /// </summary>
    public TimeSpan deliveryTime { get { return _endTime - _startTime; } }

    public void StartDelivery(Order order)
	{
        _startTime = Utils.CurrentTimeUtc();
		_order = order;
		// The step must be set before OnCargoModeEnabled, which only starts an interaction when
		// the step is not NONE.
		_currentStep = Step.LOAD;
		tractor.OnCargoStateChanged(_currentStep);
		order.ConsumeOrderProducts();
		OnCargoModeEnabled();
		Events.Trigger(GameEvent.Type.TRACTOR_ORDER_STARTED, order);
	}

	public void OnEngineStarted() {
		OnCargoModeEnabled();
    }

    public void OnEngineStopped()
    {
		OnCargoModeDisabled();
	}

	void OnCargoModeEnabled()
	{
		if(_currentStep != Step.NONE)
			BeginStepInteraction(_currentStep);
	}

	void OnCargoModeDisabled()
	{
		AbandonCurrentMarker();
	}

	public void AddPenalty(float penalty)
    {
		// Example: 0.5 then 0.5 gives 0.8, not 1.0; negative values lower it but never below 0.
		_collisionPenalty = Mathf.Clamp(_collisionPenalty + penalty, 0f, MAX_PENALTY);
    }

	public void CollectReward(Vector3 position)
	{
		MyGameAnalytics.LogResourceGet(_order.reward, MyGameAnalytics.RESOURCE_FLOW_WAY.Tractor);
		_order.CollectReward(position, true);
	}

    void ApplyPenalties()
    {
        if (_collisionPenalty > 0f)
        {

        }
    }

	void BeginStepInteraction(Step step)
	{
		// Detaches the previous marker first so only one marker at a time has OnMarkerReached
		// subscribed.
		AbandonCurrentMarker();
		switch(step) {
			case Step.LOAD:
				// The first product decides the loading building: a SiloProduct goes to the silo,
				// anything else to the barn; products needs at least one entry here.
				StorageBuilding building = _order.products[0].product is SiloProduct ? (StorageBuilding)GameController.siloBuilding : GameController.barnBuilding;
                _currentMarker = building.GetComponentInChildren<MissionMarker>();
                break;
			case Step.DELIVER:
				SoundManager.instance.Play("collectToStorage");
				_currentMarker = _order.destination.GetComponentInChildren<MissionMarker>();
                break;
            case Step.COLLECT_REWARD:
	            SoundManager.instance.Play("collectToStorage");
				_currentMarker = GameController.home.GetComponentInChildren<MissionMarker>();
                break;
		}

		// A missing marker, or a step with no case such as COLLECTED, ends the mission right away.
		if(_currentMarker != null) {
			_currentMarker.onStoppedInMarker += OnMarkerReached;
			_currentMarker.SetMarkerEnabled(true);
		} else {
			OnMissionFinished();
		}
	}

	void AbandonCurrentMarker()
	{
		if(_currentMarker != null)
		{
			_currentMarker.SetMarkerEnabled(false);
			_currentMarker.onStoppedInMarker -= OnMarkerReached;
			_currentMarker = null;
		}
	}

	void OnMarkerReached(Rigidbody rigidbody)
	{
		GameSerializer.TriggerSave();
		switch(_currentStep) {
			case Step.LOAD:
				UIController.ShowProductToast(_order.products, tractor.cargoPosition);
				// Reads _currentMarker before BeginStepInteraction clears it below.
				ToastMessage.Show(SmartLocalization.LanguageManager.Instance.GetTextValue("UI.CargoLoaded"), _currentMarker.transform.position);
				break;
			case Step.DELIVER:
				ToastMessage.Show(SmartLocalization.LanguageManager.Instance.GetTextValue("UI.RewardCollected"), _currentMarker.transform.position);
				break;
		}
		// Example: DELIVER (2) becomes COLLECT_REWARD (3); from COLLECT_REWARD it becomes
		// COLLECTED, which finishes the mission inside BeginStepInteraction.
		Step nextStep = (Step)((int)_currentStep + 1);
		_currentStep = nextStep;
		BeginStepInteraction(nextStep);
		// Runs after BeginStepInteraction, so if the mission just finished the tractor is told
		// NONE.
		tractor.OnCargoStateChanged(_currentStep);
	}

	void OnMissionFinished() {
        // Set before ApplyBonuses so deliveryTime is measured up to this moment.
        _endTime = Utils.CurrentTimeUtc();
		Events.Trigger(GameEvent.Type.TRACTOR_ORDER_COMPLETED, _order);
		CollectReward(tractor.transform.position);
        // Must run before the penalty is reset below, otherwise every ride would count as clear.
        ApplyBonuses();
		_currentStep = Step.NONE;
        _collisionPenalty = 0;
	}

    void ApplyBonuses() {
        // Each earned bonus gets a later delay: both bonuses give 3 and 6 seconds, only the time
        // bonus gives 3.
        int multiplier = 0;
        if (_collisionPenalty == 0) {
            multiplier++;
            tractor.Invoke(ClearRideBonus, 3 * multiplier);
        }

        if (deliveryTime.TotalSeconds < 60) {
            multiplier++;
            tractor.Invoke(TimeBonus, 3 * multiplier);
        }
    }
    void ClearRideBonus() {
        // Pays 20 percent of the order's reward, read from _order when the delayed call runs.
        var reward = _order.reward * 0.2f;
        reward.Collect(tractor.transform.position, true, "claimReward");
        UIController.ShowBonusToast(SmartLocalization.LanguageManager.Instance.GetTextValue("UI.ClearRideBonus"), tractor.transform.position);
    }

	void TimeBonus() {
        var reward = _order.reward * 0.2f;
        reward.Collect(tractor.transform.position, true, "claimReward");
        UIController.ShowBonusToast(SmartLocalization.LanguageManager.Instance.GetTextValue("UI.TimeBonus"), tractor.transform.position);
    }

    #region serialization
    public void WriteState(ES2Writer writer)
    {
        // ReadState reads in the same order; the order and start time follow only while a delivery
        // is in progress.
        writer.Write((int) _currentStep);
        if (_currentStep != Step.NONE)
        {
            writer.Write(_order);
            writer.Write(_startTime.Ticks);
        }
    }

    public void ReadState(StateReader reader)
    {
        _currentStep = (Step) reader.Read<int>();
        if (_currentStep != Step.NONE)
        {
            _order = reader.Read<Order>();
            _startTime = new DateTime(reader.Read<long>());
        }
    }
    #endregion
}
