// Stand-in for DOTween's tween core: Tween/Tweener/Sequence, eases and the manager that advances every
// live tween once per engine frame (Host.Updated), with delay, OnStart/OnComplete, Kill(complete) and
// safe-mode killing of tweens whose target was destroyed; no loops, no rewind/backwards play, no
// editor preview, no per-tween update types other than scaled or unscaled time.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InBack, OutBack, InOutBack }

    public abstract class Tween
    {
        internal float delay, duration, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal bool unscaled, autoKill = true, active = true, playing = true, started, completed;
        internal object target;
        internal TweenCallback onStart, onComplete;

        public void Kill(bool complete = false)
        {
            if (!active) return;
            if (complete) { GoTo(delay + duration); if (!active) return; }
            active = false;
            TweenManager.Remove(this);
            OnKilled();
        }

        internal virtual void Startup() { }
        internal abstract void Apply(float time);
        internal virtual void OnKilled() { }

        // Moves the tween to 'time' (delay included): starts it once past the delay, applies the value,
        // completes it at the end. A destroyed Unity target or an error in getter/setter kills it quietly.
        internal void GoTo(float time)
        {
            if (!active || completed) return;
            if (target is UnityEngine.Object o && o == null) { Kill(); return; }
            float t = time - delay;
            if (t < 0) return;
            if (!started)
            {
                started = true;
                if (!Safe(Startup)) return;
                TweenManager.Fire(onStart);
                if (!active) return;
            }
            if (!Safe(() => Apply(Math.Min(t, duration))) || !active) return;
            if (t >= duration) { completed = true; playing = false; TweenManager.Fire(onComplete); }
        }

        internal void Restart()
        {
            elapsed = 0; completed = false; playing = true;
            if (started) Safe(() => Apply(0));
        }

        bool Safe(Action a)
        {
            try { a(); return true; }
            catch (Exception e) { Debug.LogWarning("DOTween: a tween was killed after an error in its target: " + e.Message); Kill(); return false; }
        }
    }

    public abstract class Tweener : Tween { internal abstract void From(); }

    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween tween)> items = new List<(float, Tween)>();

        internal Sequence() { }

        public Sequence Insert(float atPosition, Tween t)
        {
            TweenManager.Remove(t);
            items.Add((atPosition, t));
            duration = Math.Max(duration, atPosition + t.delay + t.duration);
            return this;
        }

        internal override void Apply(float time)
        {
            foreach (var (at, t) in items.OrderBy(i => i.at + i.tween.delay + i.tween.duration).ToList())
            {
                if (!active) return;
                t.GoTo(time - at);
            }
        }

        internal override void OnKilled() { foreach (var i in items) i.tween.Kill(); }
    }

    static class Eases
    {
        const float c1 = 1.70158f, c2 = c1 * 1.525f, c3 = c1 + 1f;

        internal static float Evaluate(Ease e, float x)
        {
            switch (e)
            {
                case Ease.Linear: return x;
                case Ease.InSine: return 1f - Mathf.Cos(x * Mathf.PI / 2f);
                case Ease.OutSine: return Mathf.Sin(x * Mathf.PI / 2f);
                case Ease.InOutSine: return -(Mathf.Cos(Mathf.PI * x) - 1f) / 2f;
                case Ease.InQuad: return x * x;
                case Ease.InOutQuad: return x < 0.5f ? 2f * x * x : 1f - (-2f * x + 2f) * (-2f * x + 2f) / 2f;
                case Ease.InCubic: return x * x * x;
                case Ease.OutCubic: return 1f - (1f - x) * (1f - x) * (1f - x);
                case Ease.InOutCubic: return x < 0.5f ? 4f * x * x * x : 1f - Mathf.Pow(-2f * x + 2f, 3f) / 2f;
                case Ease.InBack: return c3 * x * x * x - c1 * x * x;
                case Ease.OutBack: return 1f + c3 * Mathf.Pow(x - 1f, 3f) + c1 * Mathf.Pow(x - 1f, 2f);
                case Ease.InOutBack: return x < 0.5f
                    ? Mathf.Pow(2f * x, 2f) * ((c2 + 1f) * 2f * x - c2) / 2f
                    : (Mathf.Pow(2f * x - 2f, 2f) * ((c2 + 1f) * (x * 2f - 2f) + c2) + 2f) / 2f;
                default: return 1f - (1f - x) * (1f - x); // OutQuad, DOTween's default
            }
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    // A tween of one value between the start (read by the getter when the tween starts, after its
    // delay) and the end value; makeEnd derives the end from the start (ToAlpha keeps the colour).
    sealed class ValueTweener<T> : Tweener
    {
        internal DOGetter<T> getter;
        internal DOSetter<T> setter;
        internal T startValue, endValue;
        internal Func<T, T, float, T> lerp;
        internal Func<T, T> makeEnd;
        bool isFrom;

        internal override void Startup()
        {
            if (isFrom) return;
            startValue = getter();
            if (makeEnd != null) endValue = makeEnd(startValue);
        }

        internal override void From()
        {
            isFrom = true;
            started = false;
            var current = getter();
            startValue = makeEnd != null ? makeEnd(current) : endValue;
            endValue = current;
            setter(startValue);
        }

        internal override void Apply(float time) =>
            setter(lerp(startValue, endValue, Eases.Evaluate(ease, duration > 0 ? time / duration : 1f)));
    }

    static class TweenManager
    {
        static readonly List<Tween> live = new List<Tween>();
        static bool hooked;

        internal static void Add(Tween t)
        {
            if (!hooked)
            {
                hooked = true;
                Host.Updated += Update;
                Host.Resetting += () => { foreach (var x in live) x.active = false; live.Clear(); };
            }
            live.Add(t);
        }

        internal static void Remove(Tween t) => live.Remove(t);

        internal static int KillTarget(object target, bool complete)
        {
            var hit = live.Where(t => t.active && ReferenceEquals(t.target, target)).ToList();
            foreach (var t in hit) t.Kill(complete);
            return hit.Count;
        }

        internal static void Fire(TweenCallback c)
        {
            if (c == null) return;
            try { c(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        static void Update()
        {
            foreach (var t in live.ToArray())
            {
                if (!t.active || !t.playing) continue;
                t.elapsed += t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
                t.GoTo(t.elapsed);
                if (t.active && t.completed && t.autoKill) t.Kill();
            }
        }
    }
}

namespace DG.Tweening.Plugins
{
    // How each value type is interpolated (int rounds, as DOTween's int tweens do).
    public static class Lerps
    {
        public static float Float(float a, float b, float t) => a + (b - a) * t;
        public static int Int(int a, int b, float t) => (int)Math.Round(a + (b - a) * (double)t);
        public static Vector2 Vector2(Vector2 a, Vector2 b, float t) => UnityEngine.Vector2.LerpUnclamped(a, b, t);
        public static Vector3 Vector3(Vector3 a, Vector3 b, float t) => UnityEngine.Vector3.LerpUnclamped(a, b, t);
        public static Vector3 Euler(Vector3 a, Vector3 b, float t) =>
            new Vector3(a.x + Mathf.DeltaAngle(a.x, b.x) * t, a.y + Mathf.DeltaAngle(a.y, b.y) * t, a.z + Mathf.DeltaAngle(a.z, b.z) * t);
        public static Color Color(Color a, Color b, float t) => UnityEngine.Color.LerpUnclamped(a, b, t);
    }
}
