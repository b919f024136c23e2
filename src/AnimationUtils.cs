/*
 * Flies a batch of items along a Bezier segment using coroutines started on a MonoBehaviour passed
 * in by the caller. StartAnimationProcesses launches one AnimationProcess per item, optionally
 * staggered, and then waits until all of them have finished. Each AnimationProcess uses
 * EvalueteValue to get a progress value every frame and maps it through the MotionData curves onto
 * the item's position, rotation and scale. It then hands the item to a release callback. The batch
 * and its processes share a list whose entries serve only as a countdown of unfinished items.
 */
using System.Collections;
using System.Collections.Generic;
using QuadeVo.AtoB;
using UnityEngine;

public static class AnimationUtils
{
    private const int DEBUG_DRAW_BEZIER_STEPS = 20;

    public static IEnumerator EvalueteValue(float duration, System.Action<float> onProgress,
        System.Action onComplete = null)
    {
        var time = 0f;
        var value = 0f;

        // Progress is time divided by duration, so it runs from 0 up to just under 1. With a
        // duration of 0 or less the loop is skipped entirely.
        while (time < duration)
        {
            value = time / duration;
            onProgress(value);
            time += Time.deltaTime;
            yield return null;
        }

        // This final call with exactly 1 makes sure the end state is applied even when the last
        // frame's time overshoots.
        onProgress(1f);
    }

    public static IEnumerator StartAnimationProcesses(AtoBItem[] items, BezierSegment segment, MotionData motionData,
        MonoBehaviour mono, System.Action<AtoBItem> onReleaseItem, bool reverse = false,
        System.Action onCompleteItem = null, System.Action onCompleteAllItems = null)
    {
        // Holds one entry per item, and each finished or null item removes one, so an empty list
        // means every process is done. The stored values are never read.
        List<bool> coroutinsHolder = new List<bool>();
        for (int a = 0; a < items.Length; a++)
        {
            coroutinsHolder.Add(false);
        }

        foreach (AtoBItem item in items)
        {
            // The processes run in parallel on mono. With StartDelay 0.2 and 5 items, the last one
            // starts 0.8 seconds after the first.
            mono.StartCoroutine(AnimationProcess(item, segment, motionData, mono, coroutinsHolder, onReleaseItem, onCompleteItem, reverse));

            if (motionData.StartDelay > 0f)
            {
                yield return new WaitForSeconds(motionData.StartDelay);
            }
        }

        // Polls once per frame until the countdown list is empty.
        while (coroutinsHolder.Count > 0)
        {
            yield return null;
        }

        onCompleteAllItems?.SafeInvoke();

        yield return null;
    }

    public static IEnumerator AnimationProcess(AtoBItem item, BezierSegment biser, MotionData motionData,
        MonoBehaviour mono, List<bool> coroutinsHolder, System.Action<AtoBItem> onReleaseItem, System.Action onComplete = null,
        bool reverse = false)
    {
        if (item == null)
        {
            // A null item (no body for its type) still removes its holder entry, so the batch
            // completes.
            coroutinsHolder.RemoveAt(0);
            yield break;
        }

        item.gameObject.SetActive(true);

        var randomizedXOffset = motionData.RandomizedRightOffset();
        var randomizedDuration = motionData.RandomizedDuration();
        var randomizedStartAngle = Vector3.forward * motionData.RandomizedStartAngle();
        var randomizedDestinationAngle =
            randomizedStartAngle + Vector3.forward * motionData.RandomizedDestinationAngle();

        var scaleStart = Vector3.one * motionData.ScaleStart;
        var scaleEnd = Vector3.one * motionData.ScaleEnd;

        // This is captured once at progress 0, so the item's rotation blends from the path's
        // initial direction toward its current one.
        var startRotation = biser.EvaluateRotation(0f);

        yield return mono.StartCoroutine(EvalueteValue(randomizedDuration, progress =>
        {
            if (reverse)
            {
                // Reverse mirrors the progress, so the item travels from B back to A; for example,
                // 0.25 becomes 0.75.
                progress = 1f - progress;
            }

            float easeRotation = motionData.CurveRotationRemap.Evaluate(progress);
            float easeX = motionData.CurveXOffset.Evaluate(progress);
            float easeProgress = motionData.CurveProgressRemap.Evaluate(progress);

            item.RotationOffset.localEulerAngles = Vector3.Lerp(randomizedStartAngle, randomizedDestinationAngle, easeRotation);
            // This is the sideways offset. For example, an offset of 0.8 with CurveXOffset at 0.5
            // puts the body 0.4 units to the right of the path point.
            item.BodyHolder.localPosition = (Vector3.right * (randomizedXOffset * easeX));
            item.BodyHolder.localScale = Vector3.Lerp(scaleStart, scaleEnd, easeProgress);

            // Point B is re-resolved every frame, so the item still reaches a target that moves,
            // such as a UI element under a moving camera.
            biser.UpdatePointB();
            item.transform.position = biser.EvaluatePosition(easeProgress);

            // A non-zero RotationTargetAngle also makes the item face along the path, weighted by
            // CurveFallowDirection. When it is zero, the item, offset and body rotations are reset
            // to identity every frame.
            if (motionData.RotationTargetAngle != 0)
            { 
                item.transform.rotation = Quaternion.Lerp(startRotation, biser.EvaluateRotation(easeProgress),
                    motionData.CurveFallowDirection.Evaluate(easeProgress));
            }
            else
            {
                item.transform.localRotation = item.RotationOffset.transform.localRotation = item.BodyHolder.localRotation = Quaternion.Euler(Vector3.zero);
            }

            if (Application.isEditor)
            {
                DebugDrawBiser(biser, DEBUG_DRAW_BEZIER_STEPS);
            }
        }));

        // The entry is removed only after the whole tween, so the batch keeps waiting for this
        // item until it lands.
        coroutinsHolder.RemoveAt(0);
        onReleaseItem?.SafeInvoke(item);
        onComplete?.SafeInvoke();
    }

    private static void DebugDrawBiser(BezierSegment biser, int steps)
    {
        // Each line runs from an end point to its tangent (control) point.
        Debug.DrawLine(biser.PointA.Point, biser.PointA.Tangent, Color.green);
        Debug.DrawLine(biser.PointB.Point, biser.PointB.Tangent, Color.green);

        var prev = biser.PointA.Point;

        // Samples progress from 0 to (steps-1)/steps, which is 0.95 for 20 steps.
        for (int i = 0; i < steps; i++)
        {
            var pos = biser.EvaluatePosition(i / (float)steps);
            Debug.DrawLine(prev, pos, Color.blue);
            prev = pos;
        }
    }

    /// <summary>
    /// Invokes the delegate only if it is not null, so it can be called as an extension on a
    /// possibly null delegate.
    /// </summary>
    public static void SafeInvoke(this System.Action action)
    {
        action?.Invoke();
    }

    public static void SafeInvoke<T>(this System.Action<T> action, T parameter)
    {
        action?.Invoke(parameter);
    }
}
