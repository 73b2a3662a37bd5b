/// <summary>
/// A barn product marked as a construction resource, with no extra behaviour.
/// </summary>
public class Wood : BarnProduct,  ConstructionResource
{
    public Wood(): base() { }
}
