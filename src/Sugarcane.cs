/// <summary>
/// An essential field crop; all of its behavior comes from FieldProduct and Product.
/// </summary>
public class Sugarcane : FieldProduct, EssentialProduct
{
}
