// Stand-in for the LeanTween asset: the tweens the scripts start (scale, rotateAroundLocal), easing,
// loops and cancel, advanced once per frame by the engine stand-in.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// LeanTweenType here lists only some of the asset's easing types, so any other type has no value
/// here.
/// </summary>
public enum LeanTweenType
{
    notUsed,
    linear,
    easeInQuad,
    easeOutQuad,
    easeInOutQuad,
    easeInCubic,
    easeOutCubic,
    easeInOutCubic,
    easeInSine,
    easeOutSine,
    easeInOutSine
}

public class LTDescr
{
    private static int _nextId;

    internal GameObject target;
    internal float duration;
    internal float elapsed;
    internal bool begun;
    internal bool reversed;
    internal bool pingPong;
    internal int loopsLeft;
    internal LeanTweenType easeType = LeanTweenType.linear;
    internal Action begin;
    internal Action<float> apply;

    internal LTDescr(GameObject target, float duration)
    {
        this.target = target;
        this.duration = duration;
        id = ++_nextId;
    }

    public int id { get; }

    public LTDescr setEase(LeanTweenType easeType)
    {
        this.easeType = easeType;
        return this;
    }

    // Restarts from the beginning each loop; no count loops forever.
    public LTDescr setLoopClamp() => setLoopClamp(-1);

    public LTDescr setLoopClamp(int loops)
    {
        pingPong = false;
        loopsLeft = loops;
        return this;
    }

    // Goes there and back; a count is of round trips, none loops forever.
    public LTDescr setLoopPingPong() => setLoopPingPong(-1);

    public LTDescr setLoopPingPong(int loops)
    {
        pingPong = true;
        loopsLeft = loops < 0 ? -1 : loops * 2 - 1;
        return this;
    }

    internal float Eased(float t)
    {
        switch (easeType)
        {
            case LeanTweenType.easeInQuad: return t * t;
            case LeanTweenType.easeOutQuad: return 1f - (1f - t) * (1f - t);
            case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
            case LeanTweenType.easeInCubic: return t * t * t;
            case LeanTweenType.easeOutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
            case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - 4f * (1f - t) * (1f - t) * (1f - t);
            case LeanTweenType.easeInSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
            case LeanTweenType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2f);
            case LeanTweenType.easeInOutSine: return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
            default: return t;
        }
    }
}

public static class LeanTween
{
    private static readonly List<LTDescr> Tweens = new List<LTDescr>();

    // Scales the object's localScale from its value when the tween begins to the given one.
    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        LTDescr tween = new LTDescr(gameObject, time);
        Vector3 from = Vector3.zero;
        tween.begin = () => from = gameObject.transform.localScale;
        tween.apply = ratio => gameObject.transform.localScale = Vector3.LerpUnclamped(from, to, ratio);
        Tweens.Add(tween);
        return tween;
    }

    // Turns the object by add degrees about its local axis.
    public static LTDescr rotateAroundLocal(GameObject gameObject, Vector3 axis, float add, float time)
    {
        LTDescr tween = new LTDescr(gameObject, time);
        Quaternion from = Quaternion.identity;
        tween.begin = () => from = gameObject.transform.localRotation;
        tween.apply = ratio => gameObject.transform.localRotation = from * Quaternion.AngleAxis(add * ratio, axis);
        Tweens.Add(tween);
        return tween;
    }

    // Cancels the tweens started on this object (not on its children).
    public static void cancel(GameObject gameObject)
    {
        Tweens.RemoveAll(t => ReferenceEquals(t.target, gameObject));
    }

    internal static void Advance()
    {
        foreach (LTDescr tween in Tweens.ToArray())
        {
            if (!Tweens.Contains(tween))
            {
                continue;
            }
            if (!UnityEngine.Object.IsAlive(tween.target))
            {
                Tweens.Remove(tween);
                continue;
            }
            try
            {
                Step(tween, Time.deltaTime);
            }
            catch (Exception e)
            {
                Tweens.Remove(tween);
                Debug.LogError(e.ToString());
            }
        }
    }

    private static void Step(LTDescr tween, float dt)
    {
        if (!tween.begun)
        {
            tween.begun = true;
            tween.begin();
        }
        tween.elapsed += dt;
        float ratio = tween.duration <= 0f ? 1f : Mathf.Clamp01(tween.elapsed / tween.duration);
        tween.apply(tween.Eased(tween.reversed ? 1f - ratio : ratio));
        if (tween.elapsed < tween.duration)
        {
            return;
        }
        if (tween.loopsLeft == 0)
        {
            Tweens.Remove(tween);
            return;
        }
        if (tween.loopsLeft > 0)
        {
            tween.loopsLeft--;
        }
        tween.elapsed = tween.duration > 0f ? tween.elapsed % tween.duration : 0f;
        if (tween.pingPong)
        {
            tween.reversed = !tween.reversed;
        }
    }

    internal static void Clear() => Tweens.Clear();
}
