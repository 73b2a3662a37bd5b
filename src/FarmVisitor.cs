/*
 * Drives a visitor vehicle to and from a parking slot for a FarmEvent. Arrive either starts the
 * drive or, when the event has already started, places the vehicle at once. OnJourneyEnd tells
 * both trips apart through _isArriving: arriving places the vehicle at the slot, shows the visitor
 * and calls the subclass's ActivateEvent; leaving raises VISITOR_AT_HOME and clears the event,
 * making isAtHome true. ShowTip keeps at most one tip bubble per visitor.
 */
using UnityEngine;

/// <summary>
/// A character that drives by the farm.
/// </summary>
public abstract class FarmVisitor : MapVehicle {
	private static int ANIMATION_DELAY = 20;	// Maximum delay in seconds for animation start
	protected FarmEvent _farmEvent;
	[SerializeField]
	private GameObject _visitorModel;
	protected Vector3 _visitorPosition;
	protected VisitorWalkController _characterMovement;
	protected FarmVisitorTruckController _movementController;
	private ParkingSlot _parkingSlot;
	/// <summary>
	/// Set by Arrive and cleared by Leave and ResetPosition; decides what OnJourneyEnd does.
	/// </summary>
	private bool _isArriving;

	[EnumFlagAttribute("Location")]
	public Waypoint.Destination residenceMask;

	[SerializeField]
	protected Animator _farmVisitorAnimator;

	private Transform _spawnPoint;
	private VisitorTipBubble _tipBubble;

	/// <summary>
	/// Called when the vehicle has parked or arrives on an already started event.
	/// </summary>
	protected abstract void ActivateEvent(FarmEvent ev);

    public Person person { get; set; }

	protected override void Awake() {
		base.Awake();

		if (_visitorModel == null) {
			_visitorModel = transform.Find("VisitorModel").gameObject;
		}

		if (_farmVisitorAnimator == null) {
            _farmVisitorAnimator = _visitorModel.GetComponent<Animator>();
        }
		
		_characterMovement = _visitorModel.GetComponentInChildren<VisitorWalkController>();
		// Saved so StopWalk can put the walking model back at its rest pose.
		_visitorPosition = _visitorModel.transform.localPosition;
		_visitorModel.SetActive(false);

		// Keeps an existing truck controller or adds one.
		_movementController = Utils.GetOrAddComponent<FarmVisitorTruckController>(gameObject);
        _spawnPoint = transform.Find("SpawnPoint");
    }

	// Avisar al vehiculo que tiene que detenerse en el parking
	public virtual void Arrive(FarmEvent farmEvent, ParkingSlot parkingSlot) {
		_farmEvent = farmEvent;
		_parkingSlot = parkingSlot;
		_isArriving = true;

		// An event that has already started skips the drive and goes straight to the parked state.
		if (!_farmEvent.started) {
			_visitorModel.SetActive(false);
			StartEngine();
			_movementController.Arrive(parkingSlot, farmEvent.wasRushed);
		} else {
			OnJourneyEnd();
		}
		// Runs after either branch, so the walking model always starts from its rest pose.
		StopWalk();
	}

	public void StartWalk(Waypoint waypoint) {
        // Ignored while the visitor is already walking.
        if (_characterMovement != null && !_characterMovement.isMoving) {
            _visitorModel.SetActive(true);
            _characterMovement.StartWalking(waypoint);
        }
	}

	private void StopWalk() {
		if (_characterMovement != null) {
			_characterMovement.StopWalking();
			_visitorModel.transform.localPosition = _visitorPosition;
            _visitorModel.transform.localRotation = Quaternion.identity;
        }
	}

	public void Leave() {
		_isArriving = false;
		_visitorModel.SetActive(false);
		StartEngine();
		// Needs the slot saved by Arrive.
		_movementController.Leave(_parkingSlot);
	}

	public void ResetPosition() {
        _isArriving = false;
        _movementController.StopMoving();
        StopEngine();

        // Obtiene el waypoint final segun el camino de la categoria del visitante
        Road road = GameController.map.GetRoad(person.categoryName);
        Waypoint dest = road.incoming.end;

        // Ubica el personaje en el waypoint destino
        ResetToWaypoint(dest);
        _visitorModel.SetActive(false);

        // Elimina cualquier globo visible
        if (_spawnPoint != null && _spawnPoint.childCount > 0) {
            ObjectPool.Dispose(_spawnPoint.GetChild(0).gameObject);
        }
    }

    public void OnJourneyEnd() {
        StopEngine();

        // Determina si fue un viaje de LLEGADA o de SALIDA, y ubica el vehiculo en el lugar correcto
        if (_isArriving) {
            // Ponerlo en el parking
            Waypoint dest = _parkingSlot.incoming.end;

            ResetToWaypoint(dest);
            _visitorModel.SetActive(true);

            // Activarlo
            ActivateEvent(_farmEvent);
        } else {
            // Sacarlo al exterior
            Events.Trigger(GameEvent.Type.VISITOR_AT_HOME, _farmEvent);
            // Clearing the event is what makes isAtHome true.
            _farmEvent = null;
        }
    }

    private void ResetToWaypoint(Waypoint target) {
        // Moves both the rigidbody and the transform, then syncs physics so colliders match the
        // new pose at once.
        _rigidbody.MovePosition(target.transform.position);
        transform.position = target.transform.position;

        Quaternion rot = Quaternion.identity;
        if (target.inheritRotation) {
            rot = target.transform.rotation;
        }

        _rigidbody.MoveRotation(rot);
        transform.rotation = rot;

        Utils.PhysicsSyncTransforms();
    }

    public void ShowTip(string text, GameEvent.Type cancellationEvent) {
		// Si habia un tip abierto que no es de esta vista, lo cierro
        if (_tipBubble != null) {
			// A bubble for the same cancellation event is reused with new text; any other is
			// dismissed and replaced.
			if (_tipBubble.dismissEvent != cancellationEvent) {
				_tipBubble.Dismiss();
			} else {
				_tipBubble.SetText(text).SetDismissEvent(cancellationEvent);
				return;
			}
		}

		UIController.instance.CreatePanel<VisitorTipBubble>(Prefabs.UI_VISITOR_TIP_BUBBLE, delegate (VisitorTipBubble bubble) {
			_tipBubble = bubble;
			// Clears the reference once the bubble is dismissed, so the next ShowTip creates a new
			// one.
			_tipBubble.AddDismissListener(delegate (Panel p) {
				_tipBubble = null;
			});

			_tipBubble.SetText(text).SetDismissEvent(cancellationEvent).Show(this);
		});
	}

	protected override void OnResetState() {
		base.OnResetState();
		ResetPosition();
	}

	public override Bounds GetBounds() {
		return GetComponent<Collider>().bounds;
	}

	protected override string GetSoundKey() {
		return "carEngine";
	}

	protected override bool ShouldPlayClickSound() {
		// The click sound plays only while the engine is off.
		return !engineOn;
	}

	public FarmEvent farmEvent {
		get { return _farmEvent; }
	}

	public string categoryName {
		// Reads from the current event, so it needs one assigned.
		get { return _farmEvent.categoryName; }
	}

	public bool isAtHome {
		get { return _farmEvent == null; }
	}

	public bool isArriving {
		get { return _isArriving; }
	}

	public GameObject visitorModel {
		get { return _visitorModel; }
	}

	public GameObject vehicleModel {
		get { return _animator.gameObject; }
	}

	public Transform spawnPoint {
		get { return _spawnPoint; }
	}

}
