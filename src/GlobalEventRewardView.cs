/*
 * Notification view for a reached personal goal. obj is the chest Type, which sets the reward
 * image under the personal-goal text.
 */
using System;
using UnityEngine.UI;
using UnityEngine;

public class GlobalEventRewardView : View {
    private Text _notifText;
    private Transform _rewardImage;
    
    public GlobalEventRewardView() {
        
    }

    public void Awake() {
        _notifText = transform.Find("NotifText").GetComponent<Text>();
        _rewardImage = transform.Find("RewardImage");
    }

    protected override void ApplyObject(object obj) {
        Type type = obj as Type;
        _notifText.text = Utils.GetLocalized("Panel.Events.PersonalGoal");
        TreasureChest.SetImage(type, _rewardImage);
    }
}
