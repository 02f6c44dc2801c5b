// Part of the stand-in for the Unity engine: colliders, rigidbodies, casts and a plain physics step in the board's XY plane.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool isTrigger { get; set; }
        public bool enabled { get; set; } = true;
    }

    /// <summary>A disc of radius (world units, scale ignored) and thickness height along z.</summary>
    public class CapsuleCollider : Collider
    {
        /// <summary>
        /// Unity lays a capsule along its direction axis, which defaults to Y; this stub has no
        /// direction and always puts the height along z.
        /// </summary>
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public Vector3 center { get; set; }
    }

    /// <summary>A disc of radius (world units, scale ignored) and thickness 2 * radius.</summary>
    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public Vector3 center { get; set; }
    }

    /// <summary>An axis-aligned box of size * |lossy scale| (rotation ignored).</summary>
    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; }
    }

    public class Rigidbody : Component
    {
        float _mass = 1f;
        internal Vector3 _force;
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get => _mass; set => _mass = Mathf.Max(value, 1e-7f); }
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool isKinematic { get; set; }
        public void AddRelativeForce(Vector3 force) => _force += transform.rotation * force;
    }

    public class Collision
    {
        /// <summary>
        /// Collision carries only the other collider, whereas Unity's also gives contact points,
        /// impulse and relative velocity.
        /// </summary>
        public Collider collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
    }

    public struct RaycastHit
    {
        /// <summary>
        /// RaycastHit holds only the collider and a point, whereas Unity's also reports the surface
        /// normal and the distance.
        /// </summary>
        public Collider collider { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
        public Vector3 point { get; set; }
    }

    public static class Physics
    {
        /// <summary>
        /// Sleep here is a plain per-step speed cut-off, unlike Unity, whose sleep threshold is
        /// applied to mass-normalised kinetic energy.
        /// </summary>
        const float SleepSpeed = 0.05f;      // below this speed a body comes to rest
        /// <summary>
        /// Restitution is fixed by shape pair and no friction is applied, unlike Unity, which
        /// combines the colliders' physic materials, whose default bounciness is 0.
        /// </summary>
        const float DiscRestitution = 0.9f;
        const float BoxRestitution = 0.8f;
        const float MaxMovePerSubstep = 0.04f; // keeps a 10 units/s striker from tunnelling a 0.2 edge or a 0.12 piece
        const int MaxSubsteps = 64;
        const float ContactSlop = 0.01f;     // a contact lasts while the gap stays under this

        // A disc (c, radius r, half thickness half.z) or an axis-aligned box (c, half extents).
        struct Shape { public bool box; public Vector3 c, half; public float r; }

        class Entry
        {
            public Collider col; public Rigidbody rb; public bool dyn; public float im; public Shape s;
        }

        static Dictionary<long, (Collider a, Collider b)> s_contacts = new Dictionary<long, (Collider, Collider)>();
        static Dictionary<long, (Collider a, Collider b)> s_triggers = new Dictionary<long, (Collider, Collider)>();

        static bool Alive(Collider c) => c && c.enabled && c.gameObject && c.gameObject.activeInHierarchy;

        static long Key(Collider a, Collider b) => ((long)a.GetInstanceID() << 32) ^ (uint)b.GetInstanceID();

        static bool IsDisc(Collider c) => c is CapsuleCollider || c is SphereCollider;

        static Vector3 LossyScale(Transform t)
        {
            Vector3 s = Vector3.one;
            for (; t != null; t = t.parent) { Vector3 l = t.localScale; s = new Vector3(s.x * l.x, s.y * l.y, s.z * l.z); }
            return s;
        }

        static Shape ShapeOf(Collider c)
        {
            Vector3 p = c.transform.position;
            switch (c)
            {
                case CapsuleCollider k: return new Shape { c = p + k.center, r = k.radius, half = new Vector3(k.radius, k.radius, k.height / 2f) };
                case SphereCollider s: return new Shape { c = p + s.center, r = s.radius, half = new Vector3(s.radius, s.radius, s.radius) };
                case BoxCollider b:
                    Vector3 ls = LossyScale(b.transform), sz = b.size;
                    return new Shape { box = true, c = p + b.center, half = new Vector3(Mathf.Abs(sz.x * ls.x), Mathf.Abs(sz.y * ls.y), Mathf.Abs(sz.z * ls.z)) * 0.5f };
            }
            return new Shape { c = p };
        }

        /// <summary>Signed gap in xy between two shapes (negative: overlap depth), with the normal from a to b;
        /// +infinity when their z ranges do not overlap.</summary>
        static float Gap(in Shape a, in Shape b, out Vector3 n)
        {
            n = new Vector3(1, 0, 0);
            float dz = Mathf.Abs(b.c.z - a.c.z);
            if (!(dz < a.half.z + b.half.z - 1e-4f || dz < 1e-4f)) return float.PositiveInfinity;
            float dx = b.c.x - a.c.x, dy = b.c.y - a.c.y;
            if (!a.box && !b.box)
            {
                float d = Mathf.Sqrt(dx * dx + dy * dy);
                if (d > 1e-6f) n = new Vector3(dx / d, dy / d, 0);
                return d - a.r - b.r;
            }
            if (a.box && b.box)
            {
                float ox = a.half.x + b.half.x - Mathf.Abs(dx), oy = a.half.y + b.half.y - Mathf.Abs(dy);
                if (ox < oy) { n = new Vector3(Mathf.Sign(dx), 0, 0); return -ox; }
                n = new Vector3(0, Mathf.Sign(dy), 0); return -oy;
            }
            // Disc against box: m points from the box to the disc.
            Shape box = a.box ? a : b, disc = a.box ? b : a;
            float px = disc.c.x - box.c.x, py = disc.c.y - box.c.y;
            float qx = Mathf.Clamp(px, -box.half.x, box.half.x), qy = Mathf.Clamp(py, -box.half.y, box.half.y);
            float ex = px - qx, ey = py - qy, gap;
            Vector3 m;
            if (ex != 0 || ey != 0)
            {
                float d = Mathf.Sqrt(ex * ex + ey * ey);
                m = new Vector3(ex / d, ey / d, 0); gap = d - disc.r;
            }
            else
            {
                float fx = box.half.x - Mathf.Abs(px), fy = box.half.y - Mathf.Abs(py);
                if (fx < fy) { m = new Vector3(Mathf.Sign(px), 0, 0); gap = -fx - disc.r; }
                else { m = new Vector3(0, Mathf.Sign(py), 0); gap = -fy - disc.r; }
            }
            n = a.box ? m : m * -1f;
            return gap;
        }

        /// <summary>One fixed step; the core calls it after FixedUpdate.</summary>
        internal static void Step(float dt)
        {
            var list = new List<Entry>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!Alive(c)) continue;
                Rigidbody rb = c.GetComponent<Rigidbody>();
                // A BoxCollider never counts as dynamic, even with a non-kinematic Rigidbody, so
                // it is never pushed or bounced, unlike in Unity.
                bool dyn = rb && !rb.isKinematic && !(c is BoxCollider);
                list.Add(new Entry { col = c, rb = rb, dyn = dyn, im = dyn ? 1f / rb.mass : 0f });
            }

            // Forces, drag and sleep.
            float maxSpeed = 0f;
            var bodies = new List<Rigidbody>();
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
            {
                if (rb.isKinematic) { rb._force = Vector3.zero; continue; }
                // No gravity is added: velocity changes only by accumulated forces, unlike Unity,
                // where a Rigidbody with useGravity, on by default, falls under Physics.gravity.
                Vector3 v = rb.velocity + rb._force * (dt / rb.mass);
                rb._force = Vector3.zero;
                Collider own = rb.GetComponent<Collider>();
                if (own != null && IsDisc(own)) v.z = 0f;
                v *= Mathf.Max(0f, 1f - rb.drag * dt);
                if (v.magnitude < SleepSpeed) v = Vector3.zero;
                // Angular velocity only decays and is never turned into rotation, unlike Unity,
                // which spins the body.
                Vector3 w = rb.angularVelocity * Mathf.Max(0f, 1f - rb.angularDrag * dt);
                rb.angularVelocity = w.magnitude < SleepSpeed ? Vector3.zero : w;
                rb.velocity = v;
                bodies.Add(rb);
                maxSpeed = Mathf.Max(maxSpeed, v.magnitude);
            }

            int n = Mathf.Clamp(Mathf.CeilToInt(maxSpeed * dt / MaxMovePerSubstep), 1, MaxSubsteps);
            float h = dt / n;
            var contacts = new Dictionary<long, (Collider, Collider)>();
            var triggers = new Dictionary<long, (Collider, Collider)>();
            var enters = new List<(Collider self, Collider other)>();

            for (int step = 0; step < n; step++)
            {
                foreach (Rigidbody rb in bodies)
                    if (rb && rb.velocity != Vector3.zero) rb.transform.position += rb.velocity * h;
                foreach (Entry e in list) e.s = ShapeOf(e.col);

                for (int i = 0; i < list.Count; i++)
                    for (int j = i + 1; j < list.Count; j++)
                    {
                        Entry a = list[i], b = list[j];
                        if (!a.rb && !b.rb) continue;
                        float gap = Gap(a.s, b.s, out Vector3 nrm);
                        long key = a.col.GetInstanceID() < b.col.GetInstanceID() ? Key(a.col, b.col) : Key(b.col, a.col);
                        if (a.col.isTrigger || b.col.isTrigger)
                        {
                            if (gap < 0f) triggers[key] = (a.col, b.col);
                            continue;
                        }
                        if (!a.dyn && !b.dyn) continue;
                        if (a.s.box && b.s.box) continue;
                        if (gap >= 0f)
                        {
                            if (gap < ContactSlop && s_contacts.ContainsKey(key)) contacts[key] = (a.col, b.col);
                            continue;
                        }
                        Vector3 va = a.rb ? a.rb.velocity : Vector3.zero, vb = b.rb ? b.rb.velocity : Vector3.zero;
                        if (!contacts.ContainsKey(key) && !s_contacts.ContainsKey(key))
                        {
                            enters.Add((a.col, b.col));
                            enters.Add((b.col, a.col));
                        }
                        contacts[key] = (a.col, b.col);

                        float sum = a.im + b.im;
                        if (a.dyn) { a.rb.transform.position -= nrm * (-gap * a.im / sum); a.s = ShapeOf(a.col); }
                        if (b.dyn) { b.rb.transform.position += nrm * (-gap * b.im / sum); b.s = ShapeOf(b.col); }
                        float vn = Vector3.Dot(vb - va, nrm);
                        if (vn < 0f)
                        {
                            float e = a.s.box || b.s.box ? BoxRestitution : DiscRestitution;
                            float jmp = -(1f + e) * vn / sum;
                            if (a.dyn) a.rb.velocity = va - nrm * (jmp * a.im);
                            if (b.dyn) b.rb.velocity = vb + nrm * (jmp * b.im);
                        }
                    }
            }

            s_contacts = contacts;
            var before = s_triggers;
            s_triggers = triggers;

            foreach (var (self, other) in enters)
                if (Alive(self) && other) self.gameObject.SendPhysicsMessage("OnCollisionEnter", new Collision { collider = other });
            foreach (var kv in triggers)
            {
                string msg = before.ContainsKey(kv.Key) ? "OnTriggerStay" : "OnTriggerEnter";
                Send(kv.Value.Item1, kv.Value.Item2, msg);
            }
            foreach (var kv in before)
                if (!triggers.ContainsKey(kv.Key) && Alive(kv.Value.a) && Alive(kv.Value.b))
                    Send(kv.Value.a, kv.Value.b, "OnTriggerExit");
        }

        static void Send(Collider a, Collider b, string msg)
        {
            if (Alive(a) && Alive(b)) a.gameObject.SendPhysicsMessage(msg, b);
            if (Alive(a) && Alive(b)) b.gameObject.SendPhysicsMessage(msg, a);
        }

        // ---- Casts: a ray against each collider grown by the cast shape (Minkowski sum). ----

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit, float maxDistance = float.PositiveInfinity)
            => Cast(origin, new Vector3(0, 0, radius), radius, direction, maxDistance, out hit);

        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hit)
            => Cast(center, new Vector3(Mathf.Abs(halfExtents.x), Mathf.Abs(halfExtents.y), Mathf.Abs(halfExtents.z)), 0f, direction, float.PositiveInfinity, out hit);

        // The cast shape is a box of half extents (half.x, half.y) rounded by radius in xy, half.z in z.
        static bool Cast(Vector3 o, Vector3 half, float radius, Vector3 direction, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            Vector3 d = direction.normalized;
            if (d == Vector3.zero) return false;
            float best = float.PositiveInfinity;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!Alive(c)) continue;
                Shape s = ShapeOf(c);
                float ax = half.x + (s.box ? s.half.x : 0f), ay = half.y + (s.box ? s.half.y : 0f);
                float rr = radius + (s.box ? 0f : s.r), hz = half.z + s.half.z;
                if (!RayPrism(o - s.c, d, ax, ay, rr, hz, out float tIn, out float tOut)) continue;
                if (tOut < 0f || tIn < 0f || tIn > maxDistance || tIn >= best) continue; // tIn < 0: overlapping at the start
                best = tIn;
                Vector3 at = o + d * tIn, p = Closest(s, at);
                hit = new RaycastHit { collider = c, point = p };
            }
            return hit.collider != null;
        }

        static Vector3 Closest(in Shape s, Vector3 p)
        {
            float z = Mathf.Clamp(p.z, s.c.z - s.half.z, s.c.z + s.half.z);
            if (s.box) return new Vector3(Mathf.Clamp(p.x, s.c.x - s.half.x, s.c.x + s.half.x), Mathf.Clamp(p.y, s.c.y - s.half.y, s.c.y + s.half.y), z);
            float dx = p.x - s.c.x, dy = p.y - s.c.y, m = Mathf.Sqrt(dx * dx + dy * dy);
            if (m > s.r) { dx *= s.r / m; dy *= s.r / m; }
            return new Vector3(s.c.x + dx, s.c.y + dy, z);
        }

        /// <summary>Ray o + d·t (o relative to the shape's centre) against the prism of half height hz whose xy
        /// section is the rectangle (±ax, ±ay) rounded by rr.</summary>
        static bool RayPrism(Vector3 o, Vector3 d, float ax, float ay, float rr, float hz, out float tIn, out float tOut)
        {
            tIn = float.NegativeInfinity; tOut = float.PositiveInfinity;
            if (!Slab(o.z, d.z, hz, ref tIn, ref tOut)) return false;
            float lo = float.PositiveInfinity, hi = float.NegativeInfinity;
            Rect(o, d, ax + rr, ay, ref lo, ref hi);
            Rect(o, d, ax, ay + rr, ref lo, ref hi);
            if (rr > 0f)
                for (int k = 0; k < 4; k++) Circle(o.x - (k < 2 ? ax : -ax), o.y - (k % 2 == 0 ? ay : -ay), d, rr, ref lo, ref hi);
            if (lo > hi) return false;
            tIn = Mathf.Max(tIn, lo); tOut = Mathf.Min(tOut, hi);
            return tIn <= tOut;
        }

        static bool Slab(float p, float v, float h, ref float lo, ref float hi)
        {
            if (Mathf.Abs(v) < 1e-9f) return Mathf.Abs(p) <= h;
            float t1 = (-h - p) / v, t2 = (h - p) / v;
            if (t1 > t2) (t1, t2) = (t2, t1);
            lo = Mathf.Max(lo, t1); hi = Mathf.Min(hi, t2);
            return lo <= hi;
        }

        // Widens [lo, hi] to include the ray's interval inside a part of the section (the parts' union is convex).
        static void Rect(Vector3 o, Vector3 d, float hx, float hy, ref float lo, ref float hi)
        {
            float a = float.NegativeInfinity, b = float.PositiveInfinity;
            if (Slab(o.x, d.x, hx, ref a, ref b) && Slab(o.y, d.y, hy, ref a, ref b)) { lo = Mathf.Min(lo, a); hi = Mathf.Max(hi, b); }
        }

        static void Circle(float qx, float qy, Vector3 d, float r, ref float lo, ref float hi)
        {
            float a = d.x * d.x + d.y * d.y, cc = qx * qx + qy * qy - r * r;
            if (a < 1e-12f)
            {
                if (cc <= 0f) { lo = float.NegativeInfinity; hi = float.PositiveInfinity; }
                return;
            }
            float b = qx * d.x + qy * d.y, disc = b * b - a * cc;
            if (disc < 0f) return;
            float s = Mathf.Sqrt(disc);
            lo = Mathf.Min(lo, (-b - s) / a); hi = Mathf.Max(hi, (-b + s) / a);
        }
    }
}
