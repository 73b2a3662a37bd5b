/*
 * Animated railway barrier that swings between a closed and an open rotation and notifies its stop
 * waypoints. SetStateOpen starts the rotation with a TransformInterpolator and tells each waypoint
 * the negation of the road state. When the road closes, the waypoints are told at once; when it
 * opens, they are told only after the animation passes the 0.7 progress threshold. Subclasses can
 * remap road state to barrier pose, choose the interpolator, and react to steps or state changes.
 * Clicks are consumed without any action.
 */
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;

public class TrainBarrier : ClickableComponent
{
    public Waypoint[] stopWaypoints;

    [SerializeField]
    protected Vector3 _openRotation = new Vector3(0, 0, -90);
    [SerializeField]
    protected float _movementDuration = 3;
    [SerializeField]
    protected Transform _barrier;

    protected float _openTriggerThreshold = 0.7f;

    private Quaternion _targetRotation;
    private Vector3 _newRotation;

    private bool _isRoadOpen = true;
    private bool _animating;
    private TransformInterpolator _interpolator;

    protected virtual void Start()
    {
        if (_barrier == null)
        {
            _barrier = transform.Find("Barrier");
        }
        _newRotation = Vector3.zero;
    }

    public void SetStateOpen(bool roadOpen)
    {
        if (_isRoadOpen == roadOpen) return;

        var open = IsBarrierOpen(roadOpen);

        CancelInvoke(TriggerWaypoint);
        // Changing state mid-animation stops the running interpolator. If an opening is cut short
        // before reaching the threshold, its waypoint notification is sent first, so waypoints
        // still get the opening call before the closing one.
        if (_interpolator != null && _interpolator.isTransforming)
        {
            if (_isRoadOpen && !roadOpen && _interpolator.GetProgress() < _openTriggerThreshold)
            {
                TriggerWaypoint();
            }
            _interpolator.Stop();
        }

        _targetRotation = Quaternion.Euler(open ? _openRotation : Vector3.zero);
        _isRoadOpen = roadOpen;

        _animating = true;
        _newRotation = _barrier.localEulerAngles;

        this._interpolator = GetInterpolator(roadOpen);
        this._interpolator.onTransformationStep = OnTransformationStep;
        this._interpolator.Transform(_targetRotation, 0);

        if (roadOpen)
        {
            RunWhen(TriggerWaypoint, () => _interpolator.GetProgress() >= _openTriggerThreshold);
        }
        else
        {
            TriggerWaypoint();
        }

        OnStateChangeStarted(roadOpen);
    }

    protected virtual void OnStateChangeStarted(bool roadOpen)
    {

    }

    protected virtual bool IsBarrierOpen(bool roadOpen)
    {
        return roadOpen;
    }

    protected virtual TransformInterpolator GetInterpolator(bool roadOpen)
    {
        // Closing uses the interpolator's default settings. Opening eases along a sigmoidal curve
        // over _movementDuration seconds, which is 3 by default.
        return !roadOpen ? new TransformInterpolator(_barrier) : new TransformInterpolator(_barrier, new SigmoidalInterpolator(), _movementDuration);
    }

    protected virtual void OnTransformationStep(float progress)
    {
    }

    private void TriggerWaypoint()
    {
        if (stopWaypoints != null)
        {
            Utils.ForEach(stopWaypoints, delegate (Waypoint w)
            {
                w.OnTrigger(!_isRoadOpen);
            });
        }
    }

    public override bool OnClick(PointerEventData eventData)
    {
        return true;
    }

    public bool isRoadOpen
    {
        get
        {
            return _isRoadOpen;
        }
    }
}
