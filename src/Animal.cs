/*
 * Runs a wandering animal on the map. Walking is handed to the AnimalMovementController on the
 * same GameObject, and the animal plays its own sound on a random repeating timer and when
 * clicked. A vehicle with its engine on squashes it: the _flattened flag is set and cleared by
 * delayed calls started from trigger enter and exit and from visibility changes, and those calls
 * cancel each other. Subclasses change behaviour through virtual hooks such as CanMove,
 * GetSoundInterval, StartPanic and HasFlattenAnimation. FocusOnCamera keeps the camera data it
 * gets back until RestoreCamera uses it.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using SmartLocalization;
using UnityEngine.UI;

public class Animal : MapObject
{
    /// <summary>
    /// Fired when the mouse enters the GameObject
    /// </summary>
    public Action onMouseEnter;
    /// <summary>
    /// Fired when the mouse is over the GameObject continuously
    /// </summary>
    public Action onMouseOver;
    /// <summary>
    /// Fired when the mouse is no longer over the GameObject
    /// </summary>
    public Action onMouseExit;

    /// <summary>
    /// Base walking speed, read back through GetMovementSpeed, which subclasses may override.
    /// </summary>
    [SerializeField]
    protected float _movementSpeed = 0.7f;
    /// <summary>
    /// The movement pause is drawn from _minInterval to _maxInterval by GetMovementInterval.
    /// </summary>
    private int _minInterval = 4;
    private int _maxInterval = 8;
    private int _movementRange = 11;

    private AnimalMovementController _movementController;
    private Vector3 _size = Vector3.one;
    /// <summary>
    /// Built in Awake from the "Vehicle" and "MapVehicle" layers. It is used by the trigger checks
    /// and by the overlap test that decides when a squashed animal may recover.
    /// </summary>
    private LayerMask _vehiclesMask;
    // Indicates if the animal is trying to escape or avoid any problem
    protected bool _inPanic;

    protected AudioSource _audioSource;

    protected bool _flattened;

    /// <summary>
    /// Result of the last FocusOnCamera. It is null when no focus is pending, which makes
    /// RestoreCamera do nothing.
    /// </summary>
    private Pair<Vector3, float> _cameraData;

    /// <summary>
    /// Converts the class name to its text format so it can be displayed
    /// </summary>
    /// <returns>The name of the Animal type as a string</returns>
    /// <param name="type">Class of the animal</param>
	public static string TypeToName(Type type)
    {
        // The localization key is "Animal." plus the bare class name, so each subclass needs its
        // own entry.
        return LanguageManager.Instance.GetTextValue("Animal." + type.Name);
    }

    protected override void Awake()
    {
        // Several components are looked up here. The Animator, AudioSource and size come from
        // children or are added, so a prefab without a child Renderer fails on the bounds line.
        _vehiclesMask = LayerMask.GetMask("Vehicle", "MapVehicle");
        _movementController = GetComponent<AnimalMovementController>();
        _animator = GetComponentInChildren<Animator>();
        _audioSource = gameObject.GetOrAddComponent<AudioSource>();
        // Uses the world-space bounds of the first child Renderer as the animal's fixed size.
        // GetBounds reuses this size later and does not measure again.
        _size = GetComponentInChildren<Renderer>().bounds.size;
        _cachedBounds.size = _size;

        base.Awake();

        ApplyStaticShadow(transform.Find("Shadow"), "Prefabs/Scene/SquareFlatShadowSmall");
    }

    // Mobile objects are far too complex to register any space on map
    public override void UpdateReservedSpaceOnMap(bool updateGraph = true) { }

    protected override void FreeSpaceOnMap() { }

    /// <summary>
    /// Rebuilds the bounds each call from the current position but sets centre y to half the
    /// height, so the box always rests on y = 0. For example, a height of 0.8 gives a centre at y =
    /// 0.4 and a box from 0 to 0.8.
    /// </summary>
    public override Bounds GetBounds()
    {
        Vector3 center = transform.position;
        center.y = _size.y / 2.0f;
        _cachedBounds.center = center;
        _cachedBounds.size = _size;

        return new Bounds(_cachedBounds.center, _cachedBounds.size);
    }

    /// <summary>
    /// Plays once and then schedules itself again. The loop keeps going until the pending invoke is
    /// cancelled.
    /// </summary>
    protected virtual void SoundLoop()
    {
        SpeakSound();

        Invoke(SoundLoop, GenerateSoundDelay());
    }

    /// <summary>
    /// GetSoundInterval returns a centre value and a half-width. With the default (20, 10), the
    /// delay is a random float between 10 and 30 seconds.
    /// </summary>
    private float GenerateSoundDelay()
    {
        var soundInterval = GetSoundInterval();
        float timeToSound = soundInterval.value1;
        float min = soundInterval.value2;

        return UnityEngine.Random.Range(timeToSound - min, timeToSound + min);
    }

    protected virtual Pair<float, float> GetSoundInterval()
    {
        return new Pair<float, float>(20.0f, 10.0f);
    }

    /// <summary>
    /// Each time the object is enabled, walking starts 5 seconds later if CanMove allows it, and a
    /// new sound loop is scheduled.
    /// </summary>
    protected virtual void OnEnable()
    {
        if (CanMove())
        {
            Invoke(() =>
            {
                _movementController.StartMoving();
            }, 5.0f);
        }

        Invoke(SoundLoop, GenerateSoundDelay());
    }

    public override bool OnClick(PointerEventData eventData)
    {
        SpeakSound();
        // Returning false reports the click as unhandled after the sound plays.
        return false;
    }

    public virtual void SpeakSound()
    {
        // The sound key is the lower-cased class name, so each animal type needs a matching entry
        // in SoundManager.
        string audioKey = GetType().Name.ToLower();
        SoundManager.instance.Play(audioKey, gameObject);
    }

    public virtual bool NeedsJump(Vector3 target)
    {
        // A jump is needed when the target is more than 0.3 units above or below the current
        // height. AnimalMovementController asks this when it does not ignore y.
        return Math.Abs(transform.position.y - target.y) > 0.3f;
    }

    #region Mouse event delegation

    /// <summary>
    /// Unity calls these on a GameObject with a collider. Each one forwards to its public Action
    /// only when a listener is attached.
    /// </summary>
    private void OnMouseEnter()
    {
        if (onMouseEnter != null)
        {
            onMouseEnter();
        }
    }

    private void OnMouseOver()
    {
        if (onMouseOver != null)
        {
            onMouseOver();
        }
    }

    private void OnMouseExit()
    {
        if (onMouseExit != null)
        {
            onMouseExit();
        }
    }
    #endregion
    public virtual bool CanEat()
    {
        return true;
    }

    public virtual bool CanMove()
    {
        return true;
    }

    public override int GetFarmMinLevel()
    {
        return 1;
    }

    public virtual float GetMovementSpeed()
    {
        return _movementSpeed;
    }

    public virtual float GetMovementInterval()
    {
        // This is the integer overload of Random.Range, whose upper bound is exclusive, so the
        // defaults 4 and 8 give 4, 5, 6 or 7.
        return UnityEngine.Random.Range(_minInterval, _maxInterval);
    }

    public virtual int GetMovementRange()
    {
        return _movementRange;
    }

    /// <summary>
    /// StartPanic runs only on the first call, but every call queues another CalmDown 5 seconds
    /// later.
    /// </summary>
    public void Panic()
    {
        if (!_inPanic)
        {
            StartPanic();
        }

        Invoke(CalmDown, 5.0f);
    }

    protected virtual void StartPanic(Sound<Animal> sound = null)
    {
        _inPanic = true;
    }
    protected virtual void CalmDown()
    {
        _inPanic = false;
    }

    protected override bool CanDrop()
    {
        return false;
    }

    /// <summary>
    /// Called by the movement controller whenever it starts or stops. The animator is only touched
    /// while it is enabled, and IsRunning is only set on animators that have that parameter.
    /// </summary>
    public virtual void OnMoving(bool moving)
    {
        if(isAnimatorEnabled)
        {
            if (moving)
            {
                // Sending Interrupt first lets a walking state take over from an idle animation
                // that is playing.
                ExitIdleAnimation();
            }

            _animator.SetBool("IsMoving", moving);

            if (Utils.HasParameter(_animator, "IsRunning"))
            {
                _animator.SetBool("IsRunning", movement.running);
            }
        }
    }

    public Animal()
    {
    }

    public AnimalMovementController movement
    {
        get
        {
            return _movementController;
        }
    }
    public Animator animator
    {
        get
        {
            return _animator;
        }
    }

    public virtual bool focused
    {
        get
        {
            return false;
        }
    }

    protected override void OnAnimatorEnabled()
    {
        base.OnAnimatorEnabled();

        RefreshAnimatorState();
    }

    protected virtual void RefreshAnimatorState()
    {
        
    }

    /// <summary>
    /// For a BoomSound or FallingTreeSound, the animal runs 10 units straight away from the sound's
    /// source point.
    /// </summary>
    public virtual void OnHearSound(Sound<Animal> sound)
    {
        // Panic if they hear sound of a fire or falling tree
        if (sound is BoomSound || sound is FallingTreeSound)
        {
            Vector3 push = (sound.sourcePoint - transform.position);
            _movementController.RunAway(-push.normalized * 10.0f);
        }
    }

    /// <summary>
    /// Flattening needs a trigger on a vehicle layer whose parent Vehicle has its engine on. A
    /// pending recovery is cancelled first, so a second pass does not restore the shape in the
    /// middle of a squash.
    /// </summary>
    protected virtual void OnTriggerEnter(Collider collider)
    {
        if(HasFlattenAnimation() && collider.gameObject.MatchesLayerMask((int)_vehiclesMask) && collider.gameObject.GetComponentInParent<Vehicle>().engineOn)
        {
            CancelInvoke(ReturnToTheBaseSize);
            // The 0.1 second delay lets OnTriggerExit cancel the squash if the vehicle leaves at
            // once.
            Invoke(Flatten, 0.1f);
        }
    }

    protected virtual void OnTriggerExit(Collider collider)
    {
        if (HasFlattenAnimation() && collider.gameObject.MatchesLayerMask((int)_vehiclesMask))
        {
            // In the case that we are stuck we want to be able to stop
            CancelInvoke(Flatten);

            if(_flattened)
            {
                // The animal returns to its normal shape 2 seconds after the vehicle leaves. Only
                // a flattened animal schedules this.
                Invoke(ReturnToTheBaseSize, 2.0f);
            }
        }
    }

    /// <summary>
    /// When a flattened animal leaves view, it checks with a box overlap of its own size that no
    /// vehicle still covers it before scheduling recovery.
    /// </summary>
    protected override void OnVisibilityChanged(Renderer r, bool visible)
    {
        base.OnVisibilityChanged(r, visible);

        if (HasFlattenAnimation() && !visible && _flattened)
        {
            bool collision = Physics.CheckBox(transform.position, GetBounds().extents, Quaternion.identity, _vehiclesMask);
            // If we are not touching a vehicle anymore and we are flattened we want to return to our normal shape
            if (!collision)
            {
                Invoke(ReturnToTheBaseSize, 2.0f);
            }
        }
    }

    public void ExitIdleAnimation()
    {
        if(Utils.HasParameter(_animator, "Interrupt"))
        {
            _animator.SetTrigger("Interrupt");
        }
    }

    /// <summary>
    /// Guarded by _flattened, so repeated invokes do nothing. It stops walking and all sounds on
    /// this object before the squash sound plays.
    /// </summary>
    protected virtual void Flatten()
    {
        if (!_flattened)
        {
            movement.StopMoving();

            _flattened = true;

            ExitIdleAnimation();

            if (HasFlattenAnimation())
            {
                _animator.SetBool("Flatten", true);
            }

            SoundManager.instance.Stop(gameObject);
            SoundManager.instance.Play("animalFlatten", gameObject, false, true);
        }
    }

    /// <summary>
    /// Clears the squash, plays the stretch sound, and starts walking again 0.65 seconds later if
    /// the animal can move.
    /// </summary>
    protected virtual void ReturnToTheBaseSize()
    {
        if (_flattened)
        {
            _flattened = false;

            if (HasFlattenAnimation())
            {
                _animator.SetBool("Flatten", false);
            }

            SoundManager.instance.Play("animalStretch", gameObject, false, true);

            if (CanMove())
            {
                Invoke(() =>
                {
                    movement.StartMoving();
                }, 0.65f);
            }
        }
    }

    /// <summary>
    /// Frames the animal as a cube whose side is 0.9 times its largest dimension. The aim point is
    /// moved to the camera's left by a fifth of the depth. For example, a size of (0.5, 0.8, 1.0)
    /// gives a cube of side 0.9 and an offset of 0.2.
    /// </summary>
    public void FocusOnCamera(Rect screenRect)
    {
        Bounds materialBounds = GetBounds();
        Vector3 size = materialBounds.size;

        // Store original size for z, since we want to prevent zooming based on
        //  forced issues
        float originalSize = size.z;
        float max = Mathf.Max(size.x, size.y, size.z);
        float factor = 0.9f;
        materialBounds.size = Vector3.one * max * factor;

        // Real size calculation
        var controller = CameraController.instance;
        Vector3 cameraPoint = (transform.position + controller.transform.TransformDirection(Vector3.left * originalSize / 5.0f));

        _cameraData = controller.FocusOnTarget(materialBounds, cameraPoint, screenRect);
    }

    /// <summary>
    /// Zooms back using the second value of the stored pair and then clears it, so only the first
    /// call after a focus has any effect.
    /// </summary>
    public void RestoreCamera()
    {
        if(_cameraData != null)
        {
            CameraController.instance.ZoomTo(_cameraData.value2);
            _cameraData = null;
        }
    }

    /// <summary>
    /// Besides the base reset, this clears the list of touched animals and forces the unsquashed
    /// animator state and scale.
    /// </summary>
    protected override void OnResetState()
    {
        base.OnResetState();
        _movementController.OnReset();

        _flattened = false;

        if(isAnimatorEnabled && HasFlattenAnimation())
        {
            _animator.SetBool("Flatten", false);
            // The animator's transform scale is set back to one here.
            _animator.transform.localScale = Vector3.one;
        }
    }

    protected virtual bool HasFlattenAnimation()
    {
        return true;
    }
}
