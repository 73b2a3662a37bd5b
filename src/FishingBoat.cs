/*
 * Connects boat driving to a fishing minigame that a FishingController on the same object runs.
 * Awake subscribes to that controller's events and to animator events, then equips a starter rod.
 * AttachToInputPanel must run before the UI handlers, because it finds the throttle, slider, bars
 * and wheel they use. Throwing a lure hides the driving controls and hands the rod to the
 * controller, whose events drive the UI, sounds and line length, while Take brings the boat back
 * to idle. Update eases the rope section length toward _lineLength each frame and refreshes the
 * progress bars while a fish is hooked.
 */
using System;
using System.Linq;
using UnityEngine;

public class FishingBoat : BoatVehicle {

    [SerializeField]
    private Transform _rodAnchor;
    [SerializeField]
    private Transform _baitAnchor;
    private FishingRod                  _rod;
    private FishingRodComponent         _fishingRodComp;
    private FishingController           _fishingController;
    [SerializeField]
    private Animator                    _fishCatchAnimator;
    private VelocitySlider              _slider;
    private BoatThrottle                _throttle;
    private ProgressBar                 _resistanceBar;
    private ProgressBar                 _catchIndicator;
    private ProgressButton              _catchBar;
    private GameObject                  _steeringWheel;
    private RectTransform               _catchabilityRect;
    private UnityEngine.UI.Button       _luresButton;

    [SerializeField]
    private float                       _lineLength = 0.2f;
    [SerializeField]
    private float                       _ropeSpeed = 4f;

    private FishMovementController      _fishModel;

    public FishingController fishingController { get { return _fishingController; } }

    protected override void Awake() {
        base.Awake();

        // The listener on _animator sends numeric animation events to OnAnimatorEvent; the catch
        // animator gets a listener added if it has none, so both use the same sound mapping.
        var fishingRodAnimationListener = _animator.GetComponent<AnimatorEventListener>();
        fishingRodAnimationListener.onEvent += OnAnimatorEvent;
        if (_fishCatchAnimator) {
            fishingRodAnimationListener = _fishCatchAnimator.gameObject.GetOrAddComponent<AnimatorEventListener>();
            fishingRodAnimationListener.onEvent += OnAnimatorEvent;
        }

        _fishingController = GetComponent<FishingController>();
        _fishingController.onBaitTaken += OnBaitTaken;
        _fishingController.onFishTaken += OnFishTaken;
        _fishingController.onLineBroken += OnLineBroken;
        _fishingController.onFishCaught += OnFishCaught;
        _fishingController.onFishClaimed += OnFishClaimed;
        _fishingController.onWillBreak += OnWillBreak;

        // The boat starts with a RookieRod; ReadState calls EquipRod again after loading and
        // replaces it.
        EquipRod(new RookieRod());
    }

    protected virtual void Start() {
        ResetCenterOfMass();
    }

    public override void AttachToInputPanel(Transform inputPanel) {
        base.AttachToInputPanel(inputPanel);

        // These are fixed child paths in the boat panel; if a child is missing, Find returns null
        // and the GetComponent call after it fails.
        _luresButton = inputPanel.Find("FishingButton").GetComponent<UnityEngine.UI.Button>();
        _luresButton.onClick.SetListener(ToggleLuresPanel);

        _slider = inputPanel.Find("FishingRodInput/Slider").GetComponent<VelocitySlider>();
        // Removing before adding leaves a single subscription even if the panel is attached more
        // than once.
        _slider.onVelocity -= OnSliderVelocity;
        _slider.onVelocity += OnSliderVelocity;

        _throttle = inputPanel.Find("Throttle").GetComponent<BoatThrottle>();
        // Assigning the callbacks directly replaces any earlier ones instead of adding to them.
        _throttle.onThrottle = OnThrottle;
        _throttle.onThrottleReleased = Release;

        _resistanceBar = inputPanel.Find("FishingRodInput/ProgressBar").GetComponent<ProgressBar>();
        _catchBar = inputPanel.Find("FishingRodInput/CatchBar").GetComponent<ProgressButton>();
        _catchIndicator = inputPanel.Find("CatchIndicator").GetComponent<ProgressBar>();
        _steeringWheel = inputPanel.Find("Wheel").gameObject;

        var infoButton = inputPanel.Find("InfoButton").GetComponent<UnityEngine.UI.Button>();
        infoButton.onClick.SetListener(() => {
            UIController.instance.ShowFishingHintPanel(null, false);
        });

        // This Background rect holds the catchability zone that OnFishTaken resizes.
        _catchabilityRect = _resistanceBar.transform.Find("Background") as RectTransform;

        // Passing true keeps steering and throttle visible and hides every fishing indicator at
        // the start.
        ResetIndicators(true);
    }

