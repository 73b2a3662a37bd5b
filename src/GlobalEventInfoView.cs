/*
 * Base for event info views. It caches the intro, active and next-event sections. ApplyObject
 * picks the active or next-event section by expiry, sets the panel title and description, loads
 * the event sprite through a callback and marks the event shown. LazyUpdate refreshes whichever
 * countdown is relevant.
 */
using UnityEngine.UI;
using UnityEngine;
using System;

public abstract class GlobalEventInfoView : View {
	
	private Transform _activeInfo;
	protected Text _annoucementText;
	private Text _timer;
    private Image _image;
    private Text _nextEventTimer;
    protected Transform _nextEventInfo;
    protected TimedEvent _event;
    protected GlobalEventController _controller;

	protected GlobalEventInfoView() {
	}

    protected virtual void Awake() {
    	_annoucementText = transform.Find("Intro/Description/Text").GetComponent<Text>();
    	_activeInfo = transform.Find("ActiveInfo");
    	_timer = transform.Find("ActiveInfo/TimeLeft").GetComponent<Text>();
        _image = transform.Find("ActiveInfo/Image").GetComponent<Image>();
        _nextEventInfo = transform.Find("NextEventInfo");
        _nextEventTimer = _nextEventInfo.Find("TimeLeft").GetComponent<Text>();
    }

    /// <summary>
    /// LazyUpdate reads _event and _controller, so this must have run first, and overrides need to
    /// call it.
    /// </summary>
    protected override void ApplyObject(object obj) {
		_controller = obj as GlobalEventController;
        _event = _controller.currentEvent;
        bool expired = _event.expired;
        _activeInfo.gameObject.SetActive(!expired);
        _nextEventInfo.gameObject.SetActive(expired);
        transform.GetComponentInParent<Panel>().SetTitle(
            _event.GetTitle()
        );
        if (expired) {
             _annoucementText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(
                "GlobalEvent.ExpiredDescription"
            );
        } else {
            _annoucementText.text = _event.GetDescription();
        }
        // The sprite is assigned whenever the callback fires, which may be after this method
        // returns.
        _controller.GetSpriteForEvent(_event, s => {
            _image.sprite = s;
        });
        // Set on every apply, so displaying the view counts as the event having been shown.
        _event.shown = true;
    }

    protected override void LazyUpdate() {
        TimeSpan left = _event.timeLeft;
        if (_event.isOngoing) {
            TimeSpan eventLenght = _event.timeLeft;
            // Under one day, the countdown shows hours, minutes and seconds. A 30-hour span
            // switches to days, hours and minutes.
            if (eventLenght.TotalDays < 1) {
                _timer.text = Utils.HoursMinutesAndSeconds(
                    eventLenght
                );
            } else {
                _timer.text = Utils.DaysHoursAndMinutes(
                    eventLenght
                );
            }
        } else {
            // When the event isn't ongoing, the controller's time to the next event is shown
            // instead.
            TimeSpan timeLeft = _controller.timeToNextEvent;
            _nextEventTimer.text = Utils.FormatCompact(timeLeft);
        }
    }
}
