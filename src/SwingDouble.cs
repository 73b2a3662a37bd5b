/// <summary>
/// Decoration variant that adds nothing to what Miscelanous and Decoration provide.
/// </summary>
public class SwingDouble : Miscelanous {

	public SwingDouble() {
	}
}
