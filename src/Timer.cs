using System;
using UnityEngine;

/// <summary>
/// Counts a duration on the game clock; the owner calls Update each frame.
/// </summary>
public class Timer
{
    private Action _callback;
    private float _start;
    private float _duration;
    private bool _active;

    /// <summary>
    /// A negative startTime starts now. The callback (may be null) runs on the Update that ends the time.
    /// </summary>
    public void StartTimer(Action callback, float duration, float startTime)
    {
        _callback = callback;
        _duration = duration;
        _start = startTime < 0f ? Time.time : startTime;
        _active = true;
    }

    public void Update()
    {
        if (!_active || GetProgress() < 1f) return;
        _active = false;
        if (_callback != null) _callback();
    }

    public bool IsActive()
    {
        return _active;
    }

    /// <summary>
    /// From 0 at the start to 1 when the time is up.
    /// </summary>
    public float GetProgress()
    {
        return _duration > 0f ? Mathf.Clamp01((Time.time - _start) / _duration) : 1f;
    }
}
