/*
 * Lure products whose quality is the product's points, and FishingSector adds that quality as a
 * share of a caught fish's mass. Only the blue lure gives a bonus product: one fish fillet.
 */
using UnityEngine;

public abstract class Lure : StorageProduct, FishingTool
{
    protected Lure(){}

    public float GetQualityPoints()
    {
        return GetPoints();
    }

	public virtual ProductCount GetBonusProduct()
	{
        // Most lures do not have bonuses
        return null;
	}
}

public class BlueLure : Lure 
{
    public BlueLure() { }

	public override ProductCount GetBonusProduct()
	{
		return new ProductCount(new FishFillet(), 1);
	}
}

public class GreenLure : Lure 
{
    public GreenLure() { }
}
public class OrangeLure : Lure 
{
    public OrangeLure () {}
}

public class PurpleLure : Lure 
{
    public PurpleLure () {}
}

public class YellowLure : Lure 
{
    public YellowLure () {}
}
