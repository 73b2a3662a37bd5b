/*
 * Turns an object around its z axis under pointer drag, then lets it spin on, slow down and settle
 * on a target angle. Pointer down grabs it, and each Update makes it follow the pointer. On
 * release, a drag beyond a tenth of the step angle starts a spin whose speed comes from the
 * VelocityTracker; a smaller drag snaps it back. The spin loses friction each frame, then settles
 * in 0.2-degree moves toward GetTightenRotation before returning to IDLE. Subclasses get callbacks
 * for spin start, finish, stop and each step crossed.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class Spinnable : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    private const float ROTATION_SPEED_MAX = 12f;
    private const float ROTATION_SPEED_MIN = 3f;

    private const float FRICTION_MAX = 0.03f;
    private const float FRICTION_MIN = 0.01f;

    protected State _state;

    private float _startAngle;
    private float _baseAngle;
    protected float _currentAngle;
    private float _lastAngle;
    private float _rotationSpeed;
    private float _friction;

    private int _rotationDirection;

    private VelocityTracker _velocityTracker;

    /// <summary>
    /// GetStepAngle returns an int, so GetStepAngle() / 10 and / 2 below are integer divisions.
    /// </summary>
    protected abstract void OnRotatingStarted();
    protected abstract void OnRotationFinished(float angle);

    protected abstract void OnStop();
    protected abstract void OnStep(bool directionRight);

    protected abstract int GetStepAngle();
    protected abstract int GetTightenRotation();

    private void Awake()
    {
        _velocityTracker = Utils.GetOrAddComponent<VelocityTracker>(gameObject);
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        if (_state == State.IDLE)
        {
            _state = State.GRABBED;
            // DeltaAngle maps the z angle into -180..180, so 350 degrees becomes -10.
            _lastAngle = Mathf.DeltaAngle(0f, transform.eulerAngles.z);
            _startAngle = _lastAngle;
            Vector3 localPointerPos = CalculateLocalPointerPos(transform.position, Input.mousePosition);
            _baseAngle = Mathf.Atan2(localPointerPos.y, localPointerPos.x) * Mathf.Rad2Deg;
            // Subtracting the object's own angle makes _baseAngle the pointer's offset from the
            // object, so RotateWithTouch keeps that offset while dragging.
            _baseAngle -= Mathf.Atan2(transform.right.y, transform.right.x) * Mathf.Rad2Deg;
            _velocityTracker.StartTracking(() => Input.mousePosition);
        }
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        if (_state == State.GRABBED)
        {
            float delta = Mathf.Abs(_currentAngle - _startAngle);

            // With a step angle of 30, the drag must exceed 3 degrees to start a spin.
            if (delta > GetStepAngle() / 10)
            {
                _state = State.ROTATING;
                float velocity = _velocityTracker.GetVelocityMagnitude();
                // Pointer speed 900 gives sqrt 30 / 3 = 10, then plus or minus up to 1. The random
                // term can leave the result outside 3..12.
                _rotationSpeed = Mathf.Clamp(Mathf.Sqrt(velocity) / 3, ROTATION_SPEED_MIN, ROTATION_SPEED_MAX) + Random.Range(-1f, 1f);
                _friction = CalculateFriction(_rotationSpeed);
                float dif = _currentAngle - _startAngle;

                // The difference is wrapped into -180..180 so the spin follows the shorter way of
                // the drag.
                if (dif > 180) dif -= 360f;
                else if (dif < -180) dif += 360f;

                _rotationDirection = Utils.GetSign(dif);
                OnRotatingStarted();
            }
            else
            {
                _state = State.GO_BACK;
            }
        }

        // Tracking stops on every pointer up, whatever the state.
        _velocityTracker.StopTracking();
    }

    private float CalculateFriction(float rotationSpeed)
    {
        float minMaxDif = ROTATION_SPEED_MAX - ROTATION_SPEED_MIN;
        // Reads the _rotationSpeed field, not the parameter; OnPointerUp assigns that field just
        // before calling. Speed 7.5 gives 0.5 and friction 0.02; speed 2 gives a negative percent
        // and about 0.0078.
        float rotationPercent = (_rotationSpeed - ROTATION_SPEED_MIN) / minMaxDif;

        return FRICTION_MIN + rotationPercent * (FRICTION_MAX - FRICTION_MIN);

    }

    protected enum State
    {
        IDLE,
        GRABBED,
        GO_BACK,
        ROTATING,
        TIGHTENING
    }

    public void Update()
    {
        switch (_state)
        {
            case State.IDLE: break;

            case State.GRABBED:
                RotateWithTouch();
                break;

            case State.GO_BACK:
                GoBack();
                break;

            case State.ROTATING:
                if (_rotationSpeed > 0.2f)
                {
                    RotateFast();
                }
                else
                {
                    _state = State.TIGHTENING;
                    OnRotationFinished(_currentAngle % 360);
                }
                break;

            case State.TIGHTENING:
                RotateToTarget(GetTightenRotation());
                break;
        }

        // With step 30 and _lastAngle 0, angle 46 gives |46 - 15| = 31 > 30 and OnStep(false);
        // angle -16 gives |-31| and OnStep(true).
        if (Mathf.Abs(_currentAngle - GetStepAngle() / 2 - _lastAngle) > GetStepAngle())
        {
            OnStep(_currentAngle < _lastAngle);
            _lastAngle = _currentAngle;
        }
    }

    protected void RotateWithTouch()
    {
        Vector3 localPointerPos = CalculateLocalPointerPos(transform.position, Input.mousePosition);
        _currentAngle = Mathf.Atan2(localPointerPos.y, localPointerPos.x) * Mathf.Rad2Deg - _baseAngle;
        transform.rotation = Quaternion.AngleAxis(_currentAngle, Vector3.forward);
    }

    protected void RotateFast()
    {
        // The shown rotation moves only a deltaTime fraction of a degree past _currentAngle; the
        // angle itself advances by _rotationSpeed per frame, not per second.
        transform.rotation = Quaternion.Lerp(Quaternion.Euler(0f, 0f, _currentAngle), Quaternion.Euler(0f, 0f, _currentAngle + 1f), Time.deltaTime);
        _currentAngle += _rotationSpeed * _rotationDirection;
        _rotationSpeed -= _friction;
    }

    protected void RotateToTarget(float targetRotation)
    {
        // Near 360 with target 0, the target becomes 360 so the angle climbs to it instead of
        // unwinding a full turn.
        if (_currentAngle > 360 - GetStepAngle() / 2 && targetRotation == 0) targetRotation = 360;

        // C# % keeps the sign, so negative angles stay negative.
        _currentAngle %= 360;

        transform.rotation = Quaternion.Lerp(Quaternion.Euler(0f, 0f, _currentAngle), Quaternion.Euler(0f, 0f, targetRotation), Time.deltaTime);

        if (_currentAngle < targetRotation)
        {
            _currentAngle += 0.2f;
        }
        else
        {
            _currentAngle -= 0.2f;
        }

        // Within 1 degree counts as arrived; the 0.2 step cannot overshoot that window.
        if (Mathf.Abs(_currentAngle - targetRotation) < 1f)
        {
            _lastAngle = _currentAngle;
            _state = State.IDLE;
            OnStop();
        }
    }

    protected void GoBack()
    {
        _state = State.IDLE;
        // _lastAngle may have moved during the drag through step detection, so this snaps to the
        // last step reached.
        transform.rotation = Quaternion.Euler(0f, 0f, _lastAngle);
    }

    private Vector3 CalculateLocalPointerPos(Vector3 localPos, Vector3 globalPos)
    {
        Vector3 pointerPos = new Vector3(localPos.x - globalPos.x, localPos.y - globalPos.y, localPos.z - globalPos.z);
        return pointerPos;
    }

    public bool isSpinning
    {
        get
        {
            // True for GO_BACK, ROTATING and TIGHTENING.
            return _state != State.IDLE && _state != State.GRABBED;
        }
    }

}
