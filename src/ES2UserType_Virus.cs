/// <summary>
/// Easy Save serializer for Virus: a presence flag, then the object's own state.
/// </summary>
public class ES2UserType_Virus : ES2StateType<Virus>
{
	protected override Virus Create(StateReader state)
	{
		// A read virus comes with a new infection sign, which the pet then carries.
		Virus obj = new Virus(ObjectPool.GetObject(Prefabs.OBJECT_INFECT_SIGN));
		obj.ReadState(state);
		return obj;
	}
}
