// Stand-in for Unity's 2D physics, plain: bodies fall with gravity and move by their
// velocity each fixed step; circle, box and polygon colliders (polygon and box by their
// bounds) overlap; trigger and collision messages are sent for overlapping pairs. A dynamic
// body that overlaps a solid collider of a static or kinematic body (or of an object with no
// body) is pushed out the shortest way and loses the part of its velocity that points into
// it; dynamic bodies pass through each other. Every layer meets every layer, as ProjectSettings
// holds no collision rule. Layer names come from ProjectSettings/TagManager.asset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
    [Flags] public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }
    public enum CollisionDetectionMode2D { Discrete = 0, Continuous = 1 }

    public struct LayerMask
    {
        static string[] names;
        static string[] Names => names ?? (names = Load());
        static string[] Load()
        {
            var result = new string[32];
            var file = Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.asset");
            bool inLayers = false;
            int i = 0;
            foreach (var line in File.Exists(file) ? File.ReadAllLines(file) : new string[0])
            {
                var t = line.Trim();
                if (t.EndsWith(":")) { inLayers = t == "layers:"; continue; }
                if (inLayers && t.StartsWith("-") && i < 32) result[i++] = t.Substring(1).Trim();
            }
            return result;
        }
        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(Names, layerName);
        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? Names[layer] ?? "" : "";
    }

    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        public RigidbodyConstraints2D constraints;
        public Vector2 velocity;
        public float mass = 1f;
        public float gravityScale = 1f;
        public bool simulated = true;
        /// <summary>
        /// Stored but never read, so Continuous behaves like Discrete in this stub.
        /// </summary>
        public CollisionDetectionMode2D collisionDetectionMode;
        internal Vector2 force;

        public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }

        public void AddForce(Vector2 f)
        {
            if (bodyType == RigidbodyType2D.Dynamic) force += f;
        }

        /// <summary>
        /// Rotation is not simulated, so FreezeRotation has no effect here. In Unity, a dynamic
        /// body can turn from contacts and torque.
        /// </summary>
        internal void Step(float dt)
        {
            if (bodyType == RigidbodyType2D.Static) { velocity = Vector2.zero; return; }
            if (bodyType == RigidbodyType2D.Dynamic)
                velocity += (Physics2D.gravity * gravityScale + force / mass) * dt;
            force = Vector2.zero;
            if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) velocity.x = 0;
            if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0) velocity.y = 0;
            transform.position += (Vector3)(velocity * dt);
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public bool usedByEffector;
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        internal abstract bool Overlaps(Collider2D other);
        internal abstract bool Contains(Vector2 point);
        internal abstract (Vector2 min, Vector2 max) Bounds();
        internal Vector2 Center => transform.TransformPoint(offset);
        internal Vector2 Scale => new Vector2(Math.Abs(transform.lossyScale.x), Math.Abs(transform.lossyScale.y));

        // Box and polygon by their bounds; a circle against bounds by the nearest point.
        internal bool BoundsOverlap(Collider2D other)
        {
            var (a0, a1) = Bounds();
            if (other is CircleCollider2D c) return c.Overlaps(this);
            var (b0, b1) = other.Bounds();
            return a0.x <= b1.x && b0.x <= a1.x && a0.y <= b1.y && b0.y <= a1.y;
        }
        internal bool InBounds(Vector2 p) { var (a0, a1) = Bounds(); return p.x >= a0.x && p.x <= a1.x && p.y >= a0.y && p.y <= a1.y; }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal float WorldRadius => radius * Math.Max(Scale.x, Scale.y);
        internal override (Vector2, Vector2) Bounds() => (Center - Vector2.one * WorldRadius, Center + Vector2.one * WorldRadius);
        internal override bool Contains(Vector2 p) => (p - Center).magnitude <= WorldRadius;
        internal override bool Overlaps(Collider2D other)
        {
            if (other is CircleCollider2D c) return (Center - c.Center).magnitude <= WorldRadius + c.WorldRadius;
            var (b0, b1) = other.Bounds();
            var nearest = new Vector2(Mathf.Clamp(Center.x, b0.x, b1.x), Mathf.Clamp(Center.y, b0.y, b1.y));
            return (nearest - Center).magnitude <= WorldRadius;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override (Vector2, Vector2) Bounds() { var h = Vector2.Scale(size, Scale) / 2; return (Center - h, Center + h); }
        internal override bool Contains(Vector2 p) => InBounds(p);
        internal override bool Overlaps(Collider2D other) => BoundsOverlap(other);
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0, 0.5f) };
        internal override (Vector2, Vector2) Bounds()
        {
            if (points.Length == 0) return (Center, Center);
            var world = points.Select(p => (Vector2)transform.TransformPoint(p + offset)).ToList();
            return (new Vector2(world.Min(p => p.x), world.Min(p => p.y)), new Vector2(world.Max(p => p.x), world.Max(p => p.y)));
        }
        internal override bool Contains(Vector2 p) => InBounds(p);
        internal override bool Overlaps(Collider2D other) => BoundsOverlap(other);
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Rigidbody2D rigidbody => collider.attachedRigidbody;
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public Vector2 relativeVelocity { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider?.transform;
        public Rigidbody2D rigidbody => collider?.attachedRigidbody;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        static readonly HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        internal static void Reset() => contacts.Clear();

        static List<Collider2D> Colliders() => Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled).ToList();

        internal static void Step(float dt)
        {
            foreach (var body in Object.FindObjectsOfType<Rigidbody2D>().Where(b => b.simulated)) body.Step(dt);
            var colliders = Colliders();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if (ra == null && rb == null || ra != null && ra == rb) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && ra?.bodyType != RigidbodyType2D.Dynamic && rb?.bodyType != RigidbodyType2D.Dynamic) continue;
                    if (!a.Overlaps(b)) continue;
                    now.Add((a, b));
                    if (trigger) continue;
                    bool da = ra?.bodyType == RigidbodyType2D.Dynamic, db = rb?.bodyType == RigidbodyType2D.Dynamic;
                    if (da && !db) PushOut(ra, a, b);
                    else if (db && !da) PushOut(rb, b, a);
                }
            foreach (var pair in now) Send(pair, contacts.Contains(pair) ? "Stay" : "Enter");
            foreach (var pair in contacts.Where(p => !now.Contains(p)).ToList()) Send(pair, "Exit");
            contacts.Clear();
            contacts.UnionWith(now);
        }

        // Moves the body so that its collider only touches the solid one, and stops it going in.
        static void PushOut(Rigidbody2D body, Collider2D self, Collider2D solid)
        {
            var push = Penetration(self, solid);
            if (push == Vector2.zero) return;
            body.transform.position += (Vector3)push;
            var normal = push.normalized;
            float into = body.velocity.x * normal.x + body.velocity.y * normal.y;
            if (into < 0) body.velocity -= normal * into;
        }

        // The shortest move that takes self out of other: circles by their centres, a circle and
        // a box or polygon by the bounds' nearest point, two boxes or polygons by their bounds.
        static Vector2 Penetration(Collider2D self, Collider2D other)
        {
            if (self is CircleCollider2D a && other is CircleCollider2D b)
            {
                var d = a.Center - b.Center;
                float gap = a.WorldRadius + b.WorldRadius - d.magnitude;
                return gap <= 0 ? Vector2.zero : (d.magnitude > 1e-6f ? d.normalized : Vector2.up) * gap;
            }
            if (other is CircleCollider2D) return -Penetration(other, self);
            var (b0, b1) = other.Bounds();
            if (self is CircleCollider2D c)
            {
                var p = c.Center;
                float r = c.WorldRadius;
                var nearest = new Vector2(Mathf.Clamp(p.x, b0.x, b1.x), Mathf.Clamp(p.y, b0.y, b1.y));
                var d = p - nearest;
                if (d.magnitude > 1e-6f) return d.magnitude >= r ? Vector2.zero : d.normalized * (r - d.magnitude);
                return Shortest(p.x - r - b1.x, p.x + r - b0.x, p.y - r - b1.y, p.y + r - b0.y);
            }
            var (a0, a1) = self.Bounds();
            return Shortest(a0.x - b1.x, a1.x - b0.x, a0.y - b1.y, a1.y - b0.y);
        }

        // Self's edges less the other's far edges, (x0 - other.x1, x1 - other.x0, y0 - other.y1,
        // y1 - other.y0): where they overlap, the shortest of the four moves that clears them.
        static Vector2 Shortest(float x0, float x1, float y0, float y1)
        {
            if (x0 >= 0 || x1 <= 0 || y0 >= 0 || y1 <= 0) return Vector2.zero;
            var ways = new[] { new Vector2(-x0, 0), new Vector2(-x1, 0), new Vector2(0, -y0), new Vector2(0, -y1) };
            return ways.OrderBy(w => w.magnitude).First();
        }

        static void Send((Collider2D a, Collider2D b) pair, string phase)
        {
            bool trigger = pair.a.isTrigger || pair.b.isTrigger;
            foreach (var (self, other) in new[] { (pair.a, pair.b), (pair.b, pair.a) })
            {
                if (!self || self.gameObject.destroyed || !self.gameObject.activeInHierarchy) continue;
                var target = self.attachedRigidbody?.gameObject ?? self.gameObject;
                if (trigger)
                    Engine.Message(self.gameObject, "OnTrigger" + phase + "2D", other);
                else
                {
                    var rel = (other.attachedRigidbody?.velocity ?? Vector2.zero) - (self.attachedRigidbody?.velocity ?? Vector2.zero);
                    Engine.Message(target, "OnCollision" + phase + "2D", new Collision2D { collider = other, otherCollider = self, relativeVelocity = rel });
                }
            }
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius) => OverlapCircleAll(point, radius).FirstOrDefault();
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
        {
            return Colliders().Where(c => c is CircleCollider2D cc
                    ? (cc.Center - point).magnitude <= cc.WorldRadius + radius
                    : Near(c.Bounds(), point) <= radius).ToArray();
        }
        static float Near((Vector2 min, Vector2 max) b, Vector2 p) =>
            (new Vector2(Mathf.Clamp(p.x, b.min.x, b.max.x), Mathf.Clamp(p.y, b.min.y, b.max.y)) - p).magnitude;

        // The nearest collider the 3D ray meets where it crosses that collider's plane.
        public static RaycastHit2D GetRayIntersection(Ray ray, float distance = Mathf.Infinity)
        {
            var best = new RaycastHit2D();
            float bestT = float.MaxValue;
            foreach (var c in Colliders())
            {
                float z = c.transform.position.z;
                float t = Math.Abs(ray.direction.z) < 1e-6f ? 0 : (z - ray.origin.z) / ray.direction.z;
                if (t < 0 || t > distance || t >= bestT) continue;
                var p = ray.origin + ray.direction * t;
                if (!c.Contains(p)) continue;
                bestT = t;
                best = new RaycastHit2D { collider = c, point = p, distance = t };
            }
            return best;
        }
    }
}
