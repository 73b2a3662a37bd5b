/*
 * Farm home building that shows a notification badge and upgrades with farm level. It listens for
 * achievement and product events to recount pending actions, and for farm-level events to upgrade
 * itself. Event handlers are registered in Awake and removed in OnDestroy with the same event
 * lists.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;

public class Home : Building {

	private MissionMarker _marker;

	public MissionMarker marker{ get{ return this._marker; } }

	protected override void Awake (){
		base.Awake ();

		Events.Register (RefreshNotification, GameEvent.Type.ACHIEVEMENT_UNLOCKED, GameEvent.Type.ACHIEVEMENT_REWARDED, GameEvent.Type.PRODUCT_COLLECTED, GameEvent.Type.PRODUCT_METADATA_CHANGED);
		Events.Register (OnFarmLevel, GameEvent.Type.FARM_LEVEL);

		_marker = this.GetComponentInChildren<MissionMarker>();
	}

	protected override void OnDestroy (){
		base.OnDestroy ();

		Events.Unregister (RefreshNotification, GameEvent.Type.ACHIEVEMENT_UNLOCKED, GameEvent.Type.ACHIEVEMENT_REWARDED, GameEvent.Type.PRODUCT_COLLECTED, GameEvent.Type.PRODUCT_METADATA_CHANGED);
		Events.Unregister (OnFarmLevel, GameEvent.Type.FARM_LEVEL);
	}

	protected override void RefreshNotification(GameEvent e) {
		// Only the local player's own farm gets the badge.
		if(GameController.playerManager.IsCurrentPlayerMe()) {
			int value = 0;
			value += Achievements.instance.GetAchievementsToUnlock ();
			value += CollectiblesStorage.GetCollectiblesWaitingForAction(typeof(HomeCollectible));
			// The badge shows when unlockable achievements plus home collectibles waiting for
			// action add up to more than zero.
			if (value > 0) {
				this.ShowNotification();
			} else {
				this.RemoveNotification();
			}
		}
	}

	// Overrides
	public override bool OnClick (PointerEventData eventData){
		// Holding the main button or touching with two or more fingers logs the starting coin and
		// gem parameters and consumes the click without opening the panel.
		if (Input.GetButton ("Fire1") || Input.touchCount > 1) {
			// If the left mouse button is pressed while the Home was clicked
			Debug.Log (Params.GetGeneralGameParam<int> ("START_AMOUNT_COINS"));
			Debug.Log (Params.GetGeneralGameParam<int> ("START_AMOUNT_GEMS"));
		} else {
			return base.OnClick (eventData);
		}
		return true;
	}


	// Don't play click sound
	protected override void PlayFocusSound (){}


	/// Focus on the custom place of the home
	protected override void OnPanelShown(Panel p){
		// Centres the camera on the home within the screen space the panel leaves free.
		CameraController.instance.FocusOnTarget (transform.position, p.GetScreenFreeSpace (), 1f);
	}

	public override void OnTreasureChestCreated (TreasureChest treasure){
		base.OnTreasureChestCreated(treasure);

		// The camera moves to a new chest only on the player's own farm.
		if (GameController.playerManager.IsCurrentPlayerMe()) {
			CameraController.instance.FocusOnTarget (treasure.gameObject);
		}
	}

	private void OnFarmLevel(GameEvent ev) {
		if(IsFurtherUpgradePossible()) {
			// Integer division sets the target level; with a step of 5, farm level 12 gives 12 / 5
			// + 1 = 3.
			UpgradeTo(GameController.farmLevel / Values.HOME_UPGRADE_EVERY_FARM_LEVEL + 1);
		}
	}

	public override Type GetPanelType(){
		return typeof(HomePanel);
	}

	public override string GetPanelPrefab(){
		return Prefabs.UI_HOME_PANEL;
	}

	public override bool IsMovable (){
		return false;
	}
}
