/*
 * Base for map objects whose behavior depends on the server. It observes backend state once the
 * object is unlocked, stops observing on reset or destroy, and turns clicks into an offline alert
 * while the server is unreachable.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class NetworkComponent : MapObject, BackendObserver {
#region Backend
	
	public bool ignoreBackendState { get; set; }
	
	/// <summary>
	/// Registering right away triggers a callback with the current backend state, because callNow
	/// defaults to true.
	/// </summary>
	protected override void OnObjectUnlocked(bool duringGameplay) {
		base.OnObjectUnlocked(duringGameplay);
		if (duringGameplay) {
			BackendManager.instance.RegisterCallbacks(this);
		}
	}
	
	protected override void OnGamePostLoad() {
		base.OnGamePostLoad();
		if (IsUnlocked()) {
			BackendManager.instance.RegisterCallbacks(this);
		}
	}
	
	protected override void OnResetState() {
		base.OnResetState();
		// The manager may already be gone during teardown, so the Unity null check guards the
		// call.
		if (BackendManager.instance) {
			BackendManager.instance.UnregisterCallbacks(this);
		}
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		if (BackendManager.instance) {
			BackendManager.instance.UnregisterCallbacks(this);
		}
	}
	
	/// <summary>
	/// Returning false lets the click through only when the base did not handle it and the backend
	/// is ONLINE or ignored. Otherwise the alert is shown and the click is consumed.
	/// </summary>
	public override bool OnClick(PointerEventData eventData) {
		if (!base.OnClick(eventData)) {
			if (BackendManager.IsBackendAvailable || ignoreBackendState) {
				return false;
			}
			
			if (Utils.IsDestroyed(UIController.instance)) {
				Debug.LogError("UIController instance destroyed!");
			} else {				
				UIController.instance.ShowOfflineAlert();
			}
		}
		
		return true;
	}

	public virtual void OnBackendAvailable() {}
	public virtual void OnBackendUnreachable() {}

#endregion
	
	public override bool IsDisposable() {
		return false;
	}
}
