/*
 * World-space panel for a fishing net's catch. ApplyObject shows the showcase child that matches
 * the net's model index, uses it as the container of item slots, prepares an active experience
 * reward and fills the slots from catchResult. Tapping a slot collects that item; the claim button
 * collects every item and then the experience, and dismisses the panel after 0.05 seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NetFishingFinishedPanel : WorldSpacePanel
{
	Button _okButton;

	Text _infoText;

	Transform _itemsContainer;

	Text _experienceText;

	FishingNet _fishingNet;

	Reward _experienceReward;

	List<ProductCount> _items;

	protected override void Awake()
	{
		base.Awake();
		this._infoText = base.transform.Find("InfoText").GetComponent<Text>();
		this._okButton = base.transform.Find("ClaimButton").GetComponent<Button>();
		this._okButton.GetComponentInChildren<Text>().text = Utils.GetLocalized("UI.ClaimAll");
		this._experienceText = this._okButton.transform.Find("Experience/Text").GetComponent<Text>();
		Utils.SetListener(this._okButton.onClick, new UnityEngine.Events.UnityAction(this.ClaimAndClose));
	}

	protected override void ApplyObject(object obj)
	{
		this.SetTitle(Utils.GetLocalized("Panel.FishCaught.Title"));
		this._fishingNet = (obj as FishingNet);
		UIController.DisplaySprite(this._fishingNet.GetNetSpriteName(), base.transform.Find("Showcase").GetComponent<Image>());
		Transform transform = base.transform.Find("Showcase");
		int modelIndex = this._fishingNet.GetModelIndex();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			// Only the matching child stays visible, and it becomes the slot container.
			child.gameObject.SetActive(i == modelIndex);
			if (i == modelIndex)
			{
				this._itemsContainer = child;
			}
		}
		this._experienceReward = Reward.Experience(this._fishingNet.GetExperience()).SetActive(true);
		// The button text shows the count of the reward's first item.
		this._experienceText.text = this._experienceReward.items[0].count.ToString();
		// _items refers to the same list object as the net's catchResult, so RefreshCatch sees
		// changes made to it.
		this._items = this._fishingNet.catchResult;
		this.RefreshCatch();
		this.LockAppearance();
        SoundManager.instance.Play("fishCaughtHit");
	}

	void RefreshCatch()
	{
		for (int i = 0; i < this._itemsContainer.childCount; i++)
		{
			// A copy is captured because every delegate would otherwise share the loop variable
			// and see its last value.
			int index = i;
			ListItem component = this._itemsContainer.GetChild(i).GetComponent<ListItem>();
			Button component2 = component.GetComponent<Button>();
			Utils.SetListener(component2.onClick, delegate
			{
				this.ClaimAtIndex(index);
			});
			// Example: with 3 slots and items [a, null], slot 0 shows a, slot 1 stays active with
			// its children hidden and its sprite removed, and slot 2 is hidden.
			if (i < this._items.Count)
			{
				component.gameObject.SetActive(true);
				ProductCount product = this._items[i];
				Utils.ForEach(component.transform, delegate(Transform child)
				{
					child.gameObject.SetActive(product != null);
				});
				if (product != null)
				{
					component.GetCachedComponent<Text>("Count").text = product.count.ToString();
					UIController.DisplaySprite(product.type, component2.targetGraphic as Image);
				}
				else
				{
					UIController.RemoveSprite(component2.targetGraphic as Image, false);
				}
			}
			else
			{
				component.gameObject.SetActive(false);
			}
		}
	}

	void ClaimAtIndex(int i)
	{
		// If Collect fails, the panel is left unchanged.
		if (!this._fishingNet.Collect(i, this._itemsContainer.GetChild(i).position))
		{
			return;
		}
		// An idle net closes the panel; otherwise the slots are redrawn.
		if (this._fishingNet.productionController.IsIdle())
		{
			this.ClaimAndClose();
		}
		else
		{
			this.RefreshCatch();
		}
	}

	void ClaimAndClose()
	{
		// Collection stops at the first failure and leaves the panel open; each index i uses slot
		// i's position, so there must be a slot for every catch entry.
		for (int i = 0; i < this._fishingNet.catchResult.Count; i++)
		{
			if (!this._fishingNet.Collect(i, this._itemsContainer.GetChild(i).position))
			{
				return;
			}
		}
		// Experience is collected only while the reward is active and the net is idle, then it is
		// switched off so it cannot be collected twice.
		if (this._experienceReward.active && this._fishingNet.productionController.IsIdle())
		{
			this._experienceReward.Collect(this._experienceText.transform.position, true, "claimReward");
			this._experienceReward.SetActive(false);
		}
		this._itemsContainer.gameObject.SetActive(false);
		// The slots are hidden at once, and Dismiss runs 0.05 seconds later.
		this.Invoke(new Action(this.Dismiss), 0.05f);
	}
}
