/*
 * Builds four pages of item types once, when the atlas is made, and counts unlocked items again on
 * every read of a page's collected count. Each item decides for itself whether it is unlocked: a
 * product asks its own instance, and any other type compares the shop's minimum level with the
 * farm level.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Catalogue shown in the farmer's diary: one page per family of farm items (crops, animal
/// products, goods, animals), each item counted once unlocked on the farm.
/// </summary>
public class FarmerAtlas
{
	public class Item
	{
		public Type type { get; private set; }

		public Item(Type type)
		{
			this.type = type;
		}

		public bool IsUnlocked()
		{
			if (typeof(Product).IsAssignableFrom(type))
			{
				// A product answers through an instance made from its type.
				return Product.FromType<Product>(type).IsUnlocked();
			}
			// Other types unlock at the shop's minimum level, so a minimum of 5 on farm level 4
			// gives false.
			return Shop.GetMinLevel(type) <= GameController.farmLevel;
		}
	}

	public class Page
	{
		public string labelKey { get; private set; }
		public List<Item> items { get; private set; }

		public Page(string labelKey, IEnumerable<Type> types)
		{
			this.labelKey = labelKey;
			items = types.Select(t => new Item(t)).ToList();
		}

		public int collected
		{
			// This is counted again on every read, so it follows unlocks without any refresh.
			get { return items.Count(i => i.IsUnlocked()); }
		}
	}

	public List<Page> pages { get; private set; }

	public FarmerAtlas()
	{
		List<Type> animalProducts = Product.GetProductsOfType(typeof(AnimalProduct));
		// Animal products are left out because they have their own page, and essential products
		// are left out as well.
		List<Type> goods = Product.GetProductsOfType(typeof(Producable))
			.Where(t => !typeof(AnimalProduct).IsAssignableFrom(t) && !typeof(EssentialProduct).IsAssignableFrom(t))
			.ToList();

		pages = new List<Page> {
			new Page("Panel.FarmersDiary.Atlas.Crops", Shop.crops),
			new Page("Panel.FarmersDiary.Atlas.AnimalProducts", animalProducts),
			new Page("Panel.FarmersDiary.Atlas.Goods", goods),
			new Page("Panel.FarmersDiary.Atlas.Animals", Shop.animals)
		};
	}
}
