// Stand-in for UnityEngine.Collision and ContactPoint: what OnCollisionEnter/Stay/Exit receive, seen from
// the receiving side (the other collider, its body and object, and the contact between the two bounds).
namespace UnityEngine
{
    public struct ContactPoint
    {
        internal Vector3 m_Point, m_Normal;
        internal Collider m_This, m_Other;
        internal float m_Separation;

        public Vector3 point => m_Point;

        /// <summary>Points from the other collider toward this one.</summary>
        public Vector3 normal => m_Normal;

        public Collider thisCollider => m_This;

        public Collider otherCollider => m_Other;

        public float separation => m_Separation;
    }

    public class Collision
    {
        readonly ContactPoint[] contactPoints;

        internal Collision(Collider other, Vector3 relativeVelocity, ContactPoint[] contacts)
        {
            collider = other;
            rigidbody = other.attachedRigidbody;
            this.relativeVelocity = relativeVelocity;
            contactPoints = contacts ?? new ContactPoint[0];
        }

        public Collider collider { get; }

        public Rigidbody rigidbody { get; }

        /// <summary>The other body's velocity less this one's.</summary>
        public Vector3 relativeVelocity { get; }

        /// <summary>The other body's transform, or the other collider's when it has no body.</summary>
        public Transform transform => rigidbody != null ? rigidbody.transform : collider.transform;

        public GameObject gameObject => transform.gameObject;

        public int contactCount => contactPoints.Length;

        public ContactPoint[] contacts => (ContactPoint[])contactPoints.Clone();

        public ContactPoint GetContact(int index) => contactPoints[index];
    }
}
