// Stand-in for the DOTween animation library: the tweens the project starts run over the engine loop's frames.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease { Linear, InOutCubic }

    public class Tween
    {
        internal float duration, elapsed;
        /// <summary>
        /// Every tween here starts with InOutCubic easing, whereas DOTween's default ease is
        /// OutQuad. The Ease enum also offers only Linear and InOutCubic.
        /// </summary>
        internal Ease ease = Ease.InOutCubic;
        internal bool unscaled;
        internal Action<float> apply;
        internal Action onComplete;
        internal Func<bool> alive;
    }

    public sealed class Tweener : Tween { }

    public static class DOTween
    {
        static readonly List<Tween> running = new List<Tween>();
        static DOTween() { EngineLoop.EarlyUpdate += Tick; }

        internal static Tweener To(Func<bool> alive, float duration, Action<float> apply)
        {
            var t = new Tweener { duration = duration, apply = apply, alive = alive };
            running.Add(t);
            return t;
        }

        static void Tick()
        {
            foreach (Tween t in running.ToArray())
            {
                if (!t.alive()) { running.Remove(t); continue; }
                t.elapsed += t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
                float k = t.duration <= 0 ? 1 : Mathf.Clamp01(t.elapsed / t.duration);
                if (t.ease == Ease.InOutCubic) k = k < 0.5f ? 4 * k * k * k : 1 - Mathf.Pow(-2 * k + 2, 3) / 2;
                t.apply(k);
                if (t.elapsed >= t.duration) { running.Remove(t); t.onComplete?.Invoke(); }
            }
        }
    }

    public static class ShortcutExtensions
    {
        static Tweener MoveLocal(Transform target, int axis, float endValue, float duration)
        {
            float start = target.localPosition[axis];
            return DOTween.To(() => target != null, duration, k =>
            {
                Vector3 p = target.localPosition;
                p[axis] = Mathf.LerpUnclamped(start, endValue, k);
                target.localPosition = p;
            });
        }
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration) { return MoveLocal(target, 0, endValue, duration); }
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) { return MoveLocal(target, 1, endValue, duration); }
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            float start = target.color.a;
            return DOTween.To(() => target != null, duration, k =>
            {
                Color c = target.color;
                c.a = Mathf.LerpUnclamped(start, endValue, k);
                target.color = c;
            });
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
        public static T OnComplete<T>(this T t, Action action) where T : Tween { t.onComplete = action; return t; }
    }
}
