/// <summary>
/// A silo product that reports Field as the building it comes from.
/// </summary>
public class FieldProduct : SiloProduct, Producable
{
    public override System.Type GetProductOrigin() {
		return typeof(Field);
	}
}
