/// <summary>
/// Fence piece that uses FenceDecoration's neighbor-based meshes, shadows and colliders unchanged.
/// </summary>
public class FenceWooden : FenceDecoration
{
    public FenceWooden()
    {
    }
}
