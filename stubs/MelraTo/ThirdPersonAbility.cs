// Stand-in for the third-person controller asset's ThirdPersonAbility: the base of the character's
// abilities. The ThirdPersonSystem on the same object asks each one whether it wants to enter, runs the
// active one's enter, update, fixed update and exit, and leaves it when it says so or, with
// m_FinishOnAnimationEnd, when its state has played to the end. The base enter plays the enter state.
using UnityEngine;

namespace MelraTo.ThirdPersonSystem
{
    public class ThirdPersonAbility : MonoBehaviour
    {
        [SerializeField] protected string m_EnterState = "";
        [SerializeField] protected float m_TransitionDuration = 0.2f;
        [SerializeField] protected bool m_FinishOnAnimationEnd;
        [SerializeField] protected bool m_UseRootMotion;
        [SerializeField] protected bool m_UseRotationRootMotion = true;
        [SerializeField] protected bool m_UseVerticalRootMotion;
        [SerializeField] protected CameraData m_CameraData;

        protected ThirdPersonSystem m_Engine;
        protected AnimatorManager m_AnimatorManager;

        /// <summary>The state this ability last asked for (on any layer).</summary>
        protected string m_CurrentStatePlaying = "";

        int m_CurrentStateLayer;

        protected virtual void Awake() => Bind(GetComponent<ThirdPersonSystem>());

        protected virtual void OnEnable()
        {
        }

        protected virtual void FixedUpdate()
        {
        }

        /// <summary>Polled by the controller every frame while the ability is not active.</summary>
        public virtual bool TryEnterAbility() => false;

        /// <summary>Polled by the controller every frame while the ability is active.</summary>
        public virtual bool TryExitAbility() => false;

        public virtual void OnEnterAbility()
        {
            var state = GetEnterState() ?? "";
            m_CurrentStatePlaying = state;
            m_CurrentStateLayer = 0;
            m_AnimatorManager?.Play(state, m_TransitionDuration, 0);
        }

        public virtual void OnExitAbility()
        {
        }

        public virtual void UpdateAbility()
        {
        }

        public virtual void FixedUpdateAbility()
        {
        }

        public virtual string GetEnterState() => m_EnterState;

        /// <summary>Plays the state on the layer; nothing happens when the layer already plays it.</summary>
        public void SetState(AnimationData data, int layer = 0)
        {
            if (data != null) Play(data.name, data.transition, layer);
        }

        /// <summary>Plays the state on the base layer; nothing happens when it already plays it.</summary>
        public void SetState(string state, float transitionDuration) => Play(state, transitionDuration, 0);

        /// <summary>The state the layer plays (or fades to) now.</summary>
        public string GetCurrentStatePlaying(int layer) => m_AnimatorManager != null ? m_AnimatorManager.StatePlaying(layer) : "";

        /// <summary>The turn that faces the direction on the ground plane (the current one for no direction).</summary>
        protected Quaternion GetRotationFromDirection(Vector3 direction)
        {
            direction.y = 0f;
            return direction.sqrMagnitude > 1e-8f ? Quaternion.LookRotation(direction.normalized, Vector3.up) : transform.rotation;
        }

        void Play(string state, float transition, int layer)
        {
            if (string.IsNullOrEmpty(state)) return;
            m_CurrentStatePlaying = state;
            m_CurrentStateLayer = layer;
            m_AnimatorManager?.Play(state, transition, layer);
        }

        internal void Bind(ThirdPersonSystem engine)
        {
            if (engine == null) return;
            m_Engine = engine;
            m_AnimatorManager = engine.AnimatorManager;
        }

        internal bool IsBound => m_Engine != null;

        internal bool UsesRootMotion => m_UseRootMotion;

        internal bool UsesRotationRootMotion => m_UseRotationRootMotion;

        internal bool UsesVerticalRootMotion => m_UseVerticalRootMotion;

        /// <summary>With m_FinishOnAnimationEnd, the state the ability last asked for has played to its end.</summary>
        internal bool AnimationEnded =>
            m_FinishOnAnimationEnd && m_AnimatorManager != null && m_AnimatorManager.HasFinishedAnimation(m_CurrentStatePlaying, m_CurrentStateLayer);

        internal bool StateEnded => m_AnimatorManager != null && m_AnimatorManager.HasFinishedAnimation(m_CurrentStatePlaying, m_CurrentStateLayer);
    }
}
