using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Time-based animation: over the duration it feeds the eased progress to each Interpolation.
/// It is not a component, so its frames run as a coroutine on one shared hidden Handler. Real
/// time is used, so animations keep running while the game is paused.
/// </summary>
public class ValueInterpolator {

	/// <summary>
	/// One animated value; factor runs from 0 (start value) to 1 (target value).
	/// </summary>
	public interface Interpolation {
		void Interpolate(float factor);
	}

	/// <summary>
	/// Animates a single number and hands each new value to the callback.
	/// </summary>
	public class NumberInterpolation : Interpolation {
		private float _from;
		private float _to;
		private Action<float> _callback;

		public NumberInterpolation(float from, float to, Action<float> callback) {
			_from = from;
			_to = to;
			_callback = callback;
		}

		public void Interpolate(float factor) {
			_callback(Mathf.LerpUnclamped(_from, _to, factor));
		}
	}

	private static Handler _host;

	protected Interpolator _interpolator;
	protected float _duration;
	/// <summary>
	/// Seconds since the start; a negative value set right after Transform delays the start.
	/// </summary>
	protected float _time;

	private List<Interpolation> _interpolations = new List<Interpolation>();
	private IEnumerator _routine;

	/// <summary>
	/// Called once after the last step, also by Finish, but not by Stop.
	/// </summary>
	public Action onTransformationEnd;
	/// <summary>
	/// Called after every step with the linear progress 0..1.
	/// </summary>
	public Action<float> onTransformationStep;

	public ValueInterpolator(Interpolator interpolator, float duration) {
		_interpolator = interpolator;
		_duration = duration;
	}

	public void Transform(params Interpolation[] interpolations) {
		Transform(new List<Interpolation>(interpolations));
	}

	/// <summary>
	/// Replaces any running animation. The first step comes on the next frame, so callbacks and
	/// the start offset may still be set right after this call. An empty list still waits the
	/// duration before ending.
	/// </summary>
	public void Transform(List<Interpolation> interpolations) {
		StopRoutine();
		_interpolations = interpolations;
		_time = 0f;
		OnTransformationStart();
		_routine = Run();
		host.StartCoroutine(_routine);
	}

	/// <summary>
	/// Stops where it is, without the end callback.
	/// </summary>
	public void Stop() {
		StopRoutine();
	}

	/// <summary>
	/// Same as Stop; the static Utils.StopNull also takes a null interpolator.
	/// </summary>
	public void StopNull() {
		Stop();
	}

	/// <summary>
	/// Jumps to the end values and ends at once, with the end callback.
	/// </summary>
	public void Finish() {
		if (!isTransforming) return;
		StopRoutine();
		_time = _duration;
		Step();
		OnTransformationEnd();
	}

	public float GetProgress() {
		return _duration <= 0f ? 1f : Mathf.Clamp01(_time / _duration);
	}

	public bool isTransforming {
		get { return _routine != null; }
	}

	protected virtual void OnTransformationStart() {
	}

	protected virtual void OnTransformationEnd() {
		if (onTransformationEnd != null) onTransformationEnd();
	}

	private IEnumerator Run() {
		do {
			yield return null;
			_time += Time.unscaledDeltaTime;
			if (_time >= 0f) Step();
		} while (_time < _duration);

		_routine = null;
		OnTransformationEnd();
	}

	private void Step() {
		float progress = GetProgress();
		float factor = _interpolator != null ? _interpolator.GetInterpolation(progress) : progress;
		for (int i = 0; i < _interpolations.Count; i++) {
			_interpolations[i].Interpolate(factor);
		}
		if (onTransformationStep != null) onTransformationStep(progress);
	}

	private void StopRoutine() {
		if (_routine != null) {
			if (_host != null) _host.StopCoroutine(_routine);
			_routine = null;
		}
	}

	private static Handler host {
		get {
			if (_host == null) {
				var go = new GameObject("ValueInterpolators");
				UnityEngine.Object.DontDestroyOnLoad(go);
				_host = go.AddComponent<Handler>();
			}
			return _host;
		}
	}
}
