/*
 * Base for collectible cards. A card's quality comes from which Common, Rare or Unique marker
 * interface its subclass implements, and that quality picks its target count, points and sort
 * order. Collect adds copies to Storage, sets the reveal or collect metadata flags, fires events
 * and opens the bonus item panel. CanCollect caps the held count at the target, and reaching the
 * target counts as unlocked.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public abstract class CollectibleProduct : Product, CollectibleItem
{
	/// <summary>
	/// The numeric values set the sort order used by TypeComparer: common 0, rare 1, unique 2.
	/// </summary>
	public enum COLLECTIBLE_TYPE
	{
		CARD_COMMON = 0,
		CARD_RARE = 1,
		CARD_UNIQUE = 2
	}

	/// <summary>
	/// The target is the count that IsUnlocked compares against. A class with no quality marker
	/// gets 0, so CanCollect is false for any positive amount.
	/// </summary>
	public virtual int GetTarget()
	{
		if (this is CollectibleCommon)
		{
			return Params.GetGeneralGameParam<int>("COLLECTIBLES_COMMON_TARGET");
		}
		else if (this is CollectibleRare)
		{
			return Params.GetGeneralGameParam<int>("COLLECTIBLES_RARE_TARGET");
		}
		else if (this is CollectibleUnique)
		{
			return Params.GetGeneralGameParam<int>("COLLECTIBLES_UNIQUE_TARGET");
		}
		else
		{
			Debug.LogWarning("Collectible item 'get target' unrecognised item quality");
			return 0;
		}
	}

	/// <summary>
	/// Markers are tested common first, so the first match wins; with no match it warns and falls
	/// back to CARD_COMMON.
	/// </summary>
	public COLLECTIBLE_TYPE GetCollectibleType()
	{
		if (this is CollectibleCommon)
		{
			return COLLECTIBLE_TYPE.CARD_COMMON;
		}
		else if (this is CollectibleRare)
		{
			return COLLECTIBLE_TYPE.CARD_RARE;
		}
		else if (this is CollectibleUnique)
		{
			return COLLECTIBLE_TYPE.CARD_UNIQUE;
		}
		else
		{
			Debug.LogWarning("Collectible item 'get collectible type' unrecognised item quality");
			return COLLECTIBLE_TYPE.CARD_COMMON;
		}
	}

	/// <summary>
	/// Anything not Rare or Unique, including a class with no quality marker, is labelled Common.
	/// </summary>
	public string GetCollectibleTypeName()
	{
        if (this is CollectibleRare)
        {
            return "UI.Rare".Localize();
        }
        else if (this is CollectibleUnique)
        {
            return "UI.Unique".Localize();
        }
		return "UI.Common".Localize();
    }

	/// <summary>
	/// Unlike GetTarget, a class with no quality marker gets 0 points without a warning.
	/// </summary>
	public override float GetPoints()
	{
		if (this is CollectibleCommon)
		{
			return Params.GetGeneralGameParam<float>("GADGET_COMMON_LOVE");
		}
		else if (this is CollectibleRare)
		{
			return Params.GetGeneralGameParam<float>("GADGET_RARE_LOVE");
		}
		else if (this is CollectibleUnique)
		{
			return Params.GetGeneralGameParam<float>("GADGET_UNIQUE_LOVE");
		}
		else
		{
			return 0;
		}
	}

	/// <summary>
	/// The reveal flag is set only when the stored count goes from 0 to exactly 1, so collecting 2
	/// at once from 0 skips it. If IsUnlocked holds after the add, the reveal flag is swapped for
	/// WAITING_FOR_COLLECT and COLLECTIBLE_ITEM_UNLOCKED fires. The bonus panel opens on every
	/// successful collect.
	/// </summary>
	public override bool Collect(int amount)
	{
		if (CanCollect(amount))
		{
			// The count is read before Add so the first-copy test can compare against the earlier
			// stock.
			var lastCount = Storage.GetCount(GetType());
			Storage.Add(GetType(), amount);
			if (lastCount + amount == 1)
			{
				Storage.collectibles.AddMetadata(GetType(), Storage.Metadata.WAITING_FOR_REVEAL);
			}
			Events.Trigger(GameEvent.Type.PRODUCT_COLLECTED, new ProductCount(this, 1));
			if (IsUnlocked())
			{
				Storage.collectibles.RemoveMetadata(GetType(), Storage.Metadata.WAITING_FOR_REVEAL);
				Storage.collectibles.AddMetadata(GetType(), Storage.Metadata.WAITING_FOR_COLLECT);
				Events.Trigger(GameEvent.Type.COLLECTIBLE_ITEM_UNLOCKED, this);
			}
			UIController.instance.ShowPanel<BonusItemPanel>(Prefabs.UI_BONUS_ITEM_PANEL, this);
			return true;
		}
		else
		{
			Debug.LogWarning("It shouldn't be possible for item: " + GetName());
			return false;
		}
	}

	/// <summary>
	/// Example: 2 held, amount 1 and target 3 gives 3 &lt;= 3, which is true; at 3 held the same
	/// call gives false.
	/// </summary>
	public override bool CanCollect(int amount = 1)
	{
		var cnt = GetStorageCount();
		return cnt + amount <= GetTarget();
	}

	public bool IsWaitingForReveal()
	{
		return Storage.collectibles.GetMetadataCount(GetType(), Storage.Metadata.WAITING_FOR_REVEAL) > 0;
	}

	/// <summary>
	/// Unlike IsWaitingForReveal, this looks at the type's metadata as a whole, so either pending
	/// flag makes it true.
	/// </summary>
	public bool IsWaitingForAction()
	{
		return Storage.collectibles.GetMetadata(GetType()) > 0;
	}

	/// <summary>
	/// Revealed only needs one copy, while unlocked needs the full target.
	/// </summary>
	public virtual bool IsRevealed()
	{
		return GetStorageCount() > 0;
	}

	public override bool IsUnlocked()
	{
		return GetStorageCount() >= GetTarget();
	}

	public override int GetMinLevel()
	{
		return 0;
	}

	public override string GetName()
	{
		return SmartLocalization.LanguageManager.Instance.GetTextValue("CollectibleProduct." + GetType().ToString());
	}

	public override Transform GetAnimationTarget()
	{
		return null;
	}

	public abstract string GetRoleDescription();

	/// <summary>
	/// SantaBeard is answered with its own name. Otherwise the first entry in
	/// COLLECTIBLES_CATEGORIES that the item's type equals or derives from gives the localized
	/// label, so list order decides overlaps. Null is returned when no category matches.
	/// </summary>
	public static string GetTypeCategoryDescription(CollectibleProduct cp)
	{
		if (cp is SantaBeard)
		{
			return cp.GetName();
		}

		foreach (var collectiblesCategory in CollectiblesStorage.COLLECTIBLES_CATEGORIES)
		{
			if (collectiblesCategory.IsAssignableFrom(cp.GetType()))
			{
				return Utils.GetLocalized("Product." + collectiblesCategory.Name);
			}
		}
		return null;
	}

	public abstract class CollectibleProductComparer<T> : IComparer<T> where T : CollectibleProduct
	{
		public abstract int Compare(T x, T y);
	}

	/// <summary>
	/// Orders common before rare before unique by enum value; items of the same quality compare as
	/// equal.
	/// </summary>
	public class TypeComparer<T> : CollectibleProductComparer<T> where T : CollectibleProduct
	{
		public override int Compare(T x, T y)
		{
			int xType = (int)x.GetCollectibleType();
			int yType = (int)y.GetCollectibleType();
			return xType.CompareTo(yType);
		}
	}

	/// <summary>
	/// The type parameter named BuildingCollectible hides the class of that name and is only
	/// constrained to CollectibleProduct. Items are ordered by runtime class name, for example
	/// BakeryLevel1Card before BeehiveLevel1Card.
	/// </summary>
	public class BuildingCollectibleComparer<BuildingCollectible> : CollectibleProductComparer<BuildingCollectible> where BuildingCollectible : CollectibleProduct
	{
		public override int Compare(BuildingCollectible x, BuildingCollectible y)
		{
			return x.GetType().Name.CompareTo(y.GetType().Name);
		}
	}
}
