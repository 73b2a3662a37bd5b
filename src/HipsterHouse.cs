/*
 * A hipster's house that opens the shared PetShopPanel with its own list of tools and building
 * materials. The shop opens once the farm level reaches the Saw's minimum level, or earlier while
 * a started, prioritized Hipster quest exists. In every other case the click falls back to the
 * base owner toast.
 */
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Linq;


public class HipsterHouse : CityBuilding
{
	public override bool OnClick(PointerEventData eventData)
	{
		if (GameController.farmLevel >= new Saw().GetMinLevel() || GameController.dailyQuests.quests.Any(quest => quest.isPrioritized && quest.categoryName.Equals("Hipster") && quest.started)) {
			UIController.instance.CreatePanel<PetShopPanel>("Prefabs/UI/ProductShop/PetShopPanel", p => {
				p.Show(this);
				CameraController.instance.FocusOnTarget(transform.position, p.GetScreenFreeSpace(), 1);
			});

			return true;
		}

		return base.OnClick(eventData);
	}

	/// <summary>
	/// Every call builds a new list of fresh product instances, which PetShopPanel shows when it
	/// was opened with this house.
	/// </summary>
	public List<Product> GetProductsForSale()
	{
		List<Product> sale = new List<Product>();

		sale.Add(new Dynamite());
		sale.Add(new TNTBarrel());
		sale.Add(new Hatchet());
		sale.Add(new Saw());
		sale.Add(new Boards());
		sale.Add(new Bricks());
		sale.Add(new Screw());
		sale.Add(new Nail());

		return sale;
	}

}
