/*
 * Keeps a rigidbody afloat at a fixed waterLevel. Each point below waterLevel plus floatHeight
 * pushes upward with its share of anti-gravity, in proportion to its depth and damped by vertical
 * velocity.
 */
using UnityEngine;

public class FloatingObject : MonoBehaviour {
	public Transform[] points = new Transform[0];
	public float waterLevel;
	public float floatHeight;
	public float bounceDamp;

	private Rigidbody _rigidbody;

	private void Awake() {
		_rigidbody = GetComponent<Rigidbody>();
	}

	private void Start() { }

	private void FixedUpdate() {
		foreach (Transform p in points) {
			float diff = p.position.y - waterLevel;
			// Displacement is 1 at waterLevel and 0 at floatHeight above it. For example,
			// floatHeight 2 with a point 1 above the water gives 0.5.
			float displacement = 1 - (diff / floatHeight);

			if (displacement > 0) {
				Vector3 force = -Physics.gravity * (displacement - _rigidbody.velocity.y * bounceDamp) / points.Length;
				_rigidbody.AddForceAtPosition(force, p.position);
			}
		}
	}
}
