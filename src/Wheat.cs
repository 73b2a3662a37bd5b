/// <summary>
/// An essential field crop; also the fallback type that RandomizeProduct returns.
/// </summary>
public class Wheat : FieldProduct, EssentialProduct
{
}
