/// <summary>
/// Easy Save serializer for Virus: a presence flag, then the object's own state.
/// </summary>
public class ES2UserType_Virus : ES2Type
{
	public ES2UserType_Virus() : base(typeof(Virus))
	{
	}

	public override void Write(object data, ES2Writer writer)
	{
		Virus obj = (Virus)data;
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
		// A read virus comes with a new infection sign, which the pet then carries.
		Virus obj = new Virus(ObjectPool.GetObject(Prefabs.OBJECT_INFECT_SIGN));
		obj.ReadState(state);
		return obj;
	}
}
