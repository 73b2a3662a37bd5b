/*
 * Places a fishing book on the map that opens its panel when clicked and shows a notification
 * while any fish reward is waiting. Awake subscribes to fish caught and rewarded events and
 * OnDestroy unsubscribes them. The book unlocks once the fisherman is repaired, and it uses the
 * boat's minimum farm level.
 */
using UnityEngine;

public class FishingBookMonument : MapObject {

    protected override void Awake() {
        base.Awake();

        Events.Register(RefreshNotification, GameEvent.Type.FISH_CAUGHT, GameEvent.Type.FISH_REWARDED);
    }

    protected override void OnDestroy() {
        base.OnDestroy();

        Events.Unregister(RefreshNotification, GameEvent.Type.FISH_CAUGHT, GameEvent.Type.FISH_REWARDED);
    }

    protected void RefreshNotification(GameEvent e) {
        // Only the current local player's state changes the notification; events for other players
        // leave it as it is.
        if (GameController.playerManager.IsCurrentPlayerMe()) {
            int firstFishWithRewardIndex = FishingRegistry.instance.GetFirstFishIndexWithReward();
            // A negative index means no reward.
            if (firstFishWithRewardIndex >= 0) {
                ShowNotification();
            } else {
                RemoveNotification();
            }
        }
    }

    public override bool OnClick(UnityEngine.EventSystems.PointerEventData eventData) {
		// If the base class handles the click, for example while the book is locked, the panel is
		// not opened.
		if (base.OnClick(eventData)) return false;

       UIController.instance.ShowFishingBookPanel();
       return true;
    }

    public override int GetFarmMinLevel() {
        return GameController.boat.GetFarmMinLevel();
    }

    public override bool IsUnlocked() {
        return GameController.fisherman.IsRepaired();
    }

    protected override void OnClickWhenLocked() {
        // The toast names the cause: the farm level is too low, or otherwise the boat still needs
        // repair.
        if (GameController.farmLevel < GetFarmMinLevel()) {
            UIController.ShowToastMessage(Utils.GetLocalized("UI.BuildingUnlocksAtLevel", Utils.GetLocalized("Panel.FishingBook.Name"), GetFarmMinLevel()));
        } else {
            UIController.ShowToastMessage(Utils.GetLocalized("UI.RepairBoatFirst"));
        }
    }
}
