/// <summary>
/// Kinds of currency; the names are also the sprite names of their icons.
/// </summary>
public enum Currency
{
    Coins,
    Gems,
    Clovers
}
