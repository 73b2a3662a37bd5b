using System.Collections.Generic;
using UnityEngine;

public class ForeignRoadsideShop : RoadsideShop	{
	private bool _openShopOnLoad;

	protected override void OnGameInitialized() {
		base.OnGameInitialized();

		// Foreign shops should be hidden on game init until controller.Initialize is called
		// Whole game will call Initialize when player lock view is toggled
		// Speed game will automatically select random roadside shop
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Inactive shops were not chosen through the ads panel, so any deserialized shop info is
	/// thrown away.
	/// </summary>
	protected override void OnGamePostLoad() {
		if (gameObject.activeSelf) {
			// Load default roadside shop on speed game, player is null on this state
			// Whole game world will directly fill player info anyway since it's already
			// known as soon as ads info is loaded
			if (shopInfo.player == null) {
				shopInfo.player = GameController.playerManager.currentPlayer;
			}
			// Open roadside shop automatically if needed
			if (_openShopOnLoad) {
				UIController.instance.ShowRoadsideShopPanel(this, null);
			}
		} else {
			 // Reset shop info since game probably deserialized this object's state while selecting
			 // new shop info through adspoint panel
			shopInfo = new RoadsideShopInfo();
		}

		// The open-on-load request is consumed by this load whether or not it was used.
		_openShopOnLoad = false;
	}

	/// <summary>
	/// The shop is opened automatically on the next post-load.
	/// </summary>
	public void SelectShop(RoadsideShopInfo shop) {
		shopInfo = shop;
		_openShopOnLoad = true;
	}

	protected override void OnResetState() {
		base.OnResetState();
		// Keeps the shop chosen through SelectShop across the reset that comes before the load.
		if (!_openShopOnLoad) {
			shopInfo = new RoadsideShopInfo();
		}
	}

	protected override void OnSalesFetched(List<ShopBox> boxes) {
		base.OnSalesFetched(boxes);
		RoadShopItem cover = shopInfo.cover;
		// Puts the ad's cover item into its box, unless that index is the extender slot;
		// cover.boxIndex must be within the fetched boxes.
		if (cover != null && !boxes[cover.boxIndex].isExtender) {
			boxes[cover.boxIndex].item = cover;
		}
	}
}
