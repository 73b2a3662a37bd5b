/// <summary>
/// Duty template that counts ANIMAL_ADDED events against the shop's animal list.
/// </summary>
public class AnimalAddDuty : BuyFromShopDuty
{
	public AnimalAddDuty() : base(GameEvent.Type.ANIMAL_ADDED, Shop.animals)
	{
	}
}
