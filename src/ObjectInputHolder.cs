/*
 * Each frame moves the object to the world point under the mouse, distanceFromCamera in front of
 * the main camera.
 */
using UnityEngine;

public class ObjectInputHolder : MonoBehaviour {
	public float distanceFromCamera = 15;
	void Update () {
		Vector3 mosPos = Input.mousePosition;
		mosPos.z = distanceFromCamera;
		Vector3 adjustedPos = Camera.main.ScreenToWorldPoint(mosPos);
		transform.position = adjustedPos;
	}
}
