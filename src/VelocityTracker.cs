using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Samples a position every frame while tracking and gives its speed, in units per second, over the
/// last WINDOW seconds (for flings of pages and dials).
/// </summary>
public class VelocityTracker : MonoBehaviour
{
    const float WINDOW = 0.1f;

    struct Sample
    {
        public float time;
        public Vector3 position;
    }

    Func<Vector3> _position;
    List<Sample> _samples = new List<Sample>();

    public void StartTracking(Func<Vector3> position)
    {
        _position = position;
        _samples.Clear();
        AddSample();
    }

    public void StopTracking()
    {
        _position = null;
        _samples.Clear();
    }

    void Update()
    {
        if (_position != null)
        {
            AddSample();
        }
    }

    void AddSample()
    {
        float now = Time.unscaledTime;
        _samples.Add(new Sample { time = now, position = _position() });
        // At least two samples are kept, so a slow last frame still gives a speed.
        while (_samples.Count > 2 && now - _samples[1].time >= WINDOW)
        {
            _samples.RemoveAt(0);
        }
    }

    /// <summary>
    /// 0 when not tracking or when no time has passed since tracking started.
    /// </summary>
    public float GetVelocityMagnitude()
    {
        if (_position == null)
        {
            return 0f;
        }
        AddSample();
        Sample first = _samples[0];
        Sample last = _samples[_samples.Count - 1];
        float time = last.time - first.time;
        return time > 0f ? (last.position - first.position).magnitude / time : 0f;
    }
}
