/// <summary>
/// An abstract StorageProduct subtype with no members; FieldProduct derives from it.
/// </summary>
public abstract class SiloProduct : StorageProduct
{
}
