/*
 * An abstract farm pet whose four needs (fed, health, fun, energy) decay over wall-clock time and
 * set one current state that drives its sounds, animation, sleep and warning cloud. StartLiving
 * schedules LifeCycle, which lowers each need by its per-second tick times the seconds elapsed,
 * recomputes love, then picks the most urgent state and hands it to OnPetInState. Food, medicine
 * and energizers raise a need by the product's points divided by 100. Sleep starts in FellAsleep,
 * usually at a rest point reached through GoToBed, and ends in WakeUp. ReadState must read fields
 * in exactly the order WriteState writes them.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

public abstract class Pet : FarmAnimal, AnimatorParameterReset.Callback{

	public Transform mouth;
	private float FLATTEN_LEVEL = 10f;

	[SerializeField]
	private AnimalState _state = new AnimalState ();
	
	protected bool _sleeping;
	/// <summary>
	/// FellAsleep does nothing until SLEEPING_DELAY seconds have passed since this time.
	/// </summary>
	private DateTime _lastWakeUpTime;
	private ToyController _toyController;
	private PetController _petController;
	private PetMovementController _movement;
	private Virus _virus;
	/// <summary>
	/// Timestamp in seconds of the last LifeCycle run. Zero means not started, so StartLiving seeds
	/// it and the first cycle does not count all the time since zero.
	/// </summary>
	private double _lastLifeCycleTime = 0;
	/// <summary>
	/// While sleeping, energy rises by _energyTick times this value per second.
	/// </summary>
	private float _recoveryMultiplier;
	/// <summary>
	/// Amount a need loses per second. Each tick is read for the concrete pet type in
	/// InitRemoteProperties.
	/// </summary>
	private float _fedTick;
	private float _healthTick;
	private float _funTick;
	private float _energyTick;
	/// <summary>
	/// Below this energy the pet needs sleep and LifeCycle reports EXHAUSTED.
	/// </summary>
	private float _energyWarningLevel;
	/// <summary>
	/// Records the last HappySound request, so HappySound(false) stops sound only when the happy
	/// loop was on.
	/// </summary>
	private bool _happySoundLoop;
    public static readonly Vector3 ATTENTION_ROT = Vector3.zero;
	
	private static readonly int SLEEPING_DELAY = 5;
	private readonly int PET_SOUND_RATE = 20;
	private readonly int PET_SOUND_RATE_VARIATION = 10;
	/// <summary>
	/// Subtracted before rounding in CalculateLove.
	/// </summary>
	private static readonly float ROUNDING_TRESHOLD = 0.25f;

	public abstract List<Product> GetFoodProducts ();
	public abstract IEnumerable<Trick> GetTricks ();
	public abstract IEnumerable<Toy> GetToys ();
	public abstract void CallTo(Vector3 point);

    /// <summary>
    /// LifeCycle tests these in priority order: EXHAUSTED, then ILL, HUNGRY and SAD. ALL_RIGHT
    /// means no issue.
    /// </summary>
    public enum State
    {
        ALL_RIGHT, SAD, HUNGRY, ILL, EXHAUSTED
    }

    /// <summary>
    /// The last state applied by OnPetStateChanged. Its default is ALL_RIGHT, the first enum value.
    /// </summary>
    private Pet.State _petState;

    public static float StateWarningLevel()
    {
        return Params.GetGeneralGameParam<float>("PET_STATE_WARNING_LEVEL");
    }

    public static float StateInitialValue()
    {
        return Params.GetGeneralGameParam<float>("PET_STATE_INITIAL_VALUE");
    }

    protected override void Awake()
	{
		base.Awake();
		_petController = GetComponentInChildren<PetController>();
        _movement = movement as PetMovementController;

        ClearPetStateToDefaults();
    }

    protected override void InitRemoteProperties()
    {
        base.InitRemoteProperties();

        // The ticks use this.GetType(), so each subclass gets its own decay rates.
        _fedTick = FarmAnimal.GetParameter<float>(this.GetType(), Params.FED_DECREASE);
        _healthTick = FarmAnimal.GetParameter<float>(this.GetType(), Params.HEALTH_DECREASE);
        _funTick = FarmAnimal.GetParameter<float>(this.GetType(), Params.FUN_DECREASE);
        _energyTick = FarmAnimal.GetParameter<float>(this.GetType(), Params.ENERGY_DECREASE);
        _energyWarningLevel = FarmAnimal.GetParameter<float>(this.GetType(), Params.ENERGY_WARNING_LEVEL);
        _recoveryMultiplier = Params.GetGeneralGameParam<float>("PET_ENERGY_RECOVERY_MULTIPLIER");
    }

    private void ClearPetStateToDefaults()
    {
        _state.SetTo(Pet.StateInitialValue());
    }

    protected override void OnGameLoaded()
    {
        base.OnGameLoaded();

        if (gameObject.activeSelf && !GameController.introMode)
        {
            // Living starts one frame later. AnimalRescue runs at once to pull the pet out of
            // invalid spots.
            RunNextFrame(StartLiving);
			AnimalRescue();
        }
    }

	/// <summary>
	/// If the pet is outside the playable XZ bounds or overlaps an obstacle, its rigidbody is moved
	/// to a clear position near the home reward spawn point.
	/// </summary>
	private void AnimalRescue() {
		Rect playable = GameController.map.PlayableBounds;
		if (!Utils.ContainsXZ (playable, transform.position) || this.IntersectsObstacles()) {
			GetComponent<Rigidbody> ().MovePosition(movement.PickClearClosePosition (GameController.home.rewardSpawnPoint.position));
		}
	}

    private bool IntersectsObstacles()
    {
        var bounds = GetBounds();
        // The probe radius is a third of the smaller horizontal extent. Bounds of 3 by 6 give a
        // radius of 1.
        float spread = Mathf.Min( bounds.size.x, bounds.size.z) / 3;

        var hits = Physics.OverlapSphere(transform.position, spread, LayerMask.GetMask("Obstacles"));
        return hits.Length > 0;

    }

	protected override void OnGamePostLoad() {
		base.OnGamePostLoad ();
		WelcomeThePlayer ();
	}
	
	private void OnApplicationPause(bool paused) {
		if (!paused) {
			// Resuming the app sends the pet to greet the player, as after loading.
			WelcomeThePlayer ();
		}
	}

	/// <summary>
	/// Runs to the home marker only when awake, not playing, rested above the warning level and not
	/// in read-only mode.
	/// </summary>
	private void WelcomeThePlayer() {
		if (gameObject.activeSelf && !GameController.readonlyMode && !isSleeping && _state.energy > _energyWarningLevel
			&& !playing) {
			RunNextFrame(() => {
				movement.RunTo (GameController.home.marker.transform.position);
			});
		}
	}

	public override void OnFocusLost ()
	{
		base.OnFocusLost ();
		GoToBedIfNeeded ();
	}
	
	public void StartLiving() {
        // A nonzero value loaded by ReadState is kept, so elapsed time is measured from the saved
        // timestamp.
        if (_lastLifeCycleTime == 0d)
        {
            _lastLifeCycleTime = Utils.CurrentTimeSeconds();
        }
        // The period serves as both the first delay and the repeat interval.
        InvokeRepeating(LifeCycle, Values.ANIMAL_LIFE_CYCLE_PERIOD, Values.ANIMAL_LIFE_CYCLE_PERIOD);
    }

    protected override void SoundLoop()
    {

    }

    /// <summary>
    /// Cases are checked in order: dismiss the love cloud, else wake, else pet when focused with no
    /// issue, else open the info panel. The click is always reported as handled.
    /// </summary>
    public override bool OnClick(PointerEventData eventData) {
        if (HasLoveCloudMessage())
        {
            _loveCloudMessage.Dismiss();
            _loveCloudMessage = null;
            OnLoveCloudStateChanged();
        }
        else if (_sleeping)
        {
            WakeUp();
        }
        else if (focused && !HasIssue())
        {
            OnPetting();
        }
        else
        {
            UIController.instance.ShowAnimalInfoPanel(this);
			SpeakSound();
        }
        return true;
    }

    /// <summary>
    /// Plays the sleeping loop, or stops all sound when there is an issue. Otherwise the current
    /// sound is left alone.
    /// </summary>
    private void PlaySoundLoop()
    {
        if (_sleeping)
        {
            SoundManager.instance.Play(GetType().Name.ToLower() + "Sleeping", gameObject, true, false);
        }
        else if (HasIssue())
        {
            SoundManager.instance.Stop(gameObject);
        }
    }

    public void HappySound(bool enable)
    {
        // The happy loop starts only when the pet is not flattened and has no issue. The flag is
        // still recorded when the loop does not start.
        if (enable && !_flattened && !HasIssue())
        {
            SoundManager.instance.Play(GetType().Name.ToLower() + "Happy", gameObject, true, false);
        }
        else if (_happySoundLoop && !enable)
        {
            SoundManager.instance.Stop(gameObject);
        }
        _happySoundLoop = enable;
    }

	public override void SpeakSound() {
        if (!HasIssue())
        {
            SoundManager.instance.Play(GetType().Name.ToLower() + "Sound", _audioSource, false, false);
            _animator.SetTrigger("Speak");
        }
	}

    public virtual void AngrySound()
    {
        SoundManager.instance.Play(GetType().Name.ToLower() + "Angry", _audioSource, false, false);
    }

    public override void EatingSound(Food food)
    {
		SoundManager.instance.Play(food.IsDrink() ? "petDrink" : "petEat", gameObject, false, false);
    }

    public virtual void IssueSound()
    {
        SoundManager.instance.Play(GetType().Name.ToLower() + "Issue", gameObject);
    }

    public void Sit( bool sitting)
    {
        if (sitting)
        {
            // Leaves the idle animation first so the sitting pose is not blended with it.
            ExitIdleAnimation();
        }
        _animator.SetBool("IsSitting", sitting);
	}

	public void Jump() {
        Jump(transform.position);
	}

    public void Jump(Vector3 target, Action onJumped = null) {
		movement.Jump (target, onJumped);
	}

    public override void OnProductHover(Product product, bool hover)
    {
        base.OnProductHover(product, hover);
        if (hover)
        {
            SoundManager.instance.Stop(gameObject);
            SpeakSound();
        }
        else
        {
            PlaySoundLoop();
        }
    }

    public override void OnProductDrop(Product product)
    {
        base.OnProductDrop(product);
        PlaySoundLoop();

    }

    public override void OnMoving(bool moving)
    {
        base.OnMoving(moving);
        if (!moving)
        {
            PlaySoundLoop();
        }
    }

    /// <summary>
    /// Worked example: fedTick 0.001 with 60 s elapsed lowers fed by 0.06. A sleeping pet always
    /// reports EXHAUSTED, whatever its energy. The timestamp is stored last, so every refresh uses
    /// the same elapsed time.
    /// </summary>
    private void LifeCycle()
    {
        double currentSecods = Utils.CurrentTimeSeconds();
        float secondsSinceLastCycle = (float)(currentSecods - _lastLifeCycleTime);
        RefreshFedStatus(secondsSinceLastCycle);
		RefreshHealthStatus(secondsSinceLastCycle);
		RefreshFunStatus(secondsSinceLastCycle);
		RefreshEnergyStatus(secondsSinceLastCycle);
        RefreshLove(secondsSinceLastCycle);

        float stateWarningLevel = Pet.StateWarningLevel();
        if (_state.energy < _energyWarningLevel || _sleeping)
        {
            OnPetInState(State.EXHAUSTED);
        }
        else if (_state.health < stateWarningLevel)
        {
            OnPetInState(State.ILL);
        }
        else if (_state.fed < stateWarningLevel)
        {
            OnPetInState(State.HUNGRY);
        }
        else if (_state.fun < stateWarningLevel)
        {
            OnPetInState(State.SAD);
        }
        else
        {
            OnPetInState(State.ALL_RIGHT);
        }
        _lastLifeCycleTime = currentSecods;

	}

    /// <summary>
    /// Divides each need by its tick and rounds, then returns the need that runs out first with
    /// that count. Ties keep the earlier candidate, HUNGRY before ILL before SAD. Example: fed 0.5
    /// over 0.01 gives 50, health 0.3 over 0.01 gives 30, so the result is ILL with 30. Energy is
    /// not considered.
    /// </summary>
    public Pair<State, int> GetUpcomingIssue()
    {
        State issue = State.HUNGRY;
        int cyclesLeft = Mathf.RoundToInt(_state.fed / _fedTick);
        int healthCycles = Mathf.RoundToInt(_state.health / _healthTick);
        if (healthCycles < cyclesLeft)
        {
            issue = State.ILL;
            cyclesLeft = healthCycles;
        }
        int funCycles = Mathf.RoundToInt(_state.fun / _funTick);
        if (funCycles < cyclesLeft)
        {
            issue = State.SAD;
            cyclesLeft = funCycles;
        }
        return new Pair<State, int>(issue, cyclesLeft);
    }

    private void OnPetInState(State currentState)
    {
        // State-change side effects run only on a transition. The random sound below can play on
        // any cycle.
        if (_petState != currentState)
        {
            OnPetStateChanged(currentState);
        }

        if (!_sleeping && ShouldMakeSound())
        {
            if (HasIssue())
            {
                IssueSound();
            }
            else
            {
                SpeakSound();
            }
        }

    }

    private bool ShouldMakeSound()
    {
        // Range with int bounds gives 0 to 20. Only 0, 10 and 20 pass, so a sound plays on 3 of 21
        // cycles.
        return UnityEngine.Random.Range(0, 21) % 10 == 0;
    }

    /// <summary>
    /// WakeUp also calls this with the unchanged state, which re-applies the sad animation, bed
    /// seeking and the cloud after sleep. Issue handling is skipped while sleeping.
    /// </summary>
    protected void OnPetStateChanged(Pet.State newState)
    {
        var oldState = _petState;
        _petState = newState;

        RemoveInfoMessage();

        bool hasIssue = HasIssue();

        PlaySoundLoop();

        _animator.SetBool("IsSad", hasIssue && !_sleeping);
        if (hasIssue && !_sleeping)
        {
            switch (newState)
            {
                case Pet.State.EXHAUSTED:
                    GoToBed();
                    break;
                case Pet.State.ILL:
                    // Sneezes 2 s after becoming ill and then every 30 s. The block at the end
                    // cancels this once the state leaves ILL.
                    InvokeRepeating(Sneeze, 2f, 30f);
                    break;
            }

            
            // An existing cloud only swaps its icon. Otherwise a new cloud is created through a
            // callback, which first removes any old info message and then configures the new one.
            // Attention mode starts at the same time.
            if (_infoCloudMessage != null)
            {
                _infoCloudMessage.icon = GetSpriteForState(newState);
            }
            else
            {
                CloudMessage.Create((CloudMessage msg) =>
                {
                    RemoveInfoMessage();
                    _infoCloudMessage = msg;
                    _infoCloudMessage.Show(this, GetSpriteForState(newState), OnWarningMessageClicked);
                    _infoCloudMessage.iconColor = Colors.WARNING;
                    _infoCloudMessage.iconShadow = false;
                    _infoCloudMessage.dismissOnClick = false;
                    _infoCloudMessage.interactable = interactable;
                    this.OnLoveCloudStateChanged();
                }, (GameObject o) =>
                {
                    return this.HasIssue();
                });
                StartAttentionMode(5);
            }
        }

        if (oldState == Pet.State.ILL)
        {
            CancelInvoke(Sneeze);
        }
    }

    /// <summary>
    /// ALL_RIGHT and any unlisted state fall back to the happiness icon.
    /// </summary>
    private Sprite GetSpriteForState(Pet.State animalState)
    {
        switch (animalState)
        {
            case State.ILL: return UIController.GetSprite("status_health_icon");
            case State.EXHAUSTED: return UIController.GetSprite("status_energy_icon");
            case State.HUNGRY: return UIController.GetSprite("status__satiety_icon");
            case State.SAD: return UIController.GetSprite("status_happiness_icon");
        }

        return UIController.GetSprite("status_happiness_icon");
    }

    private void OnWarningMessageClicked()
    {
        UIController.instance.ShowAnimalInfoPanel(this);
    }

    private bool HasIssue()
    {
        return _petState != State.ALL_RIGHT;
    }
 
    /// <summary>
    /// Passes the signed difference between computed love and loveTotal to OnLove, so love can fall
    /// as well as rise.
    /// </summary>
    private void RefreshLove(float secondsSinceLastCycle) {
        int love = CalculateLove ();
        int diff = love - loveTotal;
        if (diff != 0) {
            OnLove(diff);
        }
	}

    protected override Reward GetLoveReward(int amount) {
        Reward reward = base.GetLoveReward(amount);
        int baseExp = Params.GetGeneralGameParam<int>("PET_LOVE_EXP_BASE");
        int increaseEachLevel = Params.GetGeneralGameParam<int>("PET_LOVE_EXP_INCREASE_LEVEL");
        // Integer division makes the experience rise in steps. With base 10, step 5 and farm level
        // 12: 12 / 5 = 2, so exp = 10 + 5 * 2 = 20, then multiplied by the amount.
        int exp = baseExp + increaseEachLevel * (GameController.farmLevel / increaseEachLevel);
        reward.Add(new ProductCount(new Experience(), exp * amount));
        return reward;
	}

    /// <summary>
    /// The average is scaled and shifted down by 0.25 before rounding, so a point is gained only
    /// once the scaled value passes n + 0.75. With a max of 10: an average of 0.27 gives 2.45,
    /// rounded to 2; 0.28 gives 2.55, rounded to 3.
    /// </summary>
    private int CalculateLove()
    {
        // Without rounding, it lost love points every time it was feeded, for example
		return Mathf.RoundToInt((_state.average * Values.ANIMAL_LOVE_MAX) - ROUNDING_TRESHOLD);
	}

    /// <summary>
    /// The food type selects one need and one specific event. PET_CARE is triggered for every kind
    /// of food.
    /// </summary>
    public override void Eat(Food food)
    {
        _animator.SetTrigger("Eat");
        AnimateCrumbs(food);
        EatingSound(food);
        Product product = food as Product;
        if (food is Medicine)
        {
            HealPart(product);
			Events.Trigger(GameEvent.Type.PET_HEAL, this);
        }
        else if (food is Energizer)
        {
            EnergizePart(product);
			Events.Trigger(GameEvent.Type.PET_ENERGIZE, this);
        }
        else
        {
            EatPart(product);
            Events.Trigger(GameEvent.Type.PET_FEED, this);
        }
		Events.Trigger(GameEvent.Type.PET_CARE, this);
    }

    public void EatPart(Product food)
    {
        // Points are treated as percent of a need: 30 points add 0.3.
        state.fed += food.GetPoints() / 100f;
    }

    public void HealPart(Product medicine)
    {
        state.health += medicine.GetPoints() / 100f;
        // Any medicine also ends a current virus.
        OnVirusCured();
    }

    public void EnergizePart(Product energizer)
    {
        state.energy += energizer.GetPoints() / 100f;
    }

    /// <summary>
    /// Gets pooled drop or crumb particles, attaches them at the mouth and returns them to the pool
    /// after 1.5 s.
    /// </summary>
    public void AnimateCrumbs(Food food)
    {
        string prefab = food.IsDrink() ? Prefabs.PARTICLES_ANIMAL_DROPS : Prefabs.PARTICLES_ANIMAL_CRUMBS;
        ObjectPool.GetObjectAsync<GameObject>(prefab, (GameObject obj) => {
			obj.transform.SetParent(transform, false);
            obj.transform.position = mouth.position;
            ObjectPool.Dispose(obj, 1.5f /* animation time */);
		});
    }

    private void RefreshFedStatus(float secondsSinceLastCycle)
    {
        _state.fed -= _fedTick * secondsSinceLastCycle;
    }

    private void RefreshHealthStatus(float secondsSinceLastCycle)
    {
        // Health drops twice as fast once fed is at or below zero. An attached virus is then
        // harmed or cleaned up on every health refresh.
        _state.health -= _healthTick * (state.fed <= 0 ? 2f : 1f) * secondsSinceLastCycle;
        if (_virus != null)
        {
            HandleVirus();
        }
    }

    private void Sneeze() {
		ExitIdleAnimation ();
        _animator.SetTrigger("Sneeze");
        IssueSound();
    }

    public void Infect(Virus virus)
    {
        // Replaces any current virus without calling Die on it.
        _virus = virus;
    }

    public bool IsInfected()
    {
        return _virus != null && _virus.IsAlive();
    }

    private void HandleVirus()
    {
        if (_virus.IsAlive())
        {
            _virus.Harm(this);
        }
        else
        {
            OnVirusCured();
        }
    }

    protected virtual void OnVirusCured()
    {
        // Kills and detaches the virus. With no virus this does nothing.
        if (_virus != null)
        {
            _virus.Die();
            _virus = null;
        }
    }

    private void RefreshFunStatus(float secondsSinceLastCycle)
    {
        _state.fun -= _funTick * secondsSinceLastCycle;
    }

    public void AddFun(int points) {
        _state.fun += points / 100f;
    }

    /// <summary>
    /// Energy falls while awake and recovers while asleep. Example: tick 0.001, multiplier 3 and 60
    /// s asleep add 0.18. At 0.99 or more the pet wakes. A tired, idle, unfocused pet sleeps at its
    /// rest point, or heads to a bed when it has none assigned. With no bed on the map and energy
    /// at or below 0.05, it sleeps where it stands.
    /// </summary>
    private void RefreshEnergyStatus(float secondsSinceLastCycle)
    {
        if (!_sleeping)
        {
            _state.energy -= _energyTick * secondsSinceLastCycle;
        }
        else
        {
            _state.energy += _energyTick * _recoveryMultiplier * secondsSinceLastCycle;
        }

        if (_state.energy >= 0.99f && _sleeping)
        {
            WakeUp();
        }
        else if (needsSleep && !focused && !playing && !movement.isMoving && !movement.isJumping)
        {
            if (_movement.IsInRestPoint())
            {
                FellAsleep();
            }
            else if(_movement.currentRestPoint == null)
            {
                bool backHome = GoToBed();
                if (!backHome && _state.energy <= 0.05f)
                {
                    FellAsleep();
                }
            }
       }
    }

    /// <summary>
    /// Returns true when already resting, after falling asleep, or when a bed exists and the pet
    /// moves to a random rest point of the nearest bed. Returns false when there is no bed.
    /// </summary>
    private bool GoToBed()
    {
        if (_movement.IsInRestPoint())
        {
            FellAsleep();
            return true;
        }

        List<PetHouse> beds = _petController.GetBedsOnMap();
        // Distances are truncated to whole units, so beds within the same unit count as equally
        // close.
        PetHouse closest = Utils.MinT(beds, d => (decimal)(int)Vector3.Distance(d.transform.position, transform.position));
        if (closest != null)
        {
            _movement.MoveToRestPoint(Utils.Random(closest.restPoints));
        } 

        return closest != null;
    }

    public void OnRestPointReached()
    {
        // Arriving at a rest point makes the pet sleep only when it is EXHAUSTED.
        if (_petState == State.EXHAUSTED)
        {
            FellAsleep();
        }
    }

    public void FellAsleep() {
        // Calls within SLEEPING_DELAY seconds of the last WakeUp are ignored. This keeps a pet
        // that is still EXHAUSTED from falling straight back asleep.
        if (DateTime.Now.Subtract(_lastWakeUpTime).TotalSeconds > SLEEPING_DELAY)
        {
            movement.StopMoving();
            ExitIdleAnimation();
            _sleeping = true;
            OnSleep(_sleeping);
            _animator.SetBool("IsSleeping", _sleeping);
            _animator.SetBool("IsSad", false);
            RemoveInfoMessage();
            // Sleeping is now true, so this switches to the sleeping loop.
            PlaySoundLoop(); /* stops current */
        }
	}

    public void WakeUp()
    {
        _lastWakeUpTime = DateTime.Now;
        _sleeping = false;
        OnSleep(_sleeping);
        _animator.SetBool("IsSleeping", _sleeping);
        OnPetStateChanged(_petState);
    }

    public bool IsTired()
    {
        return _petState == Pet.State.EXHAUSTED;
    }

    protected virtual void OnAttentionLost()
    {
        if (_toyController != null && _toyController.state == ToyController.State.ATTENTION)
        {
            _toyController.Stop();
        }

        GoToBedIfNeeded();
    }

    private void GoToBedIfNeeded()
    {
        if (needsSleep)
        {
            GoToBed();
        }
    }

    /// <summary>
    /// Sets the attention flag even in read-only mode. Otherwise the HUD shows a selfie for
    /// attention * 10. A true result acts like a click; a false one calls OnAttentionLost.
    /// </summary>
    public void StartAttentionMode(float attention)
    {
        movement.StopMoving();

        if (!_sleeping)
        {
            movement.SetRotation(ATTENTION_ROT);
        }

        state.attention = true;

        SpeakSound();

        if (!GameController.readonlyMode)
        {
            var photo = GetSelfie();
            var rect = new Rect(0, 0, photo.width, photo.height);
            UIController.hud.ShowAttention(Sprite.Create(photo, rect, new Vector2(.5f, .5f)), attention * 10, (bool result) =>
            {
                if (result)
                {
                    OnClick(null);
                }
                else
                {
                    OnAttentionLost();
                }
            });
        }
    }

    public void OnPetting()
    {
        ExitIdleAnimation();
        _animator.SetTrigger("Petting");
    }

    protected override void Flatten()
    {
        // Attention mode stops before flattening so the HUD prompt and attention flag are cleared.
        StopAttentionMode();
        base.Flatten();
    }

    protected override void ReturnToTheBaseSize()
    {
        PlaySoundLoop(); /* async load update :) */
        base.ReturnToTheBaseSize();
    }

    public void StopAttentionMode()
    {
        // Acts only while the flag is set, so repeated calls do not call OnAttentionLost again.
        if(WantsAttention())
        {
            state.attention = false;
            OnAttentionLost();
        }
    }

    public bool WantsAttention()
    {
        return state.attention;
    }

    /// <summary>
    /// A new list with new items is built on each call.
    /// </summary>
    public List<Medicine> GetMedicines()
    {
        List<Medicine> medicines = new List<Medicine>();
        medicines.Add(new HealthSirup());
        medicines.Add(new Sirup());
        medicines.Add(new HealthPill());
        return medicines;
    }

    public List<Energizer> GetEnergizers()
    {
        List<Energizer> energizers = new List<Energizer>();
        energizers.Add(new EnergyDrink());
        energizers.Add(new EnergyDrinkBig());
        return energizers;
    }

    /// <summary>
    /// Any running toy controller is destroyed first, so passing null just stops play. A toy adds
    /// its own controller component and starts at the ground point under the mouse.
    /// </summary>
    public void PlayWithToy(Toy toy)
    {
        if (_toyController != null)
        {
            _toyController.Destroy();
            _toyController = null;
        }
        if (toy != null)
        {
            _toyController = gameObject.AddComponent(toy.GetControllerType()) as ToyController;
            _toyController.StartPlay(toy, Utils.PointToGround(Input.mousePosition));
        }     
    }

    public bool playing
    {
        get{ return _toyController != null && _toyController.isPlaying; }
    }

    public ToyController toyController
    {
        get { return _toyController; }
    }

    public AnimalState state
    {
        get { return _state; }
    }

    public Pet.State currentAnimalIssue
    {
        get { return _petState; }
    }

    public float energyWarningLevel
    {
        get { return _energyWarningLevel; }
    }

    public virtual void OnToySpawned()
    {

    }

    /// <summary>
    /// Frightening sounds wake the pet, stop play and make it flee. A call sound brings it to the
    /// caller only when it is interactable, not playing and not already looking at something.
    /// </summary>
    public override void OnHearSound(Sound<Animal> sound)
    {
        if (RunsAwayFromSound(sound))
        {
            if (_sleeping)
            {
                WakeUp();
            }
            if (playing)
            {
                _toyController.Stop();
            }
            IssueSound();

            // This points from the pet toward the source. Negated, normalised and scaled, it gives
            // a 10-unit flee offset away from the source.
            Vector3 awayFrom = sound.sourcePoint - transform.position;
            ((PetMovementController)movement).RunAway(-awayFrom.normalized * 10f);
        }
        else if (sound is PetCallSound && !movement.IsLookingAt() && !playing && interactable)
        {
            if (_sleeping)
            {
                WakeUp();
            }
            CallTo(sound.sourcePoint);
            this.SpeakSound();
        }
    }

    protected virtual bool RunsAwayFromSound(Sound<Animal> sound)
    {
        return (sound is BoomSound || sound is FallingTreeSound || sound is RegularImpactSound);
    }

    public bool needsSleep
    {
        get { return _state.energy < _energyWarningLevel && !_sleeping; }
    }

    public bool canPlay
    {
        get { return !_sleeping; }
    }

    public override bool isSleeping
    {
        get { return _sleeping; }
    }

    /// <summary>
    /// The predicate is false for any colliding sector that holds a MapObject, and the method
    /// returns the iteration's result.
    /// </summary>
    protected override bool CanDrop()
    {
        Map map = GameController.map;
        Bounds bounds = GetBounds();
        return map.IterateCollidingSectors(bounds, delegate (UnityEngine.Object[,] perimeterObjects, int sectorX, int sectorY)
        {
            return !(perimeterObjects[sectorX, sectorY] is MapObject);
        });
    }

    /// <summary>
    /// Registers the pet in GameController.pets. On a first placement it also starts living and
    /// asks for attention. ReadState also calls this.
    /// </summary>
    public override void OnBeforeMapPlace()
    {
        base.OnBeforeMapPlace();
        GameController.pets.Add(this);
        if (!isPlacedOnMap)
        {
            StartLiving();
            StartAttentionMode(1);
        }
    }

    /// <summary>
    /// Reads in WriteState's order: base data, timestamp, needs, a virus flag with the virus, then
    /// a toy flag. The virus object is re-attached 60 units above the pet.
    /// </summary>
    public override void ReadState(StateReader reader)
    {
        base.ReadState(reader);
        _lastLifeCycleTime = reader.Read<double>();
        _state = reader.Read<AnimalState>();
        if (reader.Read<bool>())
        {
            _virus = reader.Read<Virus>();
            _virus.infectionObject.transform.SetParent(transform, false);
            _virus.infectionObject.transform.localPosition = new Vector3(0f, 60f, 0f);
        }
        bool hasToy = reader.Read<bool>();

        OnBeforeMapPlace();
        // Forcing ALL_RIGHT before running LifeCycle turns any loaded issue into a state change,
        // so its animation, sneezing or cloud is applied.
        _petState = State.ALL_RIGHT;
        LifeCycle(); /* force sneeze or state-related animation */
    }

    public virtual void onTriggerCollision(Collider collider)
    {

    }

    public bool IsStanding()
    {
        return _animator.GetInteger("Pose") == 1;
    }

    public override void WriteState(ES2Writer writer)
    {
        base.WriteState(writer);
        writer.Write<double>(_lastLifeCycleTime);
        writer.Write<AnimalState>(_state);
        if (_virus == null)
        {
            writer.Write<bool>(false);
        }
        else
        {
            writer.Write<bool>(true);
            writer.Write<Virus>(_virus);
        }
        // A false toy flag is always written. ReadState reads this flag to keep the stream
        // aligned.
        writer.Write<bool>(false);
    }

    public override void Dispose()
    {
        GameController.pets.Remove(this);
        base.Dispose();
    }

    /// <summary>
    /// Clears the cloud, the attention HUD and the toy, then resets the timestamp and needs so the
    /// next StartLiving starts fresh.
    /// </summary>
    protected override void OnResetState()
    {
        base.OnResetState();
        if (_infoCloudMessage != null)
        {
            _infoCloudMessage.Dispose();
            _infoCloudMessage = null;
        }
        if (this.WantsAttention())
        {
            UIController.hud.HideAttention();
        }
        PlayWithToy(null);
        _lastLifeCycleTime = 0;
        ClearPetStateToDefaults();
    }

    /// <summary>
    /// Any event type other than heal, energize or feed returns fun.
    /// </summary>
    public float GetStateValue(GameEvent.Type stateType)
    {
        switch (stateType)
        {
            case GameEvent.Type.PET_HEAL: return _state.health;
            case GameEvent.Type.PET_ENERGIZE: return _state.energy;
            case GameEvent.Type.PET_FEED: return _state.fed;
        }

        return _state.fun;
    }

    public override void OnParemeterValueChanged(string parameterName)
    {
        // A Behaviour value of 0 while standing starts the happy loop. Any other parameter change
        // stops the loop if it is on.
        if (parameterName.Equals("Behaviour") && IsStanding() && _animator.GetInteger(parameterName) == 0)
        {
            HappySound(true);
        }
        else if (_happySoundLoop)
        {
            HappySound(false);
        }

        if (parameterName.Equals("Pose"))
        {
            if (_movement.IsInRestPoint())
            {
                RestPoint rp = _movement.currentRestPoint;
                // At a rest point where the pet cannot stand, any positive Pose is replaced with
                // 3.
                if (!rp.canStand && _animator.GetInteger(parameterName) > 0)
                {
                    _animator.SetInteger(parameterName, 3);
                }
            }
        }
        
        base.OnParemeterValueChanged(parameterName);
    }

    public bool CanResetParameter(string parameterName)
	{
		// The Interrupt parameter is not reset while sleeping or flattened.
		if (parameterName.Equals ("Interrupt"))
			return !_sleeping && !_flattened;
		return true;
	}
}
