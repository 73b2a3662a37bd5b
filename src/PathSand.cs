/// <summary>
/// Path tile that uses PathDecoration's neighbor-based mesh selection unchanged.
/// </summary>
public class PathSand : PathDecoration {

	public PathSand() {
	}
}
