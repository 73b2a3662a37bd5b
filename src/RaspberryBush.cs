using System;

public class RaspberryBush : FruitBush, FruitSource
{
	public RaspberryBush ()
	{
	}

	public override Type GetProductType ()
	{
		return typeof(Raspberry);
	}
}
