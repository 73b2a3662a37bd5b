/*
 * Abstract, memberless StorageProduct subtype that the barn item classes derive from.
 */
using UnityEngine;

public abstract class BarnProduct : StorageProduct {
}
