/// <summary>
/// Easy Save serializer for Duty: a presence flag, then the object's own state.
/// </summary>
public class ES2UserType_Duty : ES2StateType<Duty>
{
	protected override Duty Create(StateReader state)
	{
		return new Duty(state);
	}
}
