// Stand-in for LeanTween (LeanTween, LTDescr, LeanTweenType): tweens run for real on the stand-in's player loop.
// One frame hook advances every live tween by Time.deltaTime (from the frame after it was made), applies the eased
// value, and calls onComplete at the end; a delay, repeat or ping-pong counts in the same frame time.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType { notUsed, linear, easeOutBack, easeInOutQuint, easeInOutCirc, animationCurve }

public class LTDescr
{
    internal GameObject gameObject;
    public Action onComplete;
    internal Action<object> onCompleteObject;
    internal Action init;
    internal Action<float> apply;
    internal float time, delay, passed;
    internal int loops, made = Time.frameCount;
    internal bool pingPong, backwards, completeOnRepeat, paused, done;
    internal LeanTweenType ease = LeanTweenType.linear;
    internal AnimationCurve curve;

    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
    public LTDescr setOnComplete(Action<object> onComplete) { onCompleteObject = onComplete; return this; }
    public LTDescr setOnCompleteOnRepeat(bool isOn) { completeOnRepeat = isOn; return this; }
    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }
    public LTDescr setEase(AnimationCurve easeCurve) { ease = LeanTweenType.animationCurve; curve = easeCurve; return this; }
    /// <summary>The number of runs (one direction each with ping-pong); negative repeats for ever.</summary>
    public LTDescr setRepeat(int repeat) { loops = repeat; return this; }
    /// <summary>Runs there and back; for ever unless a repeat count was set.</summary>
    public LTDescr setLoopPingPong() { pingPong = true; if (loops == 0) loops = -1; return this; }
    public LTDescr cancel() { done = true; return this; }

    internal void Complete()
    {
        if (onComplete != null) onComplete();
        if (onCompleteObject != null) onCompleteObject(null);
    }
    internal float Ease(float t)
    {
        switch (ease)
        {
            case LeanTweenType.easeOutBack: t -= 1f; return t * t * (2.70158f * t + 1.70158f) + 1f;
            case LeanTweenType.easeInOutQuint: return t < 0.5f ? 16f * t * t * t * t * t : 1f - Mathf.Pow(2f - 2f * t, 5f) / 2f;
            case LeanTweenType.easeInOutCirc: return t < 0.5f ? (1f - Mathf.Sqrt(1f - 4f * t * t)) / 2f : (Mathf.Sqrt(1f - Mathf.Pow(2f - 2f * t, 2f)) + 1f) / 2f;
            case LeanTweenType.animationCurve: return curve != null ? curve.Evaluate(t) : t;
            default: return t;
        }
    }
    /// <summary>Advances by dt; true when the tween has ended.</summary>
    internal bool Step(float dt)
    {
        if (done) return true;
        if (paused || made == Time.frameCount) return false;
        if (gameObject == null && apply != null) return true;
        passed += dt;
        if (passed + 1E-4f < delay) return false;
        if (init != null) { init(); init = null; }
        float t = time > 0f ? Mathf.Clamp01((passed - delay) / time) : 1f;
        if (t >= 1f - 1E-4f / Mathf.Max(time, 1E-4f)) t = 1f;
        if (apply != null) apply(Ease(backwards ? 1f - t : t));
        if (t < 1f) return false;
        if (loops == 0 || loops == 1) { done = true; Complete(); return true; }
        if (loops > 1) loops--;
        passed = delay;
        if (pingPong) backwards = !backwards;
        if (completeOnRepeat) Complete();
        return false;
    }
}

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();

    public static void init() { }

    static void Tick()
    {
        foreach (LTDescr d in tweens.ToArray()) if (d.Step(Time.deltaTime)) tweens.Remove(d);
    }
    static LTDescr Add(GameObject go, float time, Action<float> apply)
    {
        LTDescr d = new LTDescr { gameObject = go, time = time, apply = apply };
        tweens.Add(d);
        // Re-registered each time, so that the hook is there (once) after PlayerLoop.Reset too.
        PlayerLoop.RemoveFrameHook(Tick);
        PlayerLoop.AddFrameHook(Tick);
        return d;
    }

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time) { return Add(gameObject, time, t => callOnUpdate(Mathf.LerpUnclamped(from, to, t))); }
    public static LTDescr value(GameObject gameObject, Action<Color> callOnUpdate, Color from, Color to, float time) { return Add(gameObject, time, t => callOnUpdate(from + (to - from) * t)); }

    static LTDescr Vector(GameObject go, float time, Func<Vector3> get, Action<Vector3> set, Vector3 to)
    {
        Vector3 from = Vector3.zero;
        LTDescr d = Add(go, time, t => set(from + (to - from) * t));
        d.init = () => from = get();
        return d;
    }
    public static LTDescr move(GameObject gameObject, Vector3 to, float time) { Transform tr = gameObject.transform; return Vector(gameObject, time, () => tr.position, v => tr.position = v, to); }
    public static LTDescr move(RectTransform rectTrans, Vector3 to, float time) { return Vector(rectTrans.gameObject, time, () => rectTrans.anchoredPosition3D, v => rectTrans.anchoredPosition3D = v, to); }
    public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
    {
        Transform tr = gameObject.transform;
        return Vector(gameObject, time, () => tr.localPosition, v => tr.localPosition = new Vector3(v.x, tr.localPosition.y, tr.localPosition.z), new Vector3(to, 0f, 0f));
    }
    public static LTDescr scale(GameObject gameObject, Vector3 to, float time) { Transform tr = gameObject.transform; return Vector(gameObject, time, () => tr.localScale, v => tr.localScale = v, to); }
    /// <summary>Turns each Euler angle the short way round to the target's.</summary>
    public static LTDescr rotate(GameObject gameObject, Vector3 to, float time)
    {
        Transform tr = gameObject.transform;
        Vector3 from = Vector3.zero;
        LTDescr d = Add(gameObject, time, t => tr.eulerAngles = new Vector3(Mathf.LerpAngle(from.x, to.x, t), Mathf.LerpAngle(from.y, to.y, t), Mathf.LerpAngle(from.z, to.z, t)));
        d.init = () => from = tr.eulerAngles;
        return d;
    }

    public static LTDescr delayedCall(float delayTime, Action callback) { return Add(null, delayTime, null).setOnComplete(callback); }
    public static LTDescr delayedCall(float delayTime, Action<object> callback) { return Add(null, delayTime, null).setOnComplete(callback); }

    /// <summary>Stops the object's tweens without calling their onComplete.</summary>
    public static void cancel(GameObject gameObject) { foreach (LTDescr d in tweens) if (d.gameObject == (object)gameObject) d.done = true; }
    public static void cancelAll(bool callComplete)
    {
        LTDescr[] all = tweens.ToArray();
        tweens.Clear();
        foreach (LTDescr d in all) { if (callComplete && !d.done) d.Complete(); d.done = true; }
    }
    public static void pause(GameObject gameObject) { foreach (LTDescr d in tweens) if (d.gameObject == (object)gameObject) d.paused = true; }
}
