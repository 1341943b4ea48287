// Stand-in for LeanTween: tweens on simulated time, advanced each frame by a hidden "~LeanTween" object (kept across scenes) that applies values and fires callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType { linear, easeOutQuad, easeInQuint, easeOutQuint, easeOutCirc, easeOutBack, easeShake, punch }

public class LTDescr
{
    internal GameObject target;
    internal bool hasTarget, dead;
    internal float time, passed;
    internal Vector3 from, to;
    internal Func<Vector3> getFrom;
    internal Action<Vector3> apply;
    bool started, pingPong, onCompleteOnRepeat, ignoreTimeScale;
    int loopCount, direction = 1;
    LeanTweenType ease = LeanTweenType.linear;
    Action<float> onUpdate;
    Action onComplete;

    public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }
    public LTDescr setOnUpdate(Action<float> onUpdate) { this.onUpdate = onUpdate; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
    public LTDescr setOnCompleteOnRepeat(bool isOn) { onCompleteOnRepeat = isOn; return this; }
    public LTDescr setIgnoreTimeScale(bool useUnScaledTime) { ignoreTimeScale = useUnScaledTime; return this; }
    public LTDescr setLoopPingPong() { pingPong = true; if (loopCount == 0) loopCount = -1; return this; }
    public LTDescr setLoopCount(int loopCount) { this.loopCount = loopCount; return this; }

    internal void Step(float unscaledDt, float scaledDt)
    {
        if (hasTarget && target == null) { dead = true; return; }
        if (!started) { started = true; if (getFrom != null) from = getFrom(); }
        passed += ignoreTimeScale ? unscaledDt : scaledDt;
        bool end = passed >= time;
        float r = time <= 0f ? 1f : Mathf.Clamp01(passed / time);
        Apply(Ease(direction > 0 ? r : 1f - r));
        if (!end || dead) return;
        if (loopCount == 0 || (loopCount > 0 && --loopCount == 0)) { dead = true; Call(onComplete); return; }
        if (onCompleteOnRepeat) Call(onComplete);
        passed = time > 0f ? passed - time : 0f;
        if (pingPong) direction = -direction;
    }

    void Apply(float e)
    {
        Vector3 diff = ease == LeanTweenType.punch || ease == LeanTweenType.easeShake ? to : to - from;
        Vector3 v = from + diff * e;
        try
        {
            apply?.Invoke(v);
            onUpdate?.Invoke(v.x);
        }
        catch (Exception ex) { Debug.LogException(ex); dead = true; }
    }

    void Call(Action a)
    {
        if (a == null) return;
        try { a(); } catch (Exception ex) { Debug.LogException(ex); }
    }

    float Ease(float t)
    {
        switch (ease)
        {
            case LeanTweenType.easeOutQuad: return 1f - (1f - t) * (1f - t);
            case LeanTweenType.easeInQuint: return t * t * t * t * t;
            case LeanTweenType.easeOutQuint: { float u = t - 1f; return u * u * u * u * u + 1f; }
            case LeanTweenType.easeOutCirc: { float u = t - 1f; return Mathf.Sqrt(Mathf.Max(0f, 1f - u * u)); }
            case LeanTweenType.easeOutBack: { const float s = 1.70158f; float u = t - 1f; return u * u * ((s + 1f) * u + s) + 1f; }
            // easeShake and punch are computed here as sine-based curves, while LeanTween itself
            // samples fixed AnimationCurves for these two eases, so their exact shape and
            // overshoot differ from the real library.
            case LeanTweenType.easeShake: return Mathf.Sin(2f * Mathf.PI * t);
            case LeanTweenType.punch: return Mathf.Sin(4.5f * Mathf.PI * t) * (1f - t) * (1f - t);
            default: return t;
        }
    }
}

