/*
 * Tunable settings for one item flight, covering timing, rotation, curves, movement radius and
 * scale. Helper methods draw randomized values from these settings for each item.
 */
using System;
using UnityEngine;

[Serializable]
public class MotionData
{
    [Range(0f, 1f)] public float RandomizeDuration = 0f;
    [Range(0f, 1f)] public float StartDelay = 0f;

    [Header("ROTATION")] [Range(0, 360)] public float StartAngleOffset = 0f;
    /// <summary>
    /// Besides setting the spin, any non-zero value also makes items turn toward the path direction
    /// in AnimationUtils.AnimationProcess.
    /// </summary>
    [Range(0, 1440)] public float RotationTargetAngle = 0f;
    [Range(0f, 1f)] public float RandomizeRotationTarget = 0f;

    [Header("CURVES")] public AnimationCurve CurveXOffset = AnimationCurve.Linear(0, 0, 1, 0);
    public AnimationCurve CurveProgressRemap = AnimationCurve.Linear(0, 0, 1, 1);
    public AnimationCurve CurveFallowDirection = AnimationCurve.Linear(0, 1, 1, 1);
    public AnimationCurve CurveRotationRemap = AnimationCurve.Linear(0, 0, 1, 1);

    [Header("DURATION")] [Range(0, 20)] public float Duration = 3f;

    [Header("MOVE")] [Range(0, 10)] public float MaxMotionRadius = 1f;
    [Range(0f, 1f)] public float RandomizeMotionRadius = 1f;

    [Header("SCALE")] [Range(0, 10)] public float ScaleStart = 3f;
    [Range(0, 3)] public float ScaleEnd = 1f;

    [Range(0, 360)] public float StartRandomAngle = 360f;

    /// <summary>
    /// Returns a value between MaxMotionRadius*(1-RandomizeMotionRadius) and MaxMotionRadius. With
    /// the default values 1 and 1, the result is anywhere from 0 to 1.
    /// </summary>
    public float RandomizedRightOffset()
    {
        return MaxMotionRadius - UnityEngine.Random.Range(0f, MaxMotionRadius * RandomizeMotionRadius);
    }

    public float RandomizedDuration()
    {
        // For example, Duration 3 with RandomizeDuration 0.5 gives between 1.5 and 3 seconds.
        return Duration - UnityEngine.Random.Range(0f, Duration * RandomizeDuration);
    }

    public float RandomizedStartAngle()
    {
        // A random value from 0 to StartRandomAngle, shifted by StartAngleOffset.
        return UnityEngine.Random.Range(0f, StartRandomAngle) + StartAngleOffset;
    }

    public float RandomizedDestinationAngle()
    {
        // Uses the same scheme as the duration: a RotationTargetAngle of 720 with
        // RandomizeRotationTarget 0.25 gives 540 to 720 degrees, which AnimationUtils adds to the
        // start angle.
        return RotationTargetAngle - UnityEngine.Random.Range(0f, RotationTargetAngle * RandomizeRotationTarget);
    }
}
