/*
 * A chest product whose chest type is the gold treasure chest.
 */
using System;

public class GoldChestProduct : TreasureChestProduct
{
	public override System.Type GetChestType() {
		return typeof(TreasureChestGold);
	}

}
