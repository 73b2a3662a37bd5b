/// <summary>
/// Easy Save serializer for Duty: a presence flag, then the object's own state.
/// </summary>
public class ES2UserType_Duty : ES2Type
{
	public ES2UserType_Duty() : base(typeof(Duty))
	{
	}

	public override void Write(object data, ES2Writer writer)
	{
		Duty obj = (Duty)data;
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
		return new Duty(state);
	}
}
