/// <summary>
/// Fence piece that uses FenceDecoration's neighbor-based meshes, shadows and colliders unchanged.
/// </summary>
public class WallBrick : FenceDecoration
{
    public WallBrick()
    {
    }
}
