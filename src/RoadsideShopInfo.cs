/*
 * Data for the roadside shop: items for sale, a shop's cover item, owner and size, a sell request,
 * and two ad variants. RoadShopItem and RoadsideShopInfo write their fields to an ES2Writer and
 * read them back from a StateReader in exactly the same order. The ad subclasses override both
 * methods as no-ops, so they persist nothing.
 */
using System;

[Serializable]
public class RoadShopItem : SerializableObject
{
	public string id = string.Empty;
	public int boxIndex;
	public string type;
	public int quantity;
	public int price;
	public int requiredLevel;
	public bool isSold;

	public bool isCover; // boxIndex and player info is not valid in this case
	public bool timedOut;

	public RoadShopItem ()
	{
	}

	public RoadShopItem (ProductCount productCount, int price, bool isCover)
	{
		// Stores only the short type Name. Type.GetType resolves such a name only for a type with
		// no namespace in the calling assembly or mscorlib, and returns null otherwise.
		this.type = productCount.type.Name;
		this.quantity = productCount.count;
		this.requiredLevel = productCount.product.GetMinLevel ();
		this.price = price;
		this.isCover = isCover;
	}

	public ProductCount GetProductToSell ()
	{
		return new ProductCount (Type.GetType (type), quantity);
	}

	public ProductCount GetPrice ()
	{
		// The price is always counted in Coins.
		return new ProductCount (new Coins (), price);
	}

	public Type GetProductType ()
	{
		return Type.GetType (type);
	}

	#region implemented abstract members of SerializableObject
	/// <summary>
	/// Field order here must match ReadState exactly; requiredLevel is not part of the saved state.
	/// </summary>
	public void WriteState (ES2Writer writer)
	{
		writer.Write (id);
		writer.Write (boxIndex);
		writer.Write (type);
		writer.Write (quantity);
		writer.Write (price);
		writer.Write (isSold);
		writer.Write (isCover);
		writer.Write (timedOut);
	}

	public void ReadState (StateReader reader)
	{
		id = reader.Read<string> ();
		boxIndex = reader.Read<int> ();
		type = reader.Read<string> ();
		quantity = reader.Read<int> ();
		price = reader.Read<int> ();
		isSold = reader.Read<bool> ();
		isCover = reader.Read<bool> ();
		timedOut = reader.Read<bool> ();
	}
	#endregion
}

[Serializable]
public class RoadsideShopInfo : SerializableObject
{
	public RoadShopItem cover;
	public Player player;
	public int size;

	public RoadsideShopInfo ()
	{
	}

	public virtual void ReadState (StateReader reader)
	{
		// New cover and player objects are created before reading, replacing the previous ones, in
		// the same order WriteState uses.
		cover = new RoadShopItem ();
		cover.ReadState (reader);

		player = new Player ();
		player.ReadState (reader);

		size = reader.Read<int> ();
	}

	public virtual void WriteState (ES2Writer writer)
	{
		// cover and player are dereferenced, so both must be set before writing.
		cover.WriteState (writer);
		player.WriteState (writer);
		writer.Write (size);
	}
}

[Serializable]
public class RoadsideShopRequest
{
	public Player seller;
	public RoadShopItem item;

	public RoadsideShopRequest ()
	{
	}

	public RoadsideShopRequest (Player seller, RoadShopItem item)
	{
		this.seller = seller;
		this.item = item;
	}
}

public class RoadsideShopSocialAd : RoadsideShopInfo
{
	/// <summary>
	/// The ad content is held only in this constructor field; the empty ReadState and WriteState
	/// below mean it is not saved.
	/// </summary>
	PlayerPreferences.SocialLike _socialLike;

	public RoadsideShopSocialAd (PlayerPreferences.SocialLike socialLike)
	{
		_socialLike = socialLike;
	}

	public PlayerPreferences.SocialLike socialLike
	{ get { return _socialLike;} }

	#region implemented abstract members of SerializableObject
	public override void ReadState (StateReader reader)
	{
	}

	public override void WriteState (ES2Writer writer)
	{
	}
	#endregion
}

public class RoadsideShopInternalPromoAd : RoadsideShopInfo
{
	StoreInventory.InternalPromo _internalPromo;

	public RoadsideShopInternalPromoAd (StoreInventory.InternalPromo internalPromo)
	{
		_internalPromo = internalPromo;
	}

	public StoreInventory.InternalPromo internalPromo
	{ get { return _internalPromo;} }

	#region implemented abstract members of SerializableObject
	public override void ReadState (StateReader reader)
	{
	}

	public override void WriteState (ES2Writer writer)
	{
	}
	#endregion
}
