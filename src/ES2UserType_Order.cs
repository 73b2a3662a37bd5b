/// <summary>
/// Easy Save serializer for Order: a presence flag, then the object's own state.
/// </summary>
public class ES2UserType_Order : ES2StateType<Order>
{
	protected override Order Create(StateReader state)
	{
		Order obj = new Order();
		obj.ReadState(state);
		return obj;
	}
}
