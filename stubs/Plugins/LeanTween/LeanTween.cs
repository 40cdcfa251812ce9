// Stand-in for the LeanTween plug-in: scale, moveLocal and delayedCall tweens that really run, frame by frame, from a
// hidden updater object kept across loads. Only the members the game's scripts call.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only five of the plug-in's many ease types are defined here, and Ease treats any value other
/// than these as linear.
/// </summary>
public enum LeanTweenType
{
    linear,
    easeInOutSine,
    easeSpring,
    easeOutBack,
    easeInBack
}

public static class LeanTween
{
    private static LeanTweenUpdater _updater;

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time) =>
        Add(new LTDescr(gameObject, gameObject.transform.localScale, to, time, v => gameObject.transform.localScale = v));

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time) =>
        Add(new LTDescr(gameObject, gameObject.transform.localPosition, to, time, v => gameObject.transform.localPosition = v));

    public static LTDescr delayedCall(float delayTime, Action callback) =>
        Add(new LTDescr(null, Vector3.zero, Vector3.zero, delayTime, null).setOnComplete(callback));

    private static LTDescr Add(LTDescr tween)
    {
        if (!_updater)
        {
            var go = new GameObject("~LeanTween");
            UnityEngine.Object.DontDestroyOnLoad(go);
            _updater = go.AddComponent<LeanTweenUpdater>();
        }
        // The list has no size limit, unlike the plug-in, which keeps a fixed pool of simultaneous
        // tweens (400 unless LeanTween.init sets another number).
        _updater.tweens.Add(tween);
        return tween;
    }
}

/// <summary>The hidden updater: advances every running tween once a frame by Time.deltaTime.</summary>
internal class LeanTweenUpdater : MonoBehaviour
{
    internal readonly List<LTDescr> tweens = new List<LTDescr>();

    private void Update()
    {
        foreach (var tween in tweens.ToArray())
            if (tween.Step(Time.deltaTime)) tweens.Remove(tween);
    }
}

/// <summary>
/// Only three of the plug-in's many LTDescr setters exist here: the ease, ping-pong looping and the
/// completion callback.
/// </summary>
public class LTDescr
{
    private readonly GameObject _obj;
    private readonly Vector3 _from, _to;
    private readonly float _time;
    private readonly Action<Vector3> _set;
    private LeanTweenType _ease = LeanTweenType.linear;
    private Action _onComplete;
    private bool _pingPong, _back;
    private int _loops, _loopsDone; // _loops < 1: forever
    private float _passed;

    internal LTDescr(GameObject obj, Vector3 from, Vector3 to, float time, Action<Vector3> set)
    {
        _obj = obj;
        _from = from;
        _to = to;
        _time = time;
        _set = set;
    }

    public LTDescr setEase(LeanTweenType ease)
    {
        _ease = ease;
        return this;
    }

    public LTDescr setLoopPingPong() => setLoopPingPong(-1);

    /// <summary>Each loop goes to the target and back again; none or -1 loops forever.</summary>
    public LTDescr setLoopPingPong(int loops)
    {
        _pingPong = true;
        _loops = loops;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        _onComplete = onComplete;
        return this;
    }

    /// <summary>Advances the tween; true when it has ended (or its object was destroyed).</summary>
    internal bool Step(float dt)
    {
        if (_set != null && !_obj) return true;
        _passed += dt;
        float t = _time > 0f ? Mathf.Clamp01(_passed / _time) : 1f;
        bool legEnded = t >= 1f;
        bool finished = legEnded && (!_pingPong || (_back && _loops >= 1 && _loopsDone + 1 >= _loops));
        float e = Ease(_ease, _back ? 1f - t : t);
        _set?.Invoke(finished ? (_pingPong ? _from : _to) : _from + (_to - _from) * e);
        if (finished)
        {
            _onComplete?.Invoke();
            return true;
        }
        if (legEnded)
        {
            _passed -= _time;
            if (_back) _loopsDone++;
            _back = !_back;
        }
        return false;
    }

    private static float Ease(LeanTweenType type, float t)
    {
        const float s = 1.70158f;
        switch (type)
        {
            case LeanTweenType.easeInOutSine: return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
            case LeanTweenType.easeSpring:
                return (Mathf.Sin(t * Mathf.PI * (0.2f + 2.5f * t * t * t)) * Mathf.Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t));
            case LeanTweenType.easeOutBack: t -= 1f; return t * t * ((s + 1f) * t + s) + 1f;
            case LeanTweenType.easeInBack: return t * t * ((s + 1f) * t - s);
            default: return t;
        }
    }
}
