/*
 * Tabbed panel for the fishing events board, with an info tab and a leaderboard tab.
 */
using UnityEngine;

public class FishingEventPanel : TabbedPanel
{
    private static readonly string[] TABS = {
        "Prefabs/UI/Events/FishingEventInfo",
        "Prefabs/UI/Events/FishingCompetitionLeaderboard"
    };

    protected override void ApplyObject(object obj)
    {
        base.ApplyObject(obj);
        SetTitle(Utils.GetLocalized("Building.FishingEventsBoard"));
    }

    protected override void OnContentViewShown(View view)
    {
        if (view is FacebookLoginView)
        {
            (view as FacebookLoginView).loginCallback = user =>
            {
                Refresh();
            };
        }
    }

    protected override string GetContentPrefab(int tabIndex)
    {
        TimedEvent evt = (GetObjectForTab(tabIndex) as GlobalEventController).currentEvent;
        // With no event, or one not yet started, only the info tab is swapped for the no-event
        // view. The leaderboard tab still loads its own prefab.
        if (evt == null || !evt.started || (evt.timeToStart.TotalSeconds > 0))
        {
            if (tabIndex == 0)
            {
                return Prefabs.UI_NO_EVENT_VIEW;
            }
        }
        return TABS[tabIndex];
    }
}
