// Stand-in for the Unity engine: the player loop (EngineHost), script lifecycle, Instantiate, Destroy, coroutines, Invoke, Time and Debug.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        /// <summary>Game time of one frame (fixed step).</summary>
        public const float FrameTime = 1f / 30f;
        /// <summary>Set by Application.Quit; the player stops.</summary>
        public static bool Quit;
        /// <summary>Where Debug.Log and friends write (the console by default).</summary>
        public static TextWriter Log = Console.Out;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> assets = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<(Object obj, float at)> pendingDestroy = new List<(Object, float)>();
        static Assembly game;
        internal static bool sceneLoadPending;

        /// <summary>Destroys every object and clears the engine's static state, so a run can start afresh.</summary>
        public static void Reset()
        {
            foreach (var g in objects) { g.destroyed = true; foreach (var c in g.comps) c.destroyed = true; }
            foreach (var a in assets) a.destroyed = true;
            objects.Clear(); behaviours.Clear(); assets.Clear(); coroutines.Clear(); invokes.Clear();
            pendingStart.Clear(); pendingDestroy.Clear();
            Physics2D.Clear(); Time.Clear(); PlayerPrefs.Clear(); Random.Reset(); Input.Clear();
            Quit = false; game = null; sceneLoadPending = false;
        }

        /// <summary>Calls every static [RuntimeInitializeOnLoadMethod] method of the game, then runs the first frame.</summary>
        public static void Start(Assembly gameAssembly)
        {
            game = gameAssembly;
            RunInitializers();
            Step();
        }

        static void RunInitializers()
        {
            var ms = new List<(MethodInfo m, RuntimeInitializeLoadType t)>();
            Type[] types;
            try { types = game.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            foreach (var t in types)
                foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() is { } a) ms.Add((m, a.loadType));
            // All load types other than AfterSceneLoad fall into one first group, kept in
            // reflection order because OrderBy is stable; Unity runs SubsystemRegistration,
            // AfterAssembliesLoaded, BeforeSplashScreen and BeforeSceneLoad as separate stages in
            // that order.
            foreach (var (m, _) in ms.OrderBy(x => x.t == RuntimeInitializeLoadType.AfterSceneLoad ? 1 : 0))
                Send(null, m, null);
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            // Every frame adds the fixed FrameTime (1/30 s) no matter how much wall-clock time
            // passed, while Unity's frames take their measured duration, so deltaTime is constant
            // here and varies there.
            Time.Advance(FrameTime);
            RunStarts();
            // FixedUpdate and the 2D physics step run exactly once a frame, using the frame's
            // scaled deltaTime. Unity runs them zero or more times a frame, once for each
            // fixedDeltaTime of game time, so a game depending on several physics steps per frame
            // behaves differently here.
            foreach (var mb in behaviours.ToArray()) if (Runs(mb)) Send(mb, mb.msgs.FixedUpdate, null);
            Physics2D.Simulate(Time.deltaTime);
            foreach (var mb in behaviours.ToArray()) if (Runs(mb)) Send(mb, mb.msgs.Update, null);
            RunInvokes();
            RunCoroutines(false);
            foreach (var mb in behaviours.ToArray()) if (Runs(mb)) Send(mb, mb.msgs.LateUpdate, null);
            RunCoroutines(true);
            FlushDestroys();
            if (sceneLoadPending) LoadScene();
        }

        /// <summary>Runs frames for that much game time (unscaled), without sleeping; stops early on Quit.</summary>
        public static void Run(float seconds)
        {
            int n = Math.Max(seconds > 0 ? 1 : 0, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < n && !Quit; i++) Step();
        }

        static bool Runs(MonoBehaviour mb) => mb.started && mb.en && !mb.destroyed && mb.go.activeInHierarchy;

        static void RunStarts()
        {
            for (int guard = 0; pendingStart.Count > 0 && guard < 100; guard++)
            {
                var list = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (var mb in list)
                {
                    if (mb.started || mb.destroyed || !mb.en || !mb.go.activeInHierarchy) continue;
                    mb.started = true;
                    if (Send(mb, mb.msgs.Start, null) is IEnumerator e) StartCoroutine(mb, e);
                }
            }
        }

        static void LoadScene()
        {
            sceneLoadPending = false;
            foreach (var g in Roots()) if (!g.dontDestroy) DestroyNow(g);
            // Unity calls [RuntimeInitializeOnLoadMethod] methods once, at startup; this stub
            // calls every one of them again after each scene load, right after the old scene's
            // roots that were not kept with DontDestroyOnLoad are destroyed.
            if (game != null) RunInitializers();
        }

        internal static object Send(object target, MethodInfo m, object[] args)
        {
            if (m == null) return null;
            if (args != null && m.GetParameters().Length == 0) args = null;
            try { return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { Debug.LogException(e); return null; }
        }

        // ---- lifecycle ----

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (go.destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(go.transform is RectTransform)) go.ReplaceTransform(new RectTransform());
                return go.transform;
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in r.types)
                    if (t != null && !t.IsAbstract && go.GetComponent(t) == null) AddComponent(go, t);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(go, c);
            if (c is MonoBehaviour mb && go.activeInHierarchy) Wake(mb);
            return c;
        }

        static void Attach(GameObject go, Component c)
        {
            c.go = go;
            go.comps.Add(c);
            if (c is MonoBehaviour mb) { mb.msgs = Messages.Of(mb.GetType()); behaviours.Add(mb); }
            else if (c is Collider2D col) Physics2D.colliders.Add(col);
            else if (c is Rigidbody2D rb) Physics2D.bodies.Add(rb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken) { mb.awoken = true; Send(mb, mb.msgs.Awake, null); }
            if (mb.en && !mb.enableCalled && !mb.destroyed && mb.go.activeInHierarchy)
            {
                mb.enableCalled = true;
                Send(mb, mb.msgs.OnEnable, null);
                if (!mb.started) pendingStart.Add(mb);
            }
        }

        static void Sleep(MonoBehaviour mb)
        {
            if (!mb.enableCalled) return;
            mb.enableCalled = false;
            Send(mb, mb.msgs.OnDisable, null);
        }

        internal static void EnabledChanged(Behaviour b, bool on)
        {
            if (b is MonoBehaviour mb) { if (on) Wake(mb); else Sleep(mb); }
        }

        internal static void ActivationChanged(GameObject go, bool on)
        {
            var list = new List<GameObject>();
            Subtree(go, list, true);
            foreach (var g in list)
                foreach (var c in g.comps.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                    if (on) { if (g.activeInHierarchy) Wake(mb); }
                    else { Sleep(mb); StopCoroutines(mb, x => true); }
                }
        }

        internal static void Subtree(GameObject go, List<GameObject> list, bool activeOnly)
        {
            list.Add(go);
            foreach (var c in go.transform.children.ToArray())
                if (!activeOnly || c.go.active) Subtree(c.go, list, activeOnly);
        }

        internal static List<GameObject> Roots() => objects.FindAll(g => g.transform.parentT == null);

        internal static List<Object> FindAll(Type type, bool includeInactive)
        {
            var r = new List<Object>();
            foreach (var g in objects)
            {
                if (!includeInactive && !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) r.Add(g);
                foreach (var c in g.comps) if (type.IsInstanceOfType(c)) r.Add(c);
            }
            if (includeInactive) r.AddRange(assets.Where(type.IsInstanceOfType));
            return r;
        }

        // ---- destroy ----

        internal static void Destroy(Object obj, float t, bool now)
        {
            if (Object.IsNull(obj)) return;
            if (now) DestroyNow(obj); else pendingDestroy.Add((obj, Time.time + t));
        }

        internal static void FlushDestroys()
        {
            if (pendingDestroy.Count == 0) return;
            var due = pendingDestroy.FindAll(p => p.at <= Time.time);
            pendingDestroy.RemoveAll(p => p.at <= Time.time);
            foreach (var p in due) DestroyNow(p.obj);
        }

        static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject g)
            {
                if (g.activeInHierarchy) ActivationChanged(g, false);
                var list = new List<GameObject>();
                Subtree(g, list, false);
                foreach (var x in list)
                    foreach (var c in x.comps.ToArray())
                        if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) { mb.awoken = false; Send(mb, mb.msgs.OnDestroy, null); }
                g.transform.parentT?.children.Remove(g.transform);
                foreach (var x in list) { x.destroyed = true; foreach (var c in x.comps) Forget(c); }
                objects.RemoveAll(x => x.destroyed);
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (c.go.activeInHierarchy) Sleep(mb);
                    if (mb.awoken) { mb.awoken = false; Send(mb, mb.msgs.OnDestroy, null); }
                }
                c.go.comps.Remove(c);
                Forget(c);
            }
            else
            {
                Send(obj, Messages.Find(obj.GetType(), "OnDestroy"), null);
                obj.destroyed = true;
                assets.Remove(obj);
            }
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                behaviours.Remove(mb);
                invokes.RemoveAll(i => i.owner == mb);
                StopCoroutines(mb, x => true);
            }
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                var copy = (Object)New(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject)
                {
                    assets.Add(copy);
                    Send(copy, Messages.Find(copy.GetType(), "Awake"), null);
                    Send(copy, Messages.Find(copy.GetType(), "OnEnable"), null);
                }
                return copy;
            }
            var pairs = new List<(Component, Component)>();
            var root = CloneTree(src, map, pairs);
            foreach (var (a, b) in pairs)
            {
                if (a is Transform ta) { var tb = (Transform)b; tb.localPos = ta.localPos; tb.localRot = ta.localRot; tb.localScl = ta.localScl; }
                if (a is Behaviour ba) ((Behaviour)b).en = ba.en;
                CopyFields(a, b, map, 0);
            }
            root.name = src.name + "(Clone)";
            var t = root.transform;
            Vector3 wp = pos ?? src.transform.position;
            Quaternion wr = rot ?? src.transform.rotation;
            if (parent != null) { t.parentT = parent; parent.children.Add(t); }
            if (pos.HasValue || parent == null || worldStays) { t.position = wp; t.rotation = wr; }
            if (root.activeInHierarchy) ActivationChanged(root, true);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var g = src.transform is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
            g.active = src.active; g.tag = src.tag; g.layer = src.layer;
            map[src] = g;
            foreach (var c in src.comps)
            {
                var n = c is Transform ? g.transform : (Component)New(c.GetType());
                if (!(c is Transform)) Attach(g, n);
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (var ch in src.transform.children)
            {
                var cg = CloneTree(ch.go, map, pairs);
                cg.transform.parentT = g.transform;
                g.transform.children.Add(cg.transform);
            }
            return g;
        }

        static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        internal static bool IsEngine(Type t) => t.Namespace != null && (t.Namespace.StartsWith("UnityEngine") || t.Namespace == "TMPro");

        static readonly HashSet<Type> bookkeeping = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(ScriptableObject), typeof(object) };

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            for (var t = src.GetType(); t != null && !bookkeeping.Contains(t); t = t.BaseType)
            {
                bool engine = IsEngine(t);
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Unity leaves a field of a non-serializable class at whatever the new
                    // instance's constructor gave it; here a public or [SerializeField] field of
                    // such a class, interface or abstract type passes this check and CopyValue
                    // hands the clone the very same reference as the original.
                    if (!engine && !Serialized(f)) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
                }
            }
        }

        // A script's field copied by Instantiate: public or [SerializeField], not readonly or [NonSerialized]; values of
        // serializable types are copied, other references shared, except delegates and collections the engine can't keep.
        static bool Serialized(FieldInfo f) =>
            !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField)))
            && (SerializableType(f.FieldType) || !typeof(Delegate).IsAssignableFrom(f.FieldType) && !typeof(IEnumerable).IsAssignableFrom(f.FieldType));

        static bool SerializableType(Type t)
        {
            // Nested containers pass here: for int[][] the element type int[] is itself a rank-1
            // array of ints, and List<List<int>> passes likewise, though Unity does not serialize
            // jagged arrays or nested lists.
            if (t.IsArray) return t.GetArrayRank() == 1 && SerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
            // Any struct counts as serializable here, since IsValueType holds for every struct;
            // Unity serializes only its own built-in structs and those marked [Serializable].
            if (t.IsPrimitive || t.IsEnum || t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t == typeof(object)) return false;
            return IsEngine(t) || (t.IsDefined(typeof(SerializableAttribute), false) && t.Namespace?.StartsWith("System") != true);
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            var t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is Delegate d)
            {
                Delegate r = null;
                foreach (var p in d.GetInvocationList())
                    r = Delegate.Combine(r, p.Target is Object to && map.TryGetValue(to, out var mt) ? Delegate.CreateDelegate(p.GetType(), mt, p.Method) : p);
                return r;
            }
            if (v is Array a)
            {
                var n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                return n;
            }
            if (v is IList l && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var n = (IList)Activator.CreateInstance(t);
                foreach (var x in l) n.Add(CopyValue(x, map, depth));
                return n;
            }
            if (v is IDictionary) return Activator.CreateInstance(t, v);
            if (depth < 10 && SerializableType(t))
            {
                var n = New(t);
                CopyFields(v, n, map, depth + 1);
                return n;
            }
            return v;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (owner.destroyed || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (var c in coroutines) if (c.owner == (object)owner && which(c)) c.done = true;
        }

        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                bool more;
                try { more = c.routine.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; }
                if (!more || c.done) { c.done = true; return; }
                var y = c.routine.Current;
                c.wait = y; c.frame = Time.frameCount;
                switch (y)
                {
                    case WaitForSeconds w: c.until = Time.time + w.seconds; return;
                    case CustomYieldInstruction cy: if (Waiting(c, cy)) return; break;
                    case Coroutine w: if (!w.done) return; break;
                    case IEnumerator e:
                        var child = StartCoroutine(c.owner, e);
                        c.wait = child;
                        if (child != null && !child.done) return;
                        break;
                    default: return;
                }
            }
        }

        static bool Waiting(Coroutine c, CustomYieldInstruction y)
        {
            try { return y.keepWaiting; }
            catch (Exception e) { Debug.LogException(e); c.done = true; return true; }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.go.activeInHierarchy) { c.done = true; continue; }
                bool ready = c.wait is WaitForEndOfFrame ? endOfFrame
                    : endOfFrame ? false
                    : c.wait switch
                    {
                        WaitForSeconds _ => Time.time >= c.until && Time.frameCount > c.frame,
                        Coroutine w => w.done,
                        CustomYieldInstruction y => !Waiting(c, y),
                        _ => Time.frameCount > c.frame
                    };
                if (ready && !c.done) Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---- Invoke ----

        internal sealed class InvokeEntry { public MonoBehaviour owner; public string name; public MethodInfo m; public float at, rate; }

        internal static void AddInvoke(MonoBehaviour owner, string name, float time, float rate)
        {
            var m = Messages.Find(owner.GetType(), name);
            if (m == null || m.GetParameters().Length != 0) { Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + name + " couldn't be called."); return; }
            invokes.Add(new InvokeEntry { owner = owner, name = name, m = m, at = Time.time + time, rate = rate });
        }

        static void RunInvokes()
        {
            foreach (var e in invokes.ToArray())
            {
                if (e.at > Time.time || !invokes.Contains(e)) continue;
                if (e.rate > 0) e.at += e.rate; else invokes.Remove(e);
                if (!e.owner.destroyed) Send(e.owner, e.m, null);
            }
        }

        internal static void Write(string line) => Log?.WriteLine(line);

        /// <summary>An exception as "Type: message" and its first stack lines.</summary>
        public static string Describe(Exception e)
        {
            // The game's frames, without the reflection and host frames that called it.
            var lines = (e.StackTrace ?? "").Split('\n').Select(l => l.Trim())
                .Where(l => l.Length > 0 && !l.Contains(" System.Reflection.") && !l.Contains(" UnityEngine.EngineHost.") && !l.StartsWith("at Program.")).Take(4);
            return e.GetType().FullName + ": " + e.Message + string.Concat(lines.Select(l => "\n    " + l.Trim()));
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// In Unity this is wall-clock time since startup. Here it is the sum of the fixed frame
        /// times, so it advances only while frames run and tracks unscaledTime exactly.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        /// <summary>
        /// Unity's default fixed timestep is 0.02 s; here it starts at FrameTime (1/30 s), and
        /// Clear restores that value.
        /// </summary>
        public static float fixedDeltaTime { get; set; } = EngineHost.FrameTime;
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt; unscaledTime += dt;
            deltaTime = dt * timeScale; time += deltaTime;
        }
        internal static void Clear() { time = unscaledTime = deltaTime = unscaledDeltaTime = 0; frameCount = 0; timeScale = 1; fixedDeltaTime = EngineHost.FrameTime; }
    }

    public static class Debug
    {
        public static void Log(object message) => EngineHost.Write(Str(message));
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => EngineHost.Write("Warning: " + Str(message));
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => EngineHost.Write("Error: " + Str(message));
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception e) => EngineHost.Write("Exception: " + EngineHost.Describe(e));
        public static void LogException(Exception e, Object context) => LogException(e);
        static string Str(object m) => m == null ? "Null" : m.ToString();
    }
}
