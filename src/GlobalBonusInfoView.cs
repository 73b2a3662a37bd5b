/*
 * Info tab for a global bonus event. While the event runs, it shows the bonus multiplier and icon,
 * which order type (truck or tractor) gets the bonus, and ticks the coins or experience box for
 * that order. Awake caches the children and localizes the labels. ApplyObject then fills the bonus
 * details before the base class handles the timers, description and image.
 */
using System;
using UnityEngine.UI;
using UnityEngine;

public class GlobalBonusInfoView: GlobalEventInfoView {
    private Text _count;
    private Image _bonusIcon;
    private GlobalBonus _activeEvent;
    private Transform _truckOrder;
    private CheckableText _truckCoins;
    private CheckableText _truckExp;
    private Transform _tractorOrder;
    private CheckableText _tractorCoins;
    private CheckableText _tractorExp;
    private Text _title;
    private Text _eventText;
    private Text _timeLeft;
    private Text _nextEvent;

    public GlobalBonusInfoView() {
    }

    protected override void Awake() {
        base.Awake();
        _bonusIcon = transform.Find("ActiveInfo/BonusInfo/Image").GetComponent<Image>();
        _count = transform.Find("ActiveInfo/BonusInfo/Text").GetComponent<Text>();
        _truckOrder = transform.Find("ActiveInfo/TruckOrder");
        _tractorOrder = transform.Find("ActiveInfo/TractorOrder");
        _truckCoins = _truckOrder.Find("Order/Coins/Text").GetComponent<CheckableText>();
        _truckExp = _truckOrder.Find("Order/Experience/Text").GetComponent<CheckableText>(); 
        _tractorCoins = _tractorOrder.Find("Order/Coins/Text").GetComponent<CheckableText>();
        _tractorExp = _tractorOrder.Find("Order/Experience/Text").GetComponent<CheckableText>(); 
        _title = transform.Find("Intro/Description/Title").GetComponent<Text>();
        _eventText = transform.Find("Intro/Description/Text").GetComponent<Text>();
        // These are label texts; the base class writes the countdown values into the TimeLeft
        // children.
        _timeLeft = transform.Find("ActiveInfo/Timer").GetComponent<Text>();
        _nextEvent = transform.Find("NextEventInfo/Timer").GetComponent<Text>();
        _title.text = Utils.GetLocalized("Panel.Events.Announcement");
        // The same Text as the base class's _annoucementText, so base.ApplyObject replaces this
        // with the event description or the expired text.
        _eventText.text = Utils.GetLocalized("Panel.Events.TruckStarted");
        _timeLeft.text = Utils.GetLocalized("Panel.TimeLeft");
        _nextEvent.text = Utils.GetLocalized("Panel.Events.NextEvent");
    }

    protected override void ApplyObject(object obj) {
        _activeEvent = (obj as GlobalEventController).currentEvent as GlobalBonus;
        if (_activeEvent.isOngoing) {
            // The multiplier is 1 plus bonusValue, so a bonusValue of 0.5 shows "x1.5".
            _count.text = String.Format("x{0}", 1f + _activeEvent.bonusValue);
            UIController.DisplaySprite(
                _activeEvent.bonusType,
                _bonusIcon
            );
            // Each order block is shown only when bonusFeature is exactly its type, so one or
            // neither block is visible.
            _truckOrder.gameObject.SetActive(
                _activeEvent.bonusFeature.Equals(typeof(DeliveryTruck))
            );
            _tractorOrder.gameObject.SetActive(
                _activeEvent.bonusFeature.Equals(typeof(Tractor))
            );
            bool coins = _activeEvent.bonusType.Equals(typeof(Coins));
            bool exp = _activeEvent.bonusType.Equals(typeof(Experience));
            // Only the visible block's checkboxes are set; the hidden block keeps its earlier
            // state.
            if (_truckOrder.gameObject.activeSelf) {
                _truckCoins.isChecked = coins;
                _truckExp.isChecked = exp;
            } else if (_tractorOrder.gameObject.activeSelf) {
                _tractorCoins.isChecked = coins;
                _tractorExp.isChecked = exp;
            }
        }
        // Runs last, so the base class's description and title win over anything set above.
        base.ApplyObject(obj);
    }
}
