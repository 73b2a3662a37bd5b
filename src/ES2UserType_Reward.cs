/// <summary>
/// Easy Save serializer for Reward: a presence flag, then the object's own state.
/// </summary>
public class ES2UserType_Reward : ES2StateType<Reward>
{
	protected override Reward Create(StateReader state)
	{
		Reward obj = new Reward();
		obj.ReadState(state);
		return obj;
	}
}
