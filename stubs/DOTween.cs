// Replacement for DOTween (DG.Tweening), which NuGet does not serve; not the library itself: the calls
// the game makes, tweening for real on the stand-in engine's frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening;

public enum Ease { OutQuad, Linear, InQuad, InCubic }

public class Tween {
    internal object id, target;
    internal float delay, duration;
    internal bool unscaled;
    internal Ease ease;
    internal Action begin, onComplete;
    internal Action<float> apply;
    private float _elapsed;
    private bool _started;
    internal bool killed;

    public void Kill() => killed = true;

    /// <summary>Moves the tween on by dt; true once it is over.</summary>
    internal virtual bool Step(float dt) {
        if (killed) {
            return true;
        }
        if (delay > 0) {
            delay -= dt;
            if (delay > 0) {
                return false;
            }
            dt = -delay;
        }
        if (!_started) {
            _started = true;
            begin?.Invoke();
        }
        _elapsed += dt;
        float t = duration > 0 ? Math.Min(_elapsed / duration, 1) : 1;
        apply?.Invoke(ease == Ease.Linear ? t : ease == Ease.InQuad ? t * t : ease == Ease.InCubic ? t * t * t : t * (2 - t));
        if (t < 1) {
            return false;
        }
        killed = true;
        onComplete?.Invoke();
        return true;
    }
}

public class Tweener : Tween {
}

/// <summary>Plays its tweens one after another on its own update; theirs is ignored, as in DOTween.</summary>
public class Sequence : Tween {
    private readonly List<Tween> _tweens = new List<Tween>();

    public Sequence Append(Tween tween) {
        DOTween.Active.Remove(tween);
        _tweens.Add(tween);
        return this;
    }

    public Sequence AppendInterval(float interval) => Append(new Tween { duration = interval });

    public Sequence AppendCallback(Action callback) => Append(new Tween { onComplete = callback });

    internal override bool Step(float dt) {
        while (!killed && _tweens.Count > 0 && _tweens[0].Step(dt)) {
            _tweens.RemoveAt(0);
            dt = 0;
        }
        // A delay set on the Sequence is looked at only after its tweens are done, so it does not
        // hold them back as DOTween's SetDelay does.
        return (killed || _tweens.Count == 0) && base.Step(0);
    }
}

public static class DOTween {
    internal static readonly List<Tween> Active = new List<Tween>();

    public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration) {
        float start = 0;
        Tweener tweener = new Tweener { duration = duration, begin = () => start = getter(), apply = t => setter(start + (endValue - start) * t) };
        Active.Add(tweener);
        return tweener;
    }

    public static Sequence Sequence() {
        Sequence sequence = new Sequence();
        Active.Add(sequence);
        return sequence;
    }

    public static void Kill(object id) => Active.FindAll(tween => Equals(tween.id, id) || tween.target == id).ForEach(tween => tween.Kill());

    internal static void Update() {
        foreach (Tween tween in Active.ToArray()) {
            if (tween.Step(tween.unscaled ? Time.unscaledDeltaTime : Time.deltaTime)) {
                Active.Remove(tween);
            }
        }
    }
}

public static class TweenSettingsExtensions {
    public static T SetEase<T>(this T tween, Ease ease) where T : Tween => With(tween, () => tween.ease = ease);
    public static T SetUpdate<T>(this T tween, bool isIndependentUpdate) where T : Tween => With(tween, () => tween.unscaled = isIndependentUpdate);
    public static T SetDelay<T>(this T tween, float delay) where T : Tween => With(tween, () => tween.delay = delay);
    public static T SetTarget<T>(this T tween, object target) where T : Tween => With(tween, () => tween.target = target);
    public static T SetId<T>(this T tween, object id) where T : Tween => With(tween, () => tween.id = id);
    public static T OnComplete<T>(this T tween, Action action) where T : Tween => With(tween, () => tween.onComplete = action);

    private static T With<T>(T tween, Action set) {
        set();
        return tween;
    }
}

public static class ShortcutExtensions {
    private static readonly System.Random Random = new System.Random();

    /// <summary>
    /// No target is set, unlike DOTween, whose shortcuts take their component as target, so DOKill
    /// on the renderer leaves this tween running; the same holds for DOOrthoSize, DOLocalMoveX,
    /// DOMove and DOShakePosition below.
    /// </summary>
    public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) =>
        DOTween.To(() => target.color.a, a => target.color.a = a, endValue, duration);

    public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
        DOTween.To(() => target.alpha, a => target.alpha = a, endValue, duration).SetTarget(target);

    public static Tweener DOOrthoSize(this Camera target, float endValue, float duration) =>
        DOTween.To(() => target.orthographicSize, size => target.orthographicSize = size, endValue, duration);

    public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration) =>
        DOTween.To(() => target.anchoredPosition.x, x => target.anchoredPosition = new Vector2(x, target.anchoredPosition.y), endValue, duration)
            .SetTarget(target);

    public static void DOKill(this Component target) => DOTween.Kill(target);

    public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration) =>
        DOTween.To(() => target.localPosition.x, x => target.localPosition.x = x, endValue, duration);

    public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) {
        Vector3 start = Vector3.zero;
        Tweener tweener = DOTween.To(() => 0, t => target.position = start + (endValue - start) * t, 1, duration);
        tweener.begin += () => start = target.position;
        return tweener;
    }

    /// <summary>Random offsets, fading out with the tween if asked; the camera is left where it was.</summary>
    public static Tweener DOShakePosition(this Camera target, float duration, float strength, int vibrato, float randomness, bool fadeOut) {
        // The vibrato and randomness arguments are ignored and a new random offset is drawn every
        // frame, unlike DOTween, where vibrato sets how many times it shakes.
        Vector3 offset = Vector3.zero;
        return DOTween.To(() => 0, t => {
            target.transform.position -= offset;
            offset = new Vector3((float)Random.NextDouble() * 2 - 1, (float)Random.NextDouble() * 2 - 1) * (t < 1 ? strength * (fadeOut ? 1 - t : 1) : 0);
            target.transform.position += offset;
        }, 1, duration);
    }
}
