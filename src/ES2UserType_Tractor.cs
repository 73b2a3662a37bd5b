/// <summary>
/// Easy Save serializer for Tractor. There is one tractor, in the scene, so reading applies the
/// saved state to it.
/// </summary>
public class ES2UserType_Tractor : ES2Type
{
	public ES2UserType_Tractor() : base(typeof(Tractor))
	{
	}

	public override void Write(object data, ES2Writer writer)
	{
		((Tractor)data).WriteState(writer);
	}

	public override object Read(ES2Reader reader)
	{
		Tractor obj = UnityEngine.Object.FindObjectOfType<Tractor>();
		// ReadState takes a StateReader; GameSerializer keeps the one wrapping this reader.
		obj.ReadState(GameSerializer.instance.backwardCompatibleReader);
		return obj;
	}
}
