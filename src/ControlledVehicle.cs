/*
 * Base for player-driven vehicles. Input methods set power, gear and turn angle, and FixedUpdate
 * turns these into torque and brake values on every physics step for the subclass's Move. Starting
 * the engine broadcasts an event that stops any other running controlled vehicle, then shows the
 * input panel and makes the camera follow. Showing a panel that does not ignore global behaviour
 * stops the engine. Contacts on obstacle layers are tracked by instance id for stuck detection. On
 * load or engine start, a stuck or ungrounded vehicle is moved to a free nearby spot, a respawn
 * point or its last stable position.
 */
using System.Collections.Generic;
using System.Linq;
using Pathfinding;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public abstract class ControlledVehicle : MapVehicle {
	public const int MAX_WHEEL_TURN_ANGLE = 40;

	public float maxMotorTorque;
	public float maxSpeed = 10f;
	public float reverseTorqueFactor = 1f;

	/// <summary>
	/// Lower values shrink the speed penalty on steering, because CalculateMaxWheelAngle divides
	/// maxSpeed by this factor. The 0.01 floor keeps that divisor finite.
	/// </summary>
	[SerializeField] [Range(0.01f, 1f)] private float _contrForceFactor = 0.6f;
	[SerializeField] private Vector3 _centerOfMass = new Vector3(0, 0.5f, 0);

	private Vector3 _currentVelocity;
	protected float _currentVelocityMagnitude;
	protected float _currentVelocitySqrMagnitude;

	private Gear _gear;
	private readonly Interpolator _torqueInterpolator = new LinearInterpolator();

	private Vector3 _lastStablePosition;

	private LayerMask _stuckLayerMask;
	/// <summary>
	/// Holds instance ids of objects on stuck layers that are in contact right now. Two or more
	/// contacts count as stuck.
	/// </summary>
	private readonly HashSet<int> _stuckCollisionIds = new HashSet<int>();

	protected ControlledVehicle() {
	}

	public float power { get; private set; }

	public float turnAngle { get; protected set; }

	public bool inputEnabled { get; set; }

	public float contrForceFactor {
		get => _contrForceFactor;
		set => _contrForceFactor = Mathf.Clamp(value, 0.01f, 1f);
	}




	protected override void Awake() {
		base.Awake();
		_stuckLayerMask = LayerMask.GetMask("Buildings", "Obstacles", "Vehicle", "MapVehicle", "Water");
		inputEnabled = true;
		// ResetCenterOfMass only ever lowers the centre of mass to the configured height and never
		// raises it.
		ResetCenterOfMass();

		// These subscriptions are removed again in OnDestroy.
		Panel.onBeforePanelShow += OnPanelShow;
		Events.Register(OnControlledVehicleStarted, GameEvent.Type.CONTROLLED_VEHICLE_STARTED);
	}

	protected override void OnGameLoaded() {
		base.OnGameLoaded();
		RespawnIfNeeded();
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		Panel.onBeforePanelShow -= OnPanelShow;
		Events.Unregister(OnControlledVehicleStarted, GameEvent.Type.CONTROLLED_VEHICLE_STARTED);
	}

	protected virtual void OnPanelShow(Panel obj) {
		if (engineOn && !obj.ignoreGlobalBehaviour) {
			StopEngine();
		}
	}

	protected virtual void OnControlledVehicleStarted(GameEvent ev) {
		if (engineOn && ev.GetObject<ControlledVehicle>() != this) {
			StopEngine();
		}
	}

	protected void ResetCenterOfMass() {
		if (_rigidbody.centerOfMass.y > _centerOfMass.y) {
			_rigidbody.centerOfMass = _centerOfMass;
		}
	}

	protected override float GetMaxMotorPower() {
		return maxSpeed;
	}

	public virtual void AttachToInputPanel(Transform inputPanel) {
		Transform stopEngineButton = inputPanel.Find("StopEngineButton");
		Utils.SetListener(stopEngineButton.GetComponent<Button>().onClick, StopEngine);

		Transform steeringWheel = inputPanel.Find("Wheel");
		SteeringWheel wheelScript = steeringWheel.GetComponent<SteeringWheel>();
		wheelScript.onTurn = Turn;
	}

	public virtual void MoveForward(float power) {
		this.power = Mathf.Min(power, 1f);
		_gear = Gear.FORWARD;
	}

	public virtual void MoveBackward(float power) {
		// Backward power is stored as a negative value, floored at -1, so an input of 0.5 gives
		// -0.5.
		this.power = Mathf.Max(-power, -1f);
		_gear = Gear.BACKWARD;
	}

	public virtual void Release() {
		power = 0;
		_gear = Gear.IDLE;
	}

	public virtual float Turn(float angle) {
		float maxAngle = CalculateMaxWheelAngle();
		// Wheel input in the range of plus or minus 40 is scaled to the speed-limited maximum
		// angle.
		turnAngle = maxAngle * (angle / MAX_WHEEL_TURN_ANGLE);
		return turnAngle;
	}

	private float CalculateMaxWheelAngle() {
		// Example: maxSpeed 10, factor 0.6 and squared speed 3 give a ratio of 3 / 16.67 = 0.18,
		// so the maximum angle is 40 - 7.2 = 32.8.
		float ratio = _currentVelocitySqrMagnitude / (maxSpeed / _contrForceFactor);
		return MAX_WHEEL_TURN_ANGLE - (MAX_WHEEL_TURN_ANGLE * ratio);
	}

	public override void StartEngine() {
		base.StartEngine();
		// The event is raised first so that other controlled vehicles stop before this one takes
		// over the UI and camera.
		Events.Trigger(GameEvent.Type.CONTROLLED_VEHICLE_STARTED, this);

		// In intro mode the HUD, input panel and camera are left untouched.
		if (GameController.introMode == null) {
			UIController.hud.SetVehicleUIEnabled(true);
			GetInputPanel().gameObject.SetActive(true);
			CameraController.instance.Follow(GetFollowTarget, true, 1f);
			CameraController.instance.allowZoomOnUI = false;
		}

		RespawnIfNeeded();
		// The position after any respawn is stored as the fallback target for FindClosestRespawn.
		UpdateStablePosition();
	}

	public abstract Transform GetInputPanel();

	private Vector3 GetFollowTarget() {
		// The camera look-ahead runs along the velocity and grows with squared speed over
		// maxSpeed, scaled by the square root of the camera's ground distance.
		float speedRatio = _currentVelocitySqrMagnitude / maxSpeed;
		float currentDistance = Mathf.Sqrt(CameraController.instance.distanceToGround);
		return transform.position + _rigidbody.velocity.normalized * currentDistance * speedRatio;
	}

	protected void UpdateStablePosition() {
		_lastStablePosition = _rigidbody.position;
	}

	private void RespawnIfNeeded() {
		if (!IsGrounded() || IsProbablyStuck()) {
			// Pitch and roll are cleared while yaw is kept, and the vehicle is placed 1 unit above
			// the found point.
			_rigidbody.rotation = Quaternion.Euler(0, _rigidbody.rotation.eulerAngles.y, 0);
			_rigidbody.position = FindRespawnPosition() + Vector3.up;
		}
	}

	protected virtual bool IsProbablyStuck() {
		if (_stuckCollisionIds.Count > 1) {
			return true;
		}

		Bounds bounds = GetBounds();
		float shorterSide = Mathf.Min(bounds.size.x, bounds.size.z);
		float range = shorterSide / 3;
		Collider[] overlaps = Physics.OverlapSphere(_rigidbody.position, range, _stuckLayerMask);
		// Overlaps with Player-tagged colliders do not count as stuck.
		return overlaps.Any(c => !c.CompareTag("Player"));
	}

	protected abstract bool IsGrounded();

	protected virtual Vector3 FindRespawnPosition() {
		Bounds bounds = GetBounds();
		float shorterSide = Mathf.Min(bounds.size.x, bounds.size.z);
		float mainRange = shorterSide / 2f;

		int steps = 12;
		Vector3 pivot = _rigidbody.position;
		// The probe starts one shorter-side length ahead on world z and is rotated 30 degrees
		// before each test. The 12th probe comes back to the start point. Each probe sphere must
		// be free of every stuck layer, Water included.
		Vector3 checkPos = pivot + Vector3.forward * mainRange * 2f;
		Quaternion rotation = Quaternion.Euler(0, 360f / steps, 0);
		for (int i = 0; i < steps; i++) {
			checkPos = Utils.RotateAroundPivot(checkPos, pivot, rotation);
			if (!Physics.CheckSphere(checkPos, mainRange, _stuckLayerMask)) {
				return checkPos;
			}
		}

		return FindClosestRespawn();
	}

	protected virtual Vector3 FindClosestRespawn() {
		Transform[] points = GameController.map.vehicleRespawnPoints;
		// The last stable position is the default. A respawn point replaces it only if it is
		// closer to the current position.
		Vector3 respawnAt = _lastStablePosition;
		float respawnDistance = Vector3.Distance(_rigidbody.position, respawnAt);
		if (points != null) {
			for (int i = 0; i < points.Length; i++) {
				float distance = Vector3.Distance(_rigidbody.position, points[i].position);
				if (distance < respawnDistance) {
					respawnAt = points[i].position;
					respawnDistance = distance;
				}
			}
		}

		return respawnAt;
	}

	public override void StopEngine() {
		base.StopEngine();

		if (GameController.introMode == null) {
			UIController.hud.SetVehicleUIEnabled(false);
			GetInputPanel().gameObject.SetActive(false);
			CameraController.instance.StopFollowing();
			CameraController.instance.allowZoomOnUI = true;
			// Input is released only outside intro mode.
			Release();
		}
	}

	private void FixedUpdate() {
		// With input disabled the whole step is skipped, including the automatic braking.
		if (!inputEnabled) {
			return;
		}

		float torque = 0;
		float brake = 0;
		// Velocity is converted to local space, so z is the forward or backward speed.
		_currentVelocity = transform.InverseTransformDirection(_rigidbody.velocity);
		_currentVelocityMagnitude = _currentVelocity.magnitude;
		_currentVelocitySqrMagnitude = _currentVelocity.sqrMagnitude;


		bool decceleratingBackwards = false;
		// Branches are tested in order. First, an engine that is off while the vehicle moves gives
		// double braking. Second, idle gear gives counter-torque against local z, which is exempt
		// from the speed cap. Third, power that opposes the motion gives braking. Fourth,
		// near-full power from below 1 unit/s gives double torque. Otherwise, torque is shaped by
		// the interpolator.
		if (_currentVelocityMagnitude > 0.1f && !engineOn) {
			brake = maxMotorTorque * 2f;
		} else if (_gear == Gear.IDLE && _currentVelocityMagnitude > 0.1f) {
			torque = maxMotorTorque * Utils.GetSign(_currentVelocity.z) * -1 * reverseTorqueFactor;
			decceleratingBackwards = true;
		} else if (power > 0 && _currentVelocity.z < -0.1f || power < 0 && _currentVelocity.z > 0.1f) {
			brake = maxMotorTorque;
		} else if (Mathf.Abs(power) > 0.95f && _currentVelocityMagnitude < 1f) {
			torque = maxMotorTorque * power * 2f;
		} else {
			// Example: maxSpeed 10 and squared speed 4 feed 0.6 to the interpolator.
			float interpolation = _torqueInterpolator.GetInterpolation(1 - (_currentVelocitySqrMagnitude / maxSpeed));
			torque = maxMotorTorque * power * interpolation;
		}

		if (engineOn || torque != 0 || brake != 0) {
			float checkSpeed = _currentVelocitySqrMagnitude;
			// Any power that is not positive, idle included, uses half of maxSpeed as the cap. The
			// cap is compared against squared speed.
			float maxSpeed = power > 0 ? this.maxSpeed : this.maxSpeed / 2f;
			if (checkSpeed >= maxSpeed && !decceleratingBackwards) {
				torque = 0f;
			}

			Move(torque, brake, turnAngle);
		}
	}

	protected virtual void OnTriggerEnter(Collider collider) {
		if (collider.CompareTag("Respawn")) {
			Vector3 respawnPosition = FindClosestRespawn();
			// The vehicle is moved to the closest respawn with its velocity zeroed.
			_rigidbody.MovePosition(respawnPosition);
			_rigidbody.velocity = Vector3.zero;
		}
	}

	protected abstract void Move(float torque, float brake, float turnAngle);

	private void OnCollisionEnter(Collision collision) {
		Vector3 collisionImpulse = collision.impulse;
		float energy = 0;
		// Purely vertical impulses give zero energy, so landings stay silent.
		if (collisionImpulse.x != 0 || collisionImpulse.z != 0) {
			energy = collisionImpulse.magnitude;
		}

		if (energy > GetCollisionEnergyThreshold()) {
			SoundManager.instance.Play("tractorHit", _audioSource, false, true);
			new RegularImpactSound(2f).Trigger(collision.contacts[0].point);
			HandleCollision(collision, energy);
		}

		if (Utils.MatchesLayerMask(collision.gameObject, _stuckLayerMask)) {
			_stuckCollisionIds.Add(collision.gameObject.GetInstanceID());
		}
	}


	private void OnCollisionExit(Collision collision) {
		if (Utils.MatchesLayerMask(collision.gameObject, _stuckLayerMask)) {
			if (_stuckCollisionIds.Contains(collision.gameObject.GetInstanceID())) {
				// Instance ids are removed when contact with a stuck-layer object ends, so the set
				// only holds current contacts.
				_stuckCollisionIds.Remove(collision.gameObject.GetInstanceID());
			}
		}
	}

	protected virtual float GetCollisionEnergyThreshold() {
		// The hit threshold scales with mass, so heavier vehicles need harder hits to play the
		// impact sound.
		return Values.DEFAULT_HIT_SOUND_IMPACT_ENERGY * _rigidbody.mass;
	}

	protected virtual void HandleCollision(Collision collision, float energy) {
	}

	private enum Gear {
		IDLE,
		FORWARD,
		BACKWARD
	}
}
