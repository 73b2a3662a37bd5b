/// <summary>
/// Hat without any tier interface, so its love gain is 0.
/// </summary>
public class HotWaterCap : Hat {

	public HotWaterCap() : base() { }
}
