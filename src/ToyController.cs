/*
 * Drives one round of a pet playing with a toy. StartPlay spawns the toy from the pool (by default
 * thrown from below the camera along a computed arc) and wires its ToyComponent back to this
 * controller. The round moves through THROWN, PLAYING, ATTENTION or DROPPED. Each state change
 * cancels the pending Stop and OnPlayFinished calls and schedules the next one. A thrown toy that
 * is never played with is dropped after a timeout, and a played toy finishes after its play time.
 * While the state is THROWN or PLAYING, a coroutine keeps sending the pet toward the toy.
 */
using UnityEngine;
using System.Collections;
using System;

public abstract class ToyController : Handler {
    public enum State { NONE, THROWN, PLAYING, ATTENTION, DROPPED }

    protected Pet _animal;
    protected GameObject _toyObject;
    private Toy _toy;
    private ToyComponent _toyComponent;
    private State _state;
    protected int _animalsLayer;

    private Coroutine _trackingRoutine;
    private float _playStartTime;
    private float _playEndTime;
    private bool _dispatchEvents;

    /// <summary>
    /// An extra rotation applied every physics step during the flight, so the toy tumbles.
    /// </summary>
    private static readonly Quaternion THROW_ROT = Quaternion.Euler(10, 5,3);
    /// <summary>
    /// Seconds between destination updates sent to the pet while it tracks the toy.
    /// </summary>
    private static readonly float UPDATE_PERIOD = 0.5f;

    protected virtual void Awake() {
        _animal = GetComponent<Pet>();
        _animalsLayer = LayerMask.NameToLayer("Animals");
    }

    void Start() {
        _animal.StopAttentionMode();
        // No game events are dispatched in intro mode; the flag is read once here.
        _dispatchEvents = !GameController.introMode;
    }

    public void StartPlay(Toy toy, Vector3 target) {
        _toy = toy;
        Spawn(target, toyObject => {
            _toyObject = toyObject;
            _toyComponent = toyObject.GetOrAddComponent<ToyComponent>();
            _toyComponent.toyController = this;
            _toyComponent.toy = toy;
            // This assignment replaces any handler already on the component, so only this
            // controller receives its collisions.
            _toyComponent.onCollisionEvent = OnToyCollided;

            _animal.OnToySpawned();

            SetState(State.THROWN);

            // Tracking starts only when the pet can play. Otherwise the toy stays THROWN until the
            // timeout drops it.
            if(_animal.canPlay) {
                OnToySpawned(toyObject);
            }
        });
    }

    protected virtual void OnToySpawned(GameObject go) {
        _trackingRoutine = StartCoroutine(TrackingRoutine());
    }

    IEnumerator TrackingRoutine() {
        Vector3 position = Vector3.zero;
		WaitForSeconds wait = new WaitForSeconds(UPDATE_PERIOD);
        while(isPlaying) {
            Vector3 destination = GetDestinationPoint();
            // No orders during a jump; the position is stored only when not jumping, so a move made
            // during the jump is sent once it ends.
            if(!_animal.movement.isJumping) {
                // Only X and Z are compared, so a toy bouncing up and down does not trigger new
                // orders.
                if(position.x != destination.x || position.z != destination.z) {
                    _animal.movement.RunTo(destination);
                }
                position = destination;
            }
            yield return wait;
        }
        // The field is cleared so that IsTrackingToy reports false once the toy is no longer
        // THROWN or PLAYING.
        _trackingRoutine = null;
    }

    protected virtual void OnToyCollided(ToyComponent toy, Collision collision) {

    }

    public virtual Vector3 GetDestinationPoint() {
        return _toyObject.transform.position;
    }

    protected virtual void Spawn(Vector3 target, Action<GameObject> callback) {
        ObjectPool.GetObjectAsync<GameObject>(toy.GetPrefabName(), toyObject => {
            SoundManager.instance.Play("throw");
            Rigidbody rigidbody = toyObject.GetComponent<Rigidbody>();
            rigidbody.interpolation = RigidbodyInterpolation.Extrapolate;
            StartCoroutine(CalculateThrowTrajectory(rigidbody, target));
            callback(toyObject);
        });
    }

