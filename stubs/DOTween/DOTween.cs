// Stand-in for DOTween's API: DOTween.To/ToAlpha/Sequence, the settings chain (SetDelay, OnStart,
// OnComplete) and the DO* shortcuts the game calls on Transform, Camera and ScrollRect; no other
// shortcuts, no snapping other than DOHorizontalNormalizedPos's, no global settings.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) => Make(getter, setter, endValue, duration, Lerps.Float);
        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration) => Make(getter, setter, endValue, duration, Lerps.Int);
        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration) => Make(getter, setter, endValue, duration, Lerps.Vector2);

        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            var t = Make(getter, setter, default, duration, Lerps.Color);
            t.makeEnd = c => new Color(c.r, c.g, c.b, endValue);
            return t;
        }

        public static Sequence Sequence()
        {
            var s = new Sequence();
            TweenManager.Add(s);
            return s;
        }

        internal static ValueTweener<T> Make<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, object target = null)
        {
            var t = new ValueTweener<T> { getter = getter, setter = setter, endValue = endValue, duration = duration, lerp = lerp, target = target };
            TweenManager.Add(t);
            return t;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            DOTween.Make(() => target.position, v => target.position = v, endValue, duration, Lerps.Vector3, target);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            DOTween.Make(() => target.localScale, v => target.localScale = v, endValue, duration, Lerps.Vector3, target);

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration) =>
            DOTween.Make(() => target.orthographicSize, v => target.orthographicSize = v, endValue, duration, Lerps.Float, target);

        public static Tweener DOHorizontalNormalizedPos(this ScrollRect target, float endValue, float duration, bool snapping = false) =>
            DOTween.Make(() => target.horizontalNormalizedPosition, v => target.horizontalNormalizedPosition = snapping ? Mathf.Round(v) : v, endValue, duration, Lerps.Float, target);

        // Kills the live tweens whose target is this component (not those nested in a Sequence).
        public static int DOKill(this Component target, bool complete = false) => TweenManager.KillTarget(target, complete);
    }
}
