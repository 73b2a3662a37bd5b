/// <summary>
/// A roadside shop slot with an optional sale item, or the expand slot; empty means no item or an
/// untyped item. Saved as a null flag, then item state; isExtender isn't saved.
/// </summary>
public class ShopBox : SerializableObject
{
	public RoadShopItem item;
	public bool isExtender;

	public bool isEmpty {
		get
		{
			return item == null || Utils.IsEmpty(item.type);
		}
	}

	public ShopBox()
	{
	}

	public ShopBox(RoadShopItem item)
	{
		this.item = item;
	}

	public void WriteState (ES2Writer writer)
	{
		writer.Write (item == null);
		if (item != null)
			item.WriteState (writer);
	}

	public void ReadState (StateReader reader)
	{
		bool isEmpty = reader.Read<bool> ();
		if (!isEmpty) {
			item = new RoadShopItem ();
			item.ReadState (reader);
		}
	}
}
