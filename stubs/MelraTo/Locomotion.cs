// Stand-in for the third-person controller asset's Locomotion: the ability the controller falls back to.
// It moves the character on the ground by the move input (relative to the camera) through the rigidbody,
// turns it to face where it goes, and sets the animator's "Forward" parameter to the input's strength.
// With no enter state of its own it plays the base layer's default state.
using UnityEngine;

namespace MelraTo.ThirdPersonSystem
{
    public class Locomotion : ThirdPersonAbility
    {
        /// <summary>Metres a second at full input.</summary>
        const float MoveSpeed = 4f;

        /// <summary>How fast the character turns to its direction (the share of the turn per second).</summary>
        const float TurnSpeed = 10f;

        public override string GetEnterState() =>
            !string.IsNullOrEmpty(m_EnterState) || m_AnimatorManager == null ? m_EnterState : m_AnimatorManager.DefaultState(0);

        public override void UpdateAbility()
        {
            base.UpdateAbility();
            var direction = Direction();
            m_AnimatorManager?.SetFloatParameter(AnimatorManager.ForwardHash, direction.magnitude);
            if (direction.sqrMagnitude > 1e-4f)
                transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(direction.normalized, Vector3.up), TurnSpeed * Time.deltaTime);
        }

        public override void FixedUpdateAbility()
        {
            base.FixedUpdateAbility();
            var body = m_Engine != null ? m_Engine.m_Rigidbody : null;
            if (body == null || body.isKinematic) return;
            var velocity = Direction() * MoveSpeed;
            velocity.y = body.velocity.y;
            body.velocity = velocity;
        }

        /// <summary>The walk stops with the ability: nothing else would stop the body.</summary>
        public override void OnExitAbility()
        {
            base.OnExitAbility();
            var body = m_Engine != null ? m_Engine.m_Rigidbody : null;
            if (body != null && !body.isKinematic) body.velocity = Vector3.up * body.velocity.y;
        }

        /// <summary>The move input on the ground plane, at most 1 long.</summary>
        Vector3 Direction()
        {
            if (m_Engine == null) return Vector3.zero;
            var input = m_Engine.InputManager.RelativeInput;
            input.y = 0f;
            return Vector3.ClampMagnitude(input, 1f);
        }
    }
}
