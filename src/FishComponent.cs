/*
 * Empty MonoBehaviour with no members, so it adds no data or behaviour to its GameObject.
 */
using UnityEngine;

public class FishComponent : MonoBehaviour
{
}
