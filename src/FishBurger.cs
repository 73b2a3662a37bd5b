/*
 * Barn product tagged Producable that declares no members of its own.
 */
using UnityEngine;

public class FishBurger : BarnProduct, Producable
{
}
