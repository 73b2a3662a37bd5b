/// <summary>
/// Easy Save serializer for Train. There is one train, the train station's, so reading applies the
/// saved state to it.
/// </summary>
public class ES2UserType_Train : ES2Type
{
	public ES2UserType_Train() : base(typeof(Train))
	{
	}

	public override void Write(object data, ES2Writer writer)
	{
		((Train)data).WriteState(writer);
	}

	public override object Read(ES2Reader reader)
	{
		Train obj = GameController.trainStation.train;
		// ReadState takes a StateReader; GameSerializer keeps the one wrapping this reader.
		obj.ReadState(GameSerializer.instance.backwardCompatibleReader);
		return obj;
	}
}
