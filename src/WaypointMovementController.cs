/*
 * Drives a vehicle along a chain of Waypoint objects and decides at each arrival whether to go on,
 * wait or end the route. Waypoints hand out tickets through callbacks, which are kept per waypoint
 * in _tickets. Their trigger callbacks wake a waiting vehicle so it re-runs OnDestinationReached.
 * While moving, a coroutine sphere-casts ahead; a blocking vehicle is recorded in
 * _collidedObjects, this one stops, and a delayed recovery check resumes toward the stored target
 * once clear. FindCycle follows those records to detect vehicles blocking each other in a loop,
 * and FindWaypoint predicts where a vehicle would be after a travel time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WaypointMovementController : MovementController
{
    private Waypoint _currentWaypoint;
    private Waypoint _previousWaypoint;
    private Waypoint.Destination _destination;
    private Vector3 _targetWaypointPosition;

    private LayerMask _vehicleMask;

    private Coroutine _collisionCheck;
    /// <summary>
    /// Last ticket each waypoint gave this vehicle; a waypoint with no entry counts as ticket 0.
    /// </summary>
    private Dictionary<Waypoint, int> _tickets = new Dictionary<Waypoint, int>();
    private bool _waitingForTrigger;
    /// <summary>
    /// MaxValue while moving, so timeSinceLastStop stays negative until OnStop records a real stop.
    /// </summary>
    private System.DateTime _lastStopTime = System.DateTime.MaxValue;
    private List<WaypointMovementController> _collidedObjects = new List<WaypointMovementController>();


    public override void Awake()
    {
        base.Awake();
        _vehicleMask = (LayerMask)LayerMask.GetMask("Vehicle", "MapVehicle");
    }

    /// <summary>
    /// Teleports onto the waypoint and syncs physics so rigidbody and transform agree at once. It
    /// then releases the previous waypoint and runs the arrival logic, which sees a distance of
    /// zero.
    /// </summary>
    public void FollowPath(Waypoint waypoint, Waypoint.Destination destination = Waypoint.Destination.END) {
        _rigidBody.MovePosition(waypoint.transform.position);
        transform.position = waypoint.transform.position;

        if (waypoint.inheritRotation) {
            _rigidBody.MoveRotation(waypoint.transform.rotation);
            transform.localRotation = waypoint.transform.rotation;
        }
        Utils.PhysicsSyncTransforms();

        if (_currentWaypoint != null)
        {
            OnWaypointLeft(_currentWaypoint);
        }

        _currentWaypoint = waypoint;
        _destination = destination;

        OnDestinationReached();
    }

    protected sealed override void OnDestinationReached() {
        // Arrival counts only within 0.5 units; a farther, unlocked waypoint is approached again,
        // as when resuming after a stop.
        if (!_currentWaypoint.isLocked & Vector3.Distance(_currentWaypoint.transform.position, _rigidBody.position) > 0.5f) {
            ContinueToWaypoint(_currentWaypoint);
            return;
        }
        OnWaypointReached(_currentWaypoint);

        _previousWaypoint = _currentWaypoint;
        int ticket = GetTicket(_currentWaypoint);
        // A waypoint locked for this vehicle's ticket makes it wait here, unless
        // DoNotApproachIfLocked is set, in which case it looks ahead to the next one.
        if (_currentWaypoint.IsLocked(ticket) && (_currentWaypoint.generalFlags & Waypoint.Flag.DoNotApproachIfLocked) == 0) {
            _waitingForTrigger = true;
        }
        else {
            Waypoint nextWaypoint = _currentWaypoint.Next(_destination);
            if (nextWaypoint == null) {
                base.OnDestinationReached();
                OnRouteDestinationReached();
            }
            else {
                int newTicket = GetTicket(nextWaypoint);
                if (nextWaypoint.CanApproach(newTicket)) {
                    ContinueToWaypoint(nextWaypoint);
                    // The current waypoint advances only once the move has started, and the one
                    // just reached is released afterwards.
                    _currentWaypoint = nextWaypoint;
                    OnWaypointLeft(_previousWaypoint);
                }
                else {
                    // The next waypoint is blocked, so the vehicle subscribes to its trigger and
                    // holds the current one by raising its trigger, keeping the returned ticket.
                    nextWaypoint.triggerCallback += OnWaypointTrigger;
                    _tickets[_currentWaypoint] = _currentWaypoint.OnTrigger(true);
                    _waitingForTrigger = true;
                }
            }
        }
    }

    int GetTicket(Waypoint waypoint) {
        int ticket = 0;
        _tickets.TryGetValue(waypoint, out ticket);
        return ticket;
    }

    private void OnWaypointLeft(Waypoint waypoint) {
        waypoint.OnLeft((Waypoint w, int ticket) => {
            _tickets[w] = ticket;
        });

        waypoint.triggerCallback -= OnWaypointTrigger;
    }

    void OnWaypointTrigger(Waypoint waypoint, bool isOn) {
        // Only a vehicle parked at its current waypoint, where current equals previous, reacts to
        // an off trigger.
        if (!isOn && _currentWaypoint == _previousWaypoint) {
            if (waypoint != _currentWaypoint) {
                waypoint.triggerCallback -= OnWaypointTrigger;
                _tickets[_currentWaypoint] = 0;
                // Releasing the last ticket fires this waypoint's own off trigger, which already
                // re-evaluates through the branch below.
                _currentWaypoint.OnTrigger(false);
                // This check stops a second evaluation when the nested trigger call has already
                // re-evaluated and cleared the flag.
                if (_waitingForTrigger) {
                    OnDestinationReached();
                }
            }
            else {
                OnDestinationReached();
            }
            _waitingForTrigger = false;
        }

        if (waypoint == _currentWaypoint) {
            if (isOn) {
                MoveToWaypoint(_currentWaypoint, true);
            }
        }
    }

    protected virtual void OnWaypointReached(Waypoint waypoint) { }
    protected virtual void OnRouteDestinationReached() { }

    public override bool HasTargetRotation() {
        return Quaternion.Angle(_targetRotation, _rigidBody.rotation) <= 45f;
    }

    private void ContinueToWaypoint(Waypoint waypoint) {
        // get trigger
        waypoint.triggerCallback += OnWaypointTrigger;

        // The waypoint reports a ticket through the callback, and it is kept for the next lock
        // check.
        waypoint.OnApproaching((Waypoint w, int ticket) => {
            _tickets[w] = ticket;
        });

        // Each interpolator option sets its curve for the coming move; any other value clears it.
        switch (waypoint.interpolator) {
            case Waypoint.Interpolator.Accelerate:
                SetInterpolator(new AccelerateInterpolator(1f));
                break;
            case Waypoint.Interpolator.Decelerate:
                SetInterpolator(new DecelerateInterpolator());
                break;
            case Waypoint.Interpolator.AccelerateDecelerate:
                SetInterpolator(new SigmoidalInterpolator());
                break;
            default:
                SetInterpolator(null);
                break;
        }

        MoveToWaypoint(waypoint);
    }

    private void MoveToWaypoint(Waypoint waypoint, bool forceRotation = false) {
        MoveToWaypointPosition(waypoint, waypoint.GetPosition(), forceRotation);
    }

    private void MoveToWaypointPosition(Waypoint waypoint, Vector3 waypointPosition, bool forceRotation = false) {
        // Kept so recovery after a collision resumes toward this exact point rather than a fresh
        // GetPosition result.
        _targetWaypointPosition = waypointPosition;

        if (waypoint.inheritRotation || forceRotation) {
            base.MoveToTarget(waypointPosition, waypoint.transform.rotation);
        }
        else {
            base.MoveToTarget(waypointPosition);
        }

        // if we are moving check for obstacles and pedestrians
        if (isMoving) { // The recursive call can make stop already
            _lastStopTime = System.DateTime.MaxValue;
            // The previous check is stopped first, so only one coroutine runs per move.
            if (_collisionCheck != null) {
                StopCoroutine(_collisionCheck);
            }
            if (ShouldCheckCollisions(waypoint)) {
                _collisionCheck = StartCoroutine(UpdateCollisionCheck(waypoint));
            }
        }
    }

    public override void OnStop()
    {
        base.OnStop();
        
        _lastStopTime = Utils.CurrentTime();
    }

    protected override void HandleTrigerCollision(Collider other)
    {
        // Do nothing
    }

    protected virtual void OnCollisionEnter(Collision collision)
    {
        // Only vehicle-layer hits while moving count; hits out of camera are ignored so off-screen
        // traffic keeps flowing.
        if (!Utils.MatchesLayerMask(collision.gameObject, _vehicleMask) || !isMoving)
        {
            return;
        }
        if (!Utils.IsOutOfCamera(_rigidBody.position))
        {
            Invoke(CheckIfCanRecoverFromCollision, 5f);
            StopMoving();
        }
    }

    protected virtual bool ShouldCheckCollisions(Waypoint waypoint)
    {
        return waypoint.shouldCheckCollisions;
    }
    private IEnumerator UpdateCollisionCheck(Waypoint waypoint)
    {
        // Checks five times a second while moving; a Player hit waits 2 seconds before the
        // recovery check, anything else 1 second.
        WaitForSeconds wait = new WaitForSeconds(0.2f);
        while (isMoving) {
            RaycastHit raycastHit;
            if (CheckForObjectAhead(waypoint, out raycastHit)) {
                StopMoving();
                Invoke(CheckIfCanRecoverFromCollision, raycastHit.collider.CompareTag("Player") ? 2f : 1f);
            }
            yield return wait;
        }
    }

    private bool CheckForObjectAhead(Waypoint waypoint, out RaycastHit raycastHit)
    {
        Vector3 direction = (waypoint.transform.position - _rigidBody.position).normalized;
        // Casts a 0.3 radius sphere up to 3 units toward the waypoint's transform, against vehicle
        // layers only.
        if (Physics.SphereCast(_rigidBody.position, .3f, direction, out raycastHit, 3f, _vehicleMask)) {
            bool check = !Utils.IsOutOfCamera(_rigidBody.position) && (ShouldCheckCollisions(waypoint) || raycastHit.collider.CompareTag("Player"));
            if (check) {
                var controller = raycastHit.collider.GetComponentInParent<WaypointMovementController>();
                if (controller != null) {
                    bool inCollision = controller.IsInCollisionWith(this);
                    // If the other vehicle already stopped for this one, or is waiting for a
                    // trigger, the way counts as clear, so two vehicles do not record each other.
                    if (inCollision || controller._waitingForTrigger) {
                        return false;
                    }

                    if (!IsInCollisionWith(controller))
                    {
                        _collidedObjects.Add(controller);
                    }
                }
            }
            return check;
        }
        return false;
    }

    public bool IsInCollisionWith(WaypointMovementController other) {
        return _collidedObjects.Contains(other);
    }

    public bool isWaitingForClearRoad() {
        return _collidedObjects.Count > 0 && !isMoving;
    }

    /// <summary>
    /// True when following collided vehicles leads back here: if A stopped for B, B for C and C for
    /// A, then A.FindCycle() is true.
    /// </summary>
    public bool FindCycle() {
        return FindCycle(this);
    }

    /// <summary>
    /// Depth-first search for a path of collided vehicles back to start; a visited set keeps it
    /// from looping on cycles that do not pass through start.
    /// </summary>
    private bool FindCycle(WaypointMovementController start) {
        return FindCycle(start, new HashSet<WaypointMovementController>());
    }

    private bool FindCycle(WaypointMovementController start, HashSet<WaypointMovementController> visited) {
        if (!visited.Add(this)) {
            return false;
        }

        if (_collidedObjects.Contains(start)) {
            return true;
        }

        foreach (var other in _collidedObjects) {
            if (other.FindCycle(start, visited)) {
                return true;
            }
        }

        return false;
    }

    private void CheckIfCanRecoverFromCollision()
    {
        if (_currentWaypoint == null)
            return;
        RaycastHit raycastHit;
        if (CheckForObjectAhead(_currentWaypoint, out raycastHit))
        {
            Invoke(CheckIfCanRecoverFromCollision, raycastHit.collider.CompareTag("Player") ? 2f : 1f);
        }
        else
        {
            // The way is clear, so the blockers are forgotten and the move resumes toward the
            // stored target.
            _collidedObjects.Clear();
            MoveToWaypointPosition(_currentWaypoint, _targetWaypointPosition);
        }
    }

    /// <summary>
    /// Cancels pending recovery and releases the current waypoint and all tickets, so a disabled
    /// vehicle holds no locks.
    /// </summary>
    private void OnDisable() {
        CancelInvoke(CheckIfCanRecoverFromCollision);
        
        _collidedObjects.Clear();

        if (_currentWaypoint != null)
        {
            OnWaypointLeft(_currentWaypoint);
        }
        _tickets.Clear();
        _waitingForTrigger = false;
    }
    
    /// <summary>
    /// Walks on from from, subtracting segment lengths from speed times travelTime until that
    /// distance is used up, so the last step may overshoot. With speed 1 and travelTime 10,
    /// segments of 4, 4 and 4 end on the third waypoint.
    /// </summary>
    public Waypoint FindWaypoint(Waypoint from, Waypoint.Destination start, Waypoint.Destination destination, double travelTime, Road turnBack, bool canPassCamera = true) {
        float speedModifier = currentWaypoint == null ? 1.0f : currentWaypoint.speedModifier;
        // The shown GetMovementSpeed returns that same modifier, so speed works out to 1 unless a
        // subclass overrides it.
        float speed = GetMovementSpeed() / speedModifier;
        float distance = speed * (float)travelTime;
        Waypoint waypoint = from;
        bool onCamera = Utils.IsPointVisible(waypoint.transform.position);
        while (distance > 0.0f)
        {
            Waypoint nextWaypoint = waypoint.Next(destination);
            // At a dead end the walk turns back once through turnBack.outgoing, heading to start.
            // It returns null with no turnBack, or at a dead end while already heading to start.
            if (nextWaypoint == null) {
                // No more waypoints
                if (destination == start) {
                    // We started at a dead end. No need to reverse direction
                    return null;
                }
                if (turnBack != null) {
                    destination = start;
                    nextWaypoint = turnBack.outgoing;
                }
                if (nextWaypoint == null) {
                    return null;
                }
            }
            // onCamera is taken once from the starting waypoint, so the walk stops before the
            // first visible waypoint only when the start is not visible.
            if (!canPassCamera) {
                bool nextOnCamera = Utils.IsPointVisible(nextWaypoint.transform.position);
                if (!onCamera && nextOnCamera) {
                    return waypoint;
                }
            }
            distance -= Vector3.Distance(waypoint.transform.position, nextWaypoint.transform.position);
            waypoint = nextWaypoint;
        }
        return waypoint;
    }

    public override float GetMovementSpeed() {
        return _currentWaypoint == null ? 1.0f : _currentWaypoint.speedModifier;
    }

    public System.TimeSpan timeSinceLastStop => Utils.CurrentTime() - _lastStopTime;
    public Waypoint currentWaypoint => _currentWaypoint;

}
