/*
 * Shows a notification on the shop building when any rod needs player action. The shop listens for
 * metadata changes, rod upgrades and collected products from Awake until OnDestroy, and checks
 * once more after the game loads. The check runs only when the boat is repaired and the current
 * player is the local one. A click the base class does not handle opens the shop panel and turns
 * the camera toward the building.
 */
using UnityEngine.EventSystems;
using UnityEngine;

public class FishingShop : MapObject
{
    protected override void Awake()
    {
        base.Awake();
		Events.Register(RefreshNotification, 
		                GameEvent.Type.PRODUCT_METADATA_CHANGED, 
		                GameEvent.Type.ROD_UPGRADED,
		                GameEvent.Type.PRODUCT_COLLECTED);
    }

    protected override void OnGamePostLoad()
    {
        base.OnGamePostLoad();
        // Null stands for no event, so the full check runs without the product filter.
        RefreshNotification(null);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
		Events.Unregister(RefreshNotification, 
		                GameEvent.Type.PRODUCT_METADATA_CHANGED, 
		                GameEvent.Type.ROD_UPGRADED,
		                GameEvent.Type.PRODUCT_COLLECTED);
    }

    protected void RefreshNotification(GameEvent e)
    {
		// Skip notification check if product collected is not a tool
		if (e != null && e.type == GameEvent.Type.PRODUCT_COLLECTED && !(e.GetObject<ProductCount>().product is FishingRod))
		{
			return;
		}

        // While the building is locked, any existing notification is left as it is.
        if (!IsUnlocked())
        {
            return;
        }

        // When another player's farm is shown, the notification is left unchanged.
        if (GameController.playerManager.IsCurrentPlayerMe())
        {
			bool isActionRequired = FishingRegistry.instance.IsAnyRodActionRequired();
			if (isActionRequired)
			{
				ShowNotification();
			}
			else
			{
				RemoveNotification();
			}
        }
    }

	public override bool OnClick(PointerEventData eventData)
	{
	    // Both branches return true, so the click always counts as handled, and the panel opens
	    // only when the base class did not handle it.
	    if (!base.OnClick(eventData))
	    {
	        OpenShop();
	        return true;
	    }
	    return true;
	}

	public void OpenShop()
	{
		UIController.instance.CreatePanel<FishingShopPanel>("Prefabs/UI/Fishing/FishingShopPanel", p =>
		{
			p.Show(this);
			CameraController.instance.FocusOnTarget(transform.position, p.GetScreenFreeSpace(), 1.0f);
		});
	}

	public override int GetFarmMinLevel()
	{
		return GameController.fisherman.GetFarmMinLevel();
	}

    public override bool IsUnlocked()
    {
        return GameController.fisherman.IsRepaired();
    }

    protected override void OnClickWhenLocked()
    {
        // A farm level that is too low is reported first, and otherwise the boat still needs
        // repair.
        if (GameController.farmLevel < GetFarmMinLevel())
        {
            UIController.ShowToastMessage(Utils.GetLocalized("UI.BuildingUnlocksAtLevel",
                Utils.GetLocalized("Panel.FishingShop.Title"), GetFarmMinLevel()));
        }
        else
        {
            UIController.ShowToastMessage(Utils.GetLocalized("UI.RepairBoatFirst"));
        }
    }
}
