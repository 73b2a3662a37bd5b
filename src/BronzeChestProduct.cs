/// <summary>
/// A chest product whose chest type is the bronze treasure chest.
/// </summary>
public class BronzeChestProduct : TreasureChestProduct
{
	public override System.Type GetChestType() {
		return typeof(TreasureChestBronze);
	}
}
