/*
 * Moves an animal around the map for the Animal component on the same object, turning its wander,
 * panic and run-away requests into moves on a Rigidbody. A target at a different height becomes a
 * jump, started once the body stops moving, with a 45° arc run in FixedUpdate steps. It tracks
 * other animals touching its trigger, so that picking a new spot steers away from the group.
 * Animals that are ProducingAnimal use their own collider for obstacle tests. CheckForCollision
 * stores the ray length that CanTakeDirection then reuses, so the two must run in that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimalMovementController : MovementController
{
    /// <summary>
    /// Running multiplies speed by this value. The running property treats any multiplier above 1
    /// as running.
    /// </summary>
    private const int RUNNING_SPEED_MULTIPLIER = 5;

    private bool _inPanic;

    protected Animal _animal;
    protected int _animalsLayer;
    /// <summary>
    /// Animals whose trigger is touching this one. Entries are added on trigger enter, removed on
    /// exit, cleared on reset, and destroyed ones are dropped before each pick.
    /// </summary>
    protected List<Animal> _animalsInTouch = new List<Animal>();
    /// <summary>
    /// The jump that is waiting to start or in flight. isJumping is true while this is set.
    /// </summary>
    private Action _jumpAction;

    public bool running
    {
        get
        {
            return _speedMultiplier > 1.0f;
        }
    }

    public bool isJumping
    {
        get
        {
            return _jumpAction != null;
        }
    }
    public bool inPanic
    {
        get
        {
            return _inPanic;
        }
    }
    
    public override void Awake ()
    {
        _animal = GetComponent<Animal>();
        _animalsLayer = LayerMask.NameToLayer("Animals");

        base.Awake();
    }

    /// <summary>
    /// Does nothing on a destroyed or inactive object. Any waiting jump is cancelled first, so a
    /// new target always replaces it.
    /// </summary>
    public override void MoveToTarget(Vector3 target, Quaternion targetRotation, bool ignoreY = true)
    {
        if (Utils.IsDestroyed(gameObject) || !gameObject.activeSelf)
        {
            return;
        }

        if (_jumpAction != null)
        {
            CancelInvoke(_jumpAction);
            _jumpAction = null;
        }

        // Only moves that keep the y axis are checked for a height change, using the animal's 0.3
        // unit rule.
        if (!ignoreY && NeedsJump(target))
        {
            Jump(target);
        }
        else
        {
            base.MoveToTarget(target, targetRotation, ignoreY);
        }
    }

    protected virtual bool NeedsJump(Vector3 target)
    {
        return _animal.NeedsJump(target);
    }

    /// <summary>
    /// Also passes the moving state to the animal so its animator follows.
    /// </summary>
    protected override void SetIsMoving(bool moving)
    {
        base.SetIsMoving(moving);
        _animal.OnMoving(moving);
    }

    public override bool HasTargetRotation()
    {
        // While running, the rotation target always counts as set.
        if (running)
        {
            return true;
        }

        return base.HasTargetRotation();
    }

    public override bool HasTargetPosition()
    {
        if (running)
        {
            // While running, arrival means being within 0.05 units of the target position.
            return Vector3.Distance(_rigidBody.position, _targetPosition) < 0.05f;
        }

        return base.HasTargetPosition();
    }

    /// <summary>
    /// OnPanic(true) is raised only when panic starts. The zero delay makes the next move begin at
    /// once, and GetInterval keeps later moves at zero delay while panicking.
    /// </summary>
    public void Panic()
    {
        if (!_inPanic)
        {
            OnPanic(true);
        }
        _inPanic = true;
        StartMoving(0.0f);
    }

    /// <summary>
    /// OnPanic(false) is raised only when leaving panic. Walking is stopped and then restarted if
    /// the animal can move.
    /// </summary>
    public void CalmDown()
    {
        if(_inPanic)
        {
            OnPanic(false);
        }

        _inPanic = false;
        StopMoving();

        if (CanMove ())
        {
            StartMoving();
        }
    }

    protected virtual void OnPanic(bool panic)
    {
    }

    public void RunTo(Vector3 position)
    {
        MoveToTarget(position, true);
        SetRunning(true);
    }

    public virtual void SetRunning(bool running)
    {
        // Sets 5 when running and 1 when walking. The animator's IsRunning is only updated while
        // the animator is enabled.
        _speedMultiplier = running ? RUNNING_SPEED_MULTIPLIER : 1.0f;
        if (_animal.isAnimatorEnabled)
        {
            _animal.animator.SetBool("IsRunning", running);
        }

    }

    /// <summary>
    /// On arrival, running falls back to walking unless the animal is panicking, which keeps it
    /// running between panic targets.
    /// </summary>
    public override void OnStop()
    {
        if (running && !_inPanic)
        {
            SetRunning(false);
        }

        SetIsMoving(false);
    }

    /// <summary>
    /// Using the body's own height for the target removes pitch, so the animal only turns around y.
    /// </summary>
    public void LookAt(Vector3 point)
    {
        Vector3 destination = point;
        // Avoid weird rotations
        destination.y = _rigidBody.position.y;

        StopMoving();
        SetRotation(Quaternion.LookRotation(destination - _rigidBody.position));
    }

    public void LookAtCamera()
    {
        StopMoving();
        SetRotation(Quaternion.identity);
    }

    public virtual void StopLookingAt()
    {
        // Restart the movement if the object was already moving
        if (_autoContinue && CanMove())
        {
            StartMoving(0.0f);
        }
    }

    /// <summary>
    /// If something blocks the first 0.2 units above the body in the flee direction, a map position
    /// is picked instead and the animal runs 20 units toward it. It calms down 3 seconds later.
    /// </summary>
    public virtual void RunAway(Vector3 direction)
    {
        _inPanic = true;

        bool collision = CheckForCollision(_rigidBody.position + Vector3.up * 0.2f, direction.normalized);
        if (collision)
        {
            Vector3 safePlace;
            safePlace = PickPositionFromMap(_rigidBody.position);
            direction = (safePlace - _rigidBody.position).normalized * 20.0f;
        }

        SetRunning(true);
        MoveToTarget(_rigidBody.position + direction, true);

        Invoke(CalmDown, 3.0f);
    }

    public void Jump(Vector3 target)
    {
        Jump(target, OnDestinationReached);
    }
    /// <summary>
    /// Turns to the target only when the target differs in x or z.
    /// </summary>
    public void Jump(Vector3 target, Action onJumped)
    {
        // Cancel idle animation
		_animal.ExitIdleAnimation ();

        // Look at target
        if (target.x != transform.position.x || target.z != transform.position.z)
        {
            LookAt(target);
        }

        // Play jump animation
        _jumpAction = RunWhen(() =>
        {
            _animal.animator.SetTrigger("Jump");

            Invoke(()=>
            {
                // Make the bunny fly leaving it on the right position
                StartCoroutine(JumpTrajectory(target, onJumped));
            }, 0.2f);

        }, () =>
        {
            return !isMoving;
        });
    }

    /// <summary>
    /// Uses projectile motion at 45°. Because sin 90° is 1, projectileVelocity is distance times
    /// gravity. For a distance of 2, that is 19.62, whose square root is 4.43, so Vx = Vy ≈ 3.13
    /// and the flight takes about 0.64 seconds.
    /// </summary>
    private IEnumerator JumpTrajectory(Vector3 target, Action onJumped)
    {
        float angle = 45;
        float gravity = 9.81f;

        WaitForFixedUpdate wait = new WaitForFixedUpdate();
        float targetDistance = Vector3.Distance(_rigidBody.position, target);
        float projectileVelocity = targetDistance / (Mathf.Sin(2 * angle * Mathf.Deg2Rad) / gravity);

        // Extract the X  Y componenent of the velocity
        float Vx = Mathf.Sqrt(projectileVelocity) * Mathf.Cos(angle * Mathf.Deg2Rad);
        float Vy = Mathf.Sqrt(projectileVelocity) * Mathf.Sin(angle * Mathf.Deg2Rad);

        // Calculate flight time.
        float flightDuration = targetDistance / Vx;

        // Turns toward the target for a moment to capture a matrix whose local z points at it,
        // then puts the rotation back.
        Quaternion resetRotation = transform.rotation;
        transform.LookAt(target);
        Matrix4x4 identityMatrix = transform.localToWorldMatrix;
        transform.rotation = resetRotation;

        float elapsedTime = 0;
        float scale = transform.localScale.y;
        while (elapsedTime < flightDuration)
        {
            // The local z step is Vx·dt, and the y step uses the current vertical speed Vy − g·t.
            // Dividing by the y scale cancels the scale inside the matrix, assuming the scale is
            // uniform.
            Vector3 vector = new Vector3(0, (Vy - (gravity * elapsedTime)) * Time.fixedDeltaTime / scale, Vx * Time.fixedDeltaTime / scale);
            
            _rigidBody.MovePosition(_rigidBody.position + identityMatrix.MultiplyVector(vector));
            elapsedTime += Time.fixedDeltaTime;

            yield return wait;
        }

        // The callback runs before _jumpAction is cleared, so during onJumped isJumping still
        // reports true.
        if(onJumped != null)
        {
            onJumped();
        }

        _jumpAction = null;
    }

    public bool IsLookingAt()
    {
        return (_animal.focused);
    }

    public override float GetMovementSpeed()
    {
        return _animal.GetMovementSpeed();
    }

    protected override int GetMovementRange()
    {
        return _animal.GetMovementRange();
    }

    /// <summary>
    /// The wait before the next wander is zero while panicking. Otherwise the animal supplies it,
    /// and the fallback is zero if there is no animal.
    /// </summary>
    protected override float GetInterval()
    {
        if (_inPanic)
        {
            return 0.0f;
        }

        return _animal != null ? _animal.GetMovementInterval() : 0.0f;
    }

    public override bool HasInteraction()
    {
        return IsLookingAt();
    }

    public override bool CanMove()
    {
        return _animal.CanMove();
    }

    /// <summary>
    /// Takes one step toward a picked map position. The step length is the larger horizontal bound
    /// plus 0.1. For bounds of 0.6 by 0.9, the step is 1.0.
    /// </summary>
    public Vector3 PickClearClosePosition(Vector3 origin)
    {
        Vector3 target = PickPositionFromMap(origin);
        Vector3 direction = (target - origin).normalized;

        Bounds bounds = _animal.GetBounds();
        return origin + direction * (Math.Max(bounds.size.x, bounds.size.z) + 0.1f);
    }

    protected override Vector3 PickPositionFromMap(Vector3 currentPosition)
    {
        _animalsInTouch.RemoveDeadObjects();

        // We do not have other animals to take into account
        if (_animalsInTouch.Count == 0)
        {
            return base.PickPositionFromMap(currentPosition);
        }
        else // Take other animals into account
        {
            // First tries the direction pointing away from the centre of the touching animals,
            // then turns by 360/count degrees about y while that direction is blocked. With 12
            // rays the step is 30°.
            Vector3 center = CalculateAnimalsCenterPoint();
            Vector3 direction = (currentPosition - center).normalized;

            int pickRaycasts = GetPickRaycastsCount();
            Quaternion rotation = Quaternion.Euler(0, 360.0f / pickRaycasts, 0);
            int i = 0;
            // The loop stops at the first clear direction or after every ray has been tried.
            for (; CheckForCollision(currentPosition, direction) && i < pickRaycasts; ++i)
            {
                if (_debugPositionPicker)
                {
                    // In debug mode, blocked directions are recorded as true and the chosen one as
                    // false.
                    _rayCasts[direction] = true;
                }

                direction = Utils.RotateAroundPivot(direction, Vector3.zero, rotation);
            }

            // Every direction is blocked, stay where we are
            if (i == pickRaycasts)
            {
                return currentPosition;
            }

            if (_debugPositionPicker)
            {
                _rayCasts[direction] = false;
            }

            // The new target is a full movement range along the first clear direction.
            return currentPosition + direction * GetMovementRange();
        }
    }

    /// <summary>
    /// Gives the centre of the box that encloses all the positions, not their average. Index 0 is
    /// read, so the list must not be empty.
    /// </summary>
    protected Vector3 CalculateAnimalsCenterPoint()
    {
        Bounds limits = new Bounds(_animalsInTouch[0].transform.position, Vector3.zero);
        for (int i = 1; i < _animalsInTouch.Count; i++)
        {
            limits.Encapsulate(_animalsInTouch[i].transform.position);
        }

        return limits.center;
    }

    /// <summary>
    /// For a ProducingAnimal, the ray starts at the centre of its collider. A capsule uses a radius
    /// of 0.45 times the smaller footprint side and a length of twice the radius. Other colliders
    /// use 0.45 times the larger side and 1.3 times the radius. For a 1.0 by 2.0 box, that gives
    /// 0.9 and 1.17.
    /// </summary>
    protected override bool CheckForCollision(Vector3 origin, Vector3 direction)
    {
        if (_animal is ProducingAnimal)
        {
            Collider collider = _animal.mainCollider;
            Bounds bounds = collider.bounds;
            float radius;

            if (collider is CapsuleCollider)
            {
                radius = Mathf.Min(bounds.size.x, bounds.size.z) * (0.9f / 2);
                // Writing _raycastLength here sets how far ahead the later CanTakeDirection sphere
                // is placed.
                _raycastLength = radius * 2;
            }
            else
            {
                radius = Math.Max(bounds.size.x, bounds.size.z) * (0.9f / 2);
                _raycastLength = radius * 1.3f;
            }

            Ray ray = new Ray(bounds.center, direction);
            // Look for close objects
            return Physics.Raycast(ray, _raycastLength, _collisionMask) ||
                   Physics.SphereCast(ray, radius, _raycastLength, _collisionMask);
        }

        return base.CheckForCollision(origin, direction);
    }

    /// <summary>
    /// For a ProducingAnimal, a sphere is placed _raycastLength ahead. Any collider in it other
    /// than the animal's own or one tagged Ground blocks the direction.
    /// </summary>
    protected override bool CanTakeDirection(Vector3 direction, float distance)
    {
        if (_animal is ProducingAnimal)
        {
            Collider collider = _animal.mainCollider;
            Bounds bounds = collider.bounds;
            float maxRadius;

            if (collider is CapsuleCollider)
            {
                maxRadius = (collider as CapsuleCollider).height * 0.5f;
            }
            else
            {
                maxRadius = Math.Max(bounds.size.x , bounds.size.z) * 0.5f;
            }

            Collider[] colliders = Physics.OverlapSphere(bounds.center + direction * _raycastLength, maxRadius, _collisionMask);
            for (int i = 0; i < colliders.Length; i++)
            {
                if (colliders[i] != collider && !colliders[i].CompareTag("Ground"))
                {
                    return false;
                }
            }

            return true;
        }

        return base.CanTakeDirection(direction, distance);
    }

    protected override int GetPickRaycastsCount()
    {
        if (_animal is ProducingAnimal)
        {
            return 12;
        }

        return base.GetPickRaycastsCount();
    }

    /// <summary>
    /// Records other animals touching this one before the base handling. A panicking animal then
    /// calls Walk again.
    /// </summary>
    protected override void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == _animalsLayer)
        {
            var otherAnimal = other.gameObject.GetComponent<Animal>();
            if (otherAnimal != null)
            {
                _animalsInTouch.Add(otherAnimal);
            }
        }

        base.OnTriggerEnter(other);

        // Panic when hitting a closed wall
        if (_inPanic)
        {
            Walk();
        }
    }
    protected virtual void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == _animalsLayer)
        {
            var otherAnimal = other.gameObject.GetComponent<Animal>();
            if (otherAnimal != null)
            {
                _animalsInTouch.Remove(otherAnimal);
            }
        }
    }

    public virtual void OnReset()
    {
        _animalsInTouch.Clear();
    }
}