public class LeanTween : MonoBehaviour
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static LeanTween driver;
    static bool hadDriver;

    static LTDescr Push(GameObject target, float time, Vector3 to, Func<Vector3> getFrom, Action<Vector3> apply)
    {
        if (driver == null)
        {
            if (hadDriver) tweens.Clear();
            var go = new GameObject("~LeanTween");
            go.hideFlags = HideFlags.HideAndDontSave;
            DontDestroyOnLoad(go);
            driver = go.AddComponent<LeanTween>();
            hadDriver = true;
        }
        var d = new LTDescr { target = target, hasTarget = !ReferenceEquals(target, null), time = time, to = to, getFrom = getFrom, apply = apply };
        tweens.Add(d);
        return d;
    }

    void Update()
    {
        if (driver != this) return;
        float udt = Time.unscaledDeltaTime, dt = Time.deltaTime;
        foreach (var d in tweens.ToArray()) if (!d.dead) d.Step(udt, dt);
        tweens.RemoveAll(d => d.dead);
    }

    public static void cancel(GameObject gameObject)
    {
        foreach (var d in tweens) if (d.hasTarget && ReferenceEquals(d.target, gameObject)) d.dead = true;
    }

    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        return delayedCall(null, delayTime, callback);
    }

    public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback)
    {
        return Push(gameObject, delayTime, Vector3.zero, null, null).setOnComplete(callback);
    }

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        var d = Push(gameObject, time, new Vector3(to, 0, 0), null, null);
        d.from = new Vector3(from, 0, 0);
        return d;
    }

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        return value(gameObject, from, to, time).setOnUpdate(callOnUpdate);
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        var t = gameObject.transform;
        return Push(gameObject, time, to, () => t.position, v => t.position = v);
    }

    public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
    {
        return Push(rectTrans.gameObject, time, to, () => rectTrans.anchoredPosition3D, v => rectTrans.anchoredPosition3D = v);
    }

    public static LTDescr moveX(GameObject gameObject, float to, float time)
    {
        var t = gameObject.transform;
        return Push(gameObject, time, new Vector3(to, 0, 0), () => new Vector3(t.position.x, 0, 0), v => { var p = t.position; p.x = v.x; t.position = p; });
    }

    public static LTDescr moveX(RectTransform rectTrans, float to, float time)
    {
        return Push(rectTrans.gameObject, time, new Vector3(to, 0, 0), () => new Vector3(rectTrans.anchoredPosition3D.x, 0, 0),
            v => { var p = rectTrans.anchoredPosition3D; p.x = v.x; rectTrans.anchoredPosition3D = p; });
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        var t = gameObject.transform;
        return Push(gameObject, time, to, () => t.localPosition, v => t.localPosition = v);
    }

    public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time)
    {
        return Push(rectTrans.gameObject, time, to, () => rectTrans.localScale, v => rectTrans.localScale = v);
    }

    // On a GameObject: its SpriteRenderer's colour (else its UI graphic's); on a RectTransform: its UI graphic's colour.
    public static LTDescr alpha(GameObject gameObject, float to, float time)
    {
        var sr = gameObject.GetComponent<SpriteRenderer>();
        if (sr == null) return Alpha(gameObject, gameObject.GetComponent<Graphic>(), to, time);
        return Push(gameObject, time, new Vector3(to, 0, 0), () => new Vector3(sr.color.a, 0, 0), v => { var c = sr.color; c.a = v.x; sr.color = c; });
    }

    public static LTDescr alpha(RectTransform rectTrans, float to, float time)
    {
        return Alpha(rectTrans.gameObject, rectTrans.GetComponent<Graphic>(), to, time);
    }

    static LTDescr Alpha(GameObject go, Graphic g, float to, float time)
    {
        if (g == null) return Push(go, time, new Vector3(to, 0, 0), () => new Vector3(to, 0, 0), null);
        return Push(go, time, new Vector3(to, 0, 0), () => new Vector3(g.color.a, 0, 0), v => { var c = g.color; c.a = v.x; g.color = c; });
    }
}
