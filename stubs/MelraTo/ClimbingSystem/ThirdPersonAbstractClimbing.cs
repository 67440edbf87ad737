// Stand-in for the third-person controller asset's ThirdPersonAbstractClimbing: the base of the abilities
// that climb onto a ledge of the static world. HasFoundLedge sweeps a sphere ahead at the lowest ledge height, then casts a
// line down onto the obstacle's top between the two linecast heights; FreeAboveLedge checks room for the
// capsule on that top. On leaving, the capsule is turned back on and, when the climb's state has played
// to its end, the character stands on the ledge (there is no root motion to carry it there).
using UnityEngine;

namespace MelraTo.ThirdPersonSystem.ClimbingSystem
{
    public abstract class ThirdPersonAbstractClimbing : ThirdPersonAbility
    {
        [SerializeField] protected bool m_UseLaunchMath;
        [SerializeField] protected float m_CastCapsuleRadius;
        [SerializeField] protected float m_VerticalLinecastStartPoint;
        [SerializeField] protected float m_VerticalLinecastEndPoint;
        [SerializeField] protected float m_MaxDistanceToFindLedge;
        [SerializeField] protected Vector3 m_CharacterOffsetFromLedge;

        /// <summary>The obstacle's face, as the last search found it.</summary>
        protected RaycastHit frontHit;

        bool hasLedge;
        Vector3 ledgeTop;

        /// <summary>Whether a ledge is within reach ahead: its front face in the hit, its top kept for the
        /// climb. The game passes true for the flag, whose meaning its calls do not show; it is not used.</summary>
        protected bool HasFoundLedge(out RaycastHit ledgeHit, bool flag)
        {
            ledgeHit = default;
            hasLedge = false;
            if (m_MaxDistanceToFindLedge <= 0f || m_VerticalLinecastStartPoint <= m_VerticalLinecastEndPoint) return false;

            var forward = transform.forward;
            forward.y = 0f;
            if (forward.sqrMagnitude < 1e-8f) return false;
            forward.Normalize();
            var feet = transform.position;

            float radius = Mathf.Max(0f, m_CastCapsuleRadius);
            var sweep = new Ray(feet + Vector3.up * (m_VerticalLinecastEndPoint + radius), forward);
            if (!Nearest(Physics.SphereCastAll(sweep, radius, m_MaxDistanceToFindLedge, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore), out var face))
                return false;

            var above = face.point + forward * Mathf.Max(radius, 0.05f);
            above.y = feet.y + m_VerticalLinecastStartPoint;
            var down = new Ray(above, Vector3.down);
            float length = m_VerticalLinecastStartPoint - m_VerticalLinecastEndPoint;
            if (!Nearest(Physics.RaycastAll(down, length, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore), out var top))
                return false;

            ledgeHit = face;
            ledgeTop = top.point;
            hasLedge = true;
            return true;
        }

        /// <summary>Whether the capsule fits on the top of the ledge last found.</summary>
        protected bool FreeAboveLedge()
        {
            if (!hasLedge) return false;
            float radius = m_Engine != null && m_Engine.m_Capsule != null ? m_Engine.m_Capsule.radius : 0.3f;
            float height = m_Engine != null && m_Engine.m_Capsule != null ? m_Engine.m_Capsule.height : 1.8f;
            var bottom = ledgeTop + Vector3.up * (radius + 0.05f);
            var top = ledgeTop + Vector3.up * Mathf.Max(radius + 0.05f, height - radius);
            foreach (var c in Physics.OverlapCapsule(bottom, top, radius, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore))
                if (!c.transform.IsChildOf(transform)) return false;
            return true;
        }

        public override void OnExitAbility()
        {
            base.OnExitAbility();
            if (m_Engine != null && m_Engine.m_Capsule != null) m_Engine.m_Capsule.enabled = true;
            if (hasLedge && StateEnded) transform.position = ledgeTop;
            hasLedge = false;
        }

        /// <summary>The nearest hit on the static world (no rigidbody: not a loose item) that is not the
        /// character's own and not already touched.</summary>
        bool Nearest(RaycastHit[] hits, out RaycastHit nearest)
        {
            nearest = default;
            bool found = false;
            foreach (var hit in hits)
            {
                if (hit.collider.transform.IsChildOf(transform) || hit.distance <= 0f || hit.collider.attachedRigidbody != null) continue;
                if (!found || hit.distance < nearest.distance)
                {
                    nearest = hit;
                    found = true;
                }
            }
            return found;
        }
    }
}
