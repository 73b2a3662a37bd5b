/*
 * A major's house that sells the land deed through MajorShopPanel. Its flag decoration starts
 * hidden and appears when a quest action arrives for an ITEM_SOLD_TO_MAJOR task on a CottonFabric
 * product. Clicking opens the shop once LandDeed is unlocked, and otherwise shows the level at
 * which the building unlocks.
 */
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


public class MajorHouse : CityBuilding
{
	private GameObject _flags;

	protected override void Awake()
	{
		base.Awake();

		_flags = transform.Find("default/Flags").gameObject;
		_flags.SetActive(false);
	}

	public override void DoQuestAction(GameEvent ev)
	{
		base.DoQuestAction(ev);

		Quest quest = ev.GetObject<Quest>();
		System.Type productType = quest.tasks[0].type;

		if (quest.tasks[0].action == GameEvent.Type.ITEM_SOLD_TO_MAJOR && typeof(CottonFabric).IsAssignableFrom(productType)) {
			_flags.SetActive(true);
		}
	}

	public override bool OnClick(PointerEventData eventData)
	{
		LandDeed landDeed = new LandDeed();
		if (landDeed.IsUnlocked()) {
			OpenShop();
		} else {
			string message = Utils.GetLocalized("UI.BuildingUnlocksAtLevel");
			UIController.ShowToastMessage(string.Format(message, Utils.GetLocalized("Building.MajorHouse"), landDeed.GetMinLevel()));
		}
		// The click counts as handled in both branches.
		return true;
	}

	public void OpenShop()
	{
		// When the panel is created it is shown for this house, and the camera focuses on the
		// house within the panel's free screen space.
		UIController.instance.CreatePanel<MajorShopPanel>("Prefabs/UI/City/MajorShopPanel", p => {
			p.Show(this);
			CameraController.instance.FocusOnTarget(transform.position, p.GetScreenFreeSpace(), 1);
		});
	}

}
