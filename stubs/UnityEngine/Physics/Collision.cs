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

        public ContactPoint GetContact(int index) => contactPoints[index];
    }
}
