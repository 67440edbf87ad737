// Stand-in for UnityEngine.Collider, the base of the collider shapes: enabled, isTrigger, its world bounds
// (which follow the transform), the rigidbody it belongs to and the closest points. The physics queries
// and the trigger and collision messages test against the bounds, and a box against its oriented box.
namespace UnityEngine
{
    public class Collider : Component
    {
        internal bool isEnabled = true;

        public bool enabled { get => isEnabled; set => isEnabled = value; }

        public bool isTrigger { get; set; }

        /// <summary>The world axis-aligned bounds; empty while the collider is disabled or its object inactive.</summary>
        public Bounds bounds => TakesPart ? WorldBounds() : new Bounds(Vector3.zero, Vector3.zero);

        /// <summary>The rigidbody on this object or the nearest above it.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                    foreach (var c in t.gameObject.components)
                        if (c is Rigidbody body && !body.destroyed) return body;
                return null;
            }
        }

        public Vector3 ClosestPoint(Vector3 position) => TakesPart ? ClosestOnShape(position) : position;

        public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);

        internal bool TakesPart => !destroyed && isEnabled && gameObject.activeInHierarchy;

        /// <summary>The shape's world bounds; a bare collider is a point at its transform.</summary>
        internal virtual Bounds WorldBounds() => new Bounds(transform.position, Vector3.zero);

        internal virtual Vector3 ClosestOnShape(Vector3 position) => WorldBounds().ClosestPoint(position);

        /// <summary>The shape as a box: its centre, axes and half extents; a box's own, turned with its
        /// transform, else its world bounds.</summary>
        internal virtual (Vector3 center, Vector3[] axes, Vector3 half) OrientedBox()
        {
            var b = WorldBounds();
            return (b.center, Physics.Axes(Quaternion.identity), b.extents);
        }

        /// <summary>A local box (center, size) under the transform as an oriented box.</summary>
        internal (Vector3, Vector3[], Vector3) OrientedBox(Vector3 center, Vector3 size)
        {
            var t = transform;
            var s = t.lossyScale;
            var half = new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)) * 0.5f;
            return (t.TransformPoint(center), Physics.Axes(t.rotation), half);
        }

        internal override void OnAwakeInternal() => PhysicsWorld.Add(this);

        internal override void OnDestroyInternal() => PhysicsWorld.Remove(this);

        /// <summary>The world bounds of a local box (center, size) under the transform.</summary>
        internal Bounds BoxBounds(Vector3 center, Vector3 size)
        {
            var t = transform;
            var half = size * 0.5f;
            var result = new Bounds(t.TransformPoint(center), Vector3.zero);
            for (int i = 0; i < 8; i++)
                result.Encapsulate(t.TransformPoint(center + new Vector3((i & 1) == 0 ? -half.x : half.x,
                    (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z)));
            return result;
        }

        internal static float MaxAbs(float a, float b) => Mathf.Max(Mathf.Abs(a), Mathf.Abs(b));
    }
}
