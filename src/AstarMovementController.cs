/*
 * Moves an object along an A* path. MoveToTarget asks the Seeker for a path, and OnPathComplete
 * starts the base mover toward the path point at index 1. Each OnDestinationReached then advances
 * the shared waypoint index until the path runs out, and the base arrival handling runs after
 * that. When no A* graph is active, or the object already stands on the target, the base direct
 * move is used instead.
 */
using UnityEngine;
using Pathfinding;

[RequireComponent(typeof(Seeker))]
public class AstarMovementController : MovementController {
    protected Seeker _seeker;
    protected Path _path;
    protected int _waypoint;

    public override void Awake() {
        _seeker = GetComponent<Seeker>();
        base.Awake();
    }

    public override float GetMovementSpeed() {
        return 1.0f;
    }

    protected override void OnDestinationReached() {
		// With a 4-point path the mover visits indices 1, 2 and 3. The next arrival raises the
		// index to 4, which is not below the count, so the base arrival runs.
		if(_path == null || ++_waypoint >= _path.vectorPath.Count) {
			base.OnDestinationReached();
		}
		else {
		    // This calls the base move rather than this override, so reaching a waypoint never
		    // requests a new path. Waypoint heights are kept.
		    base.MoveToTarget(_path.vectorPath[_waypoint], ignoreY: false);
		}
	}

    public void OnPathComplete(Path p) {
		if (p.error) {
			Debug.LogError(p.errorLog);
		}
		else {
            // reset the waypoint counter so that we start to move towards the first point in the path
            _path = p;
            _waypoint = 1;
            base.MoveToTarget(_path.vectorPath[_waypoint], ignoreY: false);
		}
	}

    public override void MoveToTarget(Vector3 target, bool ignoreY = true) {
        if(target == _rigidBody.position || AstarPath.active == null) {
            base.MoveToTarget(target, ignoreY);
        }
        else {
            // A flattened target keeps the path at the mover's current height.
            if(ignoreY) target.y = _rigidBody.position.y;
		    _seeker.StartPath(_rigidBody.position, target, OnPathComplete);
        }
    }

    public override void OnStop() {
        base.OnStop();
        // With the path cleared, the next arrival goes straight to the base handler.
        _path = null;
    }
}