    public override Transform GetInputPanel() {
        return UIController.boatPanel;
    }

    protected override void OnPanelShow(Panel obj) {
        // Lure selection panels and their child panels skip the base reaction to a shown panel.
        if (obj is LureSelectionPanel || obj.parent is LureSelectionPanel) {
            return;
        }
        base.OnPanelShow(obj);
    }

    private void OnThrottle(float value) {
        // Negative values reverse, so -0.4 calls MoveBackward(0.4); zero also goes to
        // MoveBackward(0).
        if (value > 0f) {
			MoveForward(value);
		} else {
			MoveBackward(-value);
		}
    }

    public override void StopEngine() {
        base.StopEngine();

        // Zeroing throttle and turn angle leaves the controls neutral once the engine stops.
        _throttle.throttle = 0f;
        turnAngle = 0f;

        if (Panel.IsShowing<LureSelectionPanel>()) {
            Panel.DismissCurrent(true);
        }

        // An active fishing session is cancelled and the rod is reeled in with the driving
        // controls left hidden.
        if (_fishingController.isFishing) {
            _fishingController.Cancel();
            Take(false);
        }
    }

    protected override float GetCollisionEnergyThreshold() {
        // This boat reacts to collisions at half the energy the base vehicle needs; a base value
        // of 10 becomes 5.
        return base.GetCollisionEnergyThreshold() / 2;
    }

    private void OnSliderVelocity(float velocity, float currentValue) {
        // When the slider moves after a bite, the panel's "Take" prompt animation is switched off.
        if (_fishingController.state == FishingController.State.BaitTaken) {
            GetInputPanel().GetComponent<Animator>().SetBool("Take", false);
        }
        _fishingController.ApplyResistanceVelocity(velocity, currentValue);
    }

    private void OnAnimatorEvent(int value) {
        // Codes 0, 1 and 2 map to sounds, and 2 plays two of them; any other value is ignored.
        switch (value) {
            case 0: SoundManager.instance.Play("throw"); break;
            case 1: SoundManager.instance.Play("waterSplash"); break;
            case 2:
                SoundManager.instance.Play("fishCaught"); 
                SoundManager.instance.Play("sparkles"); 
                break;
        }
    }

    public bool ThrowFishingNet(FishingNetProduct net) {
        FishingSector sector = GetCurrentSector();

        // Fails with a toast when the boat is outside every sector, the sector is not repaired, or
        // a net already sits in it.
        if (!CanThrowFishingNet(sector)) {
            UIController.ShowToastMessage(Utils.GetLocalized("UI.CantThrowNet"));
            return false;
        }

        // The net loads asynchronously, so true is returned before the net exists.
        ObjectPool.GetObjectAsync<GameObject>("Prefabs/Buildings/FishingNet/FishingNet", (o) => {
            var fishingNet = o.GetComponent<FishingNet>();
            
            o.transform.position = transform.position;
            
            // The target is 5 units from the boat at the ripple-free water level, and the net
            // moves there over 1.5 with deceleration.
            Vector3 netTarget = FindNetThrowTarget(sector, 5f);
            netTarget.y = WaterController.instance.waterLevelNoRipple;

            new TransformInterpolator(o.transform, new DecelerateInterpolator(), 1.5f).Transform(netTarget);

            fishingNet.OnFishingNetThrown(sector, net);
        });

        return true;
    }

