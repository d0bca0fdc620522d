// Stand-in for DOTween (tweening library): the DO... shortcuts the game calls, OnComplete, and DOTweenAnimation; tweens run in the frame loop.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// A value animated over game time (Time.deltaTime) by a hidden driver object, eased OutQuad
    /// (shakes and punches linearly, ending where they began). It ends when done, killed, or when
    /// its target is destroyed; OnComplete fires when it ends by finishing.
    /// </summary>
    public class Tween
    {
        internal Component target;
        internal float duration, elapsed;
        internal bool eased = true, playing = true, killed, yoyo;
        internal int loops = 1; // -1: forever
        internal Action<float> apply;
        internal TweenCallback onComplete;

        internal void Update(float dt)
        {
            if (target == null) { killed = true; return; }
            if (!playing) return;
            elapsed += dt;
            int loop = duration > 0 ? (int)(elapsed / duration) : loops;
            bool done = loops >= 0 && loop >= loops;
            float t = done ? 1f : duration > 0 ? (elapsed - loop * duration) / duration : 1f;
            if (yoyo && (done ? loops - 1 : loop) % 2 == 1) t = 1f - t;
            apply(eased ? t * (2f - t) : t);
            if (!done) return;
            killed = true;
            onComplete?.Invoke();
        }

        internal void Restart() { elapsed = 0; killed = false; playing = true; apply(0f); Tweens.Add(this); }
    }

    public class Tweener : Tween { }

    internal sealed class Tweens : MonoBehaviour
    {
        static Tweens driver;
        static readonly System.Collections.Generic.List<Tween> all = new System.Collections.Generic.List<Tween>();
        internal static readonly System.Random rng = new System.Random();

        internal static void Add(Tween t)
        {
            if (driver == null)
            {
                all.Clear();
                var go = new GameObject("[DOTween]");
                go.hideFlags = HideFlags.HideAndDontSave;
                DontDestroyOnLoad(go);
                driver = go.AddComponent<Tweens>();
            }
            if (!all.Contains(t)) all.Add(t);
        }

        internal static Tweener Start(Component target, float duration, Action<float> apply, bool eased = true)
        {
            var t = new Tweener { target = target, duration = duration, apply = apply, eased = eased };
            Add(t);
            return t;
        }

        void Update()
        {
            if (this != driver) return;
            foreach (var t in all.ToArray()) if (!t.killed) t.Update(Time.deltaTime);
            all.RemoveAll(t => t.killed);
        }

        // A random direction of the given length on each step, shrinking to nothing at the end when fading out.
        internal static Vector3 Shake(float t, float strength, bool fadeOut)
        {
            if (t >= 1f) return Vector3.zero;
            double a, b;
            lock (rng) { a = rng.NextDouble() * Math.PI * 2; b = rng.NextDouble() * Math.PI; }
            float s = strength * (fadeOut ? 1f - t : 1f);
            return new Vector3((float)(Math.Sin(b) * Math.Cos(a)), (float)(Math.Sin(b) * Math.Sin(a)), (float)Math.Cos(b)) * s;
        }

        // Swings back and forth vibrato times, decaying to nothing at the end.
        internal static Vector3 Punch(Vector3 punch, float t, int vibrato) => punch * (float)(Math.Sin(t * Math.PI * Math.Max(1, vibrato)) * (1f - t));
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            float from = target.color.a;
            return Tweens.Start(target, duration, t => { var c = target.color; c.a = Mathf.LerpUnclamped(from, endValue, t); target.color = c; });
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            var from = target.localPosition;
            return Tweens.Start(target, duration, t => target.localPosition = Snap(Vector3.LerpUnclamped(from, endValue, t), snapping));
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            var from = target.anchoredPosition;
            return Tweens.Start(target, duration, t => target.anchoredPosition = Snap(Vector2.LerpUnclamped(from, endValue, t), snapping));
        }

        /// <summary>Moves to endValue (world position) in numJumps arcs of height jumpPower.</summary>
        public static Tweener DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            // This stub returns a single Tweener, whereas DOTween's DOJump returns a Sequence.
            var from = target.position;
            int n = Math.Max(1, numJumps);
            return Tweens.Start(target, duration, t =>
            {
                float p = t * n - Mathf.Floor(t * n);
                if (t >= 1f) p = 0f;
                target.position = Snap(Vector3.LerpUnclamped(from, endValue, t) + Vector3.up * (jumpPower * 4f * p * (1f - p)), snapping);
            }, false);
        }

        /// <summary>Turns the shortest way to the local euler angles endValue.</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            var from = target.localRotation;
            var to = Quaternion.Euler(endValue);
            return Tweens.Start(target, duration, t => target.localRotation = t >= 1f ? to : Quaternion.Slerp(from, to, t));
        }

        /// <summary>
        /// This stub ignores elasticity, whereas DOTween uses it to set how far the punch swings
        /// back past the start.
        /// </summary>
        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            var from = target.localRotation;
            return Tweens.Start(target, duration, t => target.localRotation = from * Quaternion.Euler(Tweens.Punch(punch, t, vibrato)), false);
        }

        /// <summary>
        /// This stub ignores vibrato and randomness and picks a fresh random direction every frame,
        /// whereas DOTween shakes vibrato times with directions varied up to randomness degrees.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            var from = target.localPosition;
            return Tweens.Start(target, duration, t => target.localPosition = Snap(from + Tweens.Shake(t, strength, fadeOut), snapping), false);
        }

        /// <summary>
        /// As in DOShakePosition, this stub ignores vibrato and randomness, which DOTween uses to
        /// shape the shake.
        /// </summary>
        public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            var from = target.localRotation;
            return Tweens.Start(target, duration, t => target.localRotation = from * Quaternion.Euler(Tweens.Shake(t, strength, fadeOut)), false);
        }

        /// <summary>
        /// As in DOShakePosition, this stub ignores vibrato and randomness, which DOTween uses to
        /// shape the shake.
        /// </summary>
        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            var from = target.localScale;
            return Tweens.Start(target, duration, t => target.localScale = from + Tweens.Shake(t, strength, fadeOut), false);
        }

        static Vector3 Snap(Vector3 v, bool snap) => snap ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
        static Vector2 Snap(Vector2 v, bool snap) => snap ? new Vector2(Mathf.Round(v.x), Mathf.Round(v.y)) : v;
    }

    /// <summary>
    /// A tween set up on the object itself: here a blink, fading the object's Graphic to
    /// endValueFloat and back (yoyo), loops times (-1: forever), over duration per loop.
    /// </summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        public float duration = 1f;
        public float endValueFloat = 0f;
        public int loops = -1;
        public bool autoPlay = true;
        Tween tween;

        Tween Get()
        {
            if (tween != null) return tween;
            var g = GetComponent<Graphic>();
            if (g == null) return null;
            float from = g.color.a;
            tween = new Tweener { target = g, duration = duration, loops = loops, yoyo = true, eased = false };
            tween.apply = t => { var c = g.color; c.a = Mathf.LerpUnclamped(from, endValueFloat, t); g.color = c; };
            return tween;
        }

        void Start() { if (autoPlay) DORestart(); }

        public void DOPlay() { var t = Get(); if (t == null) return; if (t.killed) t.Restart(); else { t.playing = true; Tweens.Add(t); } }
        public void DOPause() { if (tween != null) tween.playing = false; }
        public void DORestart() { Get()?.Restart(); }
    }
}
