// Stand-in for LeanTween: tweens advanced each frame by Time.deltaTime with their ease.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Only these three ease types exist in this stub, whereas LeanTween offers many more.
/// </summary>
public enum LeanTweenType { linear, easeInOutQuad, easeOutQuad }

public class LTDescr
{
    internal GameObject Owner;
    internal float Duration, Elapsed;
    internal Action<float> Apply;
    internal LeanTweenType Ease;
    internal Action OnComplete;
    internal Action<float> OnUpdate;

    public LTDescr setEase(LeanTweenType ease)
    {
        Ease = ease;
        return this;
    }

    public LTDescr setEaseInOutQuad() => setEase(LeanTweenType.easeInOutQuad);

    public LTDescr setOnComplete(Action onComplete)
    {
        OnComplete = onComplete;
        return this;
    }

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        OnUpdate = onUpdate;
        return this;
    }

    internal float Eased(float t) => Ease switch
    {
        LeanTweenType.easeInOutQuad => t < 0.5f ? 2 * t * t : 1 - (2 - 2 * t) * (2 - 2 * t) / 2,
        LeanTweenType.easeOutQuad => 1 - (1 - t) * (1 - t),
        _ => t
    };
}

public static class LeanTween
{
    static readonly List<LTDescr> Tweens = new List<LTDescr>();

    static LTDescr Add(GameObject owner, float time, Action<float> apply)
    {
        var d = new LTDescr { Owner = owner, Duration = time, Apply = apply };
        Tweens.Add(d);
        return d;
    }

    static float Lerp(float a, float b, float t) => a + (b - a) * t;

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
    {
        var from = canvasGroup.alpha;
        return Add(canvasGroup.gameObject, time, t => canvasGroup.alpha = Lerp(from, to, t));
    }

    public static LTDescr alpha(GameObject gameObject, float to, float time)
    {
        var material = gameObject.GetComponent<Renderer>().material;
        var from = material.color.a;
        return Add(gameObject, time, t =>
        {
            var c = material.color;
            c.a = Lerp(from, to, t);
            material.color = c;
        });
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        var from = gameObject.transform.position;
        return Add(gameObject, time, t => gameObject.transform.position = Vector3.LerpUnclamped(from, to, t));
    }

    public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
    {
        var from = gameObject.transform.localPosition.x;
        return Add(gameObject, time, t => gameObject.transform.localPosition.x = Lerp(from, to, t));
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        var from = gameObject.transform.localScale;
        return Add(gameObject, time, t => gameObject.transform.localScale = Vector3.LerpUnclamped(from, to, t));
    }

    public static LTDescr scaleZ(GameObject gameObject, float to, float time)
    {
        var from = gameObject.transform.localScale.z;
        return Add(gameObject, time, t => gameObject.transform.localScale.z = Lerp(from, to, t));
    }

    public static LTDescr rotateX(GameObject gameObject, float to, float time) => RotateAxis(gameObject, 0, to, time);

    public static LTDescr rotateZ(GameObject gameObject, float to, float time) => RotateAxis(gameObject, 2, to, time);

    static LTDescr RotateAxis(GameObject gameObject, int axis, float to, float time)
    {
        var start = gameObject.transform.eulerAngles;
        var from = axis == 0 ? start.x : start.z;
        return Add(gameObject, time, t =>
        {
            var angle = Lerp(from, to, t);
            gameObject.transform.eulerAngles = axis == 0 ? new Vector3(angle, start.y, start.z) : new Vector3(start.x, start.y, angle);
        });
    }

    public static LTDescr rotateAroundLocal(GameObject gameObject, Vector3 axis, float add, float time)
    {
        var done = 0f;
        return Add(gameObject, time, t =>
        {
            var angle = add * t;
            gameObject.transform.localRotation = gameObject.transform.localRotation * Quaternion.AngleAxis(angle - done, axis);
            done = angle;
        });
    }

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        LTDescr d = null;
        d = Add(gameObject, time, t => d.OnUpdate?.Invoke(Lerp(from, to, t)));
        return d;
    }

    public static void cancelAll() => Tweens.Clear();

    /// <summary>
    /// Tweens advance only when this is called, unlike LeanTween, which steps them from its own
    /// component every frame.
    /// </summary>
    internal static void Update()
    {
        foreach (var d in Tweens.ToList())
        {
            if (!Tweens.Contains(d)) continue;
            if (!d.Owner)
            {
                Tweens.Remove(d);
                continue;
            }
            d.Elapsed += Time.deltaTime;
            var t = d.Duration <= 0 ? 1 : Math.Min(1, d.Elapsed / d.Duration);
            d.Apply(d.Eased(t));
            if (t < 1) continue;
            Tweens.Remove(d);
            d.OnComplete?.Invoke();
        }
    }
}
