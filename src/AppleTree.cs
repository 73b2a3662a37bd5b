/*
 * Tree that yields apples as its product type for fruit production.
 */
using System;

public class AppleTree : FruitTree, FruitSource
{
	public AppleTree ()
	{
	}

	// FruitTree

	public override Type GetProductType ()
	{
		return typeof(Apple);
	}
}
