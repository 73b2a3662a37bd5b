/// <summary>
/// Easy Save serializer for ProductCount: a presence flag, then the object's own state.
/// </summary>
public class ES2UserType_ProductCount : ES2StateType<ProductCount>
{
	protected override ProductCount Create(StateReader state)
	{
		ProductCount obj = new ProductCount();
		obj.ReadState(state);
		return obj;
	}
}
