/*
 * Tabbed panel for global events: tab 0 shows event info, tab 1 the friends leaderboard, and tab 2
 * the global leaderboard. ApplyObject enables the leaderboard tabs only for competitions. Without
 * Facebook, it disables the friends tab and moves the global tab's button into the friends tab's
 * slot. GetContentPrefab swaps in a no-event, global-bonus or Facebook-login view where these
 * apply.
 */
using UnityEngine;

public class EventsPanel : TabbedPanel {

    private static readonly string[] TABS = {
        Prefabs.UI_COMPETITION_INFO_VIEW,
        Prefabs.UI_FRIENDS_LEADERBOARD_VIEW,
        Prefabs.UI_COMPETITION_LEADERBOARD_VIEW
    };

    public EventsPanel() {
        
    }

    protected override void ApplyObject(object obj) {
        base.ApplyObject(obj);
        SetTitle(Utils.GetLocalized("Panel.Events.Title"));
        TimedEvent currentEvent = (obj as GlobalEventController).currentEvent;
        // Leaderboards only apply to a Competition, so tab 2 is off for any other event type.
        SetTabEnabled(2, currentEvent is Competition);
        if (Utils.FACEBOOK_AVAILABLE) {
            SetTabEnabled(1, currentEvent is Competition);
        } else {
            SetTabEnabled(1, false);
            // Moves tab 2's button onto tab 1's position, so no gap is left where the disabled
            // friends tab was.
            RectTransform licb = _tabs.GetButton(2).transform as RectTransform;
            licb.anchoredPosition = (_tabs.GetButton(1).transform as RectTransform).anchoredPosition;
        }
    }

    protected override void OnContentViewShown(View view) {
        if (view is FacebookLoginView) {
            (view as FacebookLoginView).loginCallback = user => {
                Refresh();
            };
        }
    }

    protected override string GetContentPrefab(int tabIndex) {
        TimedEvent currentEvent = (GetObjectForTab(tabIndex) as GlobalEventController).currentEvent;
        // No event, an event that hasn't started, or a start still in the future gives tab 0 the
        // no-event view. The other tabs fall through to the checks below.
        if (currentEvent == null || !currentEvent.started || currentEvent.timeToStart.TotalSeconds > 0) {
            if (tabIndex == 0) {
                return Prefabs.UI_NO_EVENT_VIEW;
            }
        }
        if (tabIndex == 0
                && currentEvent is GlobalBonus) {
            return Prefabs.UI_GLOBAL_BONUS_VIEW;
        }
        if (tabIndex == 1
            && !GameController.playerManager.facebook.isLoggedIn) {
            return Prefabs.UI_FACEBOOK_LOGIN_VIEW;
        }
        // Otherwise each index maps straight to its prefab in TABS.
        return TABS[tabIndex];
    }
}
