// Stand-in for DOTween (DG.Tweening): the shortcut tweens, settings and kills that src/ calls, run on game time.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only three eases exist in this stub, while DOTween's Ease enum has many more.
    /// </summary>
    public enum Ease { Linear, OutQuad, InExpo }
    public enum LoopType { Restart, Yoyo }
    public enum RotateMode { Fast, FastBeyond360 }
    public enum UpdateType { Normal, Late, Fixed }

    public abstract class Tween
    {
        internal object target;
        internal float duration, elapsed;
        internal int loops = 1;                 // -1: forever
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;      // DOTween's default ease
        internal bool isIndependentUpdate;
        internal TweenCallback onComplete;
        internal bool active = true;
        internal Func<Action<float>> startup;   // reads the start value on the first update, returns the setter
        Action<float> setter;

        static float Eval(Ease e, float p)
        {
            switch (e)
            {
                case Ease.OutQuad: return -p * (p - 2);
                case Ease.InExpo: return p <= 0 ? 0 : (float)Math.Pow(2, 10 * (p - 1));
                default: return p;
            }
        }

        void Set(float p) { if (setter == null) setter = startup(); setter(Eval(ease, p)); }

        float EndPosition() => loopType == LoopType.Yoyo && loops > 0 && loops % 2 == 0 ? 0 : 1;

        // Advances by dt; true when the last loop has ended.
        internal bool Step(float dt)
        {
            elapsed += dt;
            if (duration <= 0 || (loops >= 0 && elapsed >= duration * Math.Max(loops, 1)))
            {
                Set(EndPosition());
                return loops >= 0;
            }
            int loop = (int)(elapsed / duration);
            float p = (elapsed - loop * duration) / duration;
            Set(loopType == LoopType.Yoyo && loop % 2 == 1 ? 1 - p : p);
            return false;
        }

        internal void Finish(bool complete)
        {
            if (!active) return;
            active = false;
            if (!complete) return;
            if (loops >= 0) Set(EndPosition()); else Set(1);
            DOTween.Callback(onComplete);
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(object target, float duration, Func<Action<float>> startup)
        {
            this.target = target; this.duration = duration; this.startup = startup;
        }
    }

    // Hidden driver: updates every live tween once a frame.
    internal class DOTweenComponent : MonoBehaviour
    {
        void Update() { DOTween.Tick(); }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent driver;

        internal static Tweener Add(Tweener t)
        {
            if (driver == null)
            {
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                driver = go.AddComponent<DOTweenComponent>();
            }
            tweens.Add(t);
            return t;
        }

        internal static void Tick()
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active) continue;
                if (t.target is UnityEngine.Object o && o == null) { t.active = false; continue; }   // target destroyed
                if (t.Step(t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime))
                {
                    t.active = false;
                    Callback(t.onComplete);
                }
            }
            tweens.RemoveAll(t => !t.active);
        }

        // As DOTween's safe mode: an error in a callback is logged and the other tweens go on.
        internal static void Callback(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); }
            catch (Exception e) { Debug.LogError("DOTween: an error inside a tween callback: " + e); }
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
                if (t.active && Equals(t.target, targetOrId)) { t.Finish(complete); n++; }
            return n;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.isIndependentUpdate = isIndependentUpdate; return t; }
        // Normal, Late and Fixed tweens all advance in the driver's Update on scaled time.
        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween { t.isIndependentUpdate = isIndependentUpdate; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false) { t.Finish(complete); }
    }

    internal static class Lerp
    {
        internal static float F(float a, float b, float p) => a + (b - a) * p;
        internal static Vector3 V3(Vector3 a, Vector3 b, float p) => new Vector3(F(a.x, b.x, p), F(a.y, b.y, p), F(a.z, b.z, p));
        internal static Vector2 V2(Vector2 a, Vector2 b, float p) => new Vector2(F(a.x, b.x, p), F(a.y, b.y, p));
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            DOTween.Add(new Tweener(target, duration, () =>
            {
                var s = target.localScale;
                return p => target.localScale = Lerp.V3(s, endValue, p);
            }));

        // FastBeyond360 interpolates the Euler angles as given, so -720 on z makes two full turns;
        // Fast takes the shortest way to the same end rotation, so -720 on z makes no turn.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            DOTween.Add(new Tweener(target, duration, () =>
            {
                var s = target.eulerAngles;
                var e = mode == RotateMode.Fast ? s + new Vector3(Shortest(endValue.x - s.x), Shortest(endValue.y - s.y), Shortest(endValue.z - s.z)) : endValue;
                return p => target.eulerAngles = Lerp.V3(s, e, p);
            }));

        static float Shortest(float delta) => delta - 360f * MathF.Round(delta / 360f);

        /// <summary>
        /// In this stub, snapping is ignored here and in the local-move and DOAnchorPos shortcuts,
        /// whereas DOTween rounds the tweened values to whole numbers when it is true.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            DOTween.Add(new Tweener(target, duration, () =>
            {
                var s = target.position;
                return p => target.position = Lerp.V3(s, endValue, p);
            }));

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            DOTween.Add(new Tweener(target, duration, () =>
            {
                var s = target.localPosition;
                return p => target.localPosition = Lerp.V3(s, endValue, p);
            }));

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            DOTween.Add(new Tweener(target, duration, () =>
            {
                var s = target.localPosition.x;
                return p => { var v = target.localPosition; v.x = Lerp.F(s, endValue, p); target.localPosition = v; };
            }));

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            DOTween.Add(new Tweener(target, duration, () =>
            {
                var s = target.localPosition.y;
                return p => { var v = target.localPosition; v.y = Lerp.F(s, endValue, p); target.localPosition = v; };
            }));

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this Image target, float endValue, float duration) =>
            DOTween.Add(new Tweener(target, duration, () =>
            {
                var s = target.color.a;
                return p => { var c = target.color; c.a = Lerp.F(s, endValue, p); target.color = c; };
            }));

        public static Tweener DOFillAmount(this Image target, float endValue, float duration) =>
            DOTween.Add(new Tweener(target, duration, () =>
            {
                var s = target.fillAmount;
                return p => target.fillAmount = Lerp.F(s, endValue, p);
            }));

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            DOTween.Add(new Tweener(target, duration, () =>
            {
                var s = target.anchoredPosition;
                return p => target.anchoredPosition = Lerp.V2(s, endValue, p);
            }));
    }
}
