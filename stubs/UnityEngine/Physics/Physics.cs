// Stand-in for UnityEngine.Physics and its query types (Ray, RaycastHit, QueryTriggerInteraction): the ray,
// sphere-cast and overlap queries as the game calls them, tested against the axis-aligned bounds of the
// enabled colliders on active objects, and the gravity the rigidbodies fall by. A sphere cast sweeps the
// bounds grown by the radius. As in the engine, a ray does not hit a collider it starts inside, nor a
// single sphere cast one it starts overlapping; SphereCastAll reports those at distance 0.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

    public struct Ray
    {
        Vector3 m_Origin, m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin { get => m_Origin; set => m_Origin = value; }

        public Vector3 direction { get => m_Direction; set => m_Direction = value.normalized; }

        public Vector3 GetPoint(float distance) => m_Origin + m_Direction * distance;

        public override string ToString() => "Origin: " + m_Origin + ", Dir: " + m_Direction;
    }

    public struct RaycastHit
    {
        internal Collider m_Collider;

        public Vector3 point { get; set; }

        public Vector3 normal { get; set; }

        public float distance { get; set; }

        public Collider collider => m_Collider;

        public Rigidbody rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;

        /// <summary>The transform of the body hit, or of the collider when it has no body.</summary>
        public Transform transform
        {
            get
            {
                var body = rigidbody;
                if (body != null) return body.transform;
                return m_Collider != null ? m_Collider.transform : null;
            }
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static bool queriesHitTriggers { get; set; } = true;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var hits = Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction, false);
            hitInfo = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        /// <summary>
        /// The hits come back sorted nearest first, because Cast sorts them. Unity's RaycastAll
        /// returns its hits in no set order, so a caller that treats the first element as the
        /// nearest works here but not necessarily in the engine.
        /// </summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, queryTriggerInteraction, false).ToArray();

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var hits = Cast(origin, direction, radius, maxDistance, layerMask, queryTriggerInteraction, false);
            hitInfo = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        public static bool SphereCast(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            SphereCast(ray.origin, radius, ray.direction, out _, maxDistance, layerMask, queryTriggerInteraction);

        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(ray.origin, ray.direction, radius, maxDistance, layerMask, queryTriggerInteraction, true).ToArray();

        /// <summary>
        /// The test measures the distance to each collider's axis-aligned bounds, not to its shape,
        /// so it can find more than Unity does. For example, a default upright CapsuleCollider at
        /// the origin (radius 0.5, height 2, unit scale, no rotation) has bounds from
        /// (-0.5,-1,-0.5) to (0.5,1,0.5). A sphere of radius 0.1 at (0.5,1,0) therefore finds it
        /// here, although the capsule's surface is about 0.21 away and Unity would not report it.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Candidates(layerMask, queryTriggerInteraction).Where(c => c.WorldBounds().SqrDistance(position) <= radius * radius).ToArray();

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = AllLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Candidates(layerMask, queryTriggerInteraction).Where(c => BoxOverlaps(center, Axes(orientation), halfExtents, c.OrientedBox())).ToArray();

        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask = AllLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Candidates(layerMask, queryTriggerInteraction).Where(c => SegmentSqrDistance(point0, point1, c.WorldBounds()) <= radius * radius).ToArray();

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Candidates(layerMask, queryTriggerInteraction).Any(c => c.WorldBounds().SqrDistance(position) <= radius * radius);

        /// <summary>The colliders a query can find: enabled, on active objects, on the mask's layers, and
        /// triggers as asked.</summary>
        static IEnumerable<Collider> Candidates(int layerMask, QueryTriggerInteraction triggers)
        {
            bool hitTriggers = triggers == QueryTriggerInteraction.Collide || (triggers == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            return PhysicsWorld.LiveColliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && (hitTriggers || !c.isTrigger));
        }

        /// <summary>Sweeps a ray (radius 0) or a sphere along the direction; the hits nearest first.</summary>
        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask,
            QueryTriggerInteraction triggers, bool reportStartOverlaps)
        {
            var hits = new List<RaycastHit>();
            if (direction.sqrMagnitude < 1e-12f || maxDistance < 0f) return hits;
            var dir = direction.normalized;
            radius = Mathf.Max(0f, radius);
            foreach (var c in Candidates(layerMask, triggers))
            {
                var b = c.WorldBounds();
                bool startsInside = radius > 0f ? b.SqrDistance(origin) <= radius * radius : b.Contains(origin);
                if (startsInside)
                {
                    if (reportStartOverlaps) hits.Add(new RaycastHit { m_Collider = c, point = Vector3.zero, normal = -dir, distance = 0f });
                    continue;
                }
                var grown = b;
                grown.extents += Vector3.one * radius;
                if (!RayBox(origin, dir, grown, out float t, out Vector3 faceNormal) || t > maxDistance) continue;
                var centre = origin + dir * t;
                var point = radius > 0f ? b.ClosestPoint(centre) : centre;
                var normal = radius > 0f && (centre - point).sqrMagnitude > 1e-12f ? (centre - point).normalized : faceNormal;
                hits.Add(new RaycastHit { m_Collider = c, point = point, normal = normal, distance = t });
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits;
        }

        /// <summary>Where a ray from outside enters a box: the distance and the face's normal.</summary>
        static bool RayBox(Vector3 o, Vector3 d, Bounds b, out float t, out Vector3 normal)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            int axis = 0;
            Vector3 min = b.min, max = b.max;
            t = 0f;
            normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-12f)
                {
                    if (o[i] < min[i] || o[i] > max[i]) return false;
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > near) { near = t1; axis = i; }
                if (t2 < far) far = t2;
                if (near > far || far < 0f) return false;
            }
            t = Mathf.Max(0f, near);
            var n = Vector3.zero;
            n[axis] = d[axis] > 0f ? -1f : 1f;
            normal = n;
            return true;
        }

        /// <summary>A box's axes turned by the rotation.</summary>
        internal static Vector3[] Axes(Quaternion rotation) => new[] { rotation * Vector3.right, rotation * Vector3.up, rotation * Vector3.forward };

        /// <summary>Separating-axis test of two oriented boxes (centre, axes, half extents).</summary>
        internal static bool BoxOverlaps(Vector3 center, Vector3[] u, Vector3 halfExtents, (Vector3 center, Vector3[] axes, Vector3 half) b) =>
            BoxPenetration((center, u, halfExtents), b, false, out _, out _);

        /// <summary>Separating-axis test of two oriented boxes; when they overlap, the shortest way to put a out
        /// of b (a unit direction and its length), over every axis or over the level ones only.</summary>
        internal static bool BoxPenetration((Vector3 center, Vector3[] axes, Vector3 half) a, (Vector3 center, Vector3[] axes, Vector3 half) b,
            bool levelOnly, out Vector3 push, out float depth)
        {
            var u = a.axes;
            var h = new[] { Mathf.Abs(a.half.x), Mathf.Abs(a.half.y), Mathf.Abs(a.half.z) };
            var offset = b.center - a.center;
            var axes = new List<Vector3>(15);
            axes.AddRange(b.axes);
            axes.AddRange(u);
            foreach (var x in b.axes)
                foreach (var v in u)
                {
                    var cross = Vector3.Cross(x, v);
                    if (cross.sqrMagnitude > 1e-10f) axes.Add(cross.normalized);
                }
            push = Vector3.zero;
            depth = float.PositiveInfinity;
            foreach (var axis in axes)
            {
                float ra = h[0] * Math.Abs(Vector3.Dot(u[0], axis)) + h[1] * Math.Abs(Vector3.Dot(u[1], axis)) + h[2] * Math.Abs(Vector3.Dot(u[2], axis));
                float rb = b.half.x * Math.Abs(Vector3.Dot(b.axes[0], axis)) + b.half.y * Math.Abs(Vector3.Dot(b.axes[1], axis)) + b.half.z * Math.Abs(Vector3.Dot(b.axes[2], axis));
                float apart = Vector3.Dot(offset, axis);
                if (Math.Abs(apart) > ra + rb + 1e-6f) return false;
                if (levelOnly && Math.Abs(axis.y) > 1e-4f) continue;
                if (ra + rb - Math.Abs(apart) < depth)
                {
                    depth = ra + rb - Math.Abs(apart);
                    push = apart > 0f ? -axis : axis;
                }
            }
            return true;
        }

        /// <summary>The squared distance between a segment and a box (the distance is convex along the segment).</summary>
        static float SegmentSqrDistance(Vector3 a, Vector3 b, Bounds box)
        {
            float lo = 0f, hi = 1f;
            for (int i = 0; i < 60 && hi - lo > 1e-6f; i++)
            {
                float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
                if (box.SqrDistance(Vector3.LerpUnclamped(a, b, m1)) <= box.SqrDistance(Vector3.LerpUnclamped(a, b, m2))) hi = m2;
                else lo = m1;
            }
            return Mathf.Min(box.SqrDistance(Vector3.LerpUnclamped(a, b, (lo + hi) / 2f)), Mathf.Min(box.SqrDistance(a), box.SqrDistance(b)));
        }
    }
}
