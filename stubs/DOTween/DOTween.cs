// Stand-in for the DOTween package (DG.Tweening): tweens advance by scaled time in each frame
// the host runs.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease { Linear }

    public class Tween
    {
        readonly float duration;
        readonly Action<float> apply;
        float elapsed;
        int loops = 1, loop;
        Action onUpdate, onComplete;
        internal bool killed, finished;

        internal Tween(float duration, Action<float> apply)
        {
            this.duration = duration;
            this.apply = apply;
            DOTween.tweens.Add(this);
        }

        /// <summary>
        /// A negative count such as -1 plays once here, since ++loop &lt; loops is false at once;
        /// in DOTween, -1 loops forever.
        /// </summary>
        public Tween SetLoops(int loops) { this.loops = loops; return this; }
        // A finished tween is removed whether or not it is auto-killed: nothing here restarts one.
        public Tween SetAutoKill(bool autoKill) => this;
        /// <summary>
        /// The ease is ignored, so every tween here runs linearly, whereas DOTween applies the
        /// given ease.
        /// </summary>
        public Tween SetEase(Ease ease) => this;
        public Tween OnUpdate(Action action) { onUpdate = action; return this; }
        public Tween OnComplete(Action action) { onComplete = action; return this; }
        public void Kill() => killed = true;

        internal void Step(float deltaTime)
        {
            elapsed += deltaTime;
            float t = duration > 0f ? Math.Min(elapsed / duration, 1f) : 1f;
            apply(t);
            onUpdate?.Invoke();
            if (t < 1f)
                return;
            // Each loop restarts from the start value.
            if (++loop < loops)
            {
                elapsed = 0f;
                return;
            }
            finished = true;
            onComplete?.Invoke();
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        public static Tween To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            var start = getter();
            return new Tween(duration, t => setter(start + (endValue - start) * t));
        }

        public static Tween To(Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
        {
            var start = getter();
            return new Tween(duration, t => setter(start + (endValue - start) * t));
        }

        internal static void Step()
        {
            foreach (var tween in tweens.ToList())
                if (!tween.killed && !tween.finished)
                    tween.Step(Time.deltaTime);
            tweens.RemoveAll(tween => tween.killed || tween.finished);
        }
    }

    public static class ShortcutExtensions
    {
        // Shakes about the start position, less as it runs, and ends there.
        public static Tween DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f)
        {
            // vibrato and randomness are ignored here, and each frame takes a fresh random offset,
            // whereas DOTween uses them to shape the shake.
            var origin = target.localPosition;
            return new Tween(duration, t => target.localPosition = origin + Vector3.Scale(strength, new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f))) * (1f - t));
        }

        public static Tween DOScale(this Transform target, float endValue, float duration)
            => DOTween.To(() => target.localScale, v => target.localScale = v, Vector3.one * endValue, duration);

        public static Tween DOFade(this Image target, float endValue, float duration)
            => DOTween.To(() => target.color.a, a => target.color = new Color(target.color.r, target.color.g, target.color.b, a), endValue, duration);
    }
}
