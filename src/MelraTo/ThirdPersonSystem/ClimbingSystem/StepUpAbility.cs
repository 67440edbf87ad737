using UnityEngine;

namespace MelraTo.ThirdPersonSystem.ClimbingSystem
{
    /// <summary>
    /// Steps onto low ledges from the ground using root motion, without launch math.
    /// </summary>
    public class StepUpAbility : ThirdPersonAbstractClimbing
    {
        // Defines an different enter ability method
        public override bool TryEnterAbility()
        {
            // Verify if is not grounded on ground to not step up jump
            if (!m_Engine.IsGrounded)
                return false;
            // Just no use AbstractClimb data to check and verify if has ledge to climb
            if(HasFoundLedge(out frontHit, true) && m_Engine.InputManager.RelativeInput.z >= -0.1f
               && FreeAboveLedge())
                return true;
            return base.TryEnterAbility();
        }

        // Disable collider on enter ability state
        public override void OnEnterAbility()
        {
            base.OnEnterAbility();
            // Turning the capsule off keeps it from colliding while root motion carries the
            // character over the ledge edge.
            m_Engine.m_Capsule.enabled = false;
        }
        /// <summary>
        /// Unity calls Reset in the editor when the component is added or reset. These are the
        /// step-up defaults.
        /// </summary>
        private void Reset()
        {
            m_EnterState = "Climb.Step Up";
            m_TransitionDuration = 0.1f;
            m_FinishOnAnimationEnd = true;
            m_UseRootMotion = true;
            m_UseVerticalRootMotion = true;
            m_UseLaunchMath = false;
            m_CastCapsuleRadius = 0.15f;
            m_VerticalLinecastStartPoint = 0.6f;
            m_VerticalLinecastEndPoint = 0.15f;
            m_MaxDistanceToFindLedge = 0.5f;
            m_CharacterOffsetFromLedge = new Vector3(0, 0.75f, 0.45f);
        }
    }
}
