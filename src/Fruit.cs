/*
 * Silo product subclass that the fruit and bean types here derive from.
 */
using UnityEngine.UI;

public class Fruit : SiloProduct
{
}
