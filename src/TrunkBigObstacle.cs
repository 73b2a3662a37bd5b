/*
 * Trunk obstacle that adds nothing to TrunkObstacle's hatchet removal behaviour.
 */
using UnityEngine;

public class TrunkBigObstacle : TrunkObstacle {
}
