/// <summary>
/// String helpers; "Key".Localize() gives the text of a localisation key.
/// </summary>
public static class StringExtensions
{
    public static string Localize(this string key)
    {
        return Utils.GetLocalized(key);
    }
}
