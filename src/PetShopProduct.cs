using UnityEngine;

/// <summary>
/// Base for products sold in the pet shop.
/// </summary>
public partial class PetShopProduct {
}
