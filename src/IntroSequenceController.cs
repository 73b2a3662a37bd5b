/*
 * Scripts the game's opening sequence. LaunchIntro stages the scene: it upgrades the start
 * buildings, places the train, freezes the cat, captures the truck's start position and points the
 * camera. It then fills _introSteps with timed actions and runs them one by one in a coroutine.
 * The steps fade captions, move the dog, drive the tractor and the truck, and steer the camera.
 * The last step calls FinishIntro. The skip button calls FinishIntro early. FinishIntro stops the
 * coroutine, closes the curtains, fades the sepia effect out and destroys the object. ClearStuff
 * puts the staged scene back to its starting state and fires INTRO_FINISHED. It runs once,
 * whichever path reaches it first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class IntroSequenceController : Handler {

    [SerializeField]
    private Material[] _materials;

    private Transform _wrapperA;
    private Transform _curtainA;

    private Transform _wrapperB;
    private Transform _curtainB;

    /// <summary>
    /// Kept so that AnimateCurtains can stop a curtain move that is still running before it starts
    /// a new one.
    /// </summary>
    private TransformInterpolator _curtainATransformer;
    private TransformInterpolator _curtainBTransformer;

    private Image _backgroundImage;

    private Text _introLabel;

    /// <summary>
    /// Each entry's delay is the wait before its action runs, counted from the previous action. It
    /// is not counted from the start of the intro.
    /// </summary>
    private List<IntroAction> _introSteps = new List<IntroAction>();
    /// <summary>
    /// Distance each curtain slides. It is set in LaunchIntro, so AnimateCurtains needs LaunchIntro
    /// to have run first.
    /// </summary>
    private float _curtainHeight;

    private GameObject _tractor;
    /// <summary>
    /// Captured before the truck drives off, so that ClearStuff can put it back.
    /// </summary>
    private Vector3 _deliveryTruckStartPos;

    private Shader _baseShader;
    private Shader _blackWhiteShader;

    private Button _skipButton;

    /// <summary>
    /// Non-null only while the step sequence is running. FinishIntro uses it as its run-once guard.
    /// </summary>
    private Coroutine _introCoroutine;

    private SepiaEffect _sepia;

    /// <summary>
    /// Set on the first ClearStuff call so that later calls return at once.
    /// </summary>
    private bool _stuffCleared;

    protected virtual void Awake() {
        _baseShader = Shader.Find("Mobile/Diffuse");
        _blackWhiteShader = Shader.Find("Custom/Black-White Diffuse");

        _wrapperA = transform.Find("WrapperA");
        _wrapperB = transform.Find("WrapperB");
        _curtainA = _wrapperA.GetChild(0);
        _curtainB = _wrapperB.GetChild(0);

        _skipButton = _curtainA.transform.GetComponentInChildren<Button>();
        _skipButton.onClick.AddListener(() => SkipIntro());
        _skipButton.GetComponentInChildren<Text>().text = Utils.GetLocalized("UI.Skip");

        _introLabel = transform.Find("WrapperB/Image/IntroText").GetComponent<Text>();
        _backgroundImage = transform.Find("BackgroundImage").GetComponent<Image>();

        // Adds the sepia camera effect if it is missing. FinishIntro later fades its blend from 1
        // to 0 and then removes it.
        _sepia = Camera.main.gameObject.GetOrAddComponent<SepiaEffect>();
        _sepia.enabled = true;
    }

    public void LaunchIntro() {
        SoundManager.instance.Play("introMusic", SoundManager.Layer.FOREGROUND, false);
        Events.Trigger(GameEvent.Type.INTRO_STARTED);

        // Makes the full-screen background catch pointer input during the intro. FinishIntro turns
        // this off again.
        _backgroundImage.raycastTarget = true;

        _deliveryTruckStartPos = GameController.ordersBoard.deliveryTruck.transform.position;

        // The curtain's rect height is in canvas units. Multiplying by the scale factor converts
        // it to the units that transform positions use. A height of 200 with a scale factor of 1.5
        // gives a slide of 300.
        _curtainHeight = _curtainA.GetComponent<Image>().rectTransform.rect.height * UIController.canvas.scaleFactor;

        _tractor = FindObjectOfType<Tractor>().gameObject;

        // Level 1 gives the intro a built-up farm. ClearStuff drops the buildings back to level 0.
        UpgradeStartBuildings(1);

        TrainStation trainStation = GameController.trainStation;
        trainStation.train.transform.position = trainStation.stopPoint.position;
        trainStation.train.gameObject.SetActive(true);

        CameraController.instance.SetLookAt(GameObject.Find("SpawnPoints/CameraIntro").transform.position);
        CameraController.instance.ZoomTo(0.4f, 30);
        CameraController.instance.FocusOnTarget(GameController.home.gameObject, 0, 50);

        // First() throws if no Dog is in the animals list, so the intro needs a dog and a cat in
        // the scene. Both are captured here and used by the step lambdas later.
        Dog dog = (Dog)GameController.animals.Where(p => p is Dog).First();
        dog.movement.StopMoving();

        {
            Cat cat = (Cat)GameController.animals.Where(p => p is Cat).First();
            cat.SetFreeze(true);
            cat.FellAsleep();

            // The delays run in sequence: curtains open at 0 s, the first phrase appears at 1.5 s
            // and hides at 4.5 s, and the second phrase appears at 6 s.
            _introSteps.Add(new IntroAction(() => AnimateCurtains(true), 0));

            _introSteps.Add(new IntroAction(() => SetLabelText(Utils.GetLocalized("Intro.Phrase1")), 1.5f));
            _introSteps.Add(new IntroAction(() => SetLabelText(null), 3f));

            _introSteps.Add(new IntroAction(() => SetLabelText(Utils.GetLocalized("Intro.Phrase2")), 1.5f));
            // The waypoints are looked up with GameObject.Find when the step runs, not when it is
            // queued.
            _introSteps.Add(new IntroAction(() => dog.movement.MoveToTarget(GameObject.Find("DogWaypoint").transform.position, true), 0f));
            _introSteps.Add(new IntroAction(() => SetLabelText(null), 3f));

            _introSteps.Add(new IntroAction(() => SetLabelText(Utils.GetLocalized("Intro.Phrase3")), 1.5f));
            _introSteps.Add(new IntroAction(() => dog.movement.MoveToTarget(GameObject.Find("DogWaypoint").transform.position, true), 1f));
            _introSteps.Add(new IntroAction(() => SetLabelText(null), 2f));
            _introSteps.Add(new IntroAction(() => {
                CameraController.instance.FocusOnTarget(dog.gameObject, 0, 5);
                CameraController.instance.ZoomTo(0.7f, 10);
            }, 0f));
            _introSteps.Add(new IntroAction(() => SetLabelText(Utils.GetLocalized("Intro.Phrase4")), 1.5f));

            _introSteps.Add(new IntroAction(() => {
                // Adds the controller component type that Stick reports, then starts the stick
                // play at the dog's current position.
                ToyController controller = dog.gameObject.AddComponent(new Stick().GetControllerType()) as ToyController;
                controller.StartPlay(new Stick(), dog.transform.position);
            }, 0.5f));

            // run tractor
            _introSteps.Add(new IntroAction(() => {
                IntroTractorMovementController movementController = _tractor.transform.GetChild(0).gameObject.GetOrAddComponent<IntroTractorMovementController>();
                // A kinematic rigidbody is not moved by physics, so the path controller alone
                // drives the tractor.
                _tractor.GetComponentInChildren<Rigidbody>().isKinematic = true;

                TractorController tc = _tractor.GetComponentInChildren<TractorController>();
                tc.StartEngine();
                tc.SetHarvesterEnabled(false);
                movementController.FollowPath(GameObject.Find("PlayArea/FieldWaypoint").GetComponent<Waypoint>(), Waypoint.Destination.END);

                // The harvester is started one unit of Invoke's delay after the engine, not
                // together with it.
                Invoke(() => tc.SetHarvesterEnabled(true), 1f);
            }, 1.5f));

            _introSteps.Add(new IntroAction(() => dog.movement.MoveToTarget(GameObject.Find("DogWaypoint2").transform.position, true), 1.5f));
            _introSteps.Add(new IntroAction(() => SetLabelText(null), 0.5f));

            _introSteps.Add(new IntroAction(() => {
                CameraController.instance.ZoomTo(0.5f, 30);
                CameraController.instance.Follow(_tractor.GetComponentInChildren<TractorController>().gameObject, true, 1);
                CameraController.instance.SetTargetSmooth(0.4f);
            }, 1.5f));

            _introSteps.Add(new IntroAction(() => SetLabelText(Utils.GetLocalized("Intro.Phrase5")), 2f));

            _introSteps.Add(new IntroAction(() => SetLabelText(null), 3f));

            // focus on truck
            _introSteps.Add(new IntroAction(() => {
                CameraController.instance.FocusOnTarget(GameController.ordersBoard.deliveryTruck.gameObject, 0, 10f);
                GameController.ordersBoard.deliveryTruck.SetDeliveryBoxesVisibility(true);
            }, 3f));

            _introSteps.Add(new IntroAction(() => SetLabelText(null), 0));
            _introSteps.Add(new IntroAction(() => {
                GameController.ordersBoard.deliveryTruck.movementController.FollowPath(GameObject.Find("PlayArea/TruckWaypoint").GetComponent<Waypoint>(), Waypoint.Destination.END);
                GameController.ordersBoard.deliveryTruck.StartEngine();
                CameraController.instance.Follow(GameController.ordersBoard.deliveryTruck.gameObject, true, 3);
            }, 1f));

            _introSteps.Add(new IntroAction(() => SetLabelText(Utils.GetLocalized("Intro.Phrase6")), 1.5f));
            _introSteps.Add(new IntroAction(() => SetLabelText(null), 4f));

            _introSteps.Add(new IntroAction(() => SetLabelText(Utils.GetLocalized("Intro.Phrase7")), 2f));

            _introSteps.Add(new IntroAction(() => {
                // Zooms fully out just before the background image fades in. The scene reset in
                // ClearStuff then happens behind that image.
                CameraController.instance.ZoomTo(0, 10);
            }, 0.45f));

            _introSteps.Add(new IntroAction(() => SetLabelText(null), 2.55f));

            _introSteps.Add(new IntroAction(() => ShowHideComponent(_backgroundImage, true), 0));

            _introSteps.Add(new IntroAction(() => SetLabelText(Utils.GetLocalized("Intro.Phrase8")), 1.5f));
            _introSteps.Add(new IntroAction(() => {
                SetLabelText(null);
                // On a watched intro, the scene is reset here, while the background still covers
                // the view.
                ClearStuff();
            }, 3f));
            _introSteps.Add(new IntroAction(() => {
                ShowHideComponent(_backgroundImage, false);
                CameraController.instance.FocusOnTarget(GameController.home.gameObject, 0, 30);
            }, 2));

            // FinishIntro(false) logs the watched analytics. If the intro was skipped, the
            // coroutine is already stopped and this step never runs.
            _introSteps.Add(new IntroAction(() => FinishIntro(false), 0.2f));

            _introCoroutine = StartCoroutine(ExecuteIntroActions());
        }
    }

    /// <summary>
    /// WaitForSeconds runs before each action, so a step with delay 0 follows the previous one
    /// without a timed wait. Stopping the coroutine drops every step not yet run.
    /// </summary>
    IEnumerator ExecuteIntroActions() {
        foreach (var ia in _introSteps) {
            yield return new WaitForSeconds(ia.delay);

            ia.action();
        }
    }

    /// <summary>
    /// Logs the skip and then finishes the intro. After that it fades the foreground music to
    /// silence over 3. Once that time has passed it stops the layer and restores full volume, so
    /// later foreground sounds play at normal level.
    /// </summary>
    public void SkipIntro() {
        MyGameAnalytics.LogDesign(GameEvent.Type.INTRO_FINISHED.ToString(), "skip");
        MyGameAnalytics.LogDesign("TUTORIAL_STEP", "0_T_Intro");

        CameraController.instance.FocusOnTarget(GameController.home.gameObject, 0, 10);

        FinishIntro(true);

        SoundManager.instance.SetVolume(0f, SoundManager.Layer.FOREGROUND, 3f);
        // Scheduled on GameController because this object is destroyed when the sepia fade ends.
        GameController.instance.Invoke(() => {
            SoundManager.instance.Stop(SoundManager.Layer.FOREGROUND);
            SoundManager.instance.SetVolume(1f, SoundManager.Layer.FOREGROUND, 0);
        }, 3f);
    }

    /// <summary>
    /// The train station only takes level 0 or 1. Level 2 would still give the station 1, while the
    /// other three buildings would get 2.
    /// </summary>
    private void UpgradeStartBuildings(int level) {
        GameController.home.UpgradeTo(level);
        GameController.siloBuilding.UpgradeTo(level);
        GameController.barnBuilding.UpgradeTo(level);
        GameController.trainStation.UpgradeTo(level <= 0 ? 0 : 1);
    }

    /// <summary>
    /// Called both by the last step and by SkipIntro. Whichever comes second finds _introCoroutine
    /// null and returns, so the fade, the destroy and the analytics happen once.
    /// </summary>
    private void FinishIntro(bool skipped) {
        if (_introCoroutine == null) return;

        StopCoroutine(_introCoroutine);
        _introCoroutine = null;

        AnimateCurtains(false);
        SetLabelText(null);

        ValueInterpolator interpolator = new ValueInterpolator(new AccelerateInterpolator(1f), 5);
        // Blends the sepia effect from full (1) to none (0). When the blend ends, the intro object
        // is destroyed and the effect component is removed.
        interpolator.Transform(new ValueInterpolator.NumberInterpolation(1, 0, value => {
            _sepia.blend = value;
        }));
        interpolator.onTransformationEnd = () => {
            ObjectPool.Destroy(gameObject, 0);
            GameObject.Destroy(_sepia);
        };

        _backgroundImage.raycastTarget = false;

        // When skipped, ClearStuff may not have run yet and it runs at most once; when watched,
        // the step before already ran it.
        if (skipped) {
            ClearStuff();
        } else {
            LogIntroFinishedWithoutSkip();
        }
    }

    /// <summary>
    /// Undoes the intro staging. The truck stops and returns to its captured position and rotation.
    /// The tractor and the buildings go back to level 0. The train is hidden at its start point.
    /// Storage is re-initialised and INTRO_FINISHED is fired.
    /// </summary>
    private void ClearStuff() {
        if (_stuffCleared) return;
        _stuffCleared = true;

        DeliveryTruck truck = GameController.ordersBoard.deliveryTruck;
        truck.StopEngine();
        truck.movementController.StopMoving();
        truck.SetDeliveryBoxesVisibility(false);
        truck.transform.rotation = Quaternion.identity;
        truck.transform.position = _deliveryTruckStartPos;

        _tractor.GetComponent<Tractor>().UpgradeTo(0);
        UpgradeStartBuildings(0);

        TrainStation trainStation = GameController.trainStation;
        trainStation.train.transform.position = trainStation.startPoint.position;
        trainStation.train.gameObject.SetActive(false);

        Storage.Init();

        Events.Trigger(GameEvent.Type.INTRO_FINISHED);
    }

    private void LogIntroFinishedWithoutSkip() {
        MyGameAnalytics.LogDesign(GameEvent.Type.INTRO_FINISHED.ToString(), "watched");
        MyGameAnalytics.LogDesign("TUTORIAL_STEP", "0_T_Intro");
    }

    /// <summary>
    /// With enter true, curtain A moves down and curtain B moves up by _curtainHeight. With enter
    /// false, both reverse. Each move is taken from the curtain's current position, so stopping a
    /// move halfway shifts the end point.
    /// </summary>
    private void AnimateCurtains(bool enter) {
        if (_curtainATransformer != null && _curtainATransformer.isTransforming) {
            _curtainATransformer.Stop();
        }
        if (_curtainBTransformer != null && _curtainBTransformer.isTransforming) {
            _curtainBTransformer.Stop();
        }

        _curtainATransformer = new TransformInterpolator(_curtainA, 2f);
        
        Vector3 t = _curtainA.position;
        t.y -= enter ? _curtainHeight : -_curtainHeight;
        _curtainATransformer.Transform(t);

        _curtainBTransformer = new TransformInterpolator(_curtainB, 2f);
        t = _curtainB.position;
        t.y += enter ? _curtainHeight : -_curtainHeight;
        _curtainBTransformer.Transform(t);
    }

    /// <summary>
    /// Null hides the label but keeps its old text, so the previous phrase stays visible while it
    /// fades out.
    /// </summary>
    private void SetLabelText(string text) {
        if (text != null) {
            _introLabel.text = text;
        }
        ShowHideComponent(_introLabel, text != null);
    }

    /// <summary>
    /// Fades only the alpha, to 1 or 0, with a decelerating curve. The RGB channels stay as they
    /// are.
    /// </summary>
    private void ShowHideComponent(MaskableGraphic component, bool show) {
        Color color = component.color;
        color.a = (show) ? 1 : 0;

        ColorInterpolator backgroundColorTransformer = new ColorInterpolator(component, new DecelerateInterpolator(2f), 2f);
        backgroundColorTransformer.Transform(color);
    }

    /// <summary>
    /// One queued step of the intro. Its delay is the wait before the action runs.
    /// </summary>
    private class IntroAction {
        public Action action;
        public float delay;

        public IntroAction(Action action, float delay) {
            this.action = action;
            this.delay = delay;
        }
    }
}
