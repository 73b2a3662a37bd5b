/// <summary>
/// Abstract grouping level under Decoration that adds no members or behavior.
/// </summary>
public abstract class Miscelanous : Decoration {

	protected Miscelanous() {
	}
}
