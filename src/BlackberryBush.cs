/*
 * Bush that yields blackberries as its product type for fruit production.
 */
using System;

public class BlackberryBush : FruitBush, FruitSource
{
	public BlackberryBush ()
	{
	}

	public override Type GetProductType ()
	{
		return typeof(Blackberry);
	}
}
