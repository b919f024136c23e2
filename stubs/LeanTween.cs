// Replacement for the LeanTween tweening library: the tweens and eases the scripts call, ticked
// each frame by a hidden runner object of its own. Written from the scripts' calls.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only the eases the scripts call; LeanTween's own enum has many more.
/// </summary>
public enum LeanTweenType
{
    linear,
    easeInOutQuad,
    easeInCubic,
    easeInOutCubic,
    easeOutSine,
    easeInOutSine,
    easeInCirc,
    easeOutCirc,
    easeOutExpo,
    easeOutBack
}

/// <summary>
/// One tween: eases a value from its start to its end over its time, and hands it on each frame.
/// </summary>
public class LTDescr
{
    internal GameObject target;
    internal Vector3 from, to;
    internal float time, elapsed;
    internal Action<Vector3> apply;
    private Func<float, float> _ease = t => t;
    private bool _pingPong;
    private Action<float> _onUpdateFloat;
    private Action<Vector2> _onUpdateVector2;
    private Action _onComplete;

    public LTDescr setEase(LeanTweenType type)
    {
        _ease = Ease(type);
        return this;
    }

    public LTDescr setEase(AnimationCurve curve)
    {
        _ease = curve.Evaluate;
        return this;
    }

    public LTDescr setEaseInCubic() => setEase(LeanTweenType.easeInCubic);
    public LTDescr setEaseInOutCubic() => setEase(LeanTweenType.easeInOutCubic);
    public LTDescr setEaseInOutQuad() => setEase(LeanTweenType.easeInOutQuad);
    public LTDescr setEaseInCirc() => setEase(LeanTweenType.easeInCirc);
    public LTDescr setEaseOutCirc() => setEase(LeanTweenType.easeOutCirc);
    public LTDescr setEaseOutBack() => setEase(LeanTweenType.easeOutBack);
    public LTDescr setEaseOutExpo() => setEase(LeanTweenType.easeOutExpo);

    public LTDescr setLoopPingPong()
    {
        _pingPong = true;
        return this;
    }

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        _onUpdateFloat = onUpdate;
        return this;
    }

    public LTDescr setOnUpdate(Action<Vector2> onUpdate)
    {
        _onUpdateVector2 = onUpdate;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        _onComplete = onComplete;
        return this;
    }

    /// <summary>
    /// Returns true when the tween has ended; a ping-pong tween runs until cancelled.
    /// </summary>
    internal bool Tick(float deltaTime)
    {
        elapsed += deltaTime;
        float phase = time > 0 ? elapsed / time : 1;
        float ratio = _pingPong ? (phase % 2 < 1 ? phase % 1 : 1 - phase % 1) : Math.Min(phase, 1);
        var value = Vector3.LerpUnclamped(from, to, _ease(ratio));
        apply?.Invoke(value);
        _onUpdateFloat?.Invoke(value.x);
        _onUpdateVector2?.Invoke(value);
        if (_pingPong || phase < 1)
        {
            return false;
        }

        _onComplete?.Invoke();
        return true;
    }

    private static Func<float, float> Ease(LeanTweenType type)
    {
        const float back = 1.70158f;
        switch (type)
        {
            case LeanTweenType.easeInOutQuad: return t => t < 0.5f ? 2 * t * t : 1 - Mathf.Pow(-2 * t + 2, 2) / 2;
            case LeanTweenType.easeInCubic: return t => t * t * t;
            case LeanTweenType.easeInOutCubic: return t => t < 0.5f ? 4 * t * t * t : 1 - Mathf.Pow(-2 * t + 2, 3) / 2;
            case LeanTweenType.easeOutSine: return t => Mathf.Sin(t * Mathf.PI / 2);
            case LeanTweenType.easeInOutSine: return t => -(Mathf.Cos(Mathf.PI * t) - 1) / 2;
            case LeanTweenType.easeInCirc: return t => 1 - Mathf.Sqrt(1 - t * t);
            case LeanTweenType.easeOutCirc: return t => Mathf.Sqrt(1 - (t - 1) * (t - 1));
            case LeanTweenType.easeOutExpo: return t => t >= 1 ? 1 : 1 - Mathf.Pow(2, -10 * t);
            case LeanTweenType.easeOutBack: return t => 1 + (back + 1) * Mathf.Pow(t - 1, 3) + back * Mathf.Pow(t - 1, 2);
            default: return t => t;
        }
    }
}

public static class LeanTween
{
    private static readonly List<LTDescr> Tweens = new List<LTDescr>();
    private static LeanTweenRunner _runner;

    private class LeanTweenRunner : MonoBehaviour
    {
        private void Update()
        {
            foreach (var tween in Tweens.ToArray())
            {
                bool ended = true;
                try
                {
                    ended = tween.target == null || tween.Tick(Time.deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }

                if (ended)
                {
                    Tweens.Remove(tween);
                }
            }
        }
    }

    private static LTDescr Add(GameObject target, Vector3 from, Vector3 to, float time, Action<Vector3> apply)
    {
        if (_runner == null)
        {
            Tweens.Clear();
            var runnerObject = new GameObject("LeanTween") { hideFlags = HideFlags.HideAndDontSave };
            UnityEngine.Object.DontDestroyOnLoad(runnerObject);
            _runner = runnerObject.AddComponent<LeanTweenRunner>();
        }

        var tween = new LTDescr { target = target, from = from, to = to, time = time, apply = apply };
        Tweens.Add(tween);
        return tween;
    }

    public static LTDescr moveLocal(GameObject go, Vector3 to, float time) =>
        Add(go, go.transform.localPosition, to, time, v => go.transform.localPosition = v);

    public static LTDescr moveLocalX(GameObject go, float to, float time) =>
        Add(go, go.transform.localPosition, new Vector3(to, 0), time, v => go.transform.localPosition = new Vector3(v.x, go.transform.localPosition.y, go.transform.localPosition.z));

    public static LTDescr moveLocalY(GameObject go, float to, float time) =>
        Add(go, go.transform.localPosition, new Vector3(0, to), time, v => go.transform.localPosition = new Vector3(go.transform.localPosition.x, v.y, go.transform.localPosition.z));

    public static LTDescr moveX(GameObject go, float to, float time) =>
        Add(go, go.transform.position, new Vector3(to, 0), time, v => go.transform.position = new Vector3(v.x, go.transform.position.y, go.transform.position.z));

    public static LTDescr moveY(GameObject go, float to, float time) =>
        Add(go, go.transform.position, new Vector3(0, to), time, v => go.transform.position = new Vector3(go.transform.position.x, v.y, go.transform.position.z));

    public static LTDescr scale(GameObject go, Vector3 to, float time) =>
        Add(go, go.transform.localScale, to, time, v => go.transform.localScale = v);

    public static LTDescr value(GameObject go, float from, float to, float time) =>
        Add(go, new Vector3(from, 0), new Vector3(to, 0), time, null);

    public static LTDescr value(GameObject go, Vector2 from, Vector2 to, float time) =>
        Add(go, from, to, time, null);

    /// <summary>
    /// Ends every tween of the object without completing it.
    /// </summary>
    public static void cancel(GameObject go) => Tweens.RemoveAll(t => t.target == (object)go);
}
