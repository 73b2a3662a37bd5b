/// <summary>
/// Easy Save serializer for Reward: a presence flag, then the object's own state.
/// </summary>
public class ES2UserType_Reward : ES2Type
{
	public ES2UserType_Reward() : base(typeof(Reward))
	{
	}

	public override void Write(object data, ES2Writer writer)
	{
		Reward obj = (Reward)data;
		writer.Write(obj != null);
		if (obj != null)
		{
			obj.WriteState(writer);
		}
	}

	public override object Read(ES2Reader reader)
	{
		if (!reader.Read<bool>())
		{
			return null;
		}
		// ReadState takes a StateReader; GameSerializer keeps the one wrapping this reader.
		StateReader state = GameSerializer.instance.backwardCompatibleReader;
		Reward obj = new Reward();
		obj.ReadState(state);
		return obj;
	}
}
