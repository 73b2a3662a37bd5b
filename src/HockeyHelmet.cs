/// <summary>
/// Unique-tier collectible hat; its love gain reads GADGET_UNIQUE_LOVE.
/// </summary>
public class HockeyHelmet : Hat, CollectibleUnique, CollectibleItem {

    public HockeyHelmet() : base() { }
}
