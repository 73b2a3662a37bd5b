/*
 * Producable barn product that keeps the inherited product origin.
 */
using UnityEngine;

public class FishFillet : BarnProduct, Producable {
}
