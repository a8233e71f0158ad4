// Stand-in for the Unity engine (UnityEngine): 2D physics. No solver: colliders are rectangles (the
// sprite's, or a BoxCollider2D's size) for point queries and trigger enter/stay/exit from their world
// bounds; Rigidbody2D integrates velocity and gravity. Colliders never push each other.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public struct LayerMask
    {
        // Unity's built-in layers and the project's own ("ScreenShot" at 8).
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "ScreenShot" };

        public int value { get; set; }

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };

        /// <summary>-1 for a name that is no layer.</summary>
        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        /// <summary>Degrees per second about z.</summary>
        public float angularVelocity { get; set; }
        public float gravityScale { get; set; } = 1f;
        public RigidbodyType2D bodyType { get; set; } = RigidbodyType2D.Dynamic;

        public bool isKinematic
        {
            get => bodyType == RigidbodyType2D.Kinematic;
            set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic;
        }
    }

    public abstract class Collider2D : Behaviour
    {
        bool fitted;
        Vector2 localOffset, localSize = Vector2.one;

        public bool isTrigger { get; set; }

        public Vector2 offset
        {
            get { Fit(); return localOffset; }
            set { Fit(); localOffset = value; }
        }

        /// <summary>Local box size; like Unity when the collider is added, it first fits the sprite shown.</summary>
        private protected Vector2 Size
        {
            get { Fit(); return localSize; }
            set { Fit(); localSize = value; }
        }

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        /// <summary>World AABB of the shape moved, rotated and scaled by the transform.</summary>
        public Bounds bounds => Geometry.WorldAabb(transform, offset - Size / 2f, offset + Size / 2f);

        public bool OverlapPoint(Vector2 point) => Geometry.Contains(transform, offset - Size / 2f, offset + Size / 2f, point);

        internal bool Live => this != null && enabled && gameObject.activeInHierarchy;

        void Fit()
        {
            if (fitted) return;
            fitted = true;
            var sr = GetComponent<SpriteRenderer>();
            if (sr == null || sr.sprite == null) return;
            var b = sr.sprite.bounds;
            localOffset = b.center;
            localSize = b.size;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size
        {
            get => Size;
            set => Size = value;
        }
    }

    /// <summary>Its outline is the rectangle of the sprite shown when first used.</summary>
    public class PolygonCollider2D : Collider2D { }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        internal float distance;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        static readonly Vector2 defaultGravity = new Vector2(0f, -9.81f);
        public static Vector2 gravity { get; set; } = defaultGravity;

        // Trigger pairs touching after the last step, with the objects each side tells (its own and its body's).
        static Dictionary<(Collider2D, Collider2D), (GameObject[], GameObject[])> touching =
            new Dictionary<(Collider2D, Collider2D), (GameObject[], GameObject[])>();

        static Physics2D() => EngineHost.OnWorldReset += () => { touching.Clear(); gravity = defaultGravity; };

        /// <summary>A zero direction (or distance) asks what contains the origin; otherwise the first
        /// collider bounds along the ray. Nearest first, then lowest z, then the sprite drawn on top.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers) => RaycastAll(origin, direction, distance, layerMask).FirstOrDefault();

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit2D>();
            bool point = direction == Vector2.zero || distance <= 0f;
            var dir = point ? Vector2.zero : direction.normalized;
            foreach (var c in Colliders(layerMask))
            {
                if (point)
                {
                    if (c.OverlapPoint(origin)) hits.Add(new RaycastHit2D { collider = c });
                }
                else if (RayEntry(c.bounds, origin, dir, out float t) && t <= distance)
                    hits.Add(new RaycastHit2D { collider = c, distance = t });
            }
            return Order(hits, h => h.collider).OrderBy(h => h.distance).ToArray();
        }

        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers) =>
            Order(Colliders(layerMask).Where(c => c.OverlapPoint(point)), c => c).ToArray();

        static IEnumerable<Collider2D> Colliders(int layerMask) =>
            Object.FindObjectsOfType<Collider2D>().Where(c => c.Live && (layerMask & (1 << c.gameObject.layer)) != 0);

        static IOrderedEnumerable<T> Order<T>(IEnumerable<T> items, Func<T, Collider2D> collider) =>
            items.OrderBy(i => collider(i).transform.position.z).ThenByDescending(i =>
            {
                var sr = collider(i).GetComponent<SpriteRenderer>();
                return sr == null ? int.MinValue : SpriteRenderer.LayerIndex(sr.sortingLayerName) * 100000 + sr.sortingOrder;
            });

        /// <summary>Slab test: distance along dir at which the ray enters b (0 when it starts inside).</summary>
        static bool RayEntry(Bounds b, Vector2 o, Vector2 d, out float t)
        {
            float tMin = 0f, tMax = float.PositiveInfinity;
            for (int i = 0; i < 2; i++)
            {
                float oi = i == 0 ? o.x : o.y, di = i == 0 ? d.x : d.y;
                float lo = i == 0 ? b.min.x : b.min.y, hi = i == 0 ? b.max.x : b.max.y;
                if (Mathf.Abs(di) < 1e-9f) { if (oi < lo || oi > hi) { t = 0f; return false; } continue; }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                tMin = Mathf.Max(tMin, Mathf.Min(t1, t2));
                tMax = Mathf.Min(tMax, Mathf.Max(t1, t2));
            }
            t = tMin;
            return tMin <= tMax;
        }

        /// <summary>Called by the engine each frame: moves bodies, then sends OnTriggerEnter2D / Stay2D /
        /// Exit2D for pairs where one collider is a trigger and one has a Rigidbody2D.</summary>
        internal static void Step()
        {
            float dt = Time.deltaTime;
            foreach (var body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                if (body.bodyType == RigidbodyType2D.Static || !body.gameObject.activeInHierarchy) continue;
                if (body.bodyType == RigidbodyType2D.Dynamic) body.velocity += gravity * body.gravityScale * dt;
                body.transform.position += (Vector3)(body.velocity * dt);
                if (body.angularVelocity != 0f) body.transform.Rotate(0f, 0f, body.angularVelocity * dt, Space.World);
            }

            var cols = Object.FindObjectsOfType<Collider2D>().Where(c => c.Live)
                .Select(c => (c, bounds: c.bounds, body: c.attachedRigidbody)).ToArray();
            var now = new Dictionary<(Collider2D, Collider2D), (GameObject[], GameObject[])>();
            for (int i = 0; i < cols.Length; i++)
                for (int j = i + 1; j < cols.Length; j++)
                {
                    var (a, b) = cols[i].c.GetInstanceID() < cols[j].c.GetInstanceID() ? (cols[i], cols[j]) : (cols[j], cols[i]);
                    if (!(a.c.isTrigger || b.c.isTrigger) || (a.body == null && b.body == null) || a.body == b.body) continue;
                    if (Overlap2D(a.bounds, b.bounds)) now[(a.c, b.c)] = (Told(a.c, a.body), Told(b.c, b.body));
                }

            var ended = touching.Where(p => !now.ContainsKey(p.Key)).ToList();
            foreach (var p in now) Notify(p.Key, p.Value, touching.ContainsKey(p.Key) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            // A collider destroyed or disabled since the last step ends its pairs too.
            foreach (var p in ended) Notify(p.Key, p.Value, "OnTriggerExit2D");
            touching = now;
        }

        static GameObject[] Told(Collider2D c, Rigidbody2D body) =>
            body == null || body.gameObject == c.gameObject ? new[] { c.gameObject } : new[] { c.gameObject, body.gameObject };

        static bool Overlap2D(Bounds a, Bounds b) =>
            a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y;

        static void Notify((Collider2D a, Collider2D b) pair, (GameObject[] a, GameObject[] b) told, string message)
        {
            foreach (var go in told.a) if (go != null) Messages.Send(go, message, pair.b);
            foreach (var go in told.b) if (go != null) Messages.Send(go, message, pair.a);
        }
    }
}
