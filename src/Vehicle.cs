/*
 * Base for clickable vehicles whose engine effects follow the rigidbody's speed. Awake measures
 * the wheels, caches components, adds an AudioSource and requests a shadow. StartEngine and
 * StopEngine switch engineOn, and Update does nothing while it is off. While it is on, each frame
 * eases rpm toward a speed-based target. That rpm then sets the particle emission rate and the
 * engine pitch, and forward velocity spins the wheels. The sound-state event calls
 * RefreshSoundState again so the engine loop follows the sound setting.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;

public abstract class Vehicle : ClickableComponent {
	public const float REF_WHEEL_SIZE = 0.5f;	// Reference wheel size. Everything acelerates based on 
												// the reference wheel size so that wheels with different 
												// sizes spin at the same speed.

	[SerializeField]
	protected ParticleSystem _particles;

	protected Animator _animator;
	protected AudioSource _audioSource;
	protected Rigidbody _rigidbody;
	protected SoundData _engineSoundData;

	[SerializeField]
	protected List<Transform> _wheels;

	/// <summary>
	/// Measured sizes, one per entry in _wheels; RotateWheel uses REF_WHEEL_SIZE for any index past
	/// the end.
	/// </summary>
	private float[] _wheelSizes;

	/// <summary>
	/// Cached once so Update does not query the Animator's parameters every frame.
	/// </summary>
	private bool _canReverse;

	protected abstract string GetSoundKey();

	public bool engineOn { get; private set; }
	public float rpm { get; protected set; }

	protected override void Awake() {
		base.Awake();
		
		// wheel sizes calc
		_wheelSizes = new float[_wheels.Count];
		for(int i = 0; i < _wheels.Count; i ++) {
			// Height of the wheel mesh's world bounds, used as the wheel's size; each wheel needs
			// a MeshRenderer in its hierarchy.
			_wheelSizes[i] = _wheels[i].GetComponentInChildren<MeshRenderer>().bounds.size.y;
		}

		// particles
		if(_particles == null)
			_particles = GetComponentInChildren<ParticleSystem>();
		// Particles begin stopped and are played only by StartEngine.
		OnStopParticles();

		// fetch components
		_animator = GetComponentInChildren<Animator>();
		_rigidbody = GetComponentInChildren<Rigidbody>();

		// sound init
		_audioSource = Utils.GetOrAddComponent<AudioSource>(gameObject);

		// shadow creation
		ApplyStaticShadow();

		// some cheap Animator checks cached
		_canReverse = _animator != null && Utils.HasParameter(_animator, "Reverse");
	}

	protected override void OnGameInitialized() {
		base.OnGameInitialized();
		// Toggling sound in settings starts or stops the engine loop of vehicles whose engine is
		// running.
		Events.Register(ev => RefreshSoundState(), GameEvent.Type.SOUND_STATE_CHANGED);
	}

	protected virtual void ApplyStaticShadow() {
		// A pooled shadow is added only when a "Shadow" child exists and has no children yet. The
		// offset is set before parenting with worldPositionStays false, so the shadow sits 0.02
		// above that root.
		Transform root = transform.Find("Shadow");
		if(root != null && root.childCount == 0) {
			ObjectPool.GetObjectAsync<GameObject>("Prefabs/Scene/SquareFlatShadowSmall", o => {
				o.transform.localPosition = new Vector3(0, 0.02f, 0);
				o.transform.SetParent(root, false);
			});
		}
	}
	
	public virtual void StartEngine() { 
		engineOn = true;
		OnPlayParticles();
		if(isAnimatorEnabled) _animator.SetBool("On", true);
		RefreshSoundState();
	}

	private void RefreshSoundState() {
		if(GameController.settings.soundEnabled && engineOn) {
			// The cached sound data enables pitch changes in Update; while it is null the pitch
			// stays untouched.
			if(GetSoundKey() != null && gameObject.activeSelf) {
				SoundManager.instance.Play(GetSoundKey(), _audioSource, true);
				_engineSoundData = SoundManager.instance.GetSoundData(GetSoundKey());
			}
		} else {
			SoundManager.instance.Stop(_audioSource);
			_engineSoundData = null;
		}
	}

	public virtual void StopEngine() { 
		engineOn = false;
		OnStopParticles();
		if(isAnimatorEnabled) {
			if(_canReverse) _animator.SetBool("Reverse", false);
			_animator.SetBool("On", false);
		}
		SoundManager.instance.Stop(_audioSource);
	}

	protected override void OnResetState() {
		base.OnResetState();
		// Only a running engine is stopped, so a reset does not repeat the stop effects.
		if(engineOn) StopEngine();
	}
	
	protected virtual float GetMaxMotorPower() {
		return 5f;
	}

	protected virtual void Update() {
		if(engineOn) {
			Vector3 velocity = _rigidbody.velocity;
			// Local z of the velocity is negative when reversing, and its sign drives both the
			// Reverse flag and the wheel spin direction.
			float forwardVelocity = transform.InverseTransformDirection(velocity).z;

			// reverse
			if(_canReverse) _animator.SetBool("Reverse", forwardVelocity < 0);

			// RPM calc
			rpm = CalculateRPM(velocity);

			// particles emission
			OnEmitParticles();

			// apply RPM to audio
			if(_engineSoundData != null) _audioSource.pitch = CalculateEnginePitch(rpm);

			// wheels rotation
			if(_wheels != null) {
				for(int i = 0; i < _wheels.Count; i++) 
					RotateWheel(i, forwardVelocity);
			}
		}
	}

	protected virtual float CalculateRPM(Vector3 velocity) {
		float minPitch = (_engineSoundData != null) ? _engineSoundData.pitchMin : 1f;
		// Moves 3% of the way per frame toward pitchMin plus speed divided by max motor power. For
		// example, at speed 5 with power 5 and pitchMin 1, the target is 2.
		return Mathf.Lerp(rpm, minPitch + velocity.magnitude / GetMaxMotorPower(), 0.03f);
	}

	protected virtual void OnStopParticles() {
		if(_particles) 
			_particles.Stop();
	}

	protected virtual void OnPlayParticles() {
		if(_particles) 
			_particles.Play();
	}

	protected virtual void OnEmitParticles() {
		// Emission follows rpm, so an rpm of 2 gives a rate of 40.
		if(_particles) 
			Utils.SetEmissionRate(_particles, rpm * 20);
	}

	protected virtual float CalculateEnginePitch(float rpm) {
		return Mathf.Clamp(rpm, _engineSoundData.pitchMin, _engineSoundData.pitchMax);
	}

	protected virtual void RotateWheel(int wheelIndex, float direction) {
		float wheelSize = (wheelIndex >= _wheelSizes.Length) ? REF_WHEEL_SIZE : _wheelSizes[wheelIndex];
		// Spin per frame is 3 times velocity, scaled by the reference size over the wheel size.
		// Forward velocity 2 on a 0.25 wheel gives 2*3*0.5/0.25 = 12 degrees, twice what the 0.5
		// reference wheel turns.
		_wheels[wheelIndex].Rotate(Vector3.right, direction * 3 * REF_WHEEL_SIZE / wheelSize);
	}
	
	// animations
	public override bool OnClick(PointerEventData eventData) {
		if(isAnimatorEnabled) _animator.SetTrigger("Focus");
		return true;
	}

	public bool isAnimatorEnabled {
		// Every Animator write goes through this check, so a missing, disabled or inactive
		// animator is skipped.
		get { return _animator && _animator.enabled && gameObject.activeSelf; }
	}
}