    IEnumerator CalculateThrowTrajectory(Rigidbody rigidbody, Vector3 target) {
        // Gravity is scaled by the rigidbody mass, so a heavier toy gets a higher launch speed and
        // a steeper fall for the same distance.
        float gravity = 9.81f * rigidbody.mass;
        float angle = 20;
        // The toy is kinematic while flying, so the arc comes from MovePosition. Its layer is
        // saved and restored when it touches something.
        rigidbody.isKinematic = true;
        WaitForFixedUpdate wait = new WaitForFixedUpdate();
        rigidbody.transform.position = Camera.main.transform.position + Vector3.down * 2;
        int layer = rigidbody.gameObject.layer;
        rigidbody.gameObject.layer = LayerMask.NameToLayer("IgnoreCollisions");
        yield return wait;

        float targetDistance = Vector3.Distance(rigidbody.position, target);
        // This is the range formula d = v² sin(2θ) / g solved for v². For a 10-unit throw with
        // mass 1, sin 40° ≈ 0.643 gives 10 / (0.643 / 9.81) ≈ 152.6, so the speed is about 12.35,
        // Vx ≈ 11.6 and Vy ≈ 4.2.
        float projectileVelocity = targetDistance / (Mathf.Sin(2 * angle * Mathf.Deg2Rad) / gravity);

        // extract the X  Y componenent of the velocity
        float Vx = Mathf.Sqrt(projectileVelocity) * Mathf.Cos(angle * Mathf.Deg2Rad);
        float Vy = Mathf.Sqrt(projectileVelocity) * Mathf.Sin(angle * Mathf.Deg2Rad);

        // calculate flight duration
        float flightDuration = targetDistance / Vx;
        // The toy turns to face the target, and a physics step passes before the frame below is
        // captured.
        rigidbody.MoveRotation(Quaternion.LookRotation(target - rigidbody.position));
        yield return wait;
        // The frame is captured once, so the later tumbling from THROW_ROT does not bend the
        // flight path.
        Matrix4x4 matrix = rigidbody.transform.localToWorldMatrix;
        float elapsedTime = 0f;
        Collider[] colliders = new Collider[2];
        // XOR with -1 flips every bit, so the mask covers every layer except Ignore Raycast.
        LayerMask overlapMask = (1 << LayerMask.NameToLayer("Ignore Raycast")) ^ -1;
        while(rigidbody.isKinematic) {
            int overlaps = Physics.OverlapSphereNonAlloc(rigidbody.position, 1, colliders, overlapMask);
            // More than one overlap counts as contact with something beyond the toy itself. The
            // toy then becomes a normal physics body, which also ends the loop condition.
            if(overlaps > 1) {
                rigidbody.isKinematic = false;
                rigidbody.gameObject.layer = layer;
                yield break;
            }
			// Each step moves forward by Vx·dt and up by (Vy − g·t)·dt in the captured frame,
			// which traces a parabola.
			Vector3 translation = matrix.MultiplyVector (new Vector3 (0, (Vy - gravity * elapsedTime) * Time.fixedDeltaTime, Vx * Time.fixedDeltaTime));
            rigidbody.MovePosition (rigidbody.position + translation);
			rigidbody.MoveRotation (rigidbody.rotation * THROW_ROT);
			elapsedTime += Time.fixedDeltaTime;
			yield return wait;
		}
    }

    /// <summary>
    /// OnStateChanged runs before _state is updated. Overrides get the new state as the parameter
    /// and still see the previous one in _state. Setting the same state again only repeats the
    /// assignment.
    /// </summary>
    protected void SetState(State state) {
        if(_state != state) {
            OnStateChanged(state);
        }
        _state = state;
    }

    protected virtual void OnStateChanged(State state) {
        // Every transition drops pending timers, so a stale timeout cannot end a later state.
        CancelInvoke(Stop);
        CancelInvoke(OnPlayFinished);
        switch(state) {
            case State.THROWN: Invoke(Stop, GetThrownTimeout()); break;
            case State.PLAYING:
                _playStartTime = Time.time;
                if(_dispatchEvents) Events.Trigger(GameEvent.Type.PET_PLAY, _toy);
                Invoke(OnPlayFinished, GetPlayTime());
                break;
            case State.ATTENTION:
                // _state still holds the previous state here. The play event is sent only if it
                // was not already sent on entering PLAYING.
                if(_state != State.PLAYING && _dispatchEvents) {
                    Events.Trigger(GameEvent.Type.PET_PLAY, _toy);
                }
                _playEndTime = Time.time;
                _animal.StartAttentionMode(GetAttentionAmount());
                break;
        }
    }

    /// <summary>
    /// The toy component is notified first. The switch to ATTENTION then records the end time and
    /// starts the pet's attention mode.
    /// </summary>
    public void OnPlayFinished() {
        _toyComponent.OnPlayFinished();
        SetState(State.ATTENTION);
    }

    /// <summary>
    /// Only a PLAYING toy ends through OnPlayFinished. A THROWN toy, or one in any other state,
    /// becomes DROPPED.
    /// </summary>
    public virtual void Stop() {
        if(_state == State.PLAYING) {
            OnPlayFinished();
        }
        else {
            SetState(State.DROPPED);
        }
    }

    public virtual bool IsTrackingToy() {
        return _trackingRoutine != null;
    }

    /// <summary>
    /// Returns the toy object to the pool and removes this controller component.
    /// </summary>
    public virtual void Destroy() {
        ObjectPool.Dispose(_toyObject);
        Destroy(this);
    }

    public virtual float GetAttentionAmount() {
        return Params.GetGeneralGameParam<float>("ANIMAL_TOY_ATTENTION");
    }

    public virtual float GetThrownTimeout() {
        return Params.GetGeneralGameParam<float>("ANIMAL_TOY_TIMEOUT");
    }

    private float GetPlayTime() {
        return _toy.GetPlayTime();
    }

    public float timePlayed {
        get {
            // Before any PLAYING state the start time is 0, so 1 is returned. Playing from 10 s to
            // 25 s gives 15.
            return (_playStartTime > 0) ? (_playEndTime - _playStartTime) : 1;
        }
    }

    public int pointsScored {
        get {
            int points = (int)_toy.GetPoints();
            float playTime = GetPlayTime();
            // With 100 points, a 30-second play time and 15 seconds played, the result is 50.
            // Results are clamped between 1 and the full points, and a zero play time yields the
            // full points.
            int calculatedPointsGained = (int)Mathf.Clamp((timePlayed / playTime) * points, 1, points);
            return (playTime != 0) ? calculatedPointsGained : points;
        }
    }

    public State state { get { return _state; } }
    public Toy toy { get { return _toy; } }
    /// <summary>
    /// Tracking continues only in these two states.
    /// </summary>
    public bool isPlaying { get { return _state == State.THROWN || _state == State.PLAYING; } }
}
