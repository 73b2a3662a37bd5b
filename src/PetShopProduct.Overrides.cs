/*
 * Gives pet shop products a localized role-and-points description and PetPatronHouse as their
 * origin.
 */
using System;

public partial class PetShopProduct : BarnProduct, PetConsumable
{
    public override string GetDescription()
    {
		string label = null;
		// The roles are checked in order, so a Medicine that is also Food reads as Health.
		if (this is Medicine) label = "Health";
		else if (this is Energizer) label = "Energy";
		else if (this is Food) label = "Fed";
		label = SmartLocalization.LanguageManager.Instance.GetTextValue("Pet.Status."+label);
		return string.Format("{0} +{1}", label, GetPoints());
    }

    public override Type GetProductOrigin() {
		return typeof(PetPatronHouse);
	}

}
