/*
 * Relays Unity's visible and invisible callbacks for this object's renderer to subscribers,
 * holding them back while the object is inactive in the hierarchy.
 */
using UnityEngine;

public class RendererVisibilityCallback : MonoBehaviour {
	protected Renderer _renderer;
	private bool _isVisible;
	/// <summary>
	/// Starts as an empty handler so the event can be invoked without a null check.
	/// </summary>
	public event System.Action<Renderer, bool> onVisibilityChanged = (Renderer r, bool b) => {};

	protected virtual void Start() {
		_renderer = GetComponent<Renderer>();
	}

	protected virtual void OnBecameInvisible() {
		_isVisible = false;
		DispatchCallback();
	}

	protected virtual void OnBecameVisible() {
		_isVisible = true;
		DispatchCallback();
	}

	private void DispatchCallback() {
		if(gameObject.activeInHierarchy) {
			onVisibilityChanged(_renderer, _isVisible);
		}
	}

	public bool isVisible {
		get {
			return _isVisible;
		}
	}
}
