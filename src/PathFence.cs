/// <summary>
/// Abstract Decoration subclass that adds no members or behavior.
/// </summary>
public abstract class PathFence : Decoration {

	protected PathFence() {
	}
}
