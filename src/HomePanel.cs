/*
 * A tabbed home panel with four tabs: collectibles, achievements, stats and settings.
 * GetContentPrefab maps each tab index to its prefab through TABS. While shown, the panel
 * refreshes the badge counts on the first two tab buttons whenever an achievement is rewarded or
 * product metadata changes, and OnDismiss unregisters that listener.
 */
using UnityEngine.UI;
using System;
using UnityEngine;
using Facebook.Unity;
using SmartLocalization;

public class HomePanel : TabbedPanel {

	private static string[] TABS = new string[] {
		Prefabs.UI_COLLECTIBLES_PANEL,
		Prefabs.UI_ACHIEVEMENTS_INFO_PANEL,
		Prefabs.UI_STATS_VIEW,
		Prefabs.UI_SETTINGS_VIEW
	};

	[HideInInspector]
	public BadgedButton _achievementsButton;

	[HideInInspector]
	public BadgedButton _collectiblesButton;

	protected override void Awake() {
		base.Awake();
		// Buttons 0 and 1 are cast to BadgedButton to match the collectibles and achievements
		// entries in TABS.
		_collectiblesButton = _tabs.GetButton(0) as BadgedButton;
		_achievementsButton = _tabs.GetButton(1) as BadgedButton;
	}

	protected override void ApplyObject(object obj) {
		base.ApplyObject(obj);
		Events.Register(RefreshBadges, GameEvent.Type.ACHIEVEMENT_REWARDED, GameEvent.Type.PRODUCT_METADATA_CHANGED);
		// Badges are refreshed before the tab is chosen, because the choice reads hasBadge.
		RefreshBadges(null);
		int actualTab = currentTab;
		// An int argument picks the tab directly, so passing 2 opens stats. Otherwise achievements
		// wins over collectibles when both have badges. With no badges, the current tab stays.
		if(obj != null && obj is int) {
			actualTab = (int)obj;
		} else {
			if(_achievementsButton.hasBadge) {
				actualTab = 1;
			} else {
				if(_collectiblesButton.hasBadge) {
					actualTab = 0;
				}
			}
		}
		if(actualTab != currentTab) {
			ShowTab(actualTab);
		}
	}

	protected override void OnDismiss() {
		base.OnDismiss();
		GameController.home.OnFocusLost();
		Events.Unregister(RefreshBadges, GameEvent.Type.ACHIEVEMENT_REWARDED, GameEvent.Type.PRODUCT_METADATA_CHANGED);
	}

	protected override string GetContentPrefab(int tabIndex) {
		return TABS[tabIndex];
	}

	void RefreshBadges(GameEvent ev) {
		_achievementsButton.badge = Achievements.instance.GetAchievementsToUnlock().ToString();
		_collectiblesButton.badge = CollectiblesStorage.GetCollectiblesWaitingForAction(typeof(HomeCollectible)).ToString();
	}
}
