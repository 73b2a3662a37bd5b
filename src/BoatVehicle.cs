/*
 * Drives a floating boat through the ControlledVehicle physics loop. Move pushes the hull with
 * forces applied at the engine transform, and the size of those forces sets the engine particle
 * rate. Buoyancy reads water height from WaterController once that controller exists, and the same
 * height decides whether the boat counts as grounded. The stuck test checks for water under the
 * boat. Every respawn goes to the fishing sector with index 1. Clicking the boat starts its
 * engine.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Buoyancy))]
public abstract class BoatVehicle : ControlledVehicle {
	[SerializeField] private Transform _engine;
	[SerializeField] private ParticleSystem _engineParticles;
	[SerializeField] private ParticleSystem _waveParticles;

	private Buoyancy _buoyancy;

	private float _engineEmission;
	private float _waveEmission;

	private LayerMask _waterLayer;

	protected override void Awake() {
		base.Awake();
		_buoyancy = GetComponent<Buoyancy>();
		_waterLayer = LayerMask.GetMask("Water");
		// The callback assignment is paired with a check that WaterController.instance is not
		// null, so Buoyancy is wired only once the controller exists.
		RunWhen(
			() => { _buoyancy.waterLevelCallback = WaterController.instance.GetWaterLevel; },
			() => WaterController.instance != null
		);
	}

	protected override string GetSoundKey() {
		return "boatEngine";
	}

	protected override int GetIdleLayer() {
		return GetActiveLayer();
	}

	protected override int GetActiveLayer() {
		return LayerMask.NameToLayer("WaterVehicle");
	}


	protected override bool IsGrounded() {
		// The boat counts as grounded while its rigidbody is within 1 unit above or below the
		// water level at its position.
		return Mathf.Abs(_rigidbody.position.y - WaterController.instance.GetWaterLevel(_rigidbody.position)) < 1f;
	}


	protected override bool IsProbablyStuck() {
		Vector3 wPos = _rigidbody.position;
		Vector3 playerPos = GameController.fisherman.transform.position;
		// A boat behind the fisherman on world z is treated as stuck, whether or not it is on
		// water.
		if (wPos.z < playerPos.z) {
			return true;
		}

		Bounds bounds = GetBounds();
		float shorterSide = Mathf.Min(bounds.size.x, bounds.size.z);
		float range = shorterSide / 3;
		// The probe radius is a third of the shorter horizontal side, so 6 by 3 bounds give a
		// radius of 1. Finding no Water-layer collider means the boat has left the water.
		Collider[] overlaps = Physics.OverlapSphere(_rigidbody.position, range, _waterLayer);
		return overlaps.Length == 0;
	}


	protected override Vector3 FindRespawnPosition() {
		return FindClosestRespawn();
	}


	protected override Vector3 FindClosestRespawn() {
		// First throws if no sector has index 1. Because FindRespawnPosition delegates here, every
		// boat respawn lands on this sector.
		return GameController.fishingSectors.First(s => s.index == 1).transform.position;
	}

	protected override float GetMaxMotorPower() {
		return 3f;
	}


	protected override void OnPlayParticles() {
		base.OnPlayParticles();
		if (_engineParticles != null) {
			_engineParticles.Play();
		}

		if (_waveParticles != null) {
			_waveParticles.Play();
		}
	}

	protected override void OnStopParticles() {
		base.OnStopParticles();
		if (_engineParticles != null) {
			_engineParticles.Stop();
		}

		if (_waveParticles != null) {
			_waveParticles.Stop();
		}
	}

	protected override void OnEmitParticles() {
		// The rate rises with rpm above 0.7, so rpm 1.2 gives 15.
		Utils.SetEmissionRate(_particles, (rpm - 0.7f) * 30f);
		if (_waveParticles) {
			// The larger of linear and angular squared speed is used, so spinning in place still
			// makes waves. At 0.1 or below, the wave rate is left at its last value.
			float squaredVelocity = Mathf.Max(_rigidbody.velocity.sqrMagnitude, _rigidbody.angularVelocity.sqrMagnitude);
			if (squaredVelocity > 0.1f) {
				// For example, a squared speed of 2 gives 60, and any result is clamped to between
				// 15 and 100.
				Utils.SetEmissionRate(_waveParticles, Mathf.Clamp(squaredVelocity * 30f, 15f, 100f));
			}
		}
	}

	protected override float CalculateRPM(Vector3 velocity) {
		float engineMinPitch = _engineSoundData != null ? _engineSoundData.pitchMin : 1f;
		// Angular speed is doubled so that turning on the spot also raises rpm. The 0.03 lerp per
		// call eases rpm toward pitchMin plus speed divided by 3.
		float farwardVelocityMagnitude = Mathf.Max(_currentVelocityMagnitude, _rigidbody.angularVelocity.magnitude * 2f);
		return Mathf.Lerp(rpm, engineMinPitch + farwardVelocityMagnitude / GetMaxMotorPower(), 0.03f);
	}


	protected override void Move(float torque, float brakeTorque, float turnAngle) {
		Vector3 magnitudeForward;
		// Braking pushes against the current velocity through the centre of mass, so it adds no
		// turning. No engine force is applied while braking.
		if (brakeTorque != 0) {
			magnitudeForward = -_rigidbody.velocity * brakeTorque;
			_rigidbody.AddForce(magnitudeForward);
		} else {
			magnitudeForward = _engine.forward * torque;
			_rigidbody.AddForceAtPosition(magnitudeForward, _engine.position);
		}

		// Dividing by 40 (MAX_WHEEL_TURN_ANGLE) gives the steering fraction. A sideways push at
		// the engine then yaws the hull, up to a quarter of maxMotorTorque at full lock.
		float turnAngleNormalized = turnAngle / 40f;

		Vector3 magnitudeTurn = -_engine.right * turnAngleNormalized * maxMotorTorque / 4f;
		_rigidbody.AddForceAtPosition(magnitudeTurn, _engine.position);

		float forwardSqrMagnitude = magnitudeForward.sqrMagnitude;
		float turnSqrMagnitude = magnitudeTurn.sqrMagnitude;
		float maxSqrMagnitude = Mathf.Max(magnitudeForward.sqrMagnitude, magnitudeTurn.sqrMagnitude);
		// When the turn force is the larger of the two, it is boosted tenfold, so turning in place
		// still shows strong exhaust.
		if (maxSqrMagnitude > forwardSqrMagnitude) {
			maxSqrMagnitude *= 10f;
		}

		if (_engineParticles != null) {
			if (maxSqrMagnitude > 0f) {
				// The target rate is the squared force divided by 10000, clamped to between 20 and
				// 100, and eased toward at 10 times fixedDeltaTime per step. Zero force cuts
				// emission at once.
				_engineEmission = Mathf.Lerp(_engineEmission, Mathf.Clamp(maxSqrMagnitude / 10000f, 20f, 100f), Time.fixedDeltaTime * 10f);
			} else {
				_engineEmission = 0f;
			}

			Utils.SetEmissionRate(_engineParticles, _engineEmission);
		}
	}

	public override bool OnClick(PointerEventData eventData) {
		if (!engineOn) {
			StartEngine();
		}

		// The boat always reports the click as handled.
		return true;
	}
}
