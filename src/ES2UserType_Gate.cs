/// <summary>
/// Easy Save serializer for Gate. There is one farm gate, in the scene, so reading applies the
/// saved state to it.
/// </summary>
public class ES2UserType_Gate : ES2Type
{
	public ES2UserType_Gate() : base(typeof(Gate))
	{
	}

	public override void Write(object data, ES2Writer writer)
	{
		((Gate)data).WriteState(writer);
	}

	public override object Read(ES2Reader reader)
	{
		Gate obj = GameController.farmGate;
		// ReadState takes a StateReader; GameSerializer keeps the one wrapping this reader.
		obj.ReadState(GameSerializer.instance.backwardCompatibleReader);
		return obj;
	}
}
