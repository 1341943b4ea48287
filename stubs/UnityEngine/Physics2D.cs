// Stand-in for the Unity engine's 2D physics: Rigidbody2D stepped with gravity after FixedUpdate, box colliders as
// axis-aligned boxes and circle colliders as circles, solid contacts with OnCollision*2D, trigger overlaps with OnTrigger*2D,
// and Raycast/CircleCast. Enough for the character to fall, land, bounce, hit walls and touch items; nothing more.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public sealed class Rigidbody2D : Component
    {
        Vector2 _velocity;
        internal Vector2 force, stepVelocity;
        internal Vector2? moveTo;
        bool sleeping;
        public Rigidbody2D() { Physics2D.Register(this); }
        /// <summary>
        /// angularVelocity is only stored, and cleared by Sleep; the step never turns the transform
        /// by it, unlike Unity, where a body rotates at this rate.
        /// </summary>
        public float angularVelocity { get; set; }
        public float gravityScale { get; set; } = 1f;
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public bool isKinematic { get; set; }
        public Vector2 velocity { get { return _velocity; } set { _velocity = value; if (value != Vector2.zero) sleeping = false; } }
        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }
        public void AddForce(Vector2 f) { AddForce(f, ForceMode2D.Force); }
        public void AddForce(Vector2 f, ForceMode2D mode)
        {
            if (isKinematic) return;
            sleeping = false;
            if (mode == ForceMode2D.Impulse) _velocity += f / mass; else force += f;
        }
        public void MovePosition(Vector2 p) { moveTo = p; sleeping = false; }
        public void Sleep() { sleeping = true; _velocity = Vector2.zero; angularVelocity = 0f; force = Vector2.zero; }
        public void WakeUp() { sleeping = false; }
        public bool IsSleeping() { return sleeping; }
        internal bool dynamic { get { return !isKinematic; } }
    }

    internal struct Shape2D { public bool circle; public Vector2 c, h; public float r; }

    public class Collider2D : Behaviour
    {
        public Collider2D() { Physics2D.Register(this); }
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public Rigidbody2D attachedRigidbody
        {
            get { for (var t = transform; t != null; t = t.parent) { var rb = t.gameObject.GetComponent<Rigidbody2D>(); if (rb != null) return rb; } return null; }
        }
        public Bounds bounds
        {
            get
            {
                var s = GetShape(); var e = s.circle ? new Vector2(s.r, s.r) : s.h;
                return new Bounds(new Vector3(s.c.x, s.c.y, transform.position.z), new Vector3(e.x * 2f, e.y * 2f, 0f));
            }
        }
        /// <summary>
        /// Tests the two shapes where they stand at the moment of the call, unlike Unity, which
        /// answers from the contacts found in the last physics step.
        /// </summary>
        public bool IsTouching(Collider2D other) { return Physics2D.Touching(this, other); }
        internal virtual Shape2D GetShape() { return new Shape2D { c = transform.position }; }
        internal Vector2 WorldCenter() { return transform.TransformPoint(offset); }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        /// <summary>
        /// A rotated box is turned into the axis-aligned box that encloses it, so it collides and
        /// is cast against as that larger box. Unity keeps an oriented box instead.
        /// </summary>
        internal override Shape2D GetShape()
        {
            var t = transform; var sc = t.lossyScale; var q = t.rotation;
            Vector3 ax = q * new Vector3(size.x * 0.5f * sc.x, 0f, 0f), ay = q * new Vector3(0f, size.y * 0.5f * sc.y, 0f);
            return new Shape2D { c = WorldCenter(), h = new Vector2(Math.Abs(ax.x) + Math.Abs(ay.x), Math.Abs(ax.y) + Math.Abs(ay.y)) };
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        internal override Shape2D GetShape()
        {
            var sc = transform.lossyScale;
            return new Shape2D { circle = true, c = WorldCenter(), r = radius * Math.Max(Math.Abs(sc.x), Math.Abs(sc.y)) };
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Rigidbody2D rigidbody { get; internal set; }
        public Rigidbody2D otherRigidbody { get; internal set; }
        public ContactPoint2D[] contacts { get; internal set; }
        public Vector2 relativeVelocity { get; internal set; }
        public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; } }
        public Transform transform { get { return gameObject.transform; } }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public Vector2 centroid { get; internal set; }
        public float distance { get; internal set; }
        public float fraction { get; internal set; }
        public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public Transform transform { get { var rb = rigidbody; return rb != null ? rb.transform : collider != null ? collider.transform : null; } }
        public static implicit operator bool(RaycastHit2D h) { return h.collider != null; }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);
        const float Slop = 1e-4f, Skin = 0.005f;

        struct Entry { public Collider2D col; public Rigidbody2D rb; }
        static readonly List<Collider2D> colliders = new List<Collider2D>();
        static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
        static List<(Collider2D a, Collider2D b)> touching = new List<(Collider2D, Collider2D)>(), overlapping = new List<(Collider2D, Collider2D)>();

        static Physics2D() { Engine.FixedStep += Step; }
        internal static void Register(Collider2D c) { colliders.Add(c); }
        internal static void Register(Rigidbody2D b) { bodies.Add(b); }

        static bool Live(Component c) { return !c.destroyed && !ReferenceEquals(c.gameObject, null) && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled); }
        static bool Dynamic(Rigidbody2D rb) { return rb != null && rb.dynamic; }

        // --- the step
        static void Step()
        {
            float dt = Time.fixedDeltaTime;
            colliders.RemoveAll(c => c.destroyed); bodies.RemoveAll(b => b.destroyed);
            var live = new List<Entry>();
            foreach (var c in colliders) if (Live(c)) live.Add(new Entry { col = c, rb = c.attachedRigidbody });
            foreach (var rb in bodies.ToArray())
            {
                if (!Live(rb) || rb.IsSleeping()) continue;
                rb.stepVelocity = rb.velocity;
                if (!rb.dynamic)
                {
                    rb.position = rb.moveTo ?? rb.position + rb.velocity * dt;
                    rb.moveTo = null; rb.force = Vector2.zero;
                    continue;
                }
                var v = rb.velocity + (gravity * rb.gravityScale + rb.force / rb.mass) * dt;
                rb.force = Vector2.zero;
                if (rb.drag > 0f) v *= 1f / (1f + dt * rb.drag);
                rb.velocity = v;
                rb.stepVelocity = v;
                var own = new List<Collider2D>(); var others = new List<Collider2D>();
                foreach (var e in live) if (!e.col.isTrigger) (e.rb == rb ? own : others).Add(e.col);
                Depenetrate(rb, own, others);
                var disp = rb.moveTo.HasValue ? rb.moveTo.Value - rb.position : rb.velocity * dt;
                rb.moveTo = null;
                // The move is split into two sweeps, along x and then along y, unlike Unity's
                // solver, which moves the body along its whole displacement at once.
                MoveAxis(rb, own, others, new Vector2(disp.x, 0f));
                MoveAxis(rb, own, others, new Vector2(0f, disp.y));
            }
            Events(live);
        }

        // A body started inside a solid is pushed out the shortest way that leaves it clear of the other solids (so not sideways at a tile seam).
        static void Depenetrate(Rigidbody2D rb, List<Collider2D> own, List<Collider2D> others)
        {
            foreach (var s in own)
                foreach (var o in others)
                {
                    var a = s.GetShape(); var b = o.GetShape();
                    float g = Gap(a, b, out var n, out _);
                    if (g >= -Slop) continue;
                    var best = n * -g; int bestCount = int.MaxValue;
                    var cands = a.circle || b.circle ? new[] { best } : new[] {
                        new Vector2(b.c.x + b.h.x - (a.c.x - a.h.x), 0f), new Vector2(b.c.x - b.h.x - (a.c.x + a.h.x), 0f),
                        new Vector2(0f, b.c.y + b.h.y - (a.c.y - a.h.y)), new Vector2(0f, b.c.y - b.h.y - (a.c.y + a.h.y)) };
                    foreach (var cand in cands)
                    {
                        var moved = a; moved.c += cand; int count = 0;
                        foreach (var x in others) if (Gap(moved, x.GetShape(), out _, out _) < -Slop) count++;
                        if (count < bestCount || (count == bestCount && cand.sqrMagnitude < best.sqrMagnitude)) { best = cand; bestCount = count; }
                    }
                    rb.position += best;
                    var dir = best.normalized; float into = Vector2.Dot(rb.velocity, dir);
                    if (into < 0f) rb.velocity -= dir * into;
                }
        }

        /// <summary>
        /// A blocked move stops the body at the contact and zeroes only the velocity component
        /// heading into it. No friction or bounciness is applied, and the other collider is never
        /// pushed, even when it belongs to another dynamic body. Unity instead applies
        /// physics-material friction (0.4 by default) and resolves both bodies.
        /// </summary>
        static void MoveAxis(Rigidbody2D rb, List<Collider2D> own, List<Collider2D> others, Vector2 disp)
        {
            float d = disp.magnitude;
            if (d <= 0f) return;
            var dir = disp / d;
            float allowed = d;
            foreach (var s in own)
            {
                var ss = s.GetShape();
                foreach (var o in others)
                {
                    var so = o.GetShape();
                    if (Gap(ss, so, out _, out _) < -Slop) continue;
                    if (Sweep(ss, so, dir, allowed, out float t)) allowed = t;
                }
            }
            rb.position += dir * allowed;
            if (allowed < d)
            {
                var v = rb.velocity;
                if (dir.x != 0f && v.x * dir.x > 0f) v.x = 0f;
                if (dir.y != 0f && v.y * dir.y > 0f) v.y = 0f;
                rb.velocity = v;
            }
        }

        // --- contacts and triggers: Enter on the first step of a pair, Stay while it lasts, Exit when it ends
        static void Events(List<Entry> live)
        {
            var nowTouch = new List<(Collider2D, Collider2D)>(); var nowOver = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Entry a = live[i], b = live[j];
                    if (a.rb == b.rb) continue;
                    if (a.col.isTrigger || b.col.isTrigger) { if (Gap(a.col.GetShape(), b.col.GetShape(), out _, out _) < 0f) nowOver.Add((a.col, b.col)); }
                    else if ((Dynamic(a.rb) || Dynamic(b.rb)) && SolidTouch(a.col.GetShape(), b.col.GetShape())) nowTouch.Add((a.col, b.col));
                }
            var prevTouch = new HashSet<(Collider2D, Collider2D)>(touching); var prevOver = new HashSet<(Collider2D, Collider2D)>(overlapping);
            var setTouch = new HashSet<(Collider2D, Collider2D)>(nowTouch); var setOver = new HashSet<(Collider2D, Collider2D)>(nowOver);
            var oldTouch = touching; var oldOver = overlapping;
            touching = nowTouch; overlapping = nowOver;
            foreach (var p in nowTouch) Collide(p.Item1, p.Item2, prevTouch.Contains(p) ? "OnCollisionStay2D" : "OnCollisionEnter2D");
            foreach (var p in oldTouch) if (!setTouch.Contains(p)) Collide(p.a, p.b, "OnCollisionExit2D");
            foreach (var p in nowOver) Trigger(p.Item1, p.Item2, prevOver.Contains(p) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            foreach (var p in oldOver) if (!setOver.Contains(p)) Trigger(p.a, p.b, "OnTriggerExit2D");
        }

        static void Trigger(Collider2D a, Collider2D b, string msg) { Send(a, msg, b); Send(b, msg, a); }

        static void Collide(Collider2D a, Collider2D b, string msg)
        {
            Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
            Vector2 n = Vector2.zero, p = Vector2.zero;
            bool exit = msg == "OnCollisionExit2D";
            if (!exit)
            {
                if (Dynamic(ra)) Gap(a.GetShape(), b.GetShape(), out n, out p);
                else { Gap(b.GetShape(), a.GetShape(), out n, out p); n = -n; }
            }
            Vector2 va = ra != null ? ra.stepVelocity : Vector2.zero, vb = rb != null ? rb.stepVelocity : Vector2.zero;
            Send(a, msg, Make(a, ra, b, rb, n, p, vb - va, exit));
            Send(b, msg, Make(b, rb, a, ra, -n, p, va - vb, exit));
        }

        /// <summary>
        /// Each collision reports a single contact point, whereas Unity can report two where box
        /// edges meet.
        /// </summary>
        static Collision2D Make(Collider2D self, Rigidbody2D selfRb, Collider2D other, Rigidbody2D otherRb, Vector2 n, Vector2 p, Vector2 rel, bool exit)
        {
            return new Collision2D
            {
                collider = other, otherCollider = self, rigidbody = otherRb, otherRigidbody = selfRb, relativeVelocity = rel,
                contacts = exit ? new ContactPoint2D[0] : new[] { new ContactPoint2D { point = p, normal = n, collider = other, otherCollider = self } }
            };
        }

        static void Send(Collider2D c, string msg, object arg)
        {
            var go = c.gameObject;
            SendTo(go, msg, arg);
            var rb = c.attachedRigidbody;
            if (rb != null && rb.gameObject != go) SendTo(rb.gameObject, msg, arg);
        }

        static void SendTo(GameObject go, string msg, object arg)
        {
            if (go == null || !go.activeInHierarchy) return;
            foreach (var mb in go.GetComponents<MonoBehaviour>())
            {
                if (mb.destroyed || !mb.awoken || !go.activeInHierarchy) continue;
                var m = Engine.FindMethod(mb.GetType(), msg, 1);
                if (m != null) { Engine.Invoke(m, mb, new[] { arg }); continue; }
                m = Engine.FindMethod(mb.GetType(), msg, 0);
                if (m != null) Engine.Invoke(m, mb, null);
            }
        }

        internal static bool Touching(Collider2D a, Collider2D b)
        {
            if (a == null || b == null || a == b || !Live(a) || !Live(b)) return false;
            return a.isTrigger || b.isTrigger ? Gap(a.GetShape(), b.GetShape(), out _, out _) < 0f : SolidTouch(a.GetShape(), b.GetShape());
        }

        // Within the contact skin; two boxes must also overlap along the face, so corners meeting at a tile seam are no contact.
        static bool SolidTouch(Shape2D a, Shape2D b)
        {
            if (a.circle || b.circle) return Gap(a, b, out _, out _) <= Skin;
            float dx = Math.Abs(a.c.x - b.c.x) - (a.h.x + b.h.x), dy = Math.Abs(a.c.y - b.c.y) - (a.h.y + b.h.y);
            return Math.Max(dx, dy) <= Skin && Math.Min(dx, dy) < -Slop;
        }

        // --- queries
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return Cast(origin, 0f, direction, Mathf.Infinity, DefaultRaycastLayers); }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) { return Cast(origin, 0f, direction, distance, DefaultRaycastLayers); }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) { return Cast(origin, 0f, direction, distance, layerMask); }
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance) { return Cast(origin, radius, direction, distance, DefaultRaycastLayers); }
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask) { return Cast(origin, radius, direction, distance, layerMask); }

        static RaycastHit2D Cast(Vector2 o, float r, Vector2 dir, float dist, int mask)
        {
            dir = dir.normalized;
            if (dist < 0f) dist = 0f;
            var best = new RaycastHit2D(); float bestT = float.PositiveInfinity;
            foreach (var c in colliders)
            {
                if (!Live(c) || (mask & (1 << c.gameObject.layer)) == 0) continue;
                if (!Ray(o, dir, dist, c.GetShape(), r, false, out float t, out var n) || t >= bestT) continue;
                bestT = t;
                best = new RaycastHit2D
                {
                    collider = c, point = o + dir * t - n * r, normal = n, centroid = o + dir * t, distance = t,
                    fraction = dist > 0f && !float.IsInfinity(dist) ? t / dist : 0f
                };
            }
            return best;
        }

        // --- geometry. Gap: separation of a from b (negative when overlapping), normal n from b to a, contact point p.
        static float Sgn(float f) { return f >= 0f ? 1f : -1f; }
        static float ClampOr(float v, float lo, float hi) { return lo <= hi ? Mathf.Clamp(v, lo, hi) : (lo + hi) * 0.5f; }

        static float Gap(Shape2D a, Shape2D b, out Vector2 n, out Vector2 p)
        {
            if (!a.circle && !b.circle)
            {
                float dx = Math.Abs(a.c.x - b.c.x) - (a.h.x + b.h.x), dy = Math.Abs(a.c.y - b.c.y) - (a.h.y + b.h.y);
                if (dx > dy)
                {
                    float s = Sgn(a.c.x - b.c.x);
                    n = new Vector2(s, 0f);
                    p = new Vector2((a.c.x - s * a.h.x + b.c.x + s * b.h.x) * 0.5f, ClampOr(a.c.y, Math.Max(a.c.y - a.h.y, b.c.y - b.h.y), Math.Min(a.c.y + a.h.y, b.c.y + b.h.y)));
                    return dx;
                }
                float sy = Sgn(a.c.y - b.c.y);
                n = new Vector2(0f, sy);
                p = new Vector2(ClampOr(a.c.x, Math.Max(a.c.x - a.h.x, b.c.x - b.h.x), Math.Min(a.c.x + a.h.x, b.c.x + b.h.x)), (a.c.y - sy * a.h.y + b.c.y + sy * b.h.y) * 0.5f);
                return dy;
            }
            if (!a.circle) { float g = Gap(b, a, out n, out p); n = -n; return g; }
            if (b.circle)
            {
                var m = a.c - b.c; float d = m.magnitude;
                n = d > 1e-6f ? m / d : Vector2.up;
                p = b.c + n * b.r;
                return d - a.r - b.r;
            }
            var q = new Vector2(Mathf.Clamp(a.c.x, b.c.x - b.h.x, b.c.x + b.h.x), Mathf.Clamp(a.c.y, b.c.y - b.h.y, b.c.y + b.h.y));
            var mq = a.c - q; float dq = mq.magnitude;
            if (dq > 1e-6f) { n = mq / dq; p = q; return dq - a.r; }
            float ex = b.h.x - Math.Abs(a.c.x - b.c.x), ey = b.h.y - Math.Abs(a.c.y - b.c.y);
            if (ex < ey) { float s = Sgn(a.c.x - b.c.x); n = new Vector2(s, 0f); p = new Vector2(b.c.x + s * b.h.x, a.c.y); return -(ex + a.r); }
            float t = Sgn(a.c.y - b.c.y); n = new Vector2(0f, t); p = new Vector2(a.c.x, b.c.y + t * b.h.y); return -(ey + a.r);
        }

        // How far a may move along dir (unit) before touching b, by casting against their Minkowski sum.
        static bool Sweep(Shape2D a, Shape2D b, Vector2 dir, float max, out float t)
        {
            if (!a.circle && !b.circle) return Ray(a.c, dir, max, new Shape2D { c = b.c, h = a.h + b.h }, 0f, true, out t, out _);
            if (a.circle && !b.circle) return Ray(a.c, dir, max, b, a.r, true, out t, out _);
            if (!a.circle) return Ray(b.c, -dir, max, a, b.r, true, out t, out _);
            return Ray(a.c, dir, max, new Shape2D { circle = true, c = b.c, r = a.r + b.r }, 0f, true, out t, out _);
        }

        // Ray against shape s grown by inflate. A sweep ignores grazing contact and deep starts; a query hits at 0 when it starts inside.
        static bool Ray(Vector2 o, Vector2 dir, float max, Shape2D s, float inflate, bool sweep, out float t, out Vector2 n)
        {
            if (s.circle) return RayCircle(o, dir, max, s.c, s.r + inflate, sweep, out t, out n);
            t = 0f; n = -dir;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity; int axis = -1;
            for (int k = 0; k < 2; k++)
            {
                float oc = k == 0 ? o.x : o.y, d = k == 0 ? dir.x : dir.y, c = k == 0 ? s.c.x : s.c.y, h = (k == 0 ? s.h.x : s.h.y) + inflate;
                float lo = c - h, hi = c + h;
                if (Math.Abs(d) < 1e-9f)
                {
                    if (sweep ? (oc <= lo + Slop || oc >= hi - Slop) : (oc < lo || oc > hi)) return false;
                    continue;
                }
                float t1 = (lo - oc) / d, t2 = (hi - oc) / d;
                if (t1 > t2) { var x = t1; t1 = t2; t2 = x; }
                if (t1 > tmin) { tmin = t1; axis = k; }
                if (t2 < tmax) tmax = t2;
            }
            if (tmax < tmin || tmax < 0f) return false;
            if (inflate > 0f)
            {
                var p = o + dir * Math.Max(tmin, 0f);
                float rx = p.x - s.c.x, ry = p.y - s.c.y;
                if (Math.Abs(rx) > s.h.x && Math.Abs(ry) > s.h.y)
                    return RayCircle(o, dir, max, new Vector2(s.c.x + Sgn(rx) * s.h.x, s.c.y + Sgn(ry) * s.h.y), inflate, sweep, out t, out n);
            }
            if (tmin < 0f)
            {
                if (sweep && tmin < -Slop) return false;
                t = 0f;
                if (sweep && axis >= 0) n = axis == 0 ? new Vector2(-Sgn(dir.x), 0f) : new Vector2(0f, -Sgn(dir.y));
            }
            else
            {
                if (tmin > max) return false;
                t = tmin;
                n = axis == 0 ? new Vector2(-Sgn(dir.x), 0f) : new Vector2(0f, -Sgn(dir.y));
            }
            return true;
        }

        static bool RayCircle(Vector2 o, Vector2 dir, float max, Vector2 center, float r, bool sweep, out float t, out Vector2 n)
        {
            t = 0f; n = -dir;
            var m = o - center; float b = Vector2.Dot(m, dir), c = m.sqrMagnitude - r * r;
            if (c <= 0f)
            {
                if (!sweep) return true;
                if (b >= 0f || m.magnitude < r - Slop) return false;
                n = m.normalized; return true;
            }
            if (b > 0f || dir == Vector2.zero) return false;
            float perp2 = m.sqrMagnitude - b * b, lim = sweep ? r - Slop : r;
            if (lim <= 0f || perp2 >= lim * lim) return false;
            t = -b - (float)Math.Sqrt(Math.Max(0f, b * b - c));
            if (t > max) return false;
            if (t < 0f) t = 0f;
            n = (o + dir * t - center).normalized;
            return true;
        }
    }
}
