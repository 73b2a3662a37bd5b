/// <summary>
/// Easy Save serializer for AnimalState: a presence flag, then fun, health, fed and energy.
/// </summary>
public class ES2UserType_AnimalState : ES2Type
{
	public ES2UserType_AnimalState() : base(typeof(AnimalState))
	{
	}

	public override void Write(object data, ES2Writer writer)
	{
		AnimalState state = (AnimalState)data;
		writer.Write(state != null);
		if (state != null)
		{
			writer.Write(state.fun);
			writer.Write(state.health);
			writer.Write(state.fed);
			writer.Write(state.energy);
		}
	}

	public override object Read(ES2Reader reader)
	{
		if (!reader.Read<bool>())
		{
			return null;
		}
		AnimalState state = new AnimalState();
		state.fun = reader.Read<float>();
		state.health = reader.Read<float>();
		state.fed = reader.Read<float>();
		state.energy = reader.Read<float>();
		return state;
	}
}
