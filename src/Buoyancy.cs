using System;
using UnityEngine;

/// <summary>
/// Keeps a rigidbody afloat: each corner of the bottom of its bounds that is under the water level
/// is pushed up in proportion to its depth, and water drag slows the body while submerged.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class Buoyancy : MonoBehaviour {
	/// <summary>
	/// Depth at which a corner carries its full share of the weight.
	/// </summary>
	[SerializeField] private float _floatDepth = 0.5f;
	/// <summary>
	/// Lift of a fully submerged body as a multiple of its weight; above 1 it floats.
	/// </summary>
	[SerializeField] private float _lift = 2f;
	[SerializeField] private float _waterDrag = 1f;

	/// <summary>
	/// Water surface height at a world point; without it the body is left to physics alone.
	/// </summary>
	public Func<Vector3, float> waterLevelCallback;

	private Rigidbody _rigidbody;
	private Collider _collider;
	private readonly Vector3[] _points = new Vector3[4];

	void Awake() {
		_rigidbody = GetComponent<Rigidbody>();
		_collider = GetComponentInChildren<Collider>();
	}

	void FixedUpdate() {
		if (waterLevelCallback == null || _collider == null || _rigidbody.isKinematic) return;

		Bounds bounds = _collider.bounds;
		_points[0] = new Vector3(bounds.min.x, bounds.min.y, bounds.min.z);
		_points[1] = new Vector3(bounds.max.x, bounds.min.y, bounds.min.z);
		_points[2] = new Vector3(bounds.min.x, bounds.min.y, bounds.max.z);
		_points[3] = new Vector3(bounds.max.x, bounds.min.y, bounds.max.z);

		float pointLift = _rigidbody.mass * -Physics.gravity.y * _lift / _points.Length;
		foreach (Vector3 point in _points) {
			float depth = waterLevelCallback(point) - point.y;
			if (depth <= 0f) continue;

			float submerged = Mathf.Clamp01(depth / _floatDepth);
			Vector3 force = Vector3.up * pointLift * submerged;
			force -= _rigidbody.GetPointVelocity(point) * _waterDrag * submerged * _rigidbody.mass / _points.Length;
			_rigidbody.AddForceAtPosition(force, point);
		}
	}
}