    private Vector3 FindNetThrowTarget(FishingSector sector, float length) {
        var bounds = sector.GetBounds();

        // first, try in front of boat
        var target = transform.position + transform.forward * length;

        // The target turns around the boat in 45° steps (360 / 8) until it lies inside the sector.
        // At most eight turns run, which bring it back to the front, so if no step fits the front
        // point is returned.
        int count = 0;
        int maxSteps = 8;
        var step = Quaternion.Euler(0, 360f / maxSteps, 0f);

        while (!bounds.ContainsXZ(target) && count++ < maxSteps) {
            target = target.RotateAroundPivot(transform.position, step);
        }

        return target;
    }

    private bool CanThrowFishingNet(FishingSector sector) {
        // Only one net per sector: any FishingNet building whose fishingSectorIndex matches blocks
        // a new throw.
        return sector != null && sector.IsRepaired() && !GameController.buildings.Any(b => b is FishingNet && (b as FishingNet).fishingSectorIndex == sector.index);
    }

    public void EquipRod(FishingRod rod) {
        _rod = rod;
        // The old rod component goes back to the pool before the prefab named after the new rod's
        // class loads.
        ObjectPool.DisposeComponent(_fishingRodComp);
        // The last delegate reports whether rod is still the equipped rod at the time the load
        // completes.
        ObjectPool.GetObjectAsync<GameObject>("Prefabs/Buildings/Fisherman/" + rod.GetType().Name, delegate(GameObject go) {
            _fishingRodComp = go.GetComponent<FishingRodComponent>();
            _fishingRodComp.rope.ropeSectionLength = _lineLength;
            _fishingRodComp.fishingRod = rod;
            go.transform.SetParent(_rodAnchor, false);
        }, (GameObject go) => { return (_rod == rod); });
    }

    public bool IsRodEquipped(FishingRod rod) {
        // Compares runtime types, so two instances of the same rod class count as equipped.
        return (_rod != null && _rod.GetType().Equals(rod.GetType()));
    }

    public void Throw(Lure lure) {
        EquipLure(lure);

        var sector = GetCurrentSector();
        // Marks the sector under the boat as being fished; Take clears this flag again.
        sector.SetIsFishing(true);

        _animator.SetTrigger("Throw");

        _fishingController.OnFishingRodThrown(_fishingRodComp, lure, sector);
        // The lure gets a delegate that returns the bait anchor's current position each time it is
        // called.
        _fishingRodComp.OnLureEquipped(lure, delegate {
            return _baitAnchor.position;
        });

        // don't allow any user input while in fishing state
        SetControlVisible(false);
    }

    public bool IsOnActiveSector() {
        var sector = GetCurrentSector();
        return sector != null && sector.fill > 0;
    }

    public bool CanThrow() {
        // Tests the point one boat length ahead (the bounds' z size), not the boat's own position.
        var sector = GetSector(_rigidbody.position + transform.forward * GetBounds().size.z);
        return sector != null && sector.IsRepaired();
    }

    public FishingSector GetCurrentSector() {
        return GetSector(_rigidbody.position);
    }

    private FishingSector GetSector(Vector3 position) {
        // Returns the first sector whose bounds contain the point in XZ, or null when none does;
        // if sectors overlap, list order decides.
        return GameController.fishingSectors.FirstOrDefault(fs => fs.GetBounds().ContainsXZ(position));
    }

    private void EquipLure(Lure lure) {
        // Only the first child is disposed, then the async load parents the new lure under the
        // anchor.
        if (_baitAnchor.childCount > 0) {
            ObjectPool.Dispose(_baitAnchor.GetChild(0).gameObject);
        }

        if (lure != null) {
            ObjectPool.GetObjectAsync<GameObject>(Prefabs.GetProductName(lure.GetType()), delegate(GameObject go) {
                go.transform.SetParent(_baitAnchor, false);
            });
        }
    }

