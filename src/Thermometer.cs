/// <summary>
/// Glasses without any tier interface, so GetLoveGain returns 0.
/// </summary>
public class Thermometer : Glasses {

	public Thermometer() : base() { }
}
