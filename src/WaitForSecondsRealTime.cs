using UnityEngine;

/// <summary>
/// Waits the given number of real-time seconds, whatever the time scale.
/// </summary>
public class WaitForSecondsRealTime : CustomYieldInstruction
{
    private readonly float _waitUntil;

    public WaitForSecondsRealTime(float seconds)
    {
        _waitUntil = Time.realtimeSinceStartup + seconds;
    }

    public override bool keepWaiting => Time.realtimeSinceStartup < _waitUntil;
}
