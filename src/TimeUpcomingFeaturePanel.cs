/*
 * World-space panel that counts down a quest's start time and offers to rush it. ApplyObject
 * stores the Quest and sets a first rush price. LazyUpdate refreshes the countdown and the price
 * and dismisses the panel at zero. Rush activates the quest through the daily quests controller.
 */
using System;
using UnityEngine.UI;
using UnityEngine;

public class TimeUpcomingFeaturePanel : WorldSpacePanel {
    Quest _quest;
    RushButton _rushButton;
    Text       _counter;
    Text       _description;
    RawImage   _image;

    protected override void Awake() {
        base.Awake();

        _rushButton         = transform.Find("Wrapper/RushButton").GetComponentInChildren<RushButton>();
        _rushButton.onRush  = Rush;
        _counter            = transform.Find("Wrapper/Counter/Text").GetComponent<Text>();
        _image              = transform.Find("Wrapper/Image").GetComponent<RawImage>();
        _description        = transform.Find("Wrapper/Description").GetComponent<Text>();
    }

    protected override void ApplyObject(object obj) {
        _quest = obj as Quest;
        // This first price is the store rush price alone; LazyUpdate multiplies it by
        // WELCOME_GIFT_PRICE_FACTOR while the button is active.
        _rushButton.rushPriceAmount = StoreInventory.GetRushPrice((int)_quest.timeToStart.TotalSeconds);
    }
    
    protected override void LazyUpdate() {
        base.LazyUpdate();
        var timeSpan = _quest.timeToStart;
        _counter.text = Utils.FormatLong(timeSpan);
        if (_rushButton.gameObject.activeSelf) {
            _rushButton.rushPriceAmount = StoreInventory.GetRushPrice((int)timeSpan.TotalSeconds) * Params.GetGeneralGameParam<int>("WELCOME_GIFT_PRICE_FACTOR");
        }

        // Dismisses only when the remaining time is exactly zero seconds.
        if (timeSpan.TotalSeconds == 0) {
            Dismiss();
        }
    }
    
    void Rush(ProductCount price) {
        GameController.dailyQuests.RushQuestActivation(_quest);
        // Only the first task is checked. A pet-choice quest also raises PET_SELECTION_RUSHED with
        // the quest.
        if (_quest.tasks[0].action == GameEvent.Type.PET_CHOSEN) {
            Events.Trigger(GameEvent.Type.PET_SELECTION_RUSHED, _quest);
        }
        Dismiss();
    }

    protected override void OnDismiss() {
        base.OnDismiss();
    }
    
    protected override bool DismissOnCameraMove() {
        // Returning false keeps the panel open when the camera moves.
        return false;
    }
}
