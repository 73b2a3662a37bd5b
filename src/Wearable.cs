/// <summary>
/// Base class for collectible wearables. The display name is localized from "Collectible." plus the
/// type name. The love gain depends on which tier interface the subclass implements.
/// </summary>
public abstract class Wearable : CollectibleProduct, HomeCollectible {

    public abstract string GetKind();

    protected Wearable() : base() {}

    override public string GetName() {
        return SmartLocalization.LanguageManager.Instance.GetTextValue("Collectible." + GetType().ToString());
    }

	/// <summary>
	/// Determines the love bonus that this wearable grants
	/// </summary>
	/// <returns>The love gain amount.</returns>
	public float GetLoveGain()
	{
		// Tiers are checked in the order common, rare, unique; a wearable with none of them gets
		// 0.
		if ( this is CollectibleCommon ) return Params.GetGeneralGameParam<float>("GADGET_COMMON_LOVE");
		if ( this is CollectibleRare  ) return Params.GetGeneralGameParam<float>("GADGET_RARE_LOVE");
		if ( this is CollectibleUnique ) return Params.GetGeneralGameParam<float>("GADGET_UNIQUE_LOVE");
		return 0f;
	}
}
