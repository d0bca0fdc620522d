// Stand-in for the Unity engine: 2D physics (Rigidbody2D, box and circle colliders, triggers, solid contacts that stop
// dynamic bodies (no bounce, no friction) at colliders and at the solid tiles of active tilemaps, overlap and cast queries, layers).
using System;
using System.Collections.Generic;
using CreativeSpore.SuperTilemapEditor;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }
    public enum ForceMode2D { Force, Impulse }

    public sealed class Rigidbody2D : Component
    {
        internal Vector2? target;
        public Vector2 velocity;
        public float mass = 1f, drag, gravityScale = 1f;
        public RigidbodyType2D bodyType;
        public bool simulated = true;
        public bool isKinematic { get => bodyType == RigidbodyType2D.Kinematic; set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }
        public void MovePosition(Vector2 p) => target = p;
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType != RigidbodyType2D.Dynamic) return;
            // Velocity changes at once, even in Force mode. Unity instead applies the force during
            // the next physics step, so velocity read straight after AddForce differs from Unity.
            velocity += mode == ForceMode2D.Impulse ? force / mass : force * Time.fixedDeltaTime / mass;
        }
        internal bool Live => !destroyed && simulated && gameObject.activeInHierarchy;
    }

    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;
        public Rigidbody2D attachedRigidbody => gameObject.GetComponentInParent<Rigidbody2D>(true);
        internal Vector2 Center => transform.TransformPoint(offset);
        internal Vector2 Scale { get { var s = transform.lossyScale; return new Vector2(Math.Abs(s.x), Math.Abs(s.y)); } }
        internal abstract Vector2 Half { get; }
        internal bool Live
        {
            get
            {
                if (destroyed || !en || !gameObject.activeInHierarchy) return false;
                var rb = attachedRigidbody;
                return rb == null || rb.simulated;
            }
        }
        public Bounds bounds => new Bounds(Center, Half * 2);
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 Half => Vector2.Scale(size, Scale) / 2;
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal float R { get { var s = Scale; return radius * Math.Max(s.x, s.y); } }
        internal override Vector2 Half => new Vector2(R, R);
    }

    public struct RaycastHit2D
    {
        internal Collider2D col;
        public Collider2D collider => col;
        public Vector2 point, normal;
        public float distance, fraction;
        public Transform transform => col != null ? col.transform : null;
        public Rigidbody2D rigidbody => col != null ? col.attachedRigidbody : null;
        public static implicit operator bool(RaycastHit2D h) => h.col != null;
    }

    [Serializable]
    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
        static readonly string[] layers = new string[32];
        int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask m) => m.m_Mask;
        public static implicit operator LayerMask(int v) => new LayerMask { m_Mask = v };
        // Layers named by the project's settings; a name not met before takes the next free user layer (8..31).
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            int i = Array.IndexOf(names, layerName);
            if (i >= 0) return i;
            i = Array.IndexOf(layers, layerName);
            if (i >= 0) return i;
            // An unknown name claims the next free layer from 8 up, so layer numbers depend on the
            // order in which names are first asked for. Unity returns -1 for a name not defined in
            // its settings.
            for (i = 8; i < 32; i++) if (layers[i] == null) { layers[i] = layerName; return i; }
            return -1;
        }
        public static string LayerToName(int layer) => layer < 0 || layer > 31 ? "" : layer < names.Length ? names[layer] ?? "" : layers[layer] ?? "";
        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (var n in layerNames) { var l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }

    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 4, DefaultRaycastLayers = -5, AllLayers = -1;
        public static bool queriesHitTriggers = true;
        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        internal static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
        static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        internal static void Clear()
        {
            colliders.Clear(); bodies.Clear(); contacts.Clear(); Tilemap.all.Clear();
            queriesHitTriggers = true;
        }

        // A collider's shape in world space this moment: a circle (r > 0 or circle) or an axis-aligned box.
        internal struct Shape
        {
            public Collider2D c; public Rigidbody2D rb; public Vector2 center, half; public float r; public bool circle;
            public static Shape Of(Collider2D c)
            {
                var s = new Shape { c = c, rb = c.attachedRigidbody, center = c.Center, half = c.Half };
                if (c is CircleCollider2D cc) { s.circle = true; s.r = cc.R; }
                return s;
            }
        }

        // ---- simulation: move bodies (a dynamic one stops at solid colliders and solid tiles and is pushed out of
        // solid colliders it was put into), then raise trigger messages for overlaps that involve a body ----
        internal static void Simulate(float dt)
        {
            bodies.RemoveAll(b => b.destroyed);
            colliders.RemoveAll(c => c.destroyed);
            Tilemap.all.RemoveAll(m => m.destroyed);
            var maps = Tilemap.all.FindAll(m => m.isActiveAndEnabled);
            var solid = colliders.FindAll(c => c.Live && !c.isTrigger);
            // No gravity is ever applied, whatever gravityScale holds, unlike Unity, which speeds
            // each dynamic body by Physics2D.gravity times gravityScale every step. Colliders stay
            // axis-aligned boxes and circles whatever the transform's rotation, where Unity turns
            // a box with its transform.
            foreach (var rb in bodies.ToArray())
            {
                if (!rb.Live) continue;
                if (rb.target.HasValue) { rb.position = rb.target.Value; rb.target = null; }
                else if (rb.bodyType == RigidbodyType2D.Kinematic) rb.position += rb.velocity * dt;
                else if (rb.bodyType == RigidbodyType2D.Dynamic && rb.velocity != Vector2.zero)
                {
                    Move(rb, new Vector2(rb.velocity.x * dt, 0), solid, maps);
                    Move(rb, new Vector2(0, rb.velocity.y * dt), solid, maps);
                }
                if (rb.drag > 0) rb.velocity *= 1f / (1f + rb.drag * dt);
            }
            foreach (var rb in bodies) if (rb.Live && rb.bodyType == RigidbodyType2D.Dynamic) Separate(rb, solid);
            var live = colliders.FindAll(c => c.Live).ConvertAll(Shape.Of);
            var now = new HashSet<(Collider2D, Collider2D)>();
            foreach (var a in live)
            {
                if (a.rb == null) continue;
                foreach (var b in live)
                {
                    if (a.c == b.c || b.rb == a.rb || !(a.c.isTrigger || b.c.isTrigger)) continue;
                    if (Overlaps(a, b)) now.Add(a.c.id < b.c.id ? (a.c, b.c) : (b.c, a.c));
                }
            }
            // Only pairs with a trigger reach this point. Contacts between two solid colliders
            // never send OnCollisionEnter2D, Stay or Exit here, which Unity does send.
            foreach (var p in now) Notify(p, contacts.Contains(p) ? "Stay" : "Enter");
            foreach (var p in contacts) if (!now.Contains(p)) Notify(p, "Exit");
            contacts = now;
        }

        // Moves a dynamic body by step unless that takes one of its solid colliders deeper into another
        // body's solid collider or a solid tile: then it goes as near as it can and stops along the step.
        static void Move(Rigidbody2D rb, Vector2 step, List<Collider2D> solid, List<Tilemap> maps)
        {
            if (step == Vector2.zero) return;
            var own = new List<Shape>();
            var solids = new List<Shape>();
            foreach (var c in solid) (c.attachedRigidbody == rb ? own : solids).Add(Shape.Of(c));
            var reach = new Vector2(Math.Abs(step.x), Math.Abs(step.y));
            foreach (var s in own)
                foreach (var m in maps)
                    foreach (var b in m.SolidCells(s.center - s.half - reach, s.center + s.half + reach))
                        solids.Add(new Shape { center = b.center, half = b.extents });
            if (!Blocked(own, step, solids)) { rb.position += step; return; }
            rb.position += step * Edge(t => !Blocked(own, step * t, solids), 0, 1);
            rb.velocity = step.x != 0 ? new Vector2(0, rb.velocity.y) : new Vector2(rb.velocity.x, 0);
        }

        static bool Blocked(List<Shape> own, Vector2 step, List<Shape> solids)
        {
            foreach (var a in own)
                foreach (var b in solids)
                    if (Hits(a, step, b) && (a.center + step - b.center).sqrMagnitude < (a.center - b.center).sqrMagnitude) return true;
            return false;
        }

        // Does a, moved by step, overlap b? Shapes may overlap by the engine's slop, as they rest in contact;
        // a tile (no collider) meets a body's bounding box, so that the body slides round its corners.
        const float Slop = 0.005f;
        static bool Hits(Shape a, Vector2 step, in Shape b)
        {
            a.center += step;
            a.circle &= b.c != null;
            a.r -= Slop;
            a.half -= new Vector2(Slop, Slop);
            return Overlaps(a, b);
        }

        // The t nearest bad (to a 1/4096 of the way) at which free holds, given that it holds at ok.
        static float Edge(Func<float, bool> free, float ok, float bad)
        {
            for (int i = 0; i < 12; i++) { float t = (ok + bad) / 2; if (free(t)) ok = t; else bad = t; }
            return ok;
        }

        // A dynamic body put inside another body's solid collider (through its transform) is pushed out
        // along the line of their centres, as the engine's solver does; another dynamic body takes half.
        static void Separate(Rigidbody2D rb, List<Collider2D> solid)
        {
            foreach (var oc in solid)
            {
                if (oc.attachedRigidbody != rb) continue;
                foreach (var c in solid)
                {
                    Shape a = Shape.Of(oc), b = Shape.Of(c);
                    if (b.rb == rb || !Hits(a, Vector2.zero, b)) continue;
                    var dir = a.center == b.center ? Vector2.up : (a.center - b.center).normalized;
                    var push = dir * Edge(t => !Hits(a, dir * t, b), (a.half + b.half).magnitude, 0);
                    bool share = b.rb != null && b.rb.bodyType == RigidbodyType2D.Dynamic;
                    rb.position += share ? push / 2 : push;
                    if (share) b.rb.position -= push / 2;
                }
            }
        }

        // Solid contacts stop bodies (above) and raise no messages; only trigger messages are raised.
        static void Notify((Collider2D a, Collider2D b) p, string phase)
        {
            Tell(p.a, p.b, "OnTrigger" + phase + "2D");
            Tell(p.b, p.a, "OnTrigger" + phase + "2D");
        }

        static void Tell(Collider2D self, Collider2D other, string msg)
        {
            if (self.destroyed || !self.gameObject.activeInHierarchy) return;
            var targets = new List<GameObject> { self.gameObject };
            var rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) targets.Add(rb.gameObject);
            foreach (var g in targets)
                foreach (var c in g.comps.ToArray())
                    if (c is MonoBehaviour mb && !mb.destroyed && Messages.Find(mb.GetType(), msg) is { } m)
                        EngineHost.Send(mb, m, new object[] { other });
        }


        static bool Overlaps(in Shape a, in Shape b)
        {
            if (a.circle && b.circle) { float r = a.r + b.r; return (a.center - b.center).sqrMagnitude < r * r; }
            if (a.circle) return Overlaps(b, a.center, a.r);
            if (b.circle) return Overlaps(a, b.center, b.r);
            Vector2 d = a.center - b.center, h = a.half + b.half;
            return Math.Abs(d.x) < h.x && Math.Abs(d.y) < h.y;
        }

        // Does the shape overlap the circle (radius 0: the point)?
        static bool Overlaps(in Shape s, Vector2 p, float r)
        {
            if (s.circle) { float t = s.r + r; return (s.center - p).sqrMagnitude <= t * t; }
            var q = new Vector2(Mathf.Clamp(p.x, s.center.x - s.half.x, s.center.x + s.half.x), Mathf.Clamp(p.y, s.center.y - s.half.y, s.center.y + s.half.y));
            return (q - p).sqrMagnitude <= r * r;
        }

        static bool Matches(Collider2D c, int mask) => c.Live && (mask & (1 << c.gameObject.layer)) != 0 && (queriesHitTriggers || !c.isTrigger);

        // ---- overlap queries ----
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
            => colliders.FindAll(c => Matches(c, layerMask) && Overlaps(Shape.Of(c), point, radius)).ToArray();
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            var a = OverlapCircleAll(point, radius, layerMask);
            return a.Length > 0 ? a[0] : null;
        }
        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers) => Fill(OverlapCircleAll(point, radius, layerMask), results);

        static int Fill<T>(T[] found, T[] results)
        {
            int n = Math.Min(found.Length, results.Length);
            Array.Copy(found, results, n);
            return n;
        }

        // ---- casts: a circle (radius 0 for a ray) swept along a direction ----
        static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var dir = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (var c in colliders)
            {
                if (!Matches(c, layerMask)) continue;
                if (Sweep(Shape.Of(c), origin, radius, dir, distance, out var h)) hits.Add(h);
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var a = CircleCastAll(origin, radius, direction, distance, layerMask);
            return a.Length > 0 ? a[0] : default;
        }
        public static int CircleCastNonAlloc(Vector2 origin, float radius, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Fill(CircleCastAll(origin, radius, direction, distance, layerMask), results);
        static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => CircleCastAll(origin, 0, direction, distance, layerMask);
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => CircleCast(origin, 0, direction, distance, layerMask);
        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Fill(RaycastAll(origin, direction, distance, layerMask), results);

        static bool Sweep(in Shape s, Vector2 o, float r, Vector2 dir, float maxDist, out RaycastHit2D hit)
        {
            hit = default;
            Vector2 ctr = s.center;
            float t;
            Vector2 normal;
            if (Overlaps(s, o, r))
            {
                t = 0; normal = -dir;
            }
            else if (s.circle)
            {
                float R = s.r + r;
                Vector2 m = o - ctr;
                float b = Vector2.Dot(m, dir), k = m.sqrMagnitude - R * R, disc = b * b - k;
                if (disc < 0) return false;
                t = -b - (float)Math.Sqrt(disc);
                if (t < 0) return false;
                normal = (o + dir * t - ctr).normalized;
            }
            else
            {
                Vector2 h = s.half + new Vector2(r, r), lo = ctr - h, hi = ctr + h;
                float tmin = 0, tmax = float.PositiveInfinity;
                int axis = -1;
                for (int i = 0; i < 2; i++)
                {
                    if (Math.Abs(dir[i]) < 1e-9f) { if (o[i] < lo[i] || o[i] > hi[i]) return false; continue; }
                    float t1 = (lo[i] - o[i]) / dir[i], t2 = (hi[i] - o[i]) / dir[i];
                    if (t1 > t2) (t1, t2) = (t2, t1);
                    if (t1 > tmin) { tmin = t1; axis = i; }
                    tmax = Math.Min(tmax, t2);
                    if (tmin > tmax) return false;
                }
                t = tmin;
                normal = axis == 0 ? new Vector2(-Math.Sign(dir.x), 0) : new Vector2(0, -Math.Sign(dir.y));
            }
            if (t > maxDist) return false;
            var centroid = o + dir * t;
            hit = new RaycastHit2D
            {
                col = s.c, distance = t, normal = normal, point = centroid - normal * r,
                fraction = float.IsInfinity(maxDist) ? 0 : (maxDist > 0 ? t / maxDist : 0)
            };
            return true;
        }
    }
}
