// Stand-in for UnityEngine.Rigidbody: a non-kinematic body moves by its velocity, gravity and the forces
// added to it at each fixed step (PhysicsWorld runs it), with linear and angular drag and the frozen axes.
// PhysicsWorld puts it out of the solid colliders it runs into (Stop). A body sleeps only when told to,
// until woken, moved or pushed.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    [Flags]
    public enum RigidbodyConstraints
    {
        FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
    }

    public class Rigidbody : Component
    {
        Vector3 linearVelocity;
        Vector3 spin;
        internal Vector3 pendingVelocityChange;
        internal Vector3? pendingPosition;
        internal Quaternion? pendingRotation;
        internal bool sleeping;

        /// <summary>A character controller's body: the controller keeps it out of solids itself.</summary>
        internal bool controlled;

        public bool isKinematic { get; set; }

        public bool useGravity { get; set; } = true;

        public float mass { get; set; } = 1f;

        public float drag { get; set; }

        public float angularDrag { get; set; } = 0.05f;

        public RigidbodyConstraints constraints { get; set; }

        public Vector3 velocity
        {
            get => linearVelocity;
            set { linearVelocity = value; if (value != Vector3.zero) sleeping = false; }
        }

        /// <summary>The force acts at the next fixed step: a force or an acceleration over that step, an impulse
        /// or a velocity change at once.</summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            float m = mass > 0f ? mass : 1f;
            switch (mode)
            {
                case ForceMode.Force: pendingVelocityChange += force * (Time.fixedDeltaTime / m); break;
                case ForceMode.Acceleration: pendingVelocityChange += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: pendingVelocityChange += force / m; break;
                case ForceMode.VelocityChange: pendingVelocityChange += force; break;
            }
            sleeping = false;
        }

        public bool IsSleeping() => sleeping;

        /// <summary>Puts the body to sleep: it stops and stays still until woken.</summary>
        public void Sleep()
        {
            sleeping = true;
            linearVelocity = Vector3.zero;
            spin = Vector3.zero;
        }

        public void WakeUp() => sleeping = false;

        /// <summary>The body has run into a solid whose surface faces the way given: its motion into it
        /// stops, and on top of it (the surface facing up) the body comes to rest.</summary>
        internal void Stop(Vector3 normal)
        {
            if (normal.y > 0.7f)
            {
                linearVelocity = Vector3.zero;
                spin = Vector3.zero;
                return;
            }
            float into = Vector3.Dot(linearVelocity, normal);
            if (into < 0f) linearVelocity -= normal * into;
        }

        internal override void OnAwakeInternal() => PhysicsWorld.Add(this);

        internal override void OnDestroyInternal() => PhysicsWorld.Remove(this);

        /// <summary>One fixed step of the body's motion.</summary>
        internal void Step(float dt)
        {
            var t = transform;
            if (pendingPosition.HasValue) t.position = pendingPosition.Value;
            if (pendingRotation.HasValue) t.rotation = pendingRotation.Value;
            pendingPosition = null;
            pendingRotation = null;
            if (isKinematic || sleeping)
            {
                pendingVelocityChange = Vector3.zero;
                return;
            }

            var v = linearVelocity + pendingVelocityChange;
            pendingVelocityChange = Vector3.zero;
            if (useGravity) v += Physics.gravity * dt;
            v *= 1f / (1f + dt * Mathf.Max(0f, drag));
            v = Freeze(v, RigidbodyConstraints.FreezePositionX, RigidbodyConstraints.FreezePositionY, RigidbodyConstraints.FreezePositionZ);
            linearVelocity = v;
            if (v != Vector3.zero) t.position += v * dt;

            var w = spin * (1f / (1f + dt * Mathf.Max(0f, angularDrag)));
            w = Freeze(w, RigidbodyConstraints.FreezeRotationX, RigidbodyConstraints.FreezeRotationY, RigidbodyConstraints.FreezeRotationZ);
            spin = w;
            float angle = w.magnitude * dt * Mathf.Rad2Deg;
            if (angle > 1e-6f) t.rotation = Quaternion.AngleAxis(angle, w.normalized) * t.rotation;
        }

        Vector3 Freeze(Vector3 v, RigidbodyConstraints x, RigidbodyConstraints y, RigidbodyConstraints z) =>
            new Vector3((constraints & x) != 0 ? 0f : v.x, (constraints & y) != 0 ? 0f : v.y, (constraints & z) != 0 ? 0f : v.z);
    }
}
