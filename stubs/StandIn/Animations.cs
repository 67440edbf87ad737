// What a scene builder says of an Animator's controller and clips, which the scene file and the clips
// would hold: each state's clip (length, looping, tag, root motion), the animation events a clip fires,
// the transitions that parameters and finished states take, each layer's default state, and the bones
// of a humanoid. Set on a prefab's Animator, they carry over to its copies.
using UnityEngine;

namespace StandIn
{
    public static class Animations
    {
        /// <summary>The state's clip: its length, whether it loops (its events then fire every loop) and its tag.</summary>
        public static void SetClip(Animator animator, string state, float seconds, bool loop = false, string tag = null)
        {
            var setup = animator.Setup(state);
            setup.length = seconds;
            setup.loop = loop;
            if (tag != null) setup.tag = tag;
        }

        /// <summary>The root motion of the state's clip: how fast, in the object's own axes, it moves the
        /// root (a walk's clip, say, 1.5 m/s forward). A blend tree's state names the float parameters that
        /// blend its clips to the right and forward: each of those axes is then scaled by its parameter.</summary>
        public static void SetRootMotion(Animator animator, string state, Vector3 velocity, string right = null, string forward = null)
        {
            var setup = animator.Setup(state);
            setup.rootMotion = velocity;
            setup.blendRight = right;
            setup.blendForward = forward;
        }

        /// <summary>An animation event: when the state plays past time (seconds into its clip), the function is
        /// called on every script of the Animator's object that has it, with arg.</summary>
        public static void AddEvent(Animator animator, string state, float time, string function, object arg = null) =>
            animator.Setup(state).events.Add(new Animator.EventSetup { time = time, function = function, arg = arg });

        /// <summary>A transition on a layer to the state to: from the state from (any state when null) when the
        /// bool or trigger parameter has the value; with no parameter, when from has played its clip to the end.</summary>
        public static void AddTransition(Animator animator, string from, string to, string parameter = null, bool value = true, int layer = 0) =>
            animator.AddTransition(new Animator.TransitionSetup { from = from, to = to, parameter = parameter, value = value, layer = layer });

        /// <summary>The state a layer starts in, and goes back to on Rebind.</summary>
        public static void SetDefaultState(Animator animator, int layer, string state) => animator.SetDefaultState(layer, state);

        /// <summary>The transform a humanoid bone is (else a transform under the Animator named after the bone).</summary>
        public static void SetBone(Animator animator, HumanBodyBones bone, Transform transform) => animator.SetBone(bone, transform);
    }
}
