/*
 * Building cards: each subclass names a building type, and the card's name, minimum level and
 * sprite are looked up from that type. The upgrade level from 1 to 3 comes from whichever Common,
 * Rare or Unique marker the card implements. The three Bakery cards are declared here alongside
 * the base.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

public abstract class BuildingCollectible : CollectibleProduct, HomeCollectible
{
    public abstract Type GetBuildingType();

    public override string GetName()
    {
        return Building.TypeToName(GetBuildingType());
    }

    public override int GetMinLevel()
    {
        return Building.GetParameter<int>(GetBuildingType(), Params.MIN_FARM_LEVEL);
    }

    public override string GetDescription()
    {
        return string.Format("BuildingCollectible.Description".Localize(), GetUpgradeLevel());
    }

    public override string GetRoleDescription()
    {
        return string.Format("{0}", GetDescription());
    }

    /// <summary>
    /// Example: for BakeryLevel2Card the type name is Bakery and the level is 2, so the path is
    /// Sprites/Buildings/Bakery/Bakery2.
    /// </summary>
    public override void DisplaySprite(Image image)
    {
        string path = string.Format("Sprites/Buildings/{0}/{0}{1}", GetBuildingType().Name, GetUpgradeLevel());
        UIController.DisplaySprite(path, image);
    }

    /// <summary>
    /// A card with no quality marker logs a message and yields 0, so its description and sprite
    /// path use level 0.
    /// </summary>
    public int GetUpgradeLevel()
    {
        if (this is CollectibleCommon)
        {
            return 1;
        }
        else if (this is CollectibleRare)
        {
            return 2;
        }
        else if (this is CollectibleUnique)
        {
            return 3;
        }
        else
        {
            Debug.Log("Neither Common, Rare nor Unique interface implemented");
            return 0;
        }
    }
}

public class BakeryLevel1Card : BuildingCollectible, CollectibleCommon, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(Bakery);
    }
}

public class BakeryLevel2Card : BuildingCollectible, CollectibleRare, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(Bakery);
    }
}

public class BakeryLevel3Card : BuildingCollectible, CollectibleUnique, CollectibleItem
{
    public override Type GetBuildingType()
    {
        return typeof(Bakery);
    }
}
