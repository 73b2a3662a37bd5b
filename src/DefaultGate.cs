/// <summary>
/// Decoration that also implements FarmGate and adds no behavior of its own.
/// </summary>
public class DefaultGate : Decoration, FarmGate {

	public DefaultGate() {
	}
}
