/*
 * Building that runs a repeating cargo train cycle once repaired. A one-second LazyUpdate calls
 * the train in from the start point when the arrival time has passed, and casts it off once its
 * own waiting time runs out. Leaving closes the road at both barriers and schedules the next
 * arrival _nextCargoDelay seconds later. Clicks open either a wait panel with a gem rush or the
 * loading panel, depending on the train's state. The arrival time is saved with the train's state
 * and pulled back on load so it is at most one delay ahead.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class TrainStation : Building, UnlockableFeature
{
    private int _cargoWaitTime;
    private int _nextCargoDelay;

    private ProductCount _rushPrice;
    private Train _train;
    private Transform _startPoint;
    private Transform _stopPoint;
    private Transform _deliveryPoint;
    private DateTime _nextTrainArrival;

    private TrainBarrier _trainBarrier1;
    private TrainBarrier _trainBarrier2;

    protected override void Awake()
    {
        base.Awake();

        // The start, stop and delivery points and the train are child objects found by name, so
        // the prefab must contain all of them.
        _startPoint = transform.Find("StartPoint");
        _stopPoint = transform.Find("StopPoint");
        _deliveryPoint = transform.Find("DeliveryPoint");
        _train = transform.Find("Train").GetComponent<Train>();
    }

    protected override void InitRemoteProperties()
    {
        base.InitRemoteProperties();
        // Both values are used as seconds. The rush price is computed only after they are read,
        // because it divides by _nextCargoDelay.
        _cargoWaitTime = GameController.parameters.GetParam<int>("General", "TRAIN_CARGO_WAIT_TIME", Params.VALUE);
        _nextCargoDelay = GameController.parameters.GetParam<int>("General", "TRAIN_CARGO_WAIT_TIME_FOR_NEXT", Params.VALUE);
        _rushPrice = GetRushPrice();
    }

    protected override void OnGameInitialized()
    {
        // The barriers are scene objects looked up by path before the base step runs.
        _trainBarrier1 = GameObject.Find("Objects/TrainBarrier").GetComponent<TrainBarrier>();
        _trainBarrier2 = GameObject.Find("Objects/TrainBarrier2").GetComponent<TrainBarrier>();

        base.OnGameInitialized();
    }

    protected override void OnGameLoaded()
    {
        base.OnGameLoaded();

        if (_train.state == Train.TrainState.OFF)
        {
            _train.gameObject.SetActive(false);
        }

        Events.Register(OnTrainArrived, GameEvent.Type.TRAIN_ARRIVED);
        Events.Register(OnDeliveryCompleted, GameEvent.Type.TRAIN_CARGO_COMPLETED);

        // Any earlier repeating update is cancelled first, so a reload cannot leave two loops
        // running.
        CancelInvoke(LazyUpdate);
        if (IsRepaired())
        {
            InvokeRepeating(LazyUpdate, 1f, 1f);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Events.Unregister(OnTrainArrived, GameEvent.Type.TRAIN_ARRIVED);
        Events.Unregister(OnDeliveryCompleted, GameEvent.Type.TRAIN_CARGO_COMPLETED);
    }

    protected override void OnRepairStarted()
    {
        _nextTrainArrival = Utils.CurrentTimeUtc().AddSeconds(_nextCargoDelay);
    }

    protected override void OnRepairFinished()
    {
        if (GameController.playerManager == null || GameController.playerManager.IsCurrentPlayerMe())
        {
            Events.Trigger(GameEvent.Type.REPAIR_BUILDING, this);
        }

        // While a save is loading, orders and the update loop are not started here; for a repaired
        // station, OnGameLoaded starts the loop instead.
        if (!isLoadingState)
        {
            _train.GenerateOrders();
            InvokeRepeating(LazyUpdate, 1f, 1f);
        }
    }

    public override bool OnClick(PointerEventData eventData)
    {
        if (IsRepaired())
        {

            // Only the OFF and WAITING states open a panel. A click in any other state returns
            // false.
            if (_train.state == Train.TrainState.OFF)
            {
                _rushPrice = GetRushPrice();


                UIController.instance.ShowTrainAwaitPanel(_train, _rushPrice, (d) => Rush());
            }
            else if (_train.state == Train.TrainState.WAITING)
            {
                UIController.instance.ShowTrainStationPanel(_train);
            }
            else
            {
                return false;
            }

            return true;
        }
        return base.OnClick(eventData);
    }

    public bool HasTrain()
    {
        return _train.state == Train.TrainState.WAITING;
    }

    private bool Rush()
    {
        // Gems are spent only when no train is in service, so a rush cannot call a second train.
        if (_train.state == Train.TrainState.OFF && _rushPrice.Spend())
        {
            CallTrain();
            return true;
        }
        return false;
    }

    public void OnDeliveryCompleted(GameEvent ev)
    {
        SpawnTreasureChest(typeof(TreasureChestGold));
        OnTrainLeave();
    }

    public void OnTrainLeave()
    {
        _trainBarrier1.SetStateOpen(false);
        _trainBarrier2.SetStateOpen(false);
        _nextTrainArrival = Utils.CurrentTimeUtc().AddSeconds(_nextCargoDelay);
    }

    public void OnTrainArrived(GameEvent ev)
    {

    }

    public void OnTrainGone()
    {
        _trainBarrier1.SetStateOpen(true);
        _trainBarrier2.SetStateOpen(true);
    }

    public TimeSpan GetTimeToArrival()
    {
        return _nextTrainArrival.Subtract(Utils.CurrentTimeUtc());
    }

    public ProductCount GetRushPrice()
    {
        // This is the fraction of the delay already elapsed. With _nextCargoDelay at 7200 and 3600
        // seconds still to go, it is 0.5.
        float secondsLeft = Convert.ToSingle((_nextCargoDelay - GetTimeToArrival().TotalSeconds * 1) / _nextCargoDelay);
        // The whole hours of the delay (integer division) are scaled by the remaining fraction,
        // rounded down, and one is added. For 7200 and 0.5 that gives 1 + floor(0.5 * 2) = 2 gems;
        // a delay under an hour always costs 1.
        int amount = 1 + Mathf.FloorToInt((1 - secondsLeft) * (_nextCargoDelay / 3600));
        return new ProductCount(new Gems(), amount);
    }

    public void LazyUpdate()
    {
        if (!IsRepaired())
        {
            CancelInvoke(LazyUpdate);
            return;
        }

        TimeSpan timeLeft = GetTimeToArrival();

        // An arrival is due once the countdown goes negative. A departure is forced once the
        // waiting train's own time left reaches zero.
        if (timeLeft.TotalSeconds < 0 && _train.state == Train.TrainState.OFF)
        {
            CallTrain();
        }
        else if (_train.GetTimeLeft().TotalSeconds <= 0 && _train.state == Train.TrainState.WAITING)
        {
            CastOffTheTrain();
        }
    }

    public void CastOffTheTrain()
    {
        _train.LeaveStation();
        OnTrainLeave();
    }

    public Transform deliveryPoint
    {
        get { return _deliveryPoint; }
    }

    public void CallTrain()
    {
        // The train is reset, placed at the start point, activated and sent to the stop point. Its
        // departure deadline is set to now plus _cargoWaitTime.
        _train.RefreshWagons();
        _train.transform.position = _startPoint.position;
        _train.gameObject.SetActive(true);
        _train.MoveToStopPoint(_stopPoint.transform.position);
        _train.trainDeparture = Utils.CurrentTimeUtc().AddSeconds(_cargoWaitTime);
    }

    protected override void PlayFocusSound()
    {
    }

    public override void WriteState(ES2Writer writer)
    {
        base.WriteState(writer);
        // The arrival time is stored as ticks, and ReadState reads it back in the same position,
        // before the train's own state.
        writer.Write(_nextTrainArrival.Ticks);
        _train.WriteState(writer);
    }

    public override void ReadState(StateReader reader)
    {
        base.ReadState(reader);
        this._nextTrainArrival = new DateTime(reader.Read<long>());

        var nowTime = Utils.CurrentTimeUtc();

        // A saved arrival further away than one delay is pulled back. With a 7200-second delay, a
        // time 9000 seconds ahead becomes now plus 7200.
        if ((_nextTrainArrival - nowTime).TotalSeconds > _nextCargoDelay)
        {
            _nextTrainArrival = nowTime.AddSeconds(_nextCargoDelay);
        }

        _train.ReadState(reader);

        // A waiting train is shown at the stop point. When there is no train, the road is reopened
        // at both barriers.
        if (_train.state == Train.TrainState.WAITING)
        {
            _train.transform.position = _stopPoint.transform.position;
            _train.gameObject.SetActive(true);
        }
        else if (_train.state == Train.TrainState.OFF)
        {
            OnTrainGone();
        }
    }

    public override Type GetPanelType()
    {
        return null;
    }

    public override bool IsMovable()
    {
        return false;
    }

    protected override void OnObjectUnlocked(bool duringGameplay)
    {
        base.OnObjectUnlocked(duringGameplay);

        if (duringGameplay)
        {
            UIController.instance.Invoke(() =>
            {
                CameraController.instance.FocusOnTarget(GameController.trainStation.gameObject, 0f, 1f);
                UIController.instance.ShowTrainStationHintPanel(null, true);
            }, 2f);
        }
    }

    public float cargoWaitTime
    {
        get
        {
            return _cargoWaitTime;
        }
    }

    public int nextCargoDelay
    {
        get
        {
            return _nextCargoDelay;
        }
    }

    public Train train
    {
        get
        {
            return _train;
        }
    }

    public Transform startPoint
    {
        get
        {
            return _startPoint;
        }
    }

    public Transform stopPoint
    {
        get
        {
            return _stopPoint;
        }
    }
}
