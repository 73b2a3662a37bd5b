/*
 * Tabbed social panel whose four tabs, Facebook friends, global, likes and medals leaderboards,
 * are indexed by TABS. On opening it refreshes badges and jumps to the likes tab when likes wait
 * to be claimed, else to medals when they need attention, hiding the Facebook tab when it is
 * unavailable. GetContentPrefab swaps in a login view when Facebook or game services are not
 * logged in, and OnContentViewShown gives those views a callback that refreshes the panel. Badges
 * follow PLAYER_LIKED and PLAYER_LIKE_CLAIMED events between ApplyObject and OnDismiss.
 */
using System;
using UnityEngine;
using VoxelBusters.NativePlugins;

public class SocialPanel : TabbedPanel
{
	private const int TAB_FACEBOOK = 0;
    private const int TAB_GLOBAL_LEADERBOARD = 1;
	private const int TAB_LIKES_LEADERBOARD = 2;
	private const int TAB_MEDALS_LEADERBOARD = 3;
    private PlayerManager _pm;
    
    [SerializeField] private BadgedButton _facebookButton  = null;
    [SerializeField] private BadgedButton _likesButton     = null;
    [SerializeField] private BadgedButton _medalsButton    = null;

    /// <summary>
    /// Order must match the TAB_ constants, since tab indices index this array directly.
    /// </summary>
    private static string[] TABS = { Prefabs.UI_FACEBOOK_FRIENDS_VIEW, Prefabs.UI_GLOBAL_LEADERBOARD_VIEW, Prefabs.UI_LIKES_LEADERBOARD_VIEW, Prefabs.UI_MEDALS_LEADERBOARD_VIEW };

    protected override void ApplyObject(object obj)
    {
        SetTitle(Utils.GetLocalized("Panel.Social.Title"));
        _pm = GameController.playerManager;

        base.ApplyObject(obj);

        // Badges
        RefreshBadges(null);

        // Open tab with new stuff
        int tabToShow = currentTab;
        // Likes waiting to be claimed take priority over medals needing attention.
        if (_likesButton.hasBadge) {
            tabToShow = Array.IndexOf(TABS, Prefabs.UI_LIKES_LEADERBOARD_VIEW);
        } else if (_medalsButton.hasBadge) {
            tabToShow = Array.IndexOf(TABS, Prefabs.UI_MEDALS_LEADERBOARD_VIEW);
        }

        // If no Facebook disable tab and adjust tabToShow
        if (!Utils.FACEBOOK_AVAILABLE)
        {
            tabToShow = Mathf.Min(1, tabToShow);
            _facebookButton.gameObject.SetActive(false);
        }

        // ShowTab is only called when the chosen tab differs from the one already open.
        if (tabToShow != currentTab)
        {
            ShowTab(tabToShow);
        }

        // Opening on the Facebook tab also clears the HUD social badges.
        if (tabToShow == TAB_FACEBOOK)
        {
            UIController.hud.SetSocialButtonBadgesActive(false);
        }

        // Register for Likes events (to update badges)
        Events.Register(RefreshBadges, GameEvent.Type.PLAYER_LIKED, GameEvent.Type.PLAYER_LIKE_CLAIMED);
    }

    protected override int GetDefaultTab()
    {
        if (Utils.FACEBOOK_AVAILABLE)
        {
            return base.GetDefaultTab();
        }

        // Without Facebook the panel opens on the global leaderboard.
        return TAB_GLOBAL_LEADERBOARD;
    }

    protected override void OnDismiss()
    {
        base.OnDismiss();

        // Unregister for events
        Events.Unregister(RefreshBadges, GameEvent.Type.PLAYER_LIKED, GameEvent.Type.PLAYER_LIKE_CLAIMED);
    }

    protected override void OnContentViewShown(View view)
    {
        // Fill callback to let us refresh when player logs in
        if (view is FacebookLoginView)
        {
            (view as FacebookLoginView).loginCallback = delegate(FacebookUser user) { Refresh(); };
        } else if (view is GameCenterLoginView && Utils.FACEBOOK_AVAILABLE)
        {
            (view as GameCenterLoginView).loginCallback = delegate(User user) { Refresh(); };
        }
    }

    protected override string GetContentPrefab(int tabIndex)
    {
        // If user is not logged in, trough login view
        if (tabIndex == TAB_FACEBOOK && !_pm.facebook.isLoggedIn)
        {
            return Prefabs.UI_FACEBOOK_LOGIN_VIEW;
        }

        // Need to login to the game center chck
        if (Utils.FACEBOOK_AVAILABLE &&
            (tabIndex == TAB_GLOBAL_LEADERBOARD || tabIndex == TAB_MEDALS_LEADERBOARD) &&
            !NPBinding.GameServices.LocalUser.IsAuthenticated)
        {
            return Prefabs.UI_GAMECENTER_LOGIN_VIEW;
        }

        // Logged in, or a tab needing no login: the tab's own view.
        return TABS[tabIndex];
    }

    // ACTIONS --------------------------------------------------------------------------------------------------------

    public void RefreshBadges(GameEvent ev)
    {
        _likesButton.badge = GameController.likesController.likesToClaim.ToString();
        // The medals badge is "!" while metrics need attention and null otherwise.
        _medalsButton.badge = GlobalEventMetrics.instance.requiresAttention ? "!" : null;
    }
}
