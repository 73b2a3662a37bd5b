/// <summary>
/// Easy Save serializer for Order: a presence flag, then the object's own state.
/// </summary>
public class ES2UserType_Order : ES2Type
{
	public ES2UserType_Order() : base(typeof(Order))
	{
	}

	public override void Write(object data, ES2Writer writer)
	{
		Order obj = (Order)data;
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
		Order obj = new Order();
		obj.ReadState(state);
		return obj;
	}
}
