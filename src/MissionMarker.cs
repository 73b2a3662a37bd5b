using System;
using UnityEngine;

/// <summary>
/// Ground marker of a tractor delivery step. While enabled it is shown, and a tractor that comes to
/// a stop inside its trigger raises onStoppedInMarker.
/// </summary>
public class MissionMarker : MonoBehaviour
{
	/// <summary>
	/// Below this speed the tractor counts as stopped.
	/// </summary>
	private const float STOP_SPEED = 0.3f;

	public event Action<Rigidbody> onStoppedInMarker;

	private Collider _trigger;
	private Renderer[] _renderers;
	private bool _markerEnabled;

	void Awake()
	{
		_trigger = GetComponentInChildren<Collider>();
		_renderers = GetComponentsInChildren<Renderer>(true);
		SetMarkerEnabled(false);
	}

	public void SetMarkerEnabled(bool enabled)
	{
		_markerEnabled = enabled;
		if (_trigger != null)
		{
			_trigger.enabled = enabled;
		}
		if (_renderers != null)
		{
			foreach (Renderer r in _renderers)
			{
				r.enabled = enabled;
			}
		}
	}

	void OnTriggerStay(Collider other)
	{
		if (!_markerEnabled || onStoppedInMarker == null)
		{
			return;
		}
		Rigidbody body = other.GetComponentInParent<Rigidbody>();
		if (body != null && body.GetComponentInParent<TractorController>() != null && body.velocity.sqrMagnitude < STOP_SPEED * STOP_SPEED)
		{
			onStoppedInMarker(body);
		}
	}
}