    protected virtual void SetControlVisible(bool visible) {
        _steeringWheel.SetActive(visible);
        _throttle.gameObject.SetActive(visible);

        // Hiding the controls also calls Release, because the player cannot let go of a hidden
        // throttle.
        if (!visible) Release();
    }

    protected override void Update() {
        base.Update();

        // _fishingRodComp stays null until the async rod load finishes, so nothing below runs
        // before then.
        if (!_fishingRodComp) {
            return;
        }
        // Exponential easing: with _ropeSpeed 4 at 60 fps, each frame closes about 6.7% (4/60) of
        // the gap to _lineLength.
        _fishingRodComp.rope.ropeSectionLength = Mathf.Lerp(_fishingRodComp.rope.ropeSectionLength, _lineLength, Time.deltaTime * _ropeSpeed);

        switch (_fishingController.state) {
            case FishingController.State.FishTaken: {
                _resistanceBar.SetProgress(_fishingController.fishResistance);
                _catchIndicator.SetProgress(_fishingController.catchValue);
                _catchIndicator.transform.position = UIController.WorldToCanvasPoint(_fishingController.fishPosition);
                // The catch bar never looks empty: catchValue 0 shows 0.1, 0.5 shows 0.55 and 1
                // shows 1.
                _catchBar.SetProgress(0.1f + _fishingController.catchValue * 0.9f);
            } break;
            case FishingController.State.FishCaught: {
                // _fishModel is set in OnFishCaught; AnimateFish runs once that model reports a
                // target position.
                if (_fishModel.HasTargetPosition()) {
                    AnimateFish();
                }
            } break;
        }
    }

    /// <summary>
    /// Reel-in sequence: the line jumps to 0.5 at once, and after one second the target returns to
    /// 0.2, which Update then eases toward.
    /// </summary>
    private void Take(bool fishingBoatControlVisible = true) {
        SoundManager.instance.Stop(gameObject);

        GetInputPanel().GetComponent<Animator>().SetBool("Fish", false);
        GetCurrentSector().SetIsFishing(false);
        _animator.SetTrigger("Take");

        LenghtenLine();
        _fishingRodComp.rope.ropeSectionLength = _lineLength;
        Invoke(ShortenLine, 1f);

        ResetIndicators(fishingBoatControlVisible);

        EquipLure(null);
        _fishingRodComp.OnLureEquipped(null, null);

        SetControlVisible(true);
    }

    private void AnimateFish() {
        _fishingController.Reset();

        _fishCatchAnimator.gameObject.SetActive(true);
        var lookAtPosition = CameraController.instance.transform.position;
        // Zeroing y keeps the catch animator turning toward the camera roughly about the vertical
        // axis.
        lookAtPosition.y = 0f;
        _fishCatchAnimator.transform.LookAt(lookAtPosition);

        Transform wrapper = _fishCatchAnimator.transform.Find("Wrapper");

        _fishModel.StopMoving();
        // The fish is parented into Wrapper with zeroed local pose so the "Catch" animation
        // carries it, and it is disposed 4 later.
        _fishModel.transform.SetParent(wrapper, false);
        _fishModel.transform.localPosition = Vector3.zero;
        _fishModel.transform.localRotation = Quaternion.identity;
        ObjectPool.Dispose(_fishModel.gameObject, 4f);

        _fishCatchAnimator.SetTrigger("Catch");
    }

    private void ResetIndicators(bool fishingBoatControlVisible = true) {
        _catchIndicator.gameObject.SetActive(false);
        _slider.gameObject.SetActive(false);
        // Resets the underlying UI slider so the next bite starts from zero.
        _slider.GetComponent<UnityEngine.UI.Slider>().normalizedValue = 0f;
        _throttle.throttle = 0f;
        _resistanceBar.gameObject.SetActive(false);
        _catchBar.gameObject.SetActive(false);
        
        SetControlVisible(fishingBoatControlVisible);
    }

