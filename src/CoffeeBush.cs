/*
 * Bush that yields coffee beans as its product type for fruit production.
 */
using System;

public class CoffeeBush : FruitBush, FruitSource
{
	public CoffeeBush ()
	{
	}

	public override Type GetProductType ()
	{
		return typeof(CoffeeBean);
	}
}
