/// <summary>
/// Easy Save serializer for Quest (the daily quests): a presence flag, then the object's own state.
/// </summary>
public class ES2UserType_DailyQuest : ES2Type
{
	public ES2UserType_DailyQuest() : base(typeof(Quest))
	{
	}

	public override void Write(object data, ES2Writer writer)
	{
		Quest obj = (Quest)data;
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
		Quest obj = new Quest();
		obj.ReadState(state);
		return obj;
	}
}
