/*
 * Tree that yields cherries as its product type for fruit production.
 */
using System;

public class CherryTree : FruitTree, FruitSource
{
	public CherryTree ()
	{
	}

	// FruitTree


	public override Type GetProductType ()
	{
		return typeof(Cherry);
	}

}
