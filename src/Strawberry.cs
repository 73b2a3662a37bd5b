/*
 * Field product marked essential that declares no members of its own.
 */
using UnityEngine;

public class Strawberry : FieldProduct, EssentialProduct
{
}
