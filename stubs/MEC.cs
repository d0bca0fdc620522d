// Stand-in for More Effective Coroutines (MovementEffects.Timing): IEnumerator<float> coroutines by tag, run each frame by a hidden object.
using System.Collections.Generic;
using UnityEngine;

namespace MovementEffects
{
    /// <summary>
    /// RunCoroutine steps the coroutine at once, then once a frame. A yielded float is a game time
    /// (Time.time) to wait for; a time already past (e.g. 0) waits one frame. The driver is a hidden
    /// GameObject; when it was destroyed (a new scene) the old coroutines are dropped.
    /// A coroutine steps at most once a frame.
    /// </summary>
    public class Timing : MonoBehaviour
    {
        sealed class Routine { public IEnumerator<float> e; public string tag; public float until; public int frame; public bool dead; }

        static Timing driver;
        static readonly List<Routine> routines = new List<Routine>();

        static void EnsureDriver()
        {
            if (driver != null) return;
            routines.Clear();
            var go = new GameObject("[Timing]");
            go.hideFlags = HideFlags.HideAndDontSave;
            DontDestroyOnLoad(go);
            driver = go.AddComponent<Timing>();
        }

        public static float WaitForSeconds(float waitTime) => Time.time + waitTime;

        public static void RunCoroutine(IEnumerator<float> coroutine) => RunCoroutine(coroutine, null);

        public static void RunCoroutine(IEnumerator<float> coroutine, string tag)
        {
            EnsureDriver();
            var r = new Routine { e = coroutine, tag = tag };
            if (Step(r)) routines.Add(r);
        }

        /// <summary>Ends every coroutine with this tag; returns how many.</summary>
        public static int KillCoroutines(string tag)
        {
            int n = 0;
            foreach (var r in routines)
                if (!r.dead && r.tag == tag) { r.dead = true; n++; }
            routines.RemoveAll(r => r.dead);
            return n;
        }

        // Runs to the next yield; false when finished (or it threw, logged like the engine does).
        static bool Step(Routine r)
        {
            try
            {
                if (r.dead || !r.e.MoveNext()) { r.dead = true; return false; }
                r.until = r.e.Current;
                r.frame = Time.frameCount;
                return true;
            }
            catch (System.Exception ex)
            {
                r.dead = true;
                Debug.LogException(ex);
                return false;
            }
        }

        void Update()
        {
            if (this != driver) return;
            float now = Time.time;
            foreach (var r in routines.ToArray())
                if (!r.dead && r.frame != Time.frameCount && (r.until <= now || float.IsNaN(r.until))) Step(r);
            routines.RemoveAll(r => r.dead);
        }

    }

    public static class TimingExtensions
    {
        /// <summary>Ends the coroutine as soon as the object is destroyed or inactive.</summary>
        public static IEnumerator<float> CancelWith(this IEnumerator<float> coroutine, GameObject gameObject)
        {
            while (gameObject != null && gameObject.activeInHierarchy && coroutine.MoveNext())
                yield return coroutine.Current;
        }
    }
}
