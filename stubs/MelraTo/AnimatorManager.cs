// Stand-in for the third-person controller asset's AnimatorManager: the character's Animator as the
// abilities use it. It plays a state on a layer unless that state is already playing there, tells whether
// a state has played to its end, and reads and writes the float parameters (the locomotion's "Forward").
using UnityEngine;

namespace MelraTo.ThirdPersonSystem
{
    public class AnimatorManager
    {
        internal static readonly int ForwardHash = Animator.StringToHash("Forward");

        readonly Component owner;
        Animator animator;

        internal AnimatorManager(Component owner) => this.owner = owner;

        internal Component Owner => owner;

        /// <summary>The Animator on the character's object (looked up until there is one).</summary>
        internal Animator Animator
        {
            get
            {
                if (animator == null && owner != null) animator = owner.GetComponent<Animator>();
                return animator;
            }
        }

        public float GetForwardParameter()
        {
            var a = Animator;
            return a != null ? a.GetFloat(ForwardHash) : 0f;
        }

        public void SetFloatParameter(int hash, float value)
        {
            var a = Animator;
            if (a != null) a.SetFloat(hash, value);
        }

        public float GetNormalizedTime(int layer)
        {
            var a = Animator;
            return a != null ? a.GetCurrentAnimatorStateInfo(layer).normalizedTime : 0f;
        }

        public bool HasFinishedAnimation(AnimationData data, int layer = 0) => data != null && HasFinishedAnimation(data.name, layer);

        /// <summary>True when the layer's current state is this one, it does not loop, and it has played to
        /// its end (normalized time 1). A state that is still fading in is not finished.</summary>
        public bool HasFinishedAnimation(string state, int layer)
        {
            var a = Animator;
            if (a == null || string.IsNullOrEmpty(state)) return false;
            var info = a.GetCurrentAnimatorStateInfo(layer);
            return info.IsName(state) && !info.loop && info.normalizedTime >= 1f;
        }

        /// <summary>The state the layer plays, or fades to; "" for none.</summary>
        internal string StatePlaying(int layer)
        {
            var a = Animator;
            if (a == null) return "";
            var l = a.LayerAt(layer);
            return l.next ?? l.state ?? "";
        }

        /// <summary>The layer's default (entry) state, as the scene's controller names it.</summary>
        internal string DefaultState(int layer)
        {
            var a = Animator;
            return a != null ? a.LayerAt(layer).defaultState ?? "" : "";
        }

        /// <summary>Cross-fades to the state, unless the layer already plays it or fades to it.</summary>
        internal void Play(string state, float transition, int layer)
        {
            var a = Animator;
            if (a == null || string.IsNullOrEmpty(state) || StatePlaying(layer) == state) return;
            a.CrossFadeInFixedTime(state, transition, layer);
        }

        internal void SetRootMotion(bool on)
        {
            var a = Animator;
            if (a != null) a.applyRootMotion = on;
        }
    }
}
