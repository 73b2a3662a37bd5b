/*
 * Tree obstacle that adds nothing to TreeObstacle's saw removal behaviour.
 */
using UnityEngine;

public class TreeBigObstacle : TreeObstacle {
}
