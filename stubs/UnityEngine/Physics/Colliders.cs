// Stand-ins for the collider shapes the game uses: BoxCollider, CapsuleCollider,
// MeshCollider and WheelCollider. Each gives its world bounds and closest point from its transform's
// position, rotation and scale. A MeshCollider has no mesh here: its shape is its transform's unit cube.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }

        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds WorldBounds() => BoxBounds(center, size);

        internal override (Vector3, Vector3[], Vector3) OrientedBox() => OrientedBox(center, size);

        internal override Vector3 ClosestOnShape(Vector3 position)
        {
            var local = transform.InverseTransformPoint(position) - center;
            var half = size * 0.5f;
            local = new Vector3(Mathf.Clamp(local.x, -Mathf.Abs(half.x), Mathf.Abs(half.x)),
                Mathf.Clamp(local.y, -Mathf.Abs(half.y), Mathf.Abs(half.y)), Mathf.Clamp(local.z, -Mathf.Abs(half.z), Mathf.Abs(half.z)));
            return transform.TransformPoint(center + local);
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }

        public float radius { get; set; } = 0.5f;

        public float height { get; set; } = 2f;

        /// <summary>The axis of the capsule's height: 0 for X, 1 for Y, 2 for Z.</summary>
        public int direction { get; set; } = 1;

        /// <summary>The world ends of the capsule's inner segment, and its world radius.</summary>
        internal (Vector3 a, Vector3 b, float r) WorldSegment()
        {
            var s = transform.lossyScale;
            int d = Mathf.Clamp(direction, 0, 2);
            float axisScale = Mathf.Abs(s[d]);
            float r = Mathf.Abs(radius) * MaxAbs(s[(d + 1) % 3], s[(d + 2) % 3]);
            float half = Mathf.Max(0f, Mathf.Abs(height) * axisScale * 0.5f - r);
            var axis = new Vector3(d == 0 ? 1 : 0, d == 1 ? 1 : 0, d == 2 ? 1 : 0);
            var c = transform.TransformPoint(center);
            var w = transform.rotation * axis * half;
            return (c - w, c + w, r);
        }

        internal override Bounds WorldBounds()
        {
            var (a, b, r) = WorldSegment();
            var result = new Bounds();
            result.SetMinMax(Vector3.Min(a, b) - Vector3.one * r, Vector3.Max(a, b) + Vector3.one * r);
            return result;
        }

        internal override Vector3 ClosestOnShape(Vector3 position)
        {
            var (a, b, r) = WorldSegment();
            return PhysicsWorld.OntoBall(PhysicsWorld.ClosestOnSegment(a, b, position), r, position);
        }
    }

    public class MeshCollider : Collider
    {
        public bool convex { get; set; }

        internal override Bounds WorldBounds() => BoxBounds(Vector3.zero, Vector3.one);

        internal override (Vector3, Vector3[], Vector3) OrientedBox() => OrientedBox(Vector3.zero, Vector3.one);
    }

    public class WheelCollider : Collider
    {
        public Vector3 center { get; set; }

        public float radius { get; set; } = 0.5f;

        public float steerAngle { get; set; }

        public float motorTorque { get; set; }

        internal override Bounds WorldBounds()
        {
            var s = transform.lossyScale;
            return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * Mathf.Abs(radius) * MaxAbs(MaxAbs(s.x, s.y), s.z)));
        }

        /// <summary>The wheel's world position and its rotation turned by the steer angle.</summary>
        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            pos = transform.TransformPoint(center);
            quat = transform.rotation * Quaternion.Euler(0f, steerAngle, 0f);
        }
    }
}
