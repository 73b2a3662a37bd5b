using UnityEngine;

/// <summary>
/// Base for products sold in the pet shop; none set a production origin.
/// </summary>
public class PetShopProduct : StorageProduct {
}
