/*
 * A farm tool product that declares no members of its own.
 */
using UnityEngine.UI;

public class LandDeed : FarmTool
{
}
