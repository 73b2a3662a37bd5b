/*
 * Rate-limits actions on game time: Touch returns true at most once per interval and records when
 * it did.
 */
using UnityEngine;

public class SimpleDelay
{
    private float _interval;
    private float _lastTime;

    public SimpleDelay(float interval)
    {
        _interval = interval;
        // Starting at float.MinValue makes the first Touch always pass.
        _lastTime = float.MinValue;
    }

    public bool Touch()
    {
        float currentTime = Time.time;
        if (currentTime - _interval >= _lastTime)
        {
            _lastTime = currentTime;
            return true;
        }
        return false;
    }
}
