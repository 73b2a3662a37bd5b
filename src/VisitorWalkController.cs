/*
 * Idle wandering for a visitor on foot. StartWalking places it on a waypoint and heads to the next
 * one. Each time the animator turns IsMoving on while the visitor stands still, it either moves to
 * a waypoint or turns 90 degrees, picked at random. Focus stops the wandering and faces the
 * camera, and StopWalking ends it.
 */
using UnityEngine;

public class VisitorWalkController : MovementController, StateMachineCallback
{
    private Waypoint _currentWaypoint;
    private Animator _animator;
    private bool _walking;
    private bool _focused;
    
    public override void Awake()
    {
        base.Awake();
        SetAutoLocation(false);
        _animator = GetComponentInChildren<Animator>();
    }

    public float GetDefaultValueFrequency(string parameterName)
    {
        // For IsMoving this gives 1 while not walking or while focused, and -1 otherwise. Every
        // other parameter gets -1.
        return (parameterName.Equals("IsMoving") ? 
                   ((!_walking || _focused) ? 1f : -1f) :
                   -1f);
    }

    public void OnParemeterValueChanged (string parameterName)
    {
        if (_walking && parameterName.Equals("IsMoving") && _animator.GetBool(parameterName) && !isMoving && !_focused)
        {
            if (Random.value < 0.5f)
            {
                // Half the time it steps on: to the next waypoint if the current one is reached,
                // otherwise back to the current one.
                MoveToWaypoint(IsCurrentWaypointReached() ? _currentWaypoint.Next(Waypoint.Destination.NONE) : _currentWaypoint);
            }
            else
            {
                // Otherwise it turns 90 degrees left or right in place.
                SetRotation(_rigidBody.rotation * Quaternion.Euler(0, 90 * Utils.RandomSign(), 0));
            }
        }
    }

    private bool IsCurrentWaypointReached()
    {
        // A waypoint counts as reached within 0.01 units.
        return _currentWaypoint != null && Vector3.Distance(_rigidBody.position, _currentWaypoint.transform.position) < 0.01f;
    }
	
    public void OnFocus(bool focusGained)
    {
        if (focusGained)
        {
            LookAtCamera();
        }
        _focused = focusGained;
    }
    
    protected override void SetIsMoving(bool moving)
    {
        base.SetIsMoving(moving);
        if ((bool)_animator && _animator.isActiveAndEnabled)
        {
            _animator.SetBool("IsMoving", moving);
        }
    }
    
    public void StartWalking(Waypoint waypoint)
    {
        _walking = true;
        transform.position = waypoint.transform.position;
        Utils.PhysicsSyncTransforms();
        MoveToWaypoint(waypoint.Next(Waypoint.Destination.NONE));
    }

    public void StopWalking()
    {
        _walking = false;
        if (isMoving)
        {
            StopMoving();
        }
    }
    
    private void MoveToWaypoint(Waypoint waypoint, bool forceRotation = false)
    {
        _currentWaypoint = waypoint;
        if(waypoint.inheritRotation || forceRotation)
        {
            base.MoveToTarget(waypoint.GetPosition(), waypoint.transform.rotation, true);
        }
        else
        {
            base.MoveToTarget(waypoint.GetPosition(), true);
        }
    }

    public override float GetMovementSpeed()
    {
        // Speed is the current waypoint's modifier, or 1 before any waypoint is set.
        return _currentWaypoint == null ? 1 : _currentWaypoint.speedModifier;
    }

    public Waypoint currentWaypoint
    {
        get { return _currentWaypoint; }
    }
}
