using System.Collections.Generic;
using UnityEngine;

// Base class for all object swipe detectors.
// Object Swipe Detector is the cursor/laser that passes trough objects with it's action
public abstract class ObjectSwipeDetector {

	public bool actionPerformed { get; protected set; }

	private HashSet<int> _cache = new HashSet<int>();  // instance ids of objects affected by swipe
	private int _layerMask;
	/// <summary>
	/// Zero uses a thin ray; otherwise a sphere cast of this diameter, so 1 gives radius 0.5.
	/// </summary>
	public float raycastThickness; 
	Camera _camera;

	public ObjectSwipeDetector(int layerMask) {
		_layerMask = layerMask;
		_camera = Camera.main;
	}

	public bool Update() {
		bool ret = true;
		Ray ray = _camera.ScreenPointToRay(Input.mousePosition);
		RaycastHit rayHit;
		bool objectHit;
		if(raycastThickness == 0f) {
			objectHit = Physics.Raycast(ray, out rayHit, _camera.farClipPlane, _layerMask);
		} else {
			objectHit = Physics.SphereCast(ray, raycastThickness / 2f, out rayHit, _camera.farClipPlane, _layerMask);
		}
		if(objectHit) {
			GameObject go = rayHit.collider.gameObject;
			// The id is cached after OnSwipe, so an object is skipped later even if OnSwipe
			// returned false.
			if(!_cache.Contains(go.GetInstanceID())) {
				ret = OnSwipe(rayHit.collider.gameObject);
				_cache.Add(go.GetInstanceID());
			}
		}
		return ret;
	}

	protected abstract bool OnSwipe(GameObject obj);
}
