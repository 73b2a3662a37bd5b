/// <summary>
/// Easy Save serializer for ProductCount: a presence flag, then the object's own state.
/// </summary>
public class ES2UserType_ProductCount : ES2Type
{
	public ES2UserType_ProductCount() : base(typeof(ProductCount))
	{
	}

	public override void Write(object data, ES2Writer writer)
	{
		ProductCount obj = (ProductCount)data;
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
		ProductCount obj = new ProductCount();
		obj.ReadState(state);
		return obj;
	}
}
