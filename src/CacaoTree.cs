/*
 * Tree that yields cacao beans as its product type for fruit production.
 */
using System;

public class CacaoTree : FruitTree, FruitSource
{
	public CacaoTree ()
	{
	}

	// FruitTree

	public override Type GetProductType ()
	{
		return typeof(CacaoBean);
	}
}
