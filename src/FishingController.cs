/*
 * Runs the fishing minigame after a cast: a delayed bite picks a fish from the sector, and a
 * coroutine then waits for outside input to report line strain of at least 0.4 before a second
 * coroutine runs the tug of war. Each frame, the fish's random, periodically flipping velocity and
 * the player input pushed in through ApplyResistanceVelocity move a resistance value. Keeping that
 * value near 0.5 fills the catch value, straying drains it, and a low catch value raises a break
 * value. The loop ends in OnFishCaught, which builds an accuracy-scaled reward, or in
 * OnLineBroken, and each state change is announced through the events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Handles fishing slider effects
/// </summary>
public class FishingController : LazyMonoBehaviour
{
    #region Scene Logic State

    /// <summary>
    /// Idle and FishCaught are the two states in which isFishing is false.
    /// </summary>
    public enum State
    {
        Idle,
        Thrown,
        BaitTaken,
        FishTaken,
        FishCaught
    }

    #endregion

    #region Reconfigurable Params

    private const float FISH_STRENGTH_SCALE = 0.7f;
    /// <summary>
    /// Seconds for the break value to climb from 0 to 1 while the catch value sits at zero outside
    /// the accurate zone.
    /// </summary>
    private const float BREAK_TIME = 3f;
    
    #endregion

    #region Events


    public event Action<Fish> onBaitTaken = a => { };

    public event Action<Fish> onFishTaken = a => { };

    public event Action<Fish> onLineBroken = a => { };

    public event Action<Fish, FishMovementController> onFishCaught = (a, b) => { };

    public event Action<Fish> onFishClaimed = a => { };

    /// <summary>
    /// Raised with the current break value, from 0 to 1, whenever it is reset or recomputed while
    /// the catch value is below 0.2.
    /// </summary>
    public event Action<Fish, float> onWillBreak = (a, b) => { };

    #endregion

    #region State Variables

    private State _state;

    private float _currentVelocity;
    private float _lastChangeTime;
    private float _nextVelocityChangeInterval;
    private Fish _fish;
    private FishMovementController _fishObject;
    private FishingRodComponent _fishingRod;
    private FishingSector _sector;
    /// <summary>
    /// Catch progress, clamped to 0..1 and started at 0.2; reaching 1 lands the fish.
    /// </summary>
    private float _catch;
    /// <summary>
    /// Break progress; reaching 1 ends the fight with a broken line.
    /// </summary>
    private float _break;
    /// <summary>
    /// Slider position that the player tries to hold near the 0.5 pivot.
    /// </summary>
    private float _fishResistance;
    /// <summary>
    /// Seconds spent inside and outside the accurate zone, combined by overallAccuracy.
    /// </summary>
    private float _positiveAccuracyTime;
    private float _negativeAccuracyTime;
    /// <summary>
    /// Player input accumulated between frames and drained each frame by TakeResistanceVelocity.
    /// </summary>
    private float _currentResistanceVelocity;
    /// <summary>
    /// Last strain reported by ApplyResistanceVelocity; it gates the hook in WaitForRodTake and
    /// bounds the velocity intervals.
    /// </summary>
    private float _currentStrain;

    private Reward _reward;
    
    #endregion

    #region Protected Params

    private float _resistanceIntensity = 0.03f;
    
    #endregion

    #region Event Handlers

    public void OnFishingRodThrown(FishingRodComponent rod, Lure lure, FishingSector sector)
    {
        _fishingRod = rod;
        _sector = sector;
        _state = State.Thrown;

        // The fish is chosen from the sector for this rod and lure only when the delayed bite
        // fires, scheduled through InvokeScaled with a delay of 6.
        InvokeScaled(() => OnBaitTaken(sector.GetFish(rod.fishingRod, lure)), 6f);
    }

    #endregion

    #region Logic

    private void OnBaitTaken(Fish fish)
    {

        _fish = fish;
        _state = State.BaitTaken;
        onBaitTaken(fish);

        StartCoroutine(WaitForRodTake());

        // The prefab path is built from the fish class name. The last argument drops the pooled
        // object if the state is neither BaitTaken nor FishTaken when it finishes loading.
        ObjectPool.GetObjectAsync("Prefabs/Buildings/Fisherman/" + fish.GetType().Name,
            go =>
            {
                // Places the fish hidden at the lure and has it circle the catch point; the rod
                // follows through a lambda that reads the fish's position each time it is called.
                _fishObject = go.GetComponent<FishMovementController>();
                _fishObject.transform.position = _fishingRod.lurePosition;
                Utils.PhysicsSyncTransforms();
                _fishObject.SetVisible(false);
                _fishObject.MoveAround(_fishingRod.catchPoint);
                _fishingRod.AttachToObject(() => _fishObject.transform.position);
            }, go => _state == State.BaitTaken || _state == State.FishTaken);

        Debug.LogFormat("Bait taken by {0}", fish.GetType().Name);
    }

    private IEnumerator WaitForRodTake()
    {
        // Polled once per frame; the bite only turns into a hook once outside input reports a
        // strain of at least 0.4.
        while (_currentStrain < 0.4f)
            yield return null;

        OnFishTaken();
    }

    private void OnFishTaken()
    {
        _state = State.FishTaken;
        onFishTaken(_fish);

        // Discards input accumulated while waiting, so it does not jolt the resistance on the
        // first frame of the fight.
        TakeResistanceVelocity();

        StartCoroutine(UpdateFishTake());
    }

    #endregion

    #region Update and Compute

    private IEnumerator UpdateFishTake()
    {
        _fishResistance = 0.5f;
        _catch = 0.2f;
        _break = 0f;
        onWillBreak(_fish, _break);
        _positiveAccuracyTime = 0f;
        _negativeAccuracyTime = 0f;

        float catchSpeed = _fishingRod.fishingRod.GetCatchabilitySpeed();
        float accuracyThreshold = _fishingRod.fishingRod.GetCatchability() / 2f;
        float agility = _fish.GetAgility();
        float targetStrength = _fish.GetStrength() * FISH_STRENGTH_SCALE;
        // Strength starts at no more than 0.1. Because Mathf.Lerp clamps its factor, strength
        // equals the target once a total of one second has been spent in the accurate zone.
        float strength = Mathf.Min(0.1f, targetStrength);

        while (_catch < 1f && _break < 1f)
        {
            strength = Mathf.Lerp(strength, targetStrength, _positiveAccuracyTime);

            if (Time.time - _lastChangeTime > _nextVelocityChangeInterval)
            {
                _lastChangeTime = Time.time;

                // Keeps the current direction and picks a magnitude between strength minus 0.3 (at
                // least 0.1) and strength; for strength 0.7 that is 0.4 to 0.7, then rounded to
                // one decimal.
                _currentVelocity = Utils.GetSign(_currentVelocity) *
                                   Random.Range(Mathf.Max(strength - 0.3f, 0.1f), strength);

                _currentVelocity = Mathf.Round(_currentVelocity * 10f) / 10f;

                // The first change always flips direction because the interval is still zero;
                // after that, a flip happens with probability equal to agility.
                if (_nextVelocityChangeInterval == 0f || Random.value < agility)
                {
                    _currentVelocity = -_currentVelocity;
                }

                _nextVelocityChangeInterval = CalcNextVelocityChange(agility, strength, _currentStrain);
            }

            _fishResistance += _currentVelocity * Time.deltaTime + TakeResistanceVelocity();

            const float pivot = 0.5f;
            float distanceFromPivot = Mathf.Abs(_fishResistance - pivot);
            // The accurate zone is the pivot plus or minus half the rod's catchability;
            // catchability 0.4 gives 0.3 to 0.7.
            bool isIncreasing = distanceFromPivot <= accuracyThreshold;
            {
                float accuracy;

                if (isIncreasing)
                {
                    // Inside the zone, accuracy runs from 1 at the pivot to 0.5 at the edge:
                    // resistance 0.6 with threshold 0.2 gives 1 - 0.1/0.2/2 = 0.75.
                    accuracy = 1f - distanceFromPivot / accuracyThreshold / 2f;
                    _positiveAccuracyTime += Time.deltaTime;
                }
                else
                {
                    // Outside the zone, accuracy goes negative, reaching -2 at the slider ends:
                    // resistance 0.8 with threshold 0.2 gives -(0.3-0.2)/(0.5-0.2)*2 ≈ -0.67.
                    accuracy = -(distanceFromPivot - accuracyThreshold) / (pivot - accuracyThreshold) * 2f;
                    _negativeAccuracyTime += Time.deltaTime;
                }

                _catch += catchSpeed * accuracy * Time.deltaTime;
                _catch = Mathf.Clamp(_catch, 0f, 1f);

                // Break only moves while catch is below 0.2. It falls inside the zone and climbs
                // to 1 over BREAK_TIME seconds when catch is zero. Otherwise it is capped at 0.3,
                // so the line cannot snap before catch reaches zero.
                if (_catch < 0.2f)
                {
                    if (isIncreasing)
                    {
                        _break = Mathf.Max(0f, _break - Time.deltaTime);
                    }
                    else if (_catch == 0f)
                    {
                        _break = Mathf.Min(1f, _break + Time.deltaTime / BREAK_TIME);
                    }
                    else
                    {
                        _break = Mathf.Min(0.3f, _break + Time.deltaTime / BREAK_TIME);
                    }

                    onWillBreak(_fish, _break);
                }
                else if (_break > 0f)
                {
                    // Climbing back to 0.2 clears any break progress at once.
                    _break = 0f;
                    onWillBreak(_fish, _break);
                }

                yield return null;
            }
        }

        // The clamp makes catch exactly 1 on success, so this equality is reachable; otherwise
        // break reached 1.
        if (_catch == 1f)
            OnFishCaught();
        else
            OnLineBroken();
    }

    private float CalcNextVelocityChange(float agility, float strength, float currentStrain)
    {
        const int minAgility = -1;
        const int maxAgility = 2;

        // Random.Range with int arguments excludes the maximum, so the strength-squared term is
        // added with a factor of -1, 0 or 1.
        float velocity = agility + (strength * strength) * Random.Range(minAgility, maxAgility);

        float estimatedStrain = currentStrain - _currentVelocity * velocity;

        // If the fish's velocity over this interval would push strain out of 0..1, the interval is
        // shortened to the time needed to reach that bound. For example, strain 0.5, velocity 0.3
        // and interval 2 would give -0.1, so the interval becomes 0.5/0.3 ≈ 1.67.
        if (estimatedStrain < 0)
        {
            velocity = currentStrain / Mathf.Abs(_currentVelocity);
        }
        else if (estimatedStrain > 1)
        {
            velocity = (1 - currentStrain) / Mathf.Abs(_currentVelocity);
        }

        return velocity;
    }

    public void ApplyResistanceVelocity(float velocity, float currentStrain)
    {
        // Input is scaled by 0.03 and summed until the fight loop takes it; velocity 2 adds 0.06
        // to the resistance on the next frame.
        _currentResistanceVelocity += velocity * _resistanceIntensity;
        _currentStrain = currentStrain;
    }

    /// <summary>
    /// Returns and clears the accumulated input, so each push is applied once.
    /// </summary>
    public float TakeResistanceVelocity()
    {
        float result = _currentResistanceVelocity;
        _currentResistanceVelocity = 0f;
        return result;
    }

    #endregion

    #region State

    private void OnLineBroken()
    {
        onLineBroken(_fish);
        // Reset only returns the state to Idle; the other fish fields keep their values until the
        // next bite.
        Reset();

        if (_fishObject)
        {
            ObjectPool.Dispose(_fishObject.gameObject);
            _fishObject = null;
        }

        UIController.ShowToastMessage(Utils.GetLocalized("UI.LineBroken"));
    }

    private void OnFishCaught()
    {
        _state = State.FishCaught;
        _fishObject.SetVisible(true);

        // Experience is multiplied by the 1 to 5 accuracy multiplier, and the lure's bonus
        // product, if any, is added to the same reward.
        _reward = Reward.Experience(_fish.GetExperience()*GetExperienceMultiplier()).SetActive(true);
        ProductCount bonusProduct = _fishingRod.lure.GetBonusProduct();
        if (bonusProduct != null)
        {
            _reward.Add(bonusProduct);
        }

        onFishCaught(_fish, _fishObject);
        FishingRegistry.instance.OnFishCaught(_fish);

        int cheer = GetExperienceMultiplier();

        // The cheer key index is the multiplier minus one, so it ranges from 0 to 4.
        string localizedCheer = Utils.GetLocalized("UI.Cheers" + (cheer - 1));
      
        CheerfulView.Show(localizedCheer,cheer);

    }

    private int GetExperienceMultiplier()
    {
        // Maps accuracy to five steps: 0.5 gives floor(2.5)+1 = 3, and full accuracy gives 6,
        // which is capped at 5.
        return Mathf.Min(5,Mathf.FloorToInt(overallAccuracy*5) + 1);
    }

    public void Reset()
    {
        _state = State.Idle;
    }

    public void ClaimFish()
    {
        onFishClaimed(_fish);
    }

    public void Cancel()
    {
        Reset();
        // Stops both the strain wait and the fight loop, so neither can later raise caught or
        // broken events.
        StopAllCoroutines();

        if (_fishObject != null)
        {
            ObjectPool.Dispose(_fishObject.gameObject);
        }
    }
    
    #endregion

    #region Getters

    public Reward reward
    {
        get { return _reward; }
    }

    public Vector3 fishPosition
    {
        get { return _fishObject != null ? _fishObject.transform.position : Vector3.zero; }
    }

    public float catchValue
    {
        get { return _catch; }
    }

    public float fishResistance
    {
        get { return _fishResistance; }
    }

    public float overallAccuracy
    {
        get
        {
            // Time outside the zone weighs double: 6 seconds in and 2 seconds out give 6/(6+4) =
            // 0.6.
            return (float)_positiveAccuracyTime/(_positiveAccuracyTime + (_negativeAccuracyTime*2f));
        }
    }

    public State state
    {
        get { return _state; }
    }

    public bool isFishing
    {
        // True from the cast until the fight ends.
        get { return _state != State.Idle && _state != State.FishCaught; }
    }
    
    #endregion
}
