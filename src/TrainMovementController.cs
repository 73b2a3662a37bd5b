/*
 * Moves the train at a fixed speed of 3, decelerating while it arrives and accelerating otherwise.
 * When a move stops, it reports back to the Train.
 */
using UnityEngine;

public class TrainMovementController : MovementController
{
    private Train _train;

    private Vector3 _startPoint;
    private int _deliveryStep;

    public override void Awake()
    {
        base.Awake();
        
        _train = GetComponent<Train>();
        _startPoint = transform.position;

        SetAutoLocation(false);
    }

    public override float GetMovementSpeed()
    {
        return 3f;
    }

    public override void MoveToTarget(Vector3 target, bool ignoreY = true)
    {
        // The curve is chosen from the train's state when each move begins, so the state must
        // already be set before MoveToTarget is called.
        if (_train.state == Train.TrainState.ARRIVING)
        {
            SetInterpolator(new DecelerateInterpolator(2));
        }
        else
        {
            SetInterpolator(new AccelerateInterpolator(1.5f));
        }
        base.MoveToTarget(target, ignoreY);
    }

    public override void OnStop()
    {
        base.OnStop();
        // Stopping in ARRIVING reports an arrival and stopping in LEAVING reports a finished
        // delivery; stopping in any other state does nothing.
        if (_train.state == Train.TrainState.ARRIVING)
        {
            _train.OnTrainArrived();
        }
        else if (_train.state == Train.TrainState.LEAVING)
        {
            _train.OnDeliveryComplete();
        }
    }

    protected override void HandleTrigerCollision(Collider other)
    {

    }
}
