/*
 * Shows the disco offer for one DiscoHummer: its bonus, duration, remaining offer minutes and
 * price, with a button that starts the disco and closes the panel. While the disco runs, the
 * button is disabled and the countdown text keeps refreshing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

public class DiscoPanel : Panel
{
    private Text _description;
    private Text _timeLimit;
    private Text _price;
    private Button _activateButton;

    private DiscoHummer _discoHummer;

    protected override void Awake()
    {
        _title = transform.Find("Wrapper/Title").GetComponent<Text>();
        _description = transform.Find("Wrapper/DescriptionPanel/DescriptionText").GetComponent<Text>();
        _timeLimit = transform.Find("Wrapper/OfferPanel/TimeLimitText").GetComponent<Text>();
        _price = transform.Find("Wrapper/OfferPanel/ActivateButton/PriceText").GetComponent<Text>();
        _activateButton = transform.Find("Wrapper/OfferPanel/ActivateButton").GetComponent<Button>();

        base.Awake();
    }

    protected override void ApplyObject(object obj)
    {
        _discoHummer = obj as DiscoHummer;
        // A reused panel keeps one listener, so one tap starts one disco.
        _activateButton.onClick.SetListener(() =>
        {
            StartDiscoAndClose();
        });

        // The button is disabled while a disco is already running.
        _activateButton.interactable = !_discoHummer.DiscoStarted();
        if (_discoHummer.DiscoStarted())
        {
            _description.text = string.Format("Disco Mode activated. {0} seconds left.", _discoHummer.timeLeft);
        }
        else
        {
            // The bonus fraction is shown as a percentage, so 0.25 reads as 25.
            _description.text = string.Format("Activate Disco Mode to get {0}% production bonus for {1} seconds.", _discoHummer.productionBonus * 100, _discoHummer.duration);
        }
        _timeLimit.text = string.Format("The offer will be valid for {0} minutes.", GetMinutesLeft());
        // A price of zero reads as free instead of as a gem amount.
        _price.text = string.Format("Activate for {0}", _discoHummer.price != 0 ? _discoHummer.price + " gems" : "free!");
    }

    protected override void LazyUpdate()
    {
        // Only a running disco needs its text refreshed, and the time shown is clamped at zero.
        if (_discoHummer.DiscoStarted())
        {
            _activateButton.interactable = !_discoHummer.DiscoStarted();
            _timeLimit.text = string.Format("The offer will be valid for {0} minutes.", GetMinutesLeft());
            _description.text = string.Format("Disco Mode activated. {0} seconds left.", _discoHummer.timeLeft <= 0 ? 0 : _discoHummer.timeLeft);
        }
    }

    private void StartDiscoAndClose()
    {
        _discoHummer.StartDisco();
        Dismiss();
    }

    private int GetMinutesLeft()
    {
        DateTime leaveDate = Utils.GetDiscoHummerLeaveDate();
        DateTime now = DateTime.Now;
        // The cast truncates toward zero, so 14.8 minutes shows 14, and a leave date 2.5 minutes
        // in the past shows -2.
        int minutesLeft = (int)(leaveDate - now).TotalMinutes;

        return minutesLeft;
    }

}
