// Stand-in for the Unity engine (UnityEngine): physics queries over the scene's colliders (boxes, spheres, capsules), rigidbodies and triggers; not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }
    public enum RigidbodyInterpolation { None = 0, Interpolate = 1, Extrapolate = 2 }
    public enum CollisionDetectionMode { Discrete = 0, Continuous = 1, ContinuousDynamic = 2 }
    [Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4, CollidedSides = 1, CollidedAbove = 2, CollidedBelow = 4 }
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }
    public enum PhysicMaterialCombine { Average = 0, Minimum = 2, Multiply = 1, Maximum = 3 }

    public class PhysicMaterial : Object
    {
        public PhysicMaterial() { }
        public PhysicMaterial(string name) { this.name = name; }
        public float dynamicFriction { get; set; } = 0.6f;
        public float staticFriction { get; set; } = 0.6f;
        public float bounciness { get; set; }
        public PhysicMaterialCombine frictionCombine { get; set; }
        public PhysicMaterialCombine bounceCombine { get; set; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        /// <summary>
        /// This stub always gives -1, even for a MeshCollider. Unity gives the hit triangle's index
        /// for a mesh collider.
        /// </summary>
        public int triangleIndex { get { return -1; } }
        public Vector3 barycentricCoordinate { get; set; }
        /// <summary>
        /// This stub always gives zero, as do the two coordinates below. Unity reads the UV at the
        /// hit point of a mesh collider.
        /// </summary>
        public Vector2 textureCoord { get { return Vector2.zero; } }
        public Vector2 textureCoord2 { get { return Vector2.zero; } }
        public Vector2 lightmapCoord { get { return Vector2.zero; } }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public Vector3 relativeVelocity { get; internal set; }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        /// <summary>Gravity is not integrated by default (there is no ground); set true to let rigidbodies fall.</summary>
        public static bool simulateGravity { get; set; }
        public static bool raycastsHitTriggers { get; set; } = true;
        public static bool queriesHitTriggers { get { return raycastsHitTriggers; } set { raycastsHitTriggers = value; } }
        public static float bounceThreshold { get; set; } = 2f;
        public static float sleepThreshold { get; set; } = 0.005f;
        public static float defaultContactOffset { get; set; } = 0.01f;
        public static int solverIterationCount { get; set; } = 6;
        public static float minPenetrationForPenalty { get; set; } = 0.01f;

        static readonly HashSet<long> s_Ignored = new HashSet<long>();
        static readonly Dictionary<long, KeyValuePair<Collider, Collider>> s_Triggers = new Dictionary<long, KeyValuePair<Collider, Collider>>();

        internal static void Reset() { s_Triggers.Clear(); s_Ignored.Clear(); }
        static long Key(Object a, Object b) { int x = Math.Min(a.GetInstanceID(), b.GetInstanceID()), y = Math.Max(a.GetInstanceID(), b.GetInstanceID()); return ((long)x << 32) ^ (uint)y; }

        public static void IgnoreCollision(Collider a, Collider b) { IgnoreCollision(a, b, true); }
        public static void IgnoreCollision(Collider a, Collider b, bool ignore) { if (!a || !b) return; if (ignore) s_Ignored.Add(Key(a, b)); else s_Ignored.Remove(Key(a, b)); }
        /// <summary>
        /// In this stub the layer-pair calls have empty bodies and GetIgnoreLayerCollision always
        /// returns false. Unity records the pair and skips contacts and triggers between those
        /// layers.
        /// </summary>
        public static void IgnoreLayerCollision(int layer1, int layer2) { }
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore) { }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return false; }

        internal static List<Collider> Active(int mask, QueryTriggerInteraction q)
        {
            bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && raycastsHitTriggers);
            var r = new List<Collider>();
            List<GameObject> all = World.s_Objects;
            for (int i = 0; i < all.Count; i++)
            {
                GameObject g = all[i];
                if (g.m_Destroyed || (mask & (1 << g.layer)) == 0 || !g.activeInHierarchy) continue;
                List<Component> cs = g.m_Components;
                for (int j = 0; j < cs.Count; j++)
                {
                    Collider col = cs[j] as Collider;
                    if (col == null || col.m_Destroyed || !col.enabled || (col.isTrigger && !triggers)) continue;
                    r.Add(col);
                }
            }
            return r;
        }

        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int mask, QueryTriggerInteraction q)
        {
            var hits = new List<RaycastHit>();
            Vector3 d = direction.normalized;
            if (d.sqrMagnitude < 1e-12f) return hits;
            foreach (Collider c in Active(mask, q))
            {
                float t; Vector3 n;
                if (!c.CastShape(origin, d, radius, out t, out n) || t > maxDistance) continue;
                // A sphere that already overlaps a collider at the start gets t = 0 and n = -d, so
                // the point becomes origin + d * radius. Unity's SphereCastAll reports the zero
                // vector as the point in that case.
                hits.Add(new RaycastHit { point = origin + d * t - n * radius, normal = n, distance = t, collider = c });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        // ---- raycasts ----
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        { return Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction).Count > 0; }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            List<RaycastHit> h = Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = h.Count > 0 ? h[0] : default(RaycastHit);
            return h.Count > 0;
        }
        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        { return Raycast(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        { return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction); }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        { return Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, queryTriggerInteraction).ToArray(); }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        { return Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction).ToArray(); }
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        { return Raycast(start, end - start, (end - start).magnitude, layerMask, queryTriggerInteraction); }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        { return Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask, queryTriggerInteraction); }

        // ---- sphere casts and overlaps ----
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // In this stub SphereCast also reports colliders that the sphere overlaps at its
            // start, at distance 0. Unity's SphereCast does not detect such colliders.
            List<RaycastHit> h = Cast(origin, direction, radius, maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = h.Count > 0 ? h[0] : default(RaycastHit);
            return h.Count > 0;
        }
        public static bool SphereCast(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        { return Cast(ray.origin, ray.direction, radius, maxDistance, layerMask, queryTriggerInteraction).Count > 0; }
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        { return SphereCast(ray.origin, radius, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction); }
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        { return Cast(origin, direction, radius, maxDistance, layerMask, queryTriggerInteraction).ToArray(); }
        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        { return Cast(ray.origin, ray.direction, radius, maxDistance, layerMask, queryTriggerInteraction).ToArray(); }
        /// <summary>
        /// This stub sweeps one sphere from the midpoint, with radius + half the segment length,
        /// instead of a capsule. Unity sweeps the real capsule, so hits here can come earlier or
        /// from the sides.
        /// </summary>
        public static RaycastHit[] CapsuleCastAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        { return Cast((point1 + point2) * 0.5f, direction, radius + (point1 - point2).magnitude * 0.5f, maxDistance, layerMask, queryTriggerInteraction).ToArray(); }
        public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit[] h = CapsuleCastAll(point1, point2, radius, direction, maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = h.Length > 0 ? h[0] : default(RaycastHit);
            return h.Length > 0;
        }
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Active(layerMask, queryTriggerInteraction).Where(c => (c.ClosestPointWorld(position) - position).sqrMagnitude <= radius * radius).ToArray();
        }
        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        { return OverlapSphere(position, radius, layerMask, queryTriggerInteraction).Length > 0; }
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation = default(Quaternion), int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // The orientation argument is ignored in this stub. The test uses axis-aligned bounds
            // on both sides, unlike Unity, which tests the oriented box against each collider's
            // actual shape.
            var b = new Bounds(center, halfExtents * 2f);
            return Active(layerMask, queryTriggerInteraction).Where(c => c.bounds.Intersects(b)).ToArray();
        }
        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Active(layerMask, queryTriggerInteraction).Where(c =>
            {
                // In this stub the capsule is probed only at the segment point nearest each
                // collider's bounds centre. Unity tests the whole capsule against the shape.
                Vector3 p = ClosestOnSegment(point0, point1, c.bounds.center);
                return (c.ClosestPointWorld(p) - p).sqrMagnitude <= radius * radius;
            }).ToArray();
        }

        // ---- geometry helpers ----
        internal static bool SlabTest(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float tmin, out float tmax)
        {
            tmin = float.NegativeInfinity; tmax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-12f)
                {
                    if (o[i] < min[i] || o[i] > max[i]) return false;
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                tmin = Mathf.Max(tmin, t1); tmax = Mathf.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            return tmax >= 0f;
        }
        internal static bool RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, out float t)
        {
            Vector3 oc = o - c;
            float b = Vector3.Dot(oc, d), cc = Vector3.Dot(oc, oc) - r * r;
            t = 0f;
            if (cc <= 0f) return true;
            if (b > 0f) return false;
            float disc = b * b - cc;
            if (disc < 0f) return false;
            t = -b - Mathf.Sqrt(disc);
            return true;
        }
        internal static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float len = ab.sqrMagnitude;
            if (len < 1e-12f) return a;
            return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len);
        }

        // ---- simulation step (fixed update): rigidbody velocities and trigger messages ----
        internal static void Step(float dt)
        {
            var colliders = new List<Collider>();
            // This step only integrates velocities and sends trigger messages. Unlike Unity, this
            // stub resolves no contacts, so bodies pass through solid colliders and no OnCollision
            // messages are ever sent.
            foreach (Component c in World.Components)
            {
                Rigidbody rb = c as Rigidbody;
                if (rb != null && rb.gameObject.activeInHierarchy) rb.Integrate(dt);
                Collider col = c as Collider;
                if (col != null && col.enabled && col.gameObject.activeInHierarchy) colliders.Add(col);
            }
            UpdateTriggers(colliders);
        }

        static void UpdateTriggers(List<Collider> cols)
        {
            var now = new Dictionary<long, KeyValuePair<Collider, Collider>>();
            if (cols.Any(c => c.isTrigger))
                for (int i = 0; i < cols.Count; i++)
                    for (int j = i + 1; j < cols.Count; j++)
                    {
                        Collider a = cols[i], b = cols[j];
                        if (!(a.isTrigger || b.isTrigger) || a.gameObject == b.gameObject) continue;
                        if (a.attachedRigidbody == null && b.attachedRigidbody == null && !(a is CharacterController) && !(b is CharacterController)) continue;
                        long k = Key(a, b);
                        if (s_Ignored.Contains(k) || !Overlaps(a, b)) continue;
                        now[k] = new KeyValuePair<Collider, Collider>(a, b);
                    }
            foreach (var kv in now)
                Notify(kv.Value.Key, kv.Value.Value, s_Triggers.ContainsKey(kv.Key) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var kv in s_Triggers.ToArray())
            {
                if (now.ContainsKey(kv.Key)) continue;
                Collider a = kv.Value.Key, b = kv.Value.Value;
                if (a && b && a.enabled && b.enabled && a.gameObject.activeInHierarchy && b.gameObject.activeInHierarchy) Notify(a, b, "OnTriggerExit");
            }
            s_Triggers.Clear();
            foreach (var kv in now) s_Triggers[kv.Key] = kv.Value;
        }
        static void Notify(Collider a, Collider b, string message)
        {
            Send(a, b, message);
            Send(b, a, message);
        }
        static void Send(Collider self, Collider other, string message)
        {
            if (!self || !other) return;
            Messages.Send(self.gameObject, message, other);
            Rigidbody rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) Messages.Send(rb.gameObject, message, other);
        }
        static bool Overlaps(Collider a, Collider b)
        {
            if (!a.bounds.Intersects(b.bounds)) return false;
            Vector3 pa = a.ClosestPointWorld(b.bounds.center), pb = b.ClosestPointWorld(pa);
            return (pa - pb).sqrMagnitude <= 1e-4f || b.bounds.Contains(pa) || a.bounds.Contains(pb);
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public float contactOffset { get; set; } = 0.01f;
        public PhysicMaterial material { get; set; }
        public PhysicMaterial sharedMaterial { get { return material; } set { material = value; } }
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.m_Parent) { var rb = (Rigidbody)t.gameObject.FindComponent(typeof(Rigidbody)); if (rb != null) return rb; }
                return null;
            }
        }

        // shape in local space: a box by default
        internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
        internal virtual Vector3 LocalSize { get { return Vector3.one; } }

        internal static float MaxAbs(Vector3 v) { return Mathf.Max(Mathf.Abs(v.x), Mathf.Max(Mathf.Abs(v.y), Mathf.Abs(v.z))); }

        public virtual Bounds bounds
        {
            get
            {
                Vector3 c = LocalCenter, h = LocalSize * 0.5f;
                Transform t = transform;
                var b = new Bounds(t.TransformPoint(c), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(t.TransformPoint(c + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z)));
                return b;
            }
        }
        /// <summary>Cast of a sphere of the given radius (0 = ray) along a unit direction; a cast starting inside hits at 0 only when radius &gt; 0.</summary>
        internal virtual bool CastShape(Vector3 o, Vector3 d, float radius, out float t, out Vector3 normal)
        {
            Transform tr = transform;
            Vector3 lo = tr.InverseTransformPoint(o), ld = tr.InverseTransformPoint(o + d) - lo;
            Vector3 s = tr.lossyScale;
            Vector3 pad = new Vector3(radius / Mathf.Max(Mathf.Abs(s.x), 1e-6f), radius / Mathf.Max(Mathf.Abs(s.y), 1e-6f), radius / Mathf.Max(Mathf.Abs(s.z), 1e-6f));
            Vector3 h = LocalSize * 0.5f + pad, c = LocalCenter;
            float t0, t1;
            normal = Vector3.zero; t = 0f;
            if (!Physics.SlabTest(lo, ld, c - h, c + h, out t0, out t1)) return false;
            if (t0 < 0f) { if (radius <= 0f) return false; normal = -d; return true; }
            t = t0;
            Vector3 p = lo + ld * t0 - c;
            int axis = 0; float best = -1f;
            for (int i = 0; i < 3; i++) { float r = h[i] > 0f ? Mathf.Abs(p[i]) / h[i] : 0f; if (r > best) { best = r; axis = i; } }
            Vector3 ln = Vector3.zero; ln[axis] = Mathf.Sign(p[axis]);
            normal = tr.TransformDirection(ln).normalized;
            return true;
        }
        internal virtual Vector3 ClosestPointWorld(Vector3 p)
        {
            Transform tr = transform;
            Vector3 lp = tr.InverseTransformPoint(p), c = LocalCenter, h = LocalSize * 0.5f;
            return tr.TransformPoint(Vector3.Max(c - h, Vector3.Min(c + h, lp)));
        }
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            float t; Vector3 n;
            hitInfo = default(RaycastHit);
            if (!CastShape(ray.origin, ray.direction, 0f, out t, out n) || t > maxDistance) return false;
            hitInfo = new RaycastHit { point = ray.GetPoint(t), normal = n, distance = t, collider = this };
            return true;
        }
        public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }
        public Vector3 ClosestPoint(Vector3 position) { return ClosestPointWorld(position); }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        [Obsolete] public Vector3 extents { get { return size * 0.5f; } set { size = value * 2f; } }
        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return size; } }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }
        public bool smoothSphereCollisions { get; set; }
        /// <summary>
        /// In this stub a MeshCollider is treated as the box of its mesh bounds. A mesh with
        /// zero-size bounds, or none, becomes a unit box. Unity tests against the mesh's triangles,
        /// or its convex hull when convex is set.
        /// </summary>
        internal override Vector3 LocalCenter { get { return sharedMesh != null ? sharedMesh.bounds.center : Vector3.zero; } }
        internal override Vector3 LocalSize { get { return sharedMesh != null && sharedMesh.bounds.size != Vector3.zero ? sharedMesh.bounds.size : Vector3.one; } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return Vector3.one * radius * 2f; } }
        Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
        float WorldRadius { get { return radius * MaxAbs(transform.lossyScale); } }
        public override Bounds bounds { get { return new Bounds(WorldCenter, Vector3.one * WorldRadius * 2f); } }
        internal override bool CastShape(Vector3 o, Vector3 d, float r, out float t, out Vector3 normal)
        {
            Vector3 c = WorldCenter;
            normal = Vector3.zero;
            if (!Physics.RaySphere(o, d, c, WorldRadius + r, out t)) return false;
            if (t <= 0f && (o - c).sqrMagnitude <= (WorldRadius + r) * (WorldRadius + r)) { if (r <= 0f) return false; normal = -d; return true; }
            normal = (o + d * t - c).normalized;
            return true;
        }
        internal override Vector3 ClosestPointWorld(Vector3 p)
        {
            Vector3 c = WorldCenter, v = p - c;
            float m = v.magnitude, r = WorldRadius;
            return m <= r ? p : c + v / m * r;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        /// <summary>0 = X, 1 = Y, 2 = Z axis.</summary>
        public int direction { get; set; } = 1;
        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return Capsule.LocalSize(radius, height, direction); } }
        public override Bounds bounds { get { return Capsule.Bounds(transform, center, radius, height, direction); } }
        internal override bool CastShape(Vector3 o, Vector3 d, float extra, out float t, out Vector3 normal)
        { return Capsule.Cast(transform, center, radius, height, direction, o, d, extra, out t, out normal); }
        internal override Vector3 ClosestPointWorld(Vector3 p) { return Capsule.Closest(transform, center, radius, height, direction, p); }
    }

    internal static class Capsule
    {
        internal static Vector3 LocalSize(float radius, float height, int axis)
        {
            Vector3 s = Vector3.one * radius * 2f; s[axis] = Mathf.Max(height, radius * 2f); return s;
        }
        static void Segment(Transform t, Vector3 center, float radius, float height, int axis, out Vector3 a, out Vector3 b, out float r)
        {
            Vector3 ax = Vector3.zero; ax[axis] = Mathf.Max(height * 0.5f - radius, 0f);
            a = t.TransformPoint(center + ax); b = t.TransformPoint(center - ax);
            Vector3 s = t.lossyScale; s[axis] = 0f;
            r = radius * Collider.MaxAbs(s);
            if (r == 0f) r = radius;
        }
        internal static Bounds Bounds(Transform t, Vector3 center, float radius, float height, int axis)
        {
            Vector3 a, b; float r; Segment(t, center, radius, height, axis, out a, out b, out r);
            var bb = new Bounds(a, Vector3.one * r * 2f); bb.Encapsulate(new Bounds(b, Vector3.one * r * 2f)); return bb;
        }
        internal static bool Cast(Transform tr, Vector3 center, float radius, float height, int axis, Vector3 o, Vector3 d, float extra, out float t, out Vector3 normal)
        {
            Vector3 a, b; float r; Segment(tr, center, radius, height, axis, out a, out b, out r);
            r += extra;
            normal = Vector3.zero; t = 0f;
            Vector3 q = Physics.ClosestOnSegment(a, b, o);
            if ((o - q).sqrMagnitude <= r * r) { if (extra <= 0f) return false; normal = -d; return true; }
            float best = float.PositiveInfinity, ts;
            if (Physics.RaySphere(o, d, a, r, out ts)) best = Mathf.Min(best, ts);
            if (Physics.RaySphere(o, d, b, r, out ts)) best = Mathf.Min(best, ts);
            Vector3 ba = b - a, oa = o - a;
            float baba = Vector3.Dot(ba, ba), bard = Vector3.Dot(ba, d), baoa = Vector3.Dot(ba, oa), rdoa = Vector3.Dot(d, oa), oaoa = Vector3.Dot(oa, oa);
            float k2 = baba - bard * bard, k1 = baba * rdoa - baoa * bard, k0 = baba * oaoa - baoa * baoa - r * r * baba;
            if (k2 > 1e-9f)
            {
                float h = k1 * k1 - k2 * k0;
                if (h >= 0f)
                {
                    float tc = (-k1 - Mathf.Sqrt(h)) / k2, y = baoa + tc * bard;
                    if (tc >= 0f && y > 0f && y < baba) best = Mathf.Min(best, tc);
                }
            }
            if (float.IsInfinity(best)) return false;
            t = best;
            Vector3 p = o + d * t;
            normal = (p - Physics.ClosestOnSegment(a, b, p)).normalized;
            return true;
        }
        internal static Vector3 Closest(Transform t, Vector3 center, float radius, float height, int axis, Vector3 p)
        {
            Vector3 a, b; float r; Segment(t, center, radius, height, axis, out a, out b, out r);
            Vector3 q = Physics.ClosestOnSegment(a, b, p), v = p - q;
            float m = v.magnitude;
            return m <= r ? p : q + v / m * r;
        }
    }

    public class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public float slopeLimit { get; set; } = 45f;
        public float stepOffset { get; set; } = 0.3f;
        public float skinWidth { get; set; } = 0.08f;
        public float minMoveDistance { get; set; }
        public bool detectCollisions { get; set; } = true;
        public bool enableOverlapRecovery { get; set; } = true;
        /// <summary>
        /// In this stub isGrounded starts as true, whereas Unity's starts false until a Move
        /// touches ground below.
        /// </summary>
        public bool isGrounded { get; private set; } = true;
        public Vector3 velocity { get; private set; }
        public CollisionFlags collisionFlags { get; private set; }
        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return Capsule.LocalSize(radius, height, 1); } }
        public override Bounds bounds { get { return Capsule.Bounds(transform, center, radius, height, 1); } }
        internal override bool CastShape(Vector3 o, Vector3 d, float extra, out float t, out Vector3 normal)
        { return Capsule.Cast(transform, center, radius, height, 1, o, d, extra, out t, out normal); }
        internal override Vector3 ClosestPointWorld(Vector3 p) { return Capsule.Closest(transform, center, radius, height, 1, p); }
        public CollisionFlags Move(Vector3 motion)
        {
            // In this stub Move only translates the transform, with no sweep, sliding, slope or
            // step handling. It always reports grounded with CollisionFlags.Below. Unity's Move
            // stops at colliders and sets the flags from the actual contacts.
            transform.position += motion;
            velocity = Time.deltaTime > 0f ? motion / Time.deltaTime : Vector3.zero;
            isGrounded = true;
            collisionFlags = CollisionFlags.Below;
            return collisionFlags;
        }
        public bool SimpleMove(Vector3 speed)
        {
            // In this stub no gravity is added and the result is always true. Unity's SimpleMove
            // applies gravity itself and returns isGrounded.
            speed.y = 0f;
            Move(speed * Time.deltaTime);
            velocity = speed;
            return true;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public bool freezeRotation { get { return (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation; } set { if (value) constraints |= RigidbodyConstraints.FreezeRotation; else constraints &= ~RigidbodyConstraints.FreezeRotation; } }
        public RigidbodyConstraints constraints { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public bool detectCollisions { get; set; } = true;
        public Vector3 centerOfMass { get; set; }
        public Vector3 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }
        public Vector3 inertiaTensor { get; set; } = Vector3.one;
        public float maxAngularVelocity { get; set; } = 7f;
        public float sleepThreshold { get; set; } = 0.005f;
        public int solverIterationCount { get; set; } = 6;
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
        bool m_Sleeping;

        /// <summary>
        /// In this stub MovePosition and MoveRotation set the transform at once. Unity moves the
        /// body during the next physics step, interpolating a kinematic body.
        /// </summary>
        public void MovePosition(Vector3 p) { transform.position = p; }
        public void MoveRotation(Quaternion r) { transform.rotation = r; }
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            float dt = Time.fixedDeltaTime, m = Mathf.Max(mass, 1e-6f);
            switch (mode)
            {
                case ForceMode.Force: velocity += force * dt / m; break;
                case ForceMode.Acceleration: velocity += force * dt; break;
                case ForceMode.Impulse: velocity += force / m; break;
                default: velocity += force; break;
            }
            m_Sleeping = false;
        }
        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddForce(new Vector3(x, y, z), mode); }
        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) { AddForce(transform.TransformDirection(force), mode); }
        public void AddRelativeForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddRelativeForce(new Vector3(x, y, z), mode); }
        /// <summary>
        /// In this stub all torque methods have empty bodies, and Integrate never turns the body.
        /// Unity changes angularVelocity, which then rotates the body.
        /// </summary>
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { }
        public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) { }
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { }
        /// <summary>
        /// In this stub the position argument is ignored, so no torque arises. Unity adds torque
        /// when the point is off the centre of mass.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) { AddForce(force, mode); }
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 d = transform.position - explosionPosition;
            float m = d.magnitude;
            if (explosionRadius > 0f && m > explosionRadius) return;
            float f = explosionRadius > 0f ? explosionForce * (1f - m / explosionRadius) : explosionForce;
            // In this stub upwardsModifier is added as an upward force. Unity instead lowers the
            // apparent explosion position by that amount, so the push direction tilts upward.
            AddForce((m > 1e-6f ? d / m : Vector3.up) * f + Vector3.up * upwardsModifier, mode);
        }
        /// <summary>
        /// In this stub both point-velocity methods ignore angularVelocity and the point. Unity
        /// adds the rotational part at that point.
        /// </summary>
        public Vector3 GetPointVelocity(Vector3 worldPoint) { return velocity; }
        public Vector3 GetRelativePointVelocity(Vector3 relativePoint) { return velocity; }
        public void Sleep() { m_Sleeping = true; velocity = Vector3.zero; }
        public void WakeUp() { m_Sleeping = false; }
        public bool IsSleeping() { return m_Sleeping; }
        /// <summary>
        /// In this stub SetDensity and ResetInertiaTensor have empty bodies, so mass and
        /// inertiaTensor stay unchanged. Unity recomputes them from the colliders.
        /// </summary>
        public void SetDensity(float density) { }
        public void ResetCenterOfMass() { centerOfMass = Vector3.zero; }
        public void ResetInertiaTensor() { }
        public Vector3 ClosestPointOnBounds(Vector3 p) { var c = GetComponent<Collider>(); return c != null ? c.ClosestPointOnBounds(p) : transform.position; }

        internal void Integrate(float dt)
        {
            // In this stub a body sleeps only after an explicit Sleep() and wakes only through
            // AddForce or WakeUp. Unity also puts bodies to sleep on its own when their energy
            // falls below sleepThreshold.
            if (isKinematic || m_Sleeping) return;
            Vector3 v = velocity;
            if (useGravity && Physics.simulateGravity) v += Physics.gravity * dt;
            if (drag > 0f) v *= 1f / (1f + drag * dt);
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
            velocity = v;
            if (v.sqrMagnitude > 0f) transform.position += v * dt;
        }
    }
}
