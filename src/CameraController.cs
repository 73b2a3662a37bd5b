/*
 * Drives a single perspective camera from touch, mouse and scripted requests. Each frame Update
 * calls ProcessInput to reduce raw pointers to one InputState, then a state machine edits target
 * values (_targetLookAt, _targetZoom and the rest), and UpdateCameraPosition eases the current
 * values toward them and places the transform. Public methods such as ZoomTo, FocusOnTarget,
 * Follow and MoveTo only set targets and switch state; the per-frame easing does the movement. The
 * static instance is set in Awake, and Update does nothing until OnGameInitialized has set the
 * bounds and called SetEnabled(true), because _state starts as OFF.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class CameraController : LazyMonoBehaviour
{

	/// <summary>
	/// Update's switch handles each value. OFF skips input and movement entirely. FOLLOW and TRACK
	/// ignore pointer presses, so a drag cannot take the camera away from a followed object.
	/// </summary>
	public enum State
	{
		IDLE,
		PAN_OR_ZOOM,
		SETTLING,
		FOCUS,
		FOLLOW,
		TRACK,
		LINEAR_MOVEMENT,
		OFF
	}

	/// <summary>
	/// Easing rates, not durations. UpdateCameraPosition multiplies the rate by the frame time to
	/// get a Lerp fraction, so larger values converge faster. Callers divide SMOOTH_ZOOM and
	/// SMOOTH_FOLLOW by their smooth argument, so smooth 2 halves the rate.
	/// </summary>
	public const float SMOOTH_ZOOM = 7f;
	public const float SMOOTH_FOCUS = 7f;
	public const float SMOOTH_SETTLE = 5f;
	public const float SMOOTH_PAN = 30f;
	public const float SMOOTH_FOLLOW = 4f;

	private static CameraController _instance;
	public event Action<float> onZoomChanged;
	/// <summary>
	/// Starts with an empty handler so it is non-null from the start. onZoomChanged has no
	/// initializer and is null-checked before it is raised.
	/// </summary>
	public event Action<Vector3> onPositionChanged = delegate { };

	private State _state = State.OFF;
	private State _previousState;

    /// <summary>
    /// Polled every frame in FOLLOW and TRACK through GetFollowTarget, and cleared by
    /// StopFollowing.
    /// </summary>
    private Func<Vector3> _objectToFollow;

	private const float TAU = 2 * Mathf.PI;

    /// <summary>
    /// Camera position before any shake offset. UpdateShake offsets from it, and LINEAR_MOVEMENT
    /// lerps it directly.
    /// </summary>
    private Vector3 _currentCameraPosition;

    [SerializeField]
    private float _shakeStrength=0.2f;
    [SerializeField]
    private float _shakeDuration;

    private enum InputState
    {
        NONE,
        STARTED,
        MOVE,
        ENDED
    }

    private Vector3 _currentInputPosition;
    private Vector3 _lastInputPosition;

    /// <summary>
    /// fingerId of the touch that drives panning. When the main touch changes, _lastInputPosition
    /// is reset so the new finger does not produce a jump.
    /// </summary>
    private int _panningPointerId = -1;

    private bool _isZooming;
	private float _currentZoomInput;

	/// <summary>
	/// Holds at most two accepted touches. Two valid touches mean a pinch.
	/// </summary>
	private Touch[] _trackingTouches = new Touch[2];
	private int[] _trackingTouchesIds = { -1, -1 };
	/// <summary>
	/// One UI-blocking flag per finger id below 11. The last slot also holds the flag for the mouse
	/// button.
	/// </summary>
	private bool[] _validFlags = new bool[11];

    private Camera _camera;
    /// <summary>
    /// The look-at target is kept inside these colliders by ClosestPoint. The rect is their union
    /// projected onto X/Z.
    /// </summary>
    private Collider[] _areaBounds;
    private Rect _areaBoundsRect;

    private Map _map;

    public float scrollSpeed = 2.5f;
    public float zoomSpeed = 4.0f;

    private float _currentScrollSmooth;
    private float _targetScrollSmooth;

	/// <summary>
	/// Zoom values are camera-to-look-at distances in world units, so _minZoom is the closest the
	/// camera can get.
	/// </summary>
	[SerializeField]
	private float _minZoom = 10;
	[SerializeField]
	private float _maxZoom = 40;
	private float _minInclination;
	[SerializeField]
	private float _maxInclination = 0.9f;
    private bool _wasZooming;

    private Vector3 _defaultLookAt;

    /// <summary>
    /// Each _target* field has a _current* twin below. Only UpdateCameraPosition moves the current
    /// value toward the target.
    /// </summary>
    private Vector3 _targetLookAt = new Vector3(0,0,0);
    private float _targetZoom = 10;
    private float _targetRotation;
	private float _targetInclination;
	/// <summary>
	/// Equals 1/sin(pitch), which converts a vertical screen offset into a distance along the
	/// ground. For a 30° pitch it is 1/cos(60°) = 2.
	/// </summary>
	private float _cameraAngleCoefficient;

    private Vector3 _currentLookAt = new Vector3(0,0,0);
    private float _currentZoom = 10;
    private float _currentRotation;
    private float _currentInclination = 0.3f;
    /// <summary>
    /// Screen-space point that stays roughly fixed while zooming: the pinch midpoint or the mouse
    /// position.
    /// </summary>
    private Vector3 _zoomPivot;

    /// <summary>
    /// Look-at before the last easing step. IsAtTargetPosition measures how far the camera moved in
    /// that step, not how far it is from the target.
    /// </summary>
    private Vector3 _previousLookAt;

    /// <summary>
    /// Pan values are fractions of screen size: x is horizontal and z is vertical screen motion.
    /// _smoothPan is the filtered drag velocity used for the release fling.
    /// </summary>
    private Vector3 _currentPan;
    private Vector3 _previousPan;
    private Vector3 _smoothPan;
    private float _settleMultiplier=24;

    private Vector3 _viewDirection=new Vector3(0,0,0);

    private float _targetSnap;

    private Vector3 _xDirection=new Vector3(0,0,0);
    private Vector3 _yDirection=new Vector3(0,0,0);

	private float _oldTargetZoom;
	private float _zoomPart; 
	private Vector3 _inputToGroundDirection=new Vector3(0,0,0);
    private float _screenMagnitude;

	/// <summary>
	/// Viewport area from 10% to 90% horizontally and 20% to 80% vertically. In TRACK the camera
	/// holds still while the target stays inside it.
	/// </summary>
	private static readonly Rect _trackingRect = new Rect(0.1f, 0.2f, 0.8f, 0.6f);

    private float _time;

    private Vector3 _targetMovePos;
    private float _movingSpeed = 1f;

    #region Startup

    /// <summary>
    /// Relies on Awake having set _instance.
    /// </summary>
    public static void Enable(bool enabled)
	{
		_instance.SetEnabled(enabled);
	}

    public static CameraController instance
	{
		get { return _instance; }
	}

	public Rect areaBounds
	{
		get { return _areaBoundsRect; }
	}

	public bool allowZoomOnUI { get; set; }

	public float settleMultiplier
	{
		set { _settleMultiplier = value; }
	}

	public float panBrakeThreshold { get; set; }

	public float panStopThreshold { get; set; }

	public float screenMagnitude
	{
		get { return _screenMagnitude; }
	}

    protected override void Awake()
	{
		// Destroys the older component, not its GameObject, so the newest camera becomes the
		// instance.
		if (_instance != null && _instance != this)
		{
			Destroy(_instance);
		}

		_instance = this;

        allowZoomOnUI = true;

        // Requires a Camera on the same GameObject. base.Awake runs last, so the camera reference
        // exists before any base-class work.
        _camera = GetComponent<Camera>();
        _camera.depthTextureMode = DepthTextureMode.Depth;

        base.Awake();
    }

    protected override void OnGameInitialized()
	{
		if (Utils.DEBUG_MODE)
		{
			Debug.Log("Screen dpi: " + Screen.dpi);
			Debug.Log("1cm = " + Utils.CmToPx(1));
			Debug.Log("Screen size: " + Screen.width + "x" + Screen.height + " Magnitude: " + _screenMagnitude);
		}

		int height = Screen.height;
		// Uses a virtual 16:9 diagonal at the real screen height. At 1080 px the width is
		// (1080*16)/9 = 1920 and the magnitude is about 2203. Normalized pan lengths are
		// multiplied by this value to get approximate pixels.
		int width = (height * 16) / 9;
		_screenMagnitude = new Vector2(width, height).magnitude;
		panBrakeThreshold = 1; //1px
		panStopThreshold = 0.015f; //in cm
		
		// Fails if the object or its colliders are missing, because InitAreaBounds reads
		// colliders[0].
		InitAreaBounds(GameObject.Find("Board/CameraBounds").GetComponentsInChildren<Collider>());

		_map = GameController.map;

        InitPosition();

        SetEnabled(true);
	}

	protected override void OnBackendInitialized()
	{
		base.OnBackendInitialized();

		// The local player and visitors get different collider sets for the camera bounds.
		if (GameController.playerManager.IsCurrentPlayerMe())
		{
			InitAreaBounds(GameObject.Find("Board/CameraBounds").GetComponentsInChildren<Collider>());
		}
		else
		{
			InitAreaBounds(GameObject.Find("Board/CameraBoundsVisitor").GetComponentsInChildren<Collider>());
		}
	}

    /// <summary>
    /// Needs at least one collider. Encapsulate grows the first collider's bounds to cover the
    /// rest, and the rect keeps only X and Z.
    /// </summary>
    private void InitAreaBounds(Collider[] colliders)
	{
		_areaBounds = colliders;

		Bounds bounds = colliders[0].bounds;
		for (int i = 1; i < colliders.Length; ++i)
		{
			bounds.Encapsulate(colliders[i].bounds);
		}

		_areaBoundsRect = new Rect(bounds.min.x, bounds.min.z, bounds.size.x, bounds.size.z);
	}

	/// <summary>
	/// Projects the point onto each collider, keeping the input height. It returns at once when the
	/// point lies inside one (distance 0), otherwise it returns the nearest projection. An empty
	/// collider array returns the target unchanged.
	/// </summary>
	private Vector3 ClosestPoint(Vector3 target)
	{
		Vector3 closestPoint = target;
		float dist;
		float closestDist = float.MaxValue;
		for (int i = 0; i < _areaBounds.Length; ++i)
		{
			Vector3 current = _areaBounds[i].ClosestPoint(target);
			current.y = target.y;
			dist = Vector3.Distance(current, target);
			if (dist == 0f)
			{
				return current;
			}

			if (dist < closestDist)
			{
				closestDist = dist;
				closestPoint = current;
			}
		}

		return closestPoint;
	}

    private void InitPosition()
    {
        RaycastHit hit;
        // Casts up to 100 units along the camera's forward axis against the Ground layer. If
        // nothing is hit, hit.point stays at the zero vector.
        Physics.Raycast(transform.position, transform.forward, out hit, 100, LayerMask.GetMask("Ground"));

        _defaultLookAt = _currentLookAt = _previousLookAt = _targetLookAt = hit.point;
        _targetZoom = _currentZoom = Vector3.Distance(_currentLookAt, transform.position);
		// Rotation is stored in turns, so a yaw of 90° becomes 0.25. UpdateCameraPosition
		// multiplies it by TAU.
		_targetRotation = _currentRotation = transform.rotation.eulerAngles.y / 360;
        _currentCameraPosition = transform.position;

		{
			// Inclination 0 is straight down, and larger values tilt the view toward the horizon.
			// A 60° pitch gives x = 0.333, so _minInclination = 0.310. The zoom property read on
			// the next line already uses the _targetZoom set above.
			float x = 1 - transform.rotation.eulerAngles.x / 90;
			_minInclination = x - 0.023f;
			_targetInclination = _currentInclination = _minInclination + (ZoomCurve(zoom) * (_maxInclination - _minInclination));

			_currentScrollSmooth = _targetScrollSmooth = 1f / 60;

            _cameraAngleCoefficient = 1/Mathf.Cos((90 - _camera.transform.eulerAngles.x) * Mathf.Deg2Rad);

        }
        UpdateCameraPosition();
    }

	private InputState ProcessInput()
	{
        // Touch input takes priority. The mouse path runs only when no finger is down.
        int touchCount = Input.touchCount;
        InputState inputState = InputState.NONE;
        if (touchCount > 0)
		{
			int validTouchCount = UpdateTrackedTouches();
			if (validTouchCount > 0)
			{
				Touch mainTouch = _trackingTouches[0];
				if (mainTouch.fingerId != _panningPointerId)
				{
                    _panningPointerId = mainTouch.fingerId;
					_lastInputPosition = mainTouch.position;
				}

				_currentInputPosition = mainTouch.position;

                // All touches began
                if (validTouchCount == 1 && mainTouch.phase == TouchPhase.Began)
				{
					inputState = InputState.STARTED;
				}
                // All touches ended
                else if (mainTouch.phase > TouchPhase.Stationary && (validTouchCount == 1 || _trackingTouches[1].phase > TouchPhase.Stationary))
				{
					inputState = InputState.ENDED;
				}
                // Any touch is moving
                else if (validTouchCount > 0)
				{
					inputState = InputState.MOVE;
				}

				// A pinch needs both slots filled. The pivot is captured only when a finger
				// begins, and _lastInputPosition is kept in sync so panning resumes without a jump
				// after the pinch.
				_isZooming = validTouchCount == _trackingTouches.Length;
				if (_isZooming)
				{
					_currentZoomInput = CalculateZoomInput(_trackingTouches[0], _trackingTouches[1]);
					if (_trackingTouches[0].phase == TouchPhase.Began || _trackingTouches[1].phase == TouchPhase.Began)
					{
						_zoomPivot = Vector3.Lerp(_trackingTouches[0].position, _trackingTouches[1].position, 0.5f);
					}

					_lastInputPosition = mainTouch.position;
				}
				else
				{
					_currentZoomInput = 0;
				}
			}
		}
		else
		{
			if (Input.GetMouseButtonDown(0))
			{
				// Validity is decided once per press. A press that starts on UI disables mouse
				// panning until the next press.
				_validFlags[_validFlags.Length - 1] = !InputModule.instance.HasUIInput(-1, false);
			}
			if(_validFlags[_validFlags.Length - 1])
			{
				_currentInputPosition = Input.mousePosition;
				if (Input.GetMouseButtonDown(0))
				{
					inputState = InputState.STARTED;
				}
				else if (Input.GetMouseButton(0))
				{
					inputState = InputState.MOVE;
				}
				else if (Input.GetMouseButtonUp(0))
				{
					inputState = InputState.ENDED;
				}
			}

			// The scroll wheel is read whatever the press flag says. Its pivot is the last
			// accepted mouse position.
			_currentZoomInput = Input.GetAxis("Mouse ScrollWheel");
			_isZooming = _currentZoomInput != 0;
			if (_isZooming)
			{
				_zoomPivot = _currentInputPosition;
			}
		}

		return inputState;
	}

    /// <summary>
    /// First frees slots whose fingers are gone. Then, for each touch with an id below 11, it
    /// decides UI blocking on Began. Blocked touches release any slot they hold. Valid touches fill
    /// slots in order, but only where the slot is free (-1) or already belongs to that finger.
    /// Unfilled slots are reset at the end, and the return value is the number of filled slots.
    /// </summary>
    private int UpdateTrackedTouches()
	{
		int touchCount = Input.touchCount;
		int validTouchCount = 0;

		UntrackTouchesIds();

		for (int i = 0; i < touchCount; ++i)
		{
			Touch touch = Input.GetTouch(i);
			if (touch.fingerId < 0 || touch.fingerId >= _validFlags.Length)
				continue;
			else if (touch.phase == TouchPhase.Began)
			{
                _validFlags[touch.fingerId] = !InputModule.instance.HasUIInput(touch.fingerId, false);
			}

			if (!_validFlags[touch.fingerId])
			{
				int trackingIdIndex = Array.IndexOf(_trackingTouchesIds, touch.fingerId);
				if (trackingIdIndex >= 0)
				{
					_trackingTouchesIds[trackingIdIndex] = -1;

				}
			}
			else
			{
				if (validTouchCount < _trackingTouches.Length)
				{
					int firstTouchId = _trackingTouchesIds[validTouchCount];
					if (firstTouchId == -1 || firstTouchId == touch.fingerId)
					{
						_trackingTouches[validTouchCount++] = touch;
					}
				}
			}
		}

		for (int i = validTouchCount; i < _trackingTouches.Length; ++i)
		{
			_trackingTouchesIds[i] = -1;
		}

		return validTouchCount;
	}

	private void UntrackTouchesIds()
	{
		int touchCount = Input.touchCount;
		for (int j = 0; j < _trackingTouchesIds.Length; ++j)
		{
			bool touchCurrentlyTracked = false;
			for (int i = 0; i < touchCount; ++i)
			{
				if (Input.GetTouch(i).fingerId == _trackingTouchesIds[j])
				{
					touchCurrentlyTracked = true;
					break;
				}
			}

			if (!touchCurrentlyTracked)
			{
				_trackingTouchesIds[j] = -1;
			}
		}
	}

	private bool IsTrackingPointer(int pointerId)
	{
		for (int i = 0; i < _trackingTouchesIds.Length; ++i)
		{
			if (_trackingTouchesIds[i] == pointerId)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Positions are converted to screen fractions, and last frame's positions are rebuilt by
	/// subtracting each delta. The result is the change in finger separation times 5. Fingers
	/// moving from 0.4 to 0.5 of the screen apart give 0.5, and a positive value zooms in.
	/// </summary>
	private float CalculateZoomInput(Touch touch0, Touch touch1)
	{
		Vector2 pos0Normalized = Normalize(touch0.position);
		Vector2 pos1Normalized = Normalize(touch1.position);

		Vector2 prevPos0Normalized = pos0Normalized - Normalize(touch0.deltaPosition);
		Vector2 prevPos1Normalized = pos1Normalized - Normalize(touch1.deltaPosition);

		float distance = (prevPos0Normalized - prevPos1Normalized).magnitude;
		float currDistance = (pos0Normalized - pos1Normalized).magnitude;

		const float ZOOM_COEFF = 5;
		return (currDistance - distance) * ZOOM_COEFF;
	}

	#endregion

	#region Lifecycle

	void Update()
    {
        if (_state != State.OFF)
        {
            InputState inputState = ProcessInput();
            // smoothDeltaTime is captured once, so every easing step in this frame uses the same
            // fraction.
            _time = Time.smoothDeltaTime;

            if (_state != State.FOLLOW && _state != State.TRACK)
            {
                // A new press cancels any glide: the target snaps to the current look-at, the
                // fling velocity is cut to a tenth, and the last input position is resynced. Any
                // zoom input also takes over from IDLE, SETTLING, FOCUS or LINEAR_MOVEMENT.
                if (inputState == InputState.STARTED)
                {
                    SetState(State.PAN_OR_ZOOM);
                    _targetLookAt = _currentLookAt;
                    _smoothPan.x /= 10.0f;
                    _smoothPan.z /= 10.0f;
                    _lastInputPosition = _currentInputPosition;
                }
                else if (_isZooming)
                {
                    SetState(State.PAN_OR_ZOOM);
                }
                else if (_state == State.PAN_OR_ZOOM && inputState == InputState.ENDED)
                {
                    // Releasing runs one more pan step with the settle multiplier to produce a
                    // fling. The high rate of 5 lets SETTLING glide there quickly.
                    SetState(State.SETTLING);
                    UpdatePanning(_settleMultiplier);
                    _currentScrollSmooth = _targetScrollSmooth = 5.0f;
                    if (_wasZooming)
                    {
                        RevertToZoomBoundaries();
                    }
                }
            }

            switch (_state)
            {
                case State.IDLE:
                    break;

                case State.PAN_OR_ZOOM:
                    if (_isZooming)
                    {
                        _targetScrollSmooth = 7.0f;
                        // Zooming kills the fling, so lifting after a pinch does not glide.
                        _smoothPan.x = 0;
                        _smoothPan.z = 0;
                        UpdateZooming();
                    }
                    else if (inputState == InputState.MOVE)
                    {
                        _targetScrollSmooth = SMOOTH_PAN;
                        UpdatePanning();
                        // The first pan frame after a pinch pulls an overshot zoom back inside the
                        // limits.
                        if (_wasZooming)
                        {
                            RevertToZoomBoundaries();
                        }
                    }

                    _wasZooming = _isZooming;

                    UpdateCameraPosition();

                    if (!IsAtTargetPosition())
                    {
                        if ((onPositionChanged) != null)
                        {
                            onPositionChanged(_currentCameraPosition);
                        }

                    }
                    break;

                case State.SETTLING:
                    // SETTLING and FOCUS both return to IDLE once IsSettled reports that look-at
                    // and zoom have stopped.
                    if (UpdateCameraPosition())
                    {
                        SetState(State.IDLE);
                    }
                    break;

                case State.FOCUS:
                    if (UpdateCameraPosition())
                    {
                        SetState(State.IDLE);
                    }
                    break;

                case State.FOLLOW:
                case State.TRACK:
                    UpdateAutoMovement();

                    // Pinch zoom still works while following. Once the zoom has reached its
                    // target, any overshoot beyond the limits is pulled back.
                    _wasZooming = _isZooming;
                    if (_wasZooming)
                        UpdateZooming();
                    else if (_currentZoom == _targetZoom)
                        RevertToZoomBoundaries();

                    UpdateCameraPosition();
                    break;

                case State.LINEAR_MOVEMENT:
                    // Moves only X and Z of the transform toward the target at a rate of deltaTime
                    // times _movingSpeed. Look-at, zoom and rotation fields are left untouched,
                    // and the state lasts until something else changes it.
                    _currentCameraPosition.x = Mathf.Lerp(_currentCameraPosition.x, _targetMovePos.x, Time.deltaTime * _movingSpeed);
                    _currentCameraPosition.z = Mathf.Lerp(_currentCameraPosition.z, _targetMovePos.z, Time.deltaTime * _movingSpeed);
                    transform.position = _currentCameraPosition;
                    break;
            }

            // Runs after the state update, so the shake offset overrides the position written
            // earlier in the frame.
            if(_shakeDuration > 0)
            {
                UpdateShake();
            }
        }
    }

    public void MoveTo(Vector3 target, float speed)
    {
        _targetMovePos = target;
        _movingSpeed = speed;
        // Assigns _state directly, so _previousState keeps its old value for SetTargetSmooth.
        _state = State.LINEAR_MOVEMENT;
    }

    private Vector2 Normalize(Vector2 position)
	{
		Vector2 normalized = position;
		normalized.x /= Screen.width;
		normalized.y /= Screen.height;

		return normalized;
	}

	/// <summary>
	/// FOLLOW centres on the object every frame. TRACK keeps the current target while the object
	/// stays inside _trackingRect, otherwise it steps the target 0.1 world units per frame toward
	/// the object, including along Y.
	/// </summary>
	private Vector3 GetFollowTarget()
	{
		Vector3 targetPos = _objectToFollow();
		if (_state == State.FOLLOW)
		{
			return targetPos;
		}

		Vector3 viewportPos = _camera.WorldToViewportPoint(targetPos);
		if (_trackingRect.Contains(viewportPos))
		{
			return _targetLookAt;
		}

		Vector3 localDirection = (targetPos - _targetLookAt).normalized;
		Vector3 pan = localDirection / 10;

		return _targetLookAt + pan;
	}

	private void SetState(State state)
	{
		// SetTargetSmooth reads _previousState to decide whether the new rate applies at once.
		_previousState = _state;

		_state = state;
	}

	private bool IsSettled()
    {
	    // Settled means no mouse button held, look-at movement under 0.001 in the last step, and
	    // zoom within 0.01 of its target.
	    return !Input.GetMouseButton(0) && IsAtTargetPosition() &&  Mathf.Abs(_currentZoom - _targetZoom) < 0.01f;
    }

	private bool IsAtTargetPosition()
	{
		return Vector3.Distance(_currentLookAt, _previousLookAt) < 0.001f;
	}

	/// <summary>
	/// Coming from rest (IDLE or SETTLING), the new rate applies immediately. Otherwise it blends
	/// in at SMOOTH_SETTLE, which avoids a sudden jump in speed mid-motion.
	/// </summary>
	public void SetTargetSmooth(float target)
	{
		_targetScrollSmooth = target;
		if (_previousState == State.IDLE || _previousState == State.SETTLING)
		{
			_currentScrollSmooth = target;
		}
	}

	/// <summary>
	/// Zooms between 0 and 1 in normalized space. 
	/// </summary>
    public void ZoomTo(float to, float smooth = 1.0f)
    {
		// to = 1 is closest and 0 is farthest. With limits 10 and 40, to = 0.5 gives a distance of
		// 40 - 30*0.5 = 25.
		to = Mathf.Clamp(to, 0.0f, 1.0f);

		_targetZoom = _maxZoom - ((_maxZoom - _minZoom) * to);
		SetTargetSmooth(SMOOTH_ZOOM / smooth);

		if (_state != State.PAN_OR_ZOOM)
		{
			SetState(State.SETTLING);
		}
    }

	public void WelcomeZoom()
	{
        // Starts beyond the maximum: 40 + 1.2*30 = 76 with limits 10 and 40. The camera is placed
        // there at once, then eases slowly at rate 0.35 to 40 - 0.2*30 = 34.
        _currentZoom = _maxZoom - ((_maxZoom - _minZoom) * -1.2f);
		UpdateCameraPosition();

		_targetZoom = _maxZoom - ((_maxZoom - _minZoom) * 0.2f);
        SetTargetSmooth(0.35f);

		SetState(State.SETTLING);
	}

    public void Zoom(Bounds bounds, Vector3 location, float smooth = 1.0f)
    {
		// Only the computed distance is used. The look-at target stays where it is.
		var parameters = CalculateFocusParameters(bounds, location);
		_targetZoom = parameters.value2;

		SetTargetSmooth(SMOOTH_ZOOM / smooth);

		if (_state != State.PAN_OR_ZOOM)
		{
			SetState(State.SETTLING);
		}
    }

    #endregion

    #region ExposedFunctions

    public void SetEnabled(bool enabled)
	{
		SetState(enabled ? State.IDLE : State.OFF);
	}

	public void Shake(float duration = 0.5f)
	{
		_shakeDuration = duration;
	}

    public Pair<Vector3, float> LockOnTarget(GameObject obj, UnityEngine.Rect screenFree)
    {
        Bounds bounds = Utils.GetBounds(obj);
		Vector3 objPos = obj.transform.position;

		return LockOnTarget(bounds, objPos, screenFree);
    }

	public Pair<Vector3, float> LockOnTarget(Bounds bounds, Vector3 location, Rect screenFree)
    {
		var parameters = CalculateFocusParameters(bounds, location, screenFree);
		// Returns the previous target look-at and normalized zoom, read before the change, so
		// RestorePosition can undo the focus.
		var ret = new Pair<Vector3, float>(_targetLookAt, zoom);
		_targetLookAt = parameters.value1;
		_targetZoom = parameters.value2;
		SetTargetSmooth(SMOOTH_ZOOM);

		SetState(State.FOCUS);
		return ret;
    }

    public void SetLookAt(Vector3 position)
    {
        // Jumps the current look-at to the target. The transform follows on the next
        // UpdateCameraPosition in FOCUS.
        _targetLookAt = position;
        SkipToTargetLocation();
    }

    public void SetCurrentAsDefault()
    {
        _defaultLookAt = _currentLookAt;
    }

    public void RestoreDefault()
    {
		SetLookAt(_defaultLookAt);
    }

	public void RestorePosition(Vector3 target, float zoom)
	{
		_targetLookAt = target;
		ZoomTo(zoom);
	}

	public void FocusOnTarget(GameObject obj, float delay = 0, float smooth = 1.0f)
    {
        // The lambda reads the object's position when the delayed call runs, not when it is
        // scheduled.
        Invoke(() => FocusOnTarget(obj.transform.position, UIController.canvas.pixelRect, smooth), delay);
    }

    public Pair<Vector3, float> FocusOnTarget(Vector3 location, float smooth = 1.0f)
    {
        return FocusOnTarget(new Bounds(), location, UIController.canvas.pixelRect, smooth);
    }

	public Pair<Vector3, float> FocusOnTarget(Vector3 location, Rect screenRect, float smooth = 1.0f)
	{
		return FocusOnTarget(new Bounds(), location, screenRect, smooth);
	}


    public Pair<Vector3, float> FocusOnTarget(Bounds bounds, Vector3 location, Rect screenRect, float smooth = 1.0f)
	{
		var parameters = CalculateFocusParameters(bounds, location, screenRect);
		var ret = new Pair<Vector3, float>(_targetLookAt, zoom);
		_targetLookAt = parameters.value1;
		// With zero-size bounds only the look-at moves, and the current target zoom is kept.
		if (bounds.size != Vector3.zero)
			_targetZoom = parameters.value2;

		SetTargetSmooth(SMOOTH_ZOOM / smooth);
		SetState(State.FOCUS);
		return ret;
	}

	public void SkipToTargetLocation()
	{
		_currentLookAt = _targetLookAt;
		if (_state != State.FOCUS)
		{
			SetState(State.FOCUS);
		}
	}

    private Pair<Vector3, float> CalculateFocusParameters(Bounds bounds, Vector3 location)
    {
		return CalculateFocusParameters(bounds, location, UIController.canvas.pixelRect);
    }

    private Pair<Vector3, float> CalculateFocusParameters(Bounds bounds, Vector3 location, Rect screenFree)
    {
		// Finds a distance that fits the subject into the free screen rect, and a look-at offset
		// that centres it in that rect rather than the screen centre. Zero-size bounds measure the
		// world width spanned by the rect's horizontal edges on the ground. Otherwise the bounds
		// diagonal is used.
		float left = screenFree.x;
		float right = Screen.width - screenFree.xMax;

		float diagonal;
        Vector3 rightWorld;
        Vector3 leftWorld;
        if (bounds.size == Vector3.zero)
        {
			rightWorld = Utils.PointToGround(screenFree.center + Vector2.left * (screenFree.width/2));
			leftWorld = Utils.PointToGround(screenFree.center + Vector2.right * (screenFree.width/2));
			diagonal = Vector3.Distance(rightWorld, leftWorld);
		}
		else
		{
			diagonal = Utils.Diagonal(bounds);
		}

		float factor = screenFree.width / Screen.width;

		float maxDiag, maxHeight;
		// Objects taller than tan 40° (about 0.84) of their depth are sized by height, at 2.05
		// times their height. Zero-size bounds give 0/0 = NaN, which fails the comparison and
		// falls to the width branch.
		if ((bounds.size.y / bounds.size.z) > Mathf.Tan(40f * Mathf.Deg2Rad))
		{
			maxHeight = bounds.size.y * 2.05f;
			maxDiag = maxHeight * _camera.aspect;
			diagonal = maxDiag * factor;
		}
		else
		{
			// The width is scaled up by the free fraction, so a subject fits a free rect half the
			// screen wide when the full view is twice as wide.
			maxDiag = diagonal / factor;
			maxHeight = maxDiag / _camera.aspect;
		}

		// Offsets of the free rect's centre from the screen centre, converted to world units
		// across the fitted view.
		float dist = maxDiag * (screenFree.center.x - Screen.width / 2) / Screen.width;
		float dist2 = maxHeight * (screenFree.center.y - Screen.height / 2) / Screen.height;

        float zoomed;
		// Pinhole fit: the distance at which half the height fills half the vertical field of
		// view. A height of 10 with a 60° field of view gives 5/tan 30° ≈ 8.66.
		zoomed = maxHeight * 0.5f / Mathf.Tan(_camera.fieldOfView * 0.5f * Mathf.Deg2Rad);

		// The vertical offset uses the pitch-free TransformDirection so it runs along the ground,
		// and the angle coefficient stretches it to ground distance.
		Vector3 target = location + transform.TransformDirection(Vector3.left * dist) + TransformDirection(Vector3.back * dist2 * _cameraAngleCoefficient);
		return new Pair<Vector3, float>(target, zoomed);
	}

	public void Follow(GameObject obj, bool centerLock = true, float smooth = 1.0f)
	{
		Follow(() => { return obj.transform.position; }, centerLock, smooth);
	}
    /// <summary>
    /// centerLock chooses between FOLLOW, which keeps the object centred, and TRACK, which moves
    /// only when the object leaves the tracking rect.
    /// </summary>
    public void Follow(Func<Vector3> obj, bool centerLock = true, float smooth = 1.0f)
    {
		_objectToFollow = obj;
		SetTargetSmooth(SMOOTH_FOLLOW / smooth);

		if (centerLock)
		{
			SetState(State.FOLLOW);
		}
		else
		{
			SetState(State.TRACK);
		}
	}

	public void StopFollowing()
	{
		_objectToFollow = null;
		SetState(State.IDLE);
	}

	/// <summary>
	/// Temporarily zeroes the pitch so the direction is rotated by yaw and roll only, then restores
	/// the pitch. The transform is written twice on each call.
	/// </summary>
	public Vector3 TransformDirection(Vector3 direction)
	{
		float x = transform.localEulerAngles.x;
		transform.localEulerAngles = new Vector3(0, transform.localEulerAngles.y, transform.localEulerAngles.z);
		Vector3 ret = transform.TransformDirection(direction);
		transform.localEulerAngles = new Vector3(x, transform.localEulerAngles.y, transform.localEulerAngles.z);

		return ret;
	}

    private void UpdatePanning(float multiplier = 0)
	{
		// Camera up and right are flattened onto the ground plane so a drag never moves the
		// look-at vertically.
		_yDirection.x = transform.up.x;
		_yDirection.y = 0;
		_yDirection.z = transform.up.z;
		_yDirection = _yDirection.normalized;

		_xDirection.x = transform.right.x;
		_xDirection.y = 0;
		_xDirection.z = transform.right.z;
		_xDirection = _xDirection.normalized;

		Vector3 currInput = _currentInputPosition;

        // Screen delta position, normalized to screen size
        _previousPan = _currentPan;
		// Drag delta since the last frame as a fraction of the screen.
		_currentPan.x = (currInput.x - _lastInputPosition.x) / Screen.width;
        _currentPan.z = (currInput.y - _lastInputPosition.y) / Screen.height;

        // Movement below panStopThreshold (0.015 cm converted to pixels) drops the fling velocity,
        // so holding still before lifting produces no glide.
        if (IsPanningStopped())
        {
            _smoothPan.x = _smoothPan.z = 0.0f;
        }
        else
        {
            float smoothFactor = CalculatePanSmoothingFactor();
            _smoothPan.x = Mathf.Lerp(_smoothPan.x, _currentPan.x, smoothFactor);
            _smoothPan.z = Mathf.Lerp(_smoothPan.z, _currentPan.z, smoothFactor);
        }

        // Only the release call passes a multiplier. If the fling velocity is under
        // panBrakeThreshold pixels on both axes, the camera stops dead. Otherwise the fling times
        // the multiplier (24 by default) is added as a final push.
        if (multiplier > 0)
        {
            if (IsImmediatePanBrake())
            {
                _smoothPan.x = _smoothPan.z = _currentPan.x = _currentPan.z = 0.0f;
                _targetLookAt = _currentLookAt;
            }
            else
            {
                _currentPan.x += _smoothPan.x * multiplier;
                _currentPan.z += _smoothPan.z * multiplier;
            }
        }

        _lastInputPosition = currInput;

        UpdateTarget();
    }

    private float CalculatePanSmoothingFactor()
    {
        // Lerp fraction from 0 to 0.25. It reaches the maximum at half a centimetre of motion per
        // frame, so slow drags adapt their velocity more gently.
        return 0.25f * Math.Min(1.0f, _currentPan.magnitude * _screenMagnitude / Utils.CmToPx(0.5f));
    }

    private bool IsPanningStopped()
    {
        return _currentPan.magnitude * _screenMagnitude < Utils.CmToPx(panStopThreshold);
    }

    private bool IsImmediatePanBrake()
    {
        return (Mathf.Abs(_smoothPan.x * Screen.width) < panBrakeThreshold) && (Mathf.Abs(_smoothPan.z * Screen.height) < panBrakeThreshold);
    }

    private void UpdateTarget()
	{
        // Moves the target opposite to the finger and scales by distance, so zoomed out covers
        // more ground. A 0.1-screen swipe at distance 20 with scrollSpeed 2.5 moves 5 units.
        _targetLookAt.x  -= _currentPan.x * _xDirection.x * scrollSpeed * _targetZoom + _currentPan.z * _yDirection.x * scrollSpeed * _targetZoom;
        _targetLookAt.z  -= _currentPan.x * _xDirection.z * scrollSpeed * _targetZoom + _currentPan.z * _yDirection.z * scrollSpeed * _targetZoom;
    }

    private void UpdateZooming()
    {
        if (_currentZoomInput != 0)
        {
			_oldTargetZoom = _targetZoom;

			// A proportional step: distance 20 with input 0.1 gives 20 - 4*20*0.1 = 12.
			_targetZoom -= zoomSpeed * _targetZoom * _currentZoomInput;

            // Resistance on edges
            if (_targetZoom > _maxZoom)
            {
                // Past a limit only 30% of the step applies, capped 10% beyond the limit. From 38
                // with input -0.1, the raw 53.2 becomes min(44, 42.56) = 42.56.
                _targetZoom = Mathf.Min(_maxZoom * 1.1f, _oldTargetZoom - zoomSpeed * 0.3f * _oldTargetZoom * _currentZoomInput);
            }
            else if (_targetZoom < _minZoom)
            {
                _targetZoom = Mathf.Max(_minZoom * 0.9f, _oldTargetZoom - zoomSpeed * 0.3f * _oldTargetZoom * _currentZoomInput);
            }

			// Zoom pivot
			_inputToGroundDirection = _camera.ScreenPointToRay(_zoomPivot).direction;
			// Intersects the pivot ray with the ground plane at y = 0.
			_inputToGroundDirection = transform.position + _inputToGroundDirection * (transform.position.y / -_inputToGroundDirection.y);

			// Moves the look-at toward the pivot by the fraction of distance removed, so the point
			// under the fingers stays put. Going from 20 to 12 moves it 40% of the way.
			_targetLookAt -= (_oldTargetZoom - _targetZoom) / _oldTargetZoom * (_targetLookAt - _inputToGroundDirection);

			if (onZoomChanged != null)
			{
				onZoomChanged(zoom);
			}
		}
	}

    /// <summary>
    /// Compares the current distance, not the target, so the snap-back also catches overshoots
    /// still being eased toward.
    /// </summary>
    private void RevertToZoomBoundaries()
    {
        if (_currentZoom > _maxZoom)
        {
            _targetZoom = _maxZoom;
        }
        if (_currentZoom < _minZoom)
        {
            _targetZoom = _minZoom;
        }
    }

	private bool UpdateCameraPosition()
    {
        // Clamping here keeps every target source (pan, zoom, focus, follow) inside the camera
        // bounds.
        _targetLookAt = ClosestPoint(_targetLookAt);

		_zoomPart = zoom;
		_zoomPart = ZoomCurve(_zoomPart);

		_targetInclination = _minInclination + (_zoomPart * (_maxInclination - _minInclination));

		_previousLookAt = _currentLookAt;

		// The rate itself is eased first, then used as the Lerp fraction. A rate of 7 at 60 fps
		// moves about 12% of the remaining gap per frame.
		_currentScrollSmooth = Mathf.Lerp(_currentScrollSmooth, _targetScrollSmooth, SMOOTH_SETTLE * _time);
       	_currentLookAt = Vector3.Lerp(_currentLookAt, _targetLookAt, _currentScrollSmooth * _time);
		
		_currentZoom = Mathf.Lerp(_currentZoom, _targetZoom, _currentScrollSmooth * _time);
        _currentRotation = Mathf.Lerp(_currentRotation, _targetRotation, _currentScrollSmooth * _time);
		_currentInclination = Mathf.Lerp(_currentInclination, _targetInclination, _currentScrollSmooth * _time);

		// Blends straight down (weight 1 - inclination) with the horizontal heading from rotation
		// (weight inclination). The camera sits zoom units back along this direction from the
		// look-at.
		_viewDirection = (Vector3.down * (1 - _currentInclination) + new Vector3(Mathf.Sin(_currentRotation * TAU), 0, Mathf.Cos(_currentRotation * TAU)) * _currentInclination).normalized;
		transform.position = _currentLookAt - _currentZoom * _viewDirection;

		transform.LookAt(_currentLookAt);

		_currentCameraPosition = transform.position;

        return IsSettled();
    }

	private float ZoomCurve(float zoom)
	{
		// The eighth power keeps the tilt near minimum until the camera is almost fully zoomed in:
		// 0.5 gives 0.004 and 0.9 gives 0.43.
		return zoom * zoom * zoom * zoom * zoom * zoom * zoom * zoom; // zoom ^ 8
	}

    private bool UpdateShake()
    {
        _shakeDuration -= Time.deltaTime;
        if (_shakeDuration > 0)
        {
            // Amplitude shrinks with the remaining time. When the timer expires, the unshaken
            // position is restored.
            transform.position = _currentCameraPosition + UnityEngine.Random.insideUnitSphere * _shakeStrength * _shakeDuration;
        }
        else
        {
            transform.position = _currentCameraPosition;
        }

        return _shakeDuration > 0;
    }

	private void UpdateAutoMovement()
	{
		_targetLookAt = GetFollowTarget();
	}

	private void OnTriggerEnter(Collider collider)
	{
		if (_state == State.FOCUS && collider.CompareTag("Building"))
		{
		}
	}

	private void OnTriggerExit(Collider collider)
	{
		if (collider.CompareTag("Building"))
		{
		}
	}

	#endregion

	#region Info

    public Vector3 GetLockPosition()
    {
        if (IsSettled())
		{
            return transform.position;
		}

		// When not settled, estimates the final position by moving along forward by the remaining
		// zoom difference. This ignores pending look-at and tilt changes.
		return transform.position + transform.forward * (_currentZoom - _targetZoom);
    }

	public bool IsInViewport(Vector3 worldPoint)
	{
		// Rect.Contains uses only x and y of the viewport point.
		return _camera.rect.Contains(_camera.WorldToViewportPoint(worldPoint));
	}

	public Rect GetScreenSizeRect()
	{
		return new Rect(0, 0, Screen.width, Screen.height);
	}

	/// <summary>
	/// Getter for Normalized zoom between 0 ~ 1
	/// </summary>
	public float zoom
	{
		// 1 means the minimum distance. With limits 10 and 40, a target of 25 gives 0.5. It is
		// based on the target distance, not the current one.
		get
		{
			return Mathf.Clamp(1 - (((_targetZoom - _minZoom) / (_maxZoom - _minZoom))), 0f, 1f);
		}
	}

	public float currentZoom
    {
        get
        {
            return Mathf.Clamp(1 - (((_currentZoom - _minZoom) / (_maxZoom - _minZoom))), 0f, 1f);
        }

        set
        {
            // Unlike the getter, the setter takes a world distance and clamps it to the zoom
            // limits.
            _currentZoom = Mathf.Clamp(value, _minZoom, _maxZoom);
        }
    }

	public State state
	{
		get { return _state; }
	}

    public float maxZoom
    {
        get
        {
            return _maxZoom;
        }

        set
        {
            // Setting the limit does not re-clamp the current or target zoom. Later zoom input and
            // RevertToZoomBoundaries apply it.
            _maxZoom = value;
        }
    }

    public Vector3 currentLookAt
    {
        get
        {
            return _currentLookAt;
        }
    }

    public float distanceToGround
    {
        get
        {
            // Returns the target distance along the view direction, not the current eased distance
            // or a height.
            return _targetZoom;
        }
    }
	#endregion
}