    private void LenghtenLine() {
        _lineLength = 0.5f;
    }

    private void ShortenLine() {
        _lineLength = 0.2f;
    }

    private void OnBaitTaken(Fish fish) {
        _slider.gameObject.SetActive(true);
        SetControlVisible(false);

        GetInputPanel().GetComponent<Animator>().SetBool("Take", true);

        SoundManager.instance.Play("fishCatch", gameObject, true, false);
    }

    private void OnFishTaken(Fish fish) {
        SoundManager.instance.Stop(gameObject);
        SoundManager.instance.Play("fishingReel", gameObject, true, false);

        GetInputPanel().GetComponent<Animator>().SetBool("Fish", true);

        _resistanceBar.gameObject.SetActive(true);
        _resistanceBar.SetContentImageColor(CollectibleListItem.GetColorFrameForType(fish.GetType()));

        _catchBar.gameObject.SetActive(true);
        _catchIndicator.gameObject.SetActive(true);

        var catchabilityRect = _catchabilityRect.GetChild(0) as RectTransform;
        // Insets the zone evenly from top and bottom: catchability 0.8 with a height of 100 gives
        // offset 10, so the zone covers the middle 80.
        float offset = (1f - _fishingRodComp.fishingRod.GetCatchability()) * _catchabilityRect.rect.height / 2;

        catchabilityRect.offsetMax = new Vector2(catchabilityRect.offsetMax.x, -offset);
        catchabilityRect.offsetMin = new Vector2(catchabilityRect.offsetMin.x, offset);
    }

    private void OnWillBreak(Fish fish, float breakValue) {
        var animator = GetInputPanel().GetComponent<Animator>();
        // The animator reads the controller's break value to show how near the line is to
        // snapping.
        animator.SetFloat("Break", breakValue);
    }

    private void OnLineBroken(Fish fish) {
        Take();

        SoundManager.instance.Play("fishingLineBroken", gameObject, false, false);
    }

    private void OnFishCaught(Fish fish, FishMovementController fishObject) {
        GetCurrentSector().OnFishCaught(fish);
        // Each caught fish uses up one lure.
        _fishingRodComp.lure.Spend(1);

        Take(fishingBoatControlVisible: false);
          
        // The fish model swims to the catch animator, where Update hands it to AnimateFish.
        fishObject.MoveToTarget(_fishCatchAnimator.transform.position, false);
        fishObject.SetInPanic(true);

        _fishModel = fishObject;

        StopEngine();

        // The result panel opens after 4, the same delay after which AnimateFish disposes the fish
        // model.
        Invoke(delegate {
            UIController.instance.ShowFishCaughtPanel(fish);
        }, 4f);
    }

    private void OnFishClaimed(Fish fish) {
        Take();
    }

    public override bool OnClick(UnityEngine.EventSystems.PointerEventData eventData) {
        // While the engine runs, clicking the boat toggles the lure panel instead of the base
        // click behaviour.
        if (engineOn) {
            ToggleLuresPanel();
            return true;
        }

        return base.OnClick(eventData);
    }

    private void ToggleLuresPanel() {
        // The toggle is ignored while a fishing session is running.
        if (_fishingController.isFishing) {
            return;
        }

        if (Panel.IsShowing<LureSelectionPanel>()) {
            Panel.current.Dismiss();
        } else {
            SetControlVisible(false);
            // The close callback brings the controls back unless a throw started from the panel.
            UIController.instance.ShowLureSelectionPanel(this, p => {
                if (!_fishingController.isFishing)
                    SetControlVisible(true); 
            });
        }
    }

    public override void WriteState(ES2Writer writer) {
        // Only the rod's class name is saved; ReadState turns it back into a type with
        // Type.GetType.
        writer.Write(_rod.GetType().Name);
    }

    public override void ReadState(StateReader reader) {
        var type = Type.GetType(reader.Read<string>());
        EquipRod(FishingRegistry.instance.GetFishingRod(type));
    }
}
