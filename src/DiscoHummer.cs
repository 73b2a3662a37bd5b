/*
 * Runs a timed disco on a clickable object. A click opens the disco panel. StartDisco adds the UI
 * layer and hides the model, and three seconds later it activates the state, animation, sound and
 * a countdown that ticks once a second. StopDisco reverses each of these steps, and the countdown
 * calls it when time runs out. Settings come from game parameters during initialization, which
 * also stores a leave date for the offer.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

public class DiscoHummer : ClickableComponent
{
    public enum State
    {
        IDLE = 0,
        ACTIVE = 1
    }

    private State _state;

    private int _duration;
    private int _minutesOfferValid;
    private float _productionBonus;
    private int _priceNextActivation;
    /// <summary>
    /// Starts at zero, so the first activation is free; each activation then adds the
    /// next-activation price, giving 0, then P, then 2P.
    /// </summary>
    private int _price;
    private int _timeLeft;

    private GameObject _model;

    protected override void OnGameInitialized()
    {
        _duration = GameController.parameters.GetParam<int>("General", "DISCO_DURATION_TIME", Params.VALUE);
        _minutesOfferValid = GameController.parameters.GetParam<int>("General", "DISCO_MINUTES_OFFER_VALID", Params.VALUE);
        _priceNextActivation = GameController.parameters.GetParam<int>("General", "DISCO_PRICE_NEXT_ACTIVATION", Params.VALUE);
        _productionBonus = GameController.parameters.GetParam<float>("General", "DISCO_PRODUCTION_BONUS", Params.VALUE);
        _model = transform.Find("Model").gameObject;

        TimeSpan offerValidSpan = new TimeSpan(0, _minutesOfferValid, 0);

        // The leave date is the current time plus the offer minutes, saved as a string and
        // overwritten on each initialization.
        Utils.SaveDiscoHummerLeaveDate(Convert.ToString(DateTime.Now + offerValidSpan));
    }

    public override bool OnClick(PointerEventData eventData)
    {
        UIController.instance.ShowDiscoPanel(this, (p) =>
        {
            // When the panel opens, the camera locks onto this object using the screen space the
            // panel leaves free.
            CameraController.instance.LockOnTarget(gameObject, p.GetScreenFreeSpace());
        });
        return true;
    }

    public void StartDisco()
    {
        UIController.instance.AddDiscoLayer();
        ChangeHummerModel();
        Invoke("StartOthers", 3);
    }

    private void StartOthers()
    {
        _state = State.ACTIVE;
        _timeLeft = _duration;
        // Raising the price here affects only the next activation.
        _price += _priceNextActivation;
        GetComponent<Animator>().Play("DiscoHummer");
        Events.Trigger(global::GameEvent.Type.DISCO_START);
        GetComponent<AudioSource>().Play();
        // The countdown ticks immediately and then once every second.
        InvokeRepeating("DiscoStep", 0, 1);
    }

    public void StopDisco()
    {
        ChangeHummerModel();
        _state = State.IDLE;
        GetComponent<Animator>().Play("IdleState");
        Events.Trigger(global::GameEvent.Type.DISCO_END);
        CancelInvoke("DiscoStep");
        UIController.instance.RemoveDiscoLayer();
        GetComponent<AudioSource>().Stop();
    }

    private void DiscoStep()
    {
        _timeLeft--;
        // For a duration of 60, the first tick leaves 59, and the tick 59 seconds later reaches 0
        // and stops the disco.
        if(timeLeft <= 0)
        {
            StopDisco();
        }
        else
        {
            AnimateNote();
        }
    }

    private void AnimateNote()
    {
    }

    public bool DiscoStarted()
    {
        return _state == State.ACTIVE;
    }

    public int duration
    {
        get { return _duration; }
    }

    public int minutesOfferValid
    {
        get { return _minutesOfferValid; }
    }

    public float productionBonus
    {
        get { return _productionBonus; }
    }

    public int priceNextActivation
    {
        get { return _priceNextActivation; }
    }

    public int price
    {
        get { return _price; }
    }

    public int timeLeft
    {
        get { return _timeLeft; }
    }

    /// <summary>
    /// Toggles the model instead of setting it, so StartDisco and StopDisco have to be called in
    /// pairs.
    /// </summary>
    private void ChangeHummerModel()
    {
        // The model is hidden when the disco starts and shown again when it stops.
        _model.SetActive(!_model.activeSelf);
    }
}
