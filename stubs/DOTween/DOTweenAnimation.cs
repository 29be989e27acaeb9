// Stand-in for DOTween's DOTweenAnimation component: a tween set up by fields (as the inspector would)
// on its own GameObject, built in Start (played if autoPlay) or by DORestart, raising onComplete each
// time it completes; no editor preview, no loops, no relative values, no other targets than its own
// Transform/RectTransform, Graphic, CanvasGroup or SpriteRenderer.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DG.Tweening.Core
{
    public enum DOTweenAnimationType { None, Move, LocalMove, Rotate, LocalRotate, Scale, Color, Fade, AnchorPos }
}

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        public DOTweenAnimationType animationType = DOTweenAnimationType.Move;
        public float duration = 1f, delay;
        public Ease easeType = Ease.OutQuad;
        public bool isFrom, isIndependentUpdate, autoPlay = true;
        public float endValueFloat;
        public Vector3 endValueV3;
        public Vector2 endValueV2;
        public Color endValueColor = Color.white;
        public UnityEvent onComplete = new UnityEvent();
        [NonSerialized] Tweener tween;

        void Start() { if (tween == null) Create(autoPlay); }

        // Rewinds and plays the tween; builds it first if it was never built or was killed meanwhile.
        public void DORestart()
        {
            if (tween == null || !tween.active) Create(true);
            else tween.Restart();
        }

        void Create(bool play)
        {
            if (tween != null) tween.Kill();
            tween = Build();
            if (tween == null) return;
            tween.delay = delay;
            tween.ease = easeType;
            tween.unscaled = isIndependentUpdate;
            tween.autoKill = false;
            tween.playing = play;
            tween.onComplete = () => onComplete?.Invoke();
            if (isFrom) tween.From();
        }

        Tweener Build()
        {
            var tr = transform;
            switch (animationType)
            {
                case DOTweenAnimationType.Move: return DOTween.Make(() => tr.position, v => tr.position = v, endValueV3, duration, Lerps.Vector3, tr);
                case DOTweenAnimationType.LocalMove: return DOTween.Make(() => tr.localPosition, v => tr.localPosition = v, endValueV3, duration, Lerps.Vector3, tr);
                case DOTweenAnimationType.Rotate: return DOTween.Make(() => tr.eulerAngles, v => tr.eulerAngles = v, endValueV3, duration, Lerps.Euler, tr);
                case DOTweenAnimationType.LocalRotate: return DOTween.Make(() => tr.localEulerAngles, v => tr.localEulerAngles = v, endValueV3, duration, Lerps.Euler, tr);
                case DOTweenAnimationType.Scale: return DOTween.Make(() => tr.localScale, v => tr.localScale = v, endValueV3, duration, Lerps.Vector3, tr);
                case DOTweenAnimationType.AnchorPos:
                    var rt = tr as RectTransform;
                    return rt == null ? null : DOTween.Make(() => rt.anchoredPosition, v => rt.anchoredPosition = v, endValueV2, duration, Lerps.Vector2, rt);
                case DOTweenAnimationType.Fade:
                    var cg = GetComponent<CanvasGroup>();
                    if (cg != null) return DOTween.Make(() => cg.alpha, v => cg.alpha = v, endValueFloat, duration, Lerps.Float, cg);
                    return ColorTween(c => new Color(c.r, c.g, c.b, endValueFloat));
                case DOTweenAnimationType.Color: return ColorTween(c => endValueColor);
                default: return null;
            }
        }

        Tweener ColorTween(Func<Color, Color> makeEnd)
        {
            ValueTweener<Color> t = null;
            var g = GetComponent<Graphic>();
            var sr = GetComponent<SpriteRenderer>();
            if (g != null) t = DOTween.Make(() => g.color, v => g.color = v, default, duration, Lerps.Color, g);
            else if (sr != null) t = DOTween.Make(() => sr.color, v => sr.color = v, default, duration, Lerps.Color, sr);
            if (t != null) t.makeEnd = makeEnd;
            return t;
        }
    }
}
