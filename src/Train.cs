/*
 * Controls the order train. Its state goes ARRIVING, then WAITING on arrival, LEAVING once the
 * cargo is done, and GONE at the delivery point; OFF shares GONE's value. Orders come from
 * OrdersGenerator, one per wagon, and a wagon shows as full once its order reward is active.
 * CanCompleteCargo needs every reward to be active. State, departure time, orders and main reward
 * are saved and restored, and a train saved in motion is restored in the state it was heading for.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class Train : Vehicle, SerializableObject {
    /// <summary>
    /// ReadState reads exactly this many orders, and RefreshWagons indexes orders by wagon
    /// position, so the two counts must match.
    /// </summary>
    private static int NUMBER_OF_WAGONS = 6;

    public enum TrainState {
        GONE,
        OFF = GONE,
        ARRIVING,
        WAITING,
        LEAVING
    }

    private TrainState _state;
    private List<Order> _orders = new List<Order>();
    private TrainWagon[] _wagons = new TrainWagon[NUMBER_OF_WAGONS];
    private Reward _mainReward;
    private TrainLongWheelObject _trainLongWheelObject;
    private TrainMovementController _movementController;
    public DateTime trainDeparture { get; set; }

    protected override void Awake() {
        base.Awake();
        _trainLongWheelObject = transform.Find("Locomotive/TrainWheelLongObject").GetComponent<TrainLongWheelObject>();
        Utils.ApplyStaticShadow(transform.Find("Shadow"), Prefabs.SHADOW_SQUARE);
        _movementController = GetComponent<TrainMovementController>();
    }

    protected override void OnGameLoaded() {
        base.OnGameLoaded();

        if (GameController.trainStation.IsRepaired() && _orders.Count == 0) {
            GenerateOrders();
        }
    }

    public void GenerateOrders() {
        _orders = OrdersGenerator.GenerateTrainOrders();
        _mainReward = OrdersGenerator.GetMainTrainReward(_orders);
    }

    public void RefreshWagons() {
        if (_orders.Count == 0) {
            GenerateOrders();
        }

        _wagons = GetComponentsInChildren<TrainWagon>(true);
        for (int i = 0; i < _wagons.Length; i++) {
            // Wagon i pairs with order i, and an order whose reward is inactive leaves its wagon
            // empty. This needs at least as many orders as wagon components.
            _wagons[i].SetEmpty(!_orders[i].reward.active);
        }
    }

    public void CompleteWagon(int index, Vector3 rewardPosition) {
        _orders[index].ConsumeOrderProducts();
        _orders[index].CollectReward(rewardPosition, false);
        // An active reward marks the order as done, and both the wagon display and
        // CanCompleteCargo read it.
        _orders[index].reward.SetActive(true);
        _wagons[index].SetEmpty(false);
        Events.Trigger(GameEvent.Type.TRAIN_WAGON_COMPLETED, _orders[index]);
    }

    public bool CanCompleteCargo() {
        foreach (Order order in _orders) {
            if (!order.reward.active) {
                return false;
            }
        }
        // An empty order list also returns true.
        return true;
    }


    public void MoveToStopPoint(Vector3 stopPoint) {
        _state = TrainState.ARRIVING;
        _movementController.MoveToTarget(stopPoint, true);
        StartEngine();
    }

    public void OnTrainArrived() {
        _state = TrainState.WAITING;
        StopEngine();
        Events.Trigger(GameEvent.Type.TRAIN_ARRIVED, this);
        SoundManager.instance.Play("trainDelivery", _particles.gameObject);
    }

    protected override void Update() {
        base.Update();

        // The long wheel linkage only animates while the engine runs.
        if (engineOn) {
            _trainLongWheelObject.UpdatePos();
        }
    }

    public bool IsTrainWaiting() {
        return _state == TrainState.WAITING;
    }

    public bool IsMoving() {
        return _state == TrainState.ARRIVING || _state == TrainState.LEAVING;
    }

    public bool IsGone() {
        return _state == TrainState.GONE;
    }

    public List<Order> orders {
        get { return _orders; }
    }

    public TrainWagon[] wagons {
        get { return _wagons; }
    }

    public Reward mainReward {
        get { return _mainReward; }
    }

    public TrainState state {
        get { return _state; }
    }

    public TimeSpan GetTimeLeft() {
        return trainDeparture.Subtract(Utils.CurrentTimeUtc());
    }

    public void CompleteCargo() {
        GameController.bonuses.Apply(typeof (Train), this);
        MyGameAnalytics.LogResourceGet(_mainReward, MyGameAnalytics.RESOURCE_FLOW_WAY.Train);
        _mainReward.Collect();
        Events.Trigger(GameEvent.Type.TRAIN_CARGO_COMPLETED, this);
        LeaveStation();
    }

    public void LeaveStation() {
        // New orders are generated as the train leaves, so its next stop starts with fresh wagons.
        GenerateOrders();
        _state = TrainState.LEAVING;
        
        _movementController.MoveToTarget(GameController.trainStation.deliveryPoint.transform.position, true);
        StartEngine();

        SoundManager.instance.Play("trainDelivery", _particles.gameObject);
    }

    public void OnDeliveryComplete() {
        // The station is notified only after the train is hidden, its state is GONE and its engine
        // is stopped.
        gameObject.SetActive(false);
        _state = TrainState.GONE;
        StopEngine();
        GameController.trainStation.OnTrainGone();
    }

    protected override float GetMaxMotorPower() {
        // Motor power is twice that of the base vehicle.
        return base.GetMaxMotorPower() * 2;
    }

    protected override void OnResetState() {
        base.OnResetState();
        _movementController.StopMoving();
    }

    public void WriteState(ES2Writer writer) {
        writer.Write((int)_state);
        // The departure time is stored as ticks and rebuilt from them in ReadState.
        writer.Write(trainDeparture.Ticks);
        // Orders and the main reward are written only once the station is repaired. ReadState
        // applies the same check, so the check must give the same result at save and load time.
        if (GameController.trainStation.IsRepaired()) {
            foreach (Order order in _orders) {
                writer.Write(order);
            }
            writer.Write(_mainReward);
        }
    }

    public void ReadState(StateReader reader) {
        _state = (TrainState)reader.Read<int>();
        trainDeparture = new DateTime(reader.Read<long>());

        // A train saved mid-move is not resumed: arriving becomes waiting at the station, and
        // leaving becomes gone.
        if (_state == TrainState.ARRIVING) {
            _state = TrainState.WAITING;
        } else if (_state == TrainState.LEAVING) {
            _state = TrainState.GONE;
        }

        if (GameController.trainStation.IsRepaired()) {
            // Orders are read when reader.CanRead(107) holds or the train is waiting; otherwise
            // the orders already in memory are kept.
            if (reader.CanRead(107) || _state == TrainState.WAITING) {
                _orders = new List<Order>();
                for (int i = 0; i < NUMBER_OF_WAGONS; i++) {
                    _orders.Add(reader.Read<Order>());
                }
                _mainReward = reader.Read<Reward>();
                RefreshWagons();
            }
        }
    }

    protected override string GetSoundKey() {
        return "trainEngine";
    }

    public override bool OnClick(PointerEventData eventData) {
        return false;
    }
}
