/// <summary>
/// Easy Save serializer for Quest: a presence flag, then the object's own state.
/// </summary>
public class ES2UserType_DailyQuest : ES2StateType<Quest>
{
	protected override Quest Create(StateReader state)
	{
		Quest obj = new Quest();
		obj.ReadState(state);
		return obj;
	}
}
