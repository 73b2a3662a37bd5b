/*
 * Field product marked essential that declares no members of its own.
 */
using UnityEngine;

public class Cotton : FieldProduct, EssentialProduct
{
}
