/*
 * Once the game has loaded, this marks the map sectors under each BoxCollider on this object as
 * used by it.
 */
using UnityEngine;

public class LockObstacle : LazyMonoBehaviour {
    protected override void OnGamePostLoad() {
        foreach(BoxCollider collider in gameObject.GetComponents<BoxCollider>()) {
            GameController.map.MarkSectorsUsed(collider.bounds, this, o => true);
        }
    }
}
