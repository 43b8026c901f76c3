// Stands in for the Unity engine (UnityEngine): 2D physics, top-down (no gravity).
// Bodies move by their velocity each step and are stopped by solid colliders; a body stopped by another body
// shares its momentum with it along that axis (a plain inelastic contact, so one pushes the other), unless that
// one can't move that way, when it stops as at a wall. Pairs with a body on at least one side get trigger and
// collision messages. Shapes are axis-aligned.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezeAll = 7 }

    public class Rigidbody2D : Component
    {
        public float mass = 1, drag, angularDrag = 0.05f;
        public RigidbodyConstraints2D constraints;
        internal Vector2? moveTo;
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public Vector2 position
        {
            get => GameObject.Live(this).go.tr.position;
            set { Transform t = GameObject.Live(this).go.tr; t.position = new Vector3(value.x, value.y, t.position.z); }
        }
        /// Moves the body there in the next physics step, stopped by walls like any move.
        public void MovePosition(Vector2 position) => moveTo = position;
    }

    internal struct Shape
    {
        public bool circle;
        public Vector2 c, h;   // centre; half size (a circle: radius in h.x)
        public Vector2 Min => c - (circle ? new Vector2(h.x, h.x) : h);
        public Vector2 Max => c + (circle ? new Vector2(h.x, h.x) : h);
        public static Shape Box(Vector2 min, Vector2 max) => new Shape { c = (min + max) / 2, h = (max - min) / 2 };

        public bool Overlaps(Shape o, float m)
        {
            if (circle && o.circle) return (c - o.c).sqrMagnitude < (h.x + o.h.x + m) * (h.x + o.h.x + m);
            if (circle || o.circle)
            {
                Shape ci = circle ? this : o, b = circle ? o : this;
                Vector2 q = b.Closest(ci.c);
                return (q - ci.c).sqrMagnitude < (ci.h.x + m) * (ci.h.x + m);
            }
            return Math.Abs(c.x - o.c.x) < h.x + o.h.x + m && Math.Abs(c.y - o.c.y) < h.y + o.h.y + m;
        }

        public bool Contains(Vector2 p) => circle ? (p - c).sqrMagnitude < h.x * h.x : Math.Abs(p.x - c.x) < h.x && Math.Abs(p.y - c.y) < h.y;

        /// The nearest point of the shape (the point itself when inside).
        public Vector2 Closest(Vector2 p)
        {
            if (circle) { Vector2 d = p - c; return d.magnitude <= h.x ? p : c + d.normalized * h.x; }
            return new Vector2(Mathf.Clamp(p.x, c.x - h.x, c.x + h.x), Mathf.Clamp(p.y, c.y - h.y, c.y + h.y));
        }

        /// Distance along the unit direction d from o to the shape's edge; 0 when o is inside.
        public bool Ray(Vector2 o, Vector2 d, out float t)
        {
            t = 0;
            if (Contains(o)) return true;
            if (circle)
            {
                Vector2 f = o - c;
                float b = Vector2.Dot(f, d), k = f.sqrMagnitude - h.x * h.x, disc = b * b - k;
                if (disc < 0) return false;
                t = -b - MathF.Sqrt(disc);
                return t >= 0;
            }
            float t0 = 0, t1 = float.PositiveInfinity;
            for (int i = 0; i < 2; i++)
            {
                float oi = i == 0 ? o.x : o.y, di = i == 0 ? d.x : d.y, lo = (i == 0 ? c.x - h.x : c.y - h.y), hi = (i == 0 ? c.x + h.x : c.y + h.y);
                if (Math.Abs(di) < 1e-9f) { if (oi < lo || oi > hi) return false; continue; }
                float a = (lo - oi) / di, b = (hi - oi) / di;
                if (a > b) (a, b) = (b, a);
                t0 = Math.Max(t0, a); t1 = Math.Min(t1, b);
                if (t0 > t1) return false;
            }
            t = t0;
            return true;
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        internal readonly int id = ++EngineHost.lastId;

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = go.tr; t != null; t = t.parentT)
                    if (t.go.comps.FirstOrDefault(c => c is Rigidbody2D && !c.destroyed) is Rigidbody2D rb) return rb;
                return null;
            }
        }

        internal Vector2 Center => (Vector2)go.tr.position + (Vector2)Vector3.Scale(offset, go.tr.lossyScale);
        internal float MaxScale { get { Vector3 s = go.tr.lossyScale; return Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
        /// The shapes that may meet the region min..max (one shape, or a tilemap's cells).
        internal abstract void Shapes(Vector2 min, Vector2 max, List<Shape> into);
        internal abstract bool Bounds(out Vector2 min, out Vector2 max);

        public Vector2 ClosestPoint(Vector2 position)
        {
            var shapes = new List<Shape>();
            Shapes(position - new Vector2(3, 3), position + new Vector2(3, 3), shapes);
            if (shapes.Count == 0) return position;
            return shapes.Select(s => s.Closest(position)).OrderBy(p => (p - position).sqrMagnitude).First();
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        /// <summary>
        /// The box ignores the object's rotation, so it stays axis-aligned as the object turns,
        /// whereas in Unity a box collider turns with its transform.
        /// </summary>
        Shape Shape { get { Vector3 s = go.tr.lossyScale; return new Shape { c = Center, h = new Vector2(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y)) / 2 }; } }
        internal override void Shapes(Vector2 min, Vector2 max, List<Shape> into) => into.Add(Shape);
        internal override bool Bounds(out Vector2 min, out Vector2 max) { Shape s = Shape; min = s.Min; max = s.Max; return true; }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        Shape Shape => new Shape { circle = true, c = Center, h = new Vector2(radius * MaxScale, 0) };
        internal override void Shapes(Vector2 min, Vector2 max, List<Shape> into) => into.Add(Shape);
        internal override bool Bounds(out Vector2 min, out Vector2 max) { Shape s = Shape; min = s.Min; max = s.Max; return true; }
    }

    /// <summary>
    /// Only the other collider is carried in this stub, whereas Unity's Collision2D also reports
    /// contact points, relative velocity and the rigidbodies involved.
    /// </summary>
    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
    }

    /// <summary>
    /// Only the collider, point and distance are kept, whereas Unity's RaycastHit2D also gives the
    /// surface normal and the fraction along the ray.
    /// </summary>
    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = -1;
        public static bool queriesStartInColliders { get; set; } = true;
        const float Touch = 0.01f;   // solid shapes this close are in contact

        internal static HashSet<(Collider2D, Collider2D)> triggerPairs = new HashSet<(Collider2D, Collider2D)>(), contactPairs = new HashSet<(Collider2D, Collider2D)>();

        static IEnumerable<Collider2D> Live(int layerMask) =>
            EngineHost.colliders.Where(c => !c.destroyed && c.m_Enabled && c.go.Running && (layerMask & (1 << c.go.layer)) != 0);

        static Collider2D[] Query(Shape q, int layerMask)
        {
            var shapes = new List<Shape>();
            return Live(layerMask).Where(c =>
            {
                shapes.Clear();
                c.Shapes(q.Min, q.Max, shapes);
                return shapes.Any(s => s.Overlaps(q, 0));
            }).ToArray();
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) =>
            Query(new Shape { circle = true, c = point, h = new Vector2(radius, 0) }, layerMask);

        public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers) =>
            Query(Shape.Box(new Vector2(Math.Min(pointA.x, pointB.x), Math.Min(pointA.y, pointB.y)), new Vector2(Math.Max(pointA.x, pointB.x), Math.Max(pointA.y, pointB.y))), layerMask);

        /// The nearest hit along the ray (triggers included); colliders holding the origin only when queriesStartInColliders.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            Vector2 d = direction.normalized;
            var hit = new RaycastHit2D();
            float best = distance;
            var shapes = new List<Shape>();
            foreach (Collider2D c in Live(layerMask))
            {
                float t;
                if (c is Tilemaps.TilemapCollider2D tc)
                {
                    if (!tc.Ray(origin, d, best, out t)) continue;
                }
                else
                {
                    shapes.Clear();
                    c.Shapes(origin, origin, shapes);
                    if (!shapes[0].Ray(origin, d, out t) || (t == 0 && !queriesStartInColliders) || t > best) continue;
                }
                if (hit.collider != null && t == best) continue;
                best = t;
                hit = new RaycastHit2D { collider = c, distance = t, point = origin + d * t };
            }
            return hit;
        }

        /// One physics step: move the bodies, then send the trigger and collision messages.
        internal static void Step(float dt)
        {
            List<Collider2D> live = Live(AllLayers).ToList();
            body = live.ToDictionary(c => c, c => c.attachedRigidbody);
            solid = live.Where(c => !c.isTrigger).ToList();
            foreach (Rigidbody2D rb in EngineHost.bodies.ToList())
            {
                if (rb.destroyed || !rb.go.Running) continue;
                Vector2 v = rb.velocity;
                if (rb.drag > 0) v *= 1 / (1 + rb.drag * dt);
                if ((rb.constraints & RigidbodyConstraints2D.FreezePositionX) != 0) v.x = 0;
                if ((rb.constraints & RigidbodyConstraints2D.FreezePositionY) != 0) v.y = 0;
                Vector2 delta = rb.moveTo.HasValue ? rb.moveTo.Value - (Vector2)rb.go.tr.position : v * dt;
                rb.moveTo = null;
                if ((rb.constraints & RigidbodyConstraints2D.FreezePositionX) != 0) delta.x = 0;
                if ((rb.constraints & RigidbodyConstraints2D.FreezePositionY) != 0) delta.y = 0;
                Split(rb, out List<Collider2D> solids, out List<Collider2D> others);
                int n = solids.Count == 0 ? 1 : (int)Math.Ceiling(Math.Max(Math.Abs(delta.x), Math.Abs(delta.y)) / 0.2f);
                for (int i = 0; i < n; i++)
                {
                    if (Move(rb, solids, others, new Vector2(delta.x / n, 0), out Rigidbody2D bx)) v.x = Share(rb, bx, v.x, 0);
                    if (Move(rb, solids, others, new Vector2(0, delta.y / n), out Rigidbody2D by)) v.y = Share(rb, by, v.y, 1);
                }
                rb.velocity = v;
                if ((rb.constraints & RigidbodyConstraints2D.FreezeRotation) == 0 && rb.angularVelocity != 0)
                {
                    rb.go.tr.Rotate(0, 0, rb.angularVelocity * dt);
                    rb.angularVelocity *= 1 / (1 + rb.angularDrag * dt);
                }
            }

            var triggers = new HashSet<(Collider2D, Collider2D)>();
            var contacts = new HashSet<(Collider2D, Collider2D)>(stops);
            stops.Clear();
            var sa = new List<Shape>(); var sb = new List<Shape>();
            foreach (Collider2D a in live)
            {
                Rigidbody2D ra = body[a];
                if (ra == null || !a.Bounds(out Vector2 amin, out Vector2 amax)) continue;
                foreach (Collider2D b in live)
                {
                    Rigidbody2D rbb = body[b];
                    if (b == a || rbb == ra || (rbb != null && b.id < a.id) || !b.Bounds(out Vector2 bmin, out Vector2 bmax)) continue;
                    bool trig = a.isTrigger || b.isTrigger;
                    float m = trig ? 0 : Touch;
                    if (amin.x > bmax.x + m || bmin.x > amax.x + m || amin.y > bmax.y + m || bmin.y > amax.y + m) continue;
                    sa.Clear(); sb.Clear();
                    a.Shapes(bmin - new Vector2(m, m), bmax + new Vector2(m, m), sa);
                    b.Shapes(amin - new Vector2(m, m), amax + new Vector2(m, m), sb);
                    if (!sa.Any(x => sb.Any(y => x.Overlaps(y, m)))) continue;
                    (trig ? triggers : contacts).Add(a.id < b.id ? (a, b) : (b, a));
                }
            }
            var oldTriggers = triggerPairs; var oldContacts = contactPairs;
            triggerPairs = triggers; contactPairs = contacts;
            foreach (var p in triggers.Where(p => !oldTriggers.Contains(p)).ToList()) Pair(p, "OnTriggerEnter2D");
            foreach (var p in oldTriggers.Where(p => !triggers.Contains(p)).ToList()) Pair(p, "OnTriggerExit2D");
            // This stub sends no OnTriggerStay2D, OnCollisionStay2D or OnCollisionExit2D, whereas
            // Unity sends them as contacts persist and end.
            foreach (var p in contacts.Where(p => !oldContacts.Contains(p)).ToList()) Pair(p, "OnCollisionEnter2D");
        }

        /// The pairs that stopped a move this step: in contact even when the one pushed has moved on.
        static readonly HashSet<(Collider2D, Collider2D)> stops = new HashSet<(Collider2D, Collider2D)>();

        /// This step's solid colliders, and each live collider's body.
        static List<Collider2D> solid;
        static Dictionary<Collider2D, Rigidbody2D> body;

        /// The body's own solid colliders (tilemaps aside), and the solids of everything else.
        static void Split(Rigidbody2D rb, out List<Collider2D> own, out List<Collider2D> others)
        {
            own = solid.Where(c => body[c] == rb && !(c is Tilemaps.TilemapCollider2D)).ToList();
            others = solid.Where(c => body[c] != rb).ToList();
        }

        /// Moves the body by delta unless its solid shapes would enter another solid they were not already in;
        /// by is the body that stopped it, null when a wall did (or a body that can't move that way). A dry move
        /// only tells.
        static bool Move(Rigidbody2D rb, List<Collider2D> solids, List<Collider2D> others, Vector2 delta, out Rigidbody2D by, bool dry = false)
        {
            by = null;
            if (delta == Vector2.zero) return false;
            bool blocked = false, wall = false;
            var shapes = new List<Shape>();
            foreach (Collider2D c in solids)
            {
                c.Bounds(out Vector2 min, out Vector2 max);
                Shape box = Shape.Box(min, max);
                foreach (Collider2D s in others)
                {
                    shapes.Clear();
                    s.Shapes(min + Vector2.Min(delta, Vector2.zero), max + Vector2.Max(delta, Vector2.zero), shapes);
                    foreach (Shape w in shapes)
                    {
                        Shape wb = Shape.Box(w.Min, w.Max), moved = box;
                        moved.c += delta;
                        if (!moved.Overlaps(wb, -1e-4f) || box.Overlaps(wb, -1e-4f)) continue;
                        blocked = true;
                        if (!dry) stops.Add(c.id < s.id ? (c, s) : (s, c));
                        Rigidbody2D other = body[s];
                        if (other == null || Held(other, delta)) wall = true;
                        else by = other;
                        if (delta.x > 0) delta.x = Math.Max(0, wb.Min.x - max.x);
                        else if (delta.x < 0) delta.x = Math.Min(0, wb.Max.x - min.x);
                        if (delta.y > 0) delta.y = Math.Max(0, wb.Min.y - max.y);
                        else if (delta.y < 0) delta.y = Math.Min(0, wb.Max.y - min.y);
                    }
                }
            }
            if (!dry) rb.go.tr.position += (Vector3)delta;
            if (wall) by = null;
            return blocked;
        }

        /// Whether the body can't move along delta: a frozen axis, a wall, or a body that can't either.
        static bool Held(Rigidbody2D rb, Vector2 delta)
        {
            if ((rb.constraints & (delta.x != 0 ? RigidbodyConstraints2D.FreezePositionX : RigidbodyConstraints2D.FreezePositionY)) != 0) return true;
            Vector2 nudge = new Vector2(Math.Sign(delta.x), Math.Sign(delta.y)) * 1e-3f;
            Split(rb, out List<Collider2D> own, out List<Collider2D> others);
            return Move(rb, own, others, nudge, out Rigidbody2D by, true) && by == null;
        }

        /// The velocity along the axis after a contact: 0 against a wall, else the pair's common velocity.
        static float Share(Rigidbody2D rb, Rigidbody2D other, float v, int axis)
        {
            if (other == null) return 0;
            Vector2 ov = other.velocity;
            float common = (rb.mass * v + other.mass * (axis == 0 ? ov.x : ov.y)) / (rb.mass + other.mass);
            if (axis == 0) ov.x = common; else ov.y = common;
            other.velocity = ov;
            return common;
        }

        static void Pair((Collider2D a, Collider2D b) p, string message)
        {
            Send(p.a, p.b, message);
            Send(p.b, p.a, message);
        }

        /// To the collider's object, and to its body's object when that is another one.
        static void Send(Collider2D self, Collider2D other, string message)
        {
            if (self.destroyed || other.destroyed) return;
            object arg = message == "OnCollisionEnter2D" ? new Collision2D { collider = other } : (object)other;
            EngineHost.SendMessage(self.go, message, arg);
            Rigidbody2D rb = self.attachedRigidbody;
            if (rb != null && rb.go != self.go) EngineHost.SendMessage(rb.go, message, arg);
        }

        /// Colliders about to be destroyed leave their pairs: the other side gets OnTriggerExit2D.
        internal static void Forget(HashSet<Collider2D> dying)
        {
            foreach (var p in triggerPairs.Where(p => dying.Contains(p.Item1) || dying.Contains(p.Item2)).ToList())
            {
                triggerPairs.Remove(p);
                if (!dying.Contains(p.Item1)) Send(p.Item1, p.Item2, "OnTriggerExit2D");
                if (!dying.Contains(p.Item2)) Send(p.Item2, p.Item1, "OnTriggerExit2D");
            }
            contactPairs.RemoveWhere(p => dying.Contains(p.Item1) || dying.Contains(p.Item2));
        }
    }
}
