// Stand-in for UnityEngine.Animator and its value types (AnimatorStateInfo, AnimatorClipInfo,
// AnimationClip, AvatarIKGoal, HumanBodyBones). An Animator keeps its parameters and, for each layer, the
// state it plays and for how long: normalized time grows with time × speed, and the states' clips, the
// transitions and the animation events that the scene file and the clips would hold are kept in its setup
// (StandIn.Animations: a scene builder's; a clip lasts 1 s unless it says otherwise) and taken and sent
// as the states pass them. It is driven once a frame after Update, when it also sends OnAnimatorMove and
// OnAnimatorIK(layer) to its object's scripts. No pose is computed: root motion is the base layer clip's
// own (zero unless the setup gives it), IK goals and the look-at target are kept values, and a bone is
// the transform the builder names, else the one under the Animator named after it. `show` prints the state
// each layer plays (the base layer's, and the others' that are off their default).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using StandIn;

namespace UnityEngine
{
    public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }

    /// <summary>
    /// Lists only a few bones, numbered in their own order, so their integer values differ from
    /// Unity's, where the enum holds every humanoid bone (LeftFoot is 5 there, 1 here).
    /// </summary>
    public enum HumanBodyBones
    {
        Hips, LeftFoot, RightFoot, Chest, Head, LeftHand, RightHand,
        LeftToes, RightToes,
    }

    public class AnimationClip : Object
    {
        /// <summary>
        /// Scripts cannot read a clip's length in this stub because the field is internal, unlike
        /// Unity's AnimationClip, which has a public length property.
        /// </summary>
        internal float clipLength = 1f;
    }

    public struct AnimatorClipInfo
    {
        readonly AnimationClip clipValue;
        readonly float weightValue;

        internal AnimatorClipInfo(AnimationClip clip, float weight) { clipValue = clip; weightValue = weight; }

        /// <summary>
        /// Only the clip is public here, unlike Unity's AnimatorClipInfo, which also exposes its
        /// weight.
        /// </summary>
        public AnimationClip clip => clipValue;
    }

    /// <summary>
    /// Only IsName, IsTag, normalizedTime and loop are public in this stub, unlike Unity, whose
    /// AnimatorStateInfo also gives the state's length, speed and name and tag hashes.
    /// </summary>
    public struct AnimatorStateInfo
    {
        readonly string stateName, layerName, stateTag;
        readonly float time, stateLength;
        readonly bool looping;

        internal AnimatorStateInfo(string stateName, string layerName, string tag, float time, float length, bool loop)
        {
            this.stateName = stateName;
            this.layerName = layerName;
            stateTag = tag ?? "";
            this.time = time;
            stateLength = length;
            looping = loop;
        }

        static string Short(string name) => name.Substring(name.LastIndexOf('.') + 1);

        /// <summary>True for the state's name as played, its short name, or its name under the layer's.</summary>
        public bool IsName(string name) =>
            !string.IsNullOrEmpty(stateName) && (name == stateName || name == Short(stateName) || name == layerName + "." + stateName);

        public bool IsTag(string tag) => !string.IsNullOrEmpty(stateName) && tag == stateTag;

        public float normalizedTime => stateLength > 0f ? time / stateLength : 0f;

        public bool loop => looping;
    }

    public class Animator : Behaviour, IShown
    {
        // What the scene file and the clips would say of a state (StandIn.Animations).
        [Serializable]
        internal class StateSetup
        {
            public string name;
            public float length = 1f;
            public bool loop;
            public string tag = "";
            public Vector3 rootMotion;
            public string blendRight, blendForward;
            public int layer = -1;
            public List<EventSetup> events = new List<EventSetup>();
            public AnimationClip clip;
        }

        [Serializable]
        internal class EventSetup
        {
            public float time;
            public string function;
            public object arg;
        }

        /// <summary>A transition: when the parameter holds the value (a trigger is set), or, with no parameter, when the state from has finished.</summary>
        [Serializable]
        internal class TransitionSetup
        {
            public string from, to, parameter;
            public bool value;
            public int layer;
        }

        [Serializable]
        internal class Layer
        {
            public string name;
            public string defaultState;
            public bool ikPass;
            public string state = "";
            public float time;
            public bool fresh;
            public string next;
            public float nextTime, fade, fadeDuration;
            public bool nextFresh;
            public int epoch;
        }

        static readonly List<Animator> all = new List<Animator>();
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        static readonly Dictionary<(Type, string), MethodInfo[]> eventMethods = new Dictionary<(Type, string), MethodInfo[]>();

        Dictionary<int, float> parameters = new Dictionary<int, float>();
        Dictionary<int, bool> triggers = new Dictionary<int, bool>();
        Dictionary<string, StateSetup> states = new Dictionary<string, StateSetup>();
        List<TransitionSetup> transitions = new List<TransitionSetup>();
        List<Layer> layers = new List<Layer>();
        Dictionary<HumanBodyBones, Transform> bones = new Dictionary<HumanBodyBones, Transform>();
        Vector3[] ikPosition = new Vector3[4];
        Quaternion[] ikRotation = new Quaternion[4];
        bool[] ikPositionSet = new bool[4], ikRotationSet = new bool[4];
        float[] ikPositionWeight = new float[4], ikRotationWeight = new float[4];
        Vector3 lookAtPosition;
        float lookAtWeight;
        Vector3 body;
        bool bodySet;
        float animatorSpeed = 1f;
        float stepTime;
        bool rootMotion;

        static Animator() => Host.AfterUpdate += StepAll;

        public Animator()
        {
            all.Add(this);
            LayerAt(0);
        }

        public static int StringToHash(string name)
        {
            name = name ?? "";
            int hash = unchecked((int)Crc32.Compute(Encoding.UTF8.GetBytes(name)));
            names[hash] = name;
            return hash;
        }

        // ---- settings ----

        public float speed { get => animatorSpeed; set => animatorSpeed = value; }

        public bool applyRootMotion { get => rootMotion; set => rootMotion = value; }

        /// <summary>No pose is computed: the root moves only by the root motion the base layer's clip has
        /// (StandIn.Animations; a blend tree's, by its parameters), turned with the object, over the last step.</summary>
        public Vector3 deltaPosition => states.TryGetValue(layers[0].state, out var s) ? transform.rotation * RootMotion(s) * stepTime : Vector3.zero;

        Vector3 RootMotion(StateSetup s) => s.blendRight == null && s.blendForward == null ? s.rootMotion
            : Vector3.Scale(s.rootMotion, new Vector3(Blend(s.blendRight), 1f, Blend(s.blendForward)));

        float Blend(string parameter) => parameter == null ? 1f : Value(StringToHash(parameter));

        /// <summary>
        /// Always identity in this stub, unlike Unity, where it gives the root's rotation change
        /// from root motion over the last evaluated frame.
        /// </summary>
        public Quaternion deltaRotation => Quaternion.identity;

        // ---- parameters ----

        float Value(int id) => parameters.TryGetValue(id, out var v) ? v : 0f;

        public void SetFloat(int id, float value) => parameters[id] = value;
        public float GetFloat(int id) => Value(id);

        public int GetInteger(int id) => (int)Value(id);

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => parameters[id] = value ? 1f : 0f;

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id)
        {
            parameters[id] = 1f;
            triggers[id] = true;
        }

        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
        public void ResetTrigger(int id)
        {
            parameters[id] = 0f;
            triggers[id] = true;
        }

        // ---- layers and states ----

        internal Layer LayerAt(int index)
        {
            if (index < 0) index = 0;
            while (layers.Count <= index)
                layers.Add(new Layer { name = layers.Count == 0 ? "Base Layer" : "Layer " + layers.Count, ikPass = layers.Count == 0 });
            return layers[index];
        }

        internal StateSetup Setup(string state)
        {
            if (!states.TryGetValue(state, out var setup)) states[state] = setup = new StateSetup { name = state };
            return setup;
        }

        internal void AddTransition(TransitionSetup t)
        {
            transitions.Add(t);
            LayerAt(t.layer);
            if (t.from != null) Setup(t.from).layer = t.layer;
            Setup(t.to).layer = t.layer;
        }

        internal void SetDefaultState(int layerIndex, string state)
        {
            var layer = LayerAt(layerIndex);
            layer.defaultState = state;
            if (state != null) Setup(state).layer = layerIndex;
            if (string.IsNullOrEmpty(layer.state) && layer.next == null) Enter(layerIndex, state, 0f);
        }

        internal void SetBone(HumanBodyBones bone, Transform t) => bones[bone] = t;

        StateSetup Find(string state) => state != null && states.TryGetValue(state, out var setup) ? setup : null;

        float LengthOf(string state) => Find(state)?.length ?? 1f;

        int LayerOf(string state, int layer) => layer >= 0 ? layer : Math.Max(0, Find(state)?.layer ?? 0);

        internal void Enter(int layerIndex, string state, float seconds)
        {
            var layer = LayerAt(layerIndex);
            layer.state = state ?? "";
            layer.time = seconds;
            layer.fresh = true;
            layer.next = null;
            layer.epoch++;
        }

        void Fade(int layerIndex, string state, float duration, float seconds)
        {
            var layer = LayerAt(layerIndex);
            if (layer.next != null && layer.next == state) return;
            if (duration <= 0f || string.IsNullOrEmpty(layer.state))
            {
                Enter(layerIndex, state, seconds);
                return;
            }
            layer.next = state;
            layer.nextTime = seconds;
            layer.nextFresh = true;
            layer.fade = 0f;
            layer.fadeDuration = duration;
            layer.epoch++;
        }

        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f) =>
            Fade(LayerOf(stateName, layer), stateName, fixedTransitionDuration, fixedTimeOffset);

        AnimatorStateInfo Info(Layer layer, string state, float time)
        {
            if (string.IsNullOrEmpty(state)) return new AnimatorStateInfo("", layer.name, "", 0f, 0f, false);
            var setup = Find(state);
            return new AnimatorStateInfo(state, layer.name, setup?.tag ?? "", time, setup?.length ?? 1f, setup?.loop ?? false);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var layer = LayerAt(layerIndex);
            return Info(layer, layer.state, layer.time);
        }

        AnimationClip ClipOf(string state)
        {
            var setup = Setup(state);
            if (setup.clip == null) setup.clip = new AnimationClip();
            setup.clip.name = state.Substring(state.LastIndexOf('.') + 1);
            setup.clip.clipLength = setup.length;
            return setup.clip;
        }

        /// <summary>
        /// The one clip always has weight 1 here, unlike Unity, where clips blended in a blend tree
        /// or a transition share the weight.
        /// </summary>
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            var layer = LayerAt(layerIndex);
            return string.IsNullOrEmpty(layer.state) ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo(ClipOf(layer.state), 1f) };
        }

        /// <summary>Back to each layer's default state, with the parameters at their defaults.</summary>
        public void Rebind()
        {
            parameters.Clear();
            triggers.Clear();
            for (int i = 0; i < layers.Count; i++) Enter(i, layers[i].defaultState, 0f);
            ResetPose();
            Array.Clear(ikPositionWeight, 0, 4);
            Array.Clear(ikRotationWeight, 0, 4);
            lookAtWeight = 0f;
        }

        /// <summary>Runs the animator by deltaTime at once, as the frame's step does.</summary>
        public void Update(float deltaTime)
        {
            if (gameObject.activeInHierarchy) Step(deltaTime);
        }

        public Transform GetBoneTransform(HumanBodyBones humanBoneId)
        {
            if (bones.TryGetValue(humanBoneId, out var t) && t != null) return t;
            return FindByName(transform, humanBoneId.ToString());
        }

        static Transform FindByName(Transform t, string name)
        {
            foreach (var child in t.children)
            {
                if (child.destroyed) continue;
                if (child.name == name) return child;
                var found = FindByName(child, name);
                if (found != null) return found;
            }
            return null;
        }

        static HumanBodyBones BoneOf(AvatarIKGoal goal) => goal switch
        {
            AvatarIKGoal.LeftFoot => HumanBodyBones.LeftFoot,
            AvatarIKGoal.RightFoot => HumanBodyBones.RightFoot,
            AvatarIKGoal.LeftHand => HumanBodyBones.LeftHand,
            _ => HumanBodyBones.RightHand,
        };

        /// <summary>The body's position: as set in this step's IK pass, else the hips (or the object).</summary>
        public Vector3 bodyPosition
        {
            get
            {
                if (bodySet) return body;
                var hips = GetBoneTransform(HumanBodyBones.Hips);
                return hips != null ? hips.position : transform.position;
            }
            set
            {
                body = value;
                bodySet = true;
            }
        }

        public Vector3 GetIKPosition(AvatarIKGoal goal)
        {
            if (ikPositionSet[(int)goal]) return ikPosition[(int)goal];
            var bone = GetBoneTransform(BoneOf(goal));
            return bone != null ? bone.position : transform.position;
        }

        public Quaternion GetIKRotation(AvatarIKGoal goal)
        {
            if (ikRotationSet[(int)goal]) return ikRotation[(int)goal];
            var bone = GetBoneTransform(BoneOf(goal));
            return bone != null ? bone.rotation : transform.rotation;
        }

        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition)
        {
            ikPosition[(int)goal] = goalPosition;
            ikPositionSet[(int)goal] = true;
        }

        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation)
        {
            ikRotation[(int)goal] = goalRotation;
            ikRotationSet[(int)goal] = true;
        }

        public float GetIKPositionWeight(AvatarIKGoal goal) => ikPositionWeight[(int)goal];

        public void SetIKPositionWeight(AvatarIKGoal goal, float value) => ikPositionWeight[(int)goal] = Mathf.Clamp01(value);

        public void SetIKRotationWeight(AvatarIKGoal goal, float value) => ikRotationWeight[(int)goal] = Mathf.Clamp01(value);

        public void SetLookAtPosition(Vector3 lookAtPosition) => this.lookAtPosition = lookAtPosition;

        public void SetLookAtWeight(float weight) => lookAtWeight = Mathf.Clamp01(weight);

        /// <summary>Each step starts from the animated pose: goals and body where the bones are.</summary>
        void ResetPose()
        {
            bodySet = false;
            Array.Clear(ikPositionSet, 0, 4);
            Array.Clear(ikRotationSet, 0, 4);
        }

        string IShown.Shown => string.Join(", ", layers.Select((l, i) => (i, state: l.next ?? l.state))
            .Where(x => x.i == 0 ? x.state != "" : x.state != "" && x.state != layers[x.i].defaultState)
            .Select(x => x.i == 0 ? x.state : "layer " + x.i + " " + x.state));

        // ---- the frame's step ----

        static void StepAll()
        {
            float dt = Time.deltaTime;
            foreach (var animator in all.ToArray())
            {
                if (animator.destroyed) all.Remove(animator);
                else if (animator.live) animator.Step(dt);
            }
        }

        internal override void OnDestroyInternal() => all.Remove(this);

        bool Running => !destroyed && gameObject.activeInHierarchy;

        void Step(float deltaTime)
        {
            ResetPose();
            float d = deltaTime * animatorSpeed;
            stepTime = d;
            for (int i = 0; i < layers.Count; i++)
            {
                TakeTransitions(i);
                Advance(i, d);
                if (!Running) return;
            }
            var scripts = gameObject.components.OfType<MonoBehaviour>().ToList();
            foreach (var m in scripts)
                if (m.live && !m.destroyed && Messages.Has(m, "OnAnimatorMove")) Messages.Send(m, "OnAnimatorMove", null, false);
            for (int i = 0; i < layers.Count; i++)
            {
                if (!layers[i].ikPass) continue;
                foreach (var m in scripts)
                    if (m.live && !m.destroyed && Messages.Has(m, "OnAnimatorIK")) Messages.Send(m, "OnAnimatorIK", i, false);
            }
        }

        bool Holds(TransitionSetup t)
        {
            int id = StringToHash(t.parameter);
            return (Value(id) != 0f) == t.value;
        }

        void TakeTransitions(int layerIndex)
        {
            var layer = layers[layerIndex];
            var active = layer.next ?? layer.state;
            foreach (var t in transitions)
            {
                if (t.layer != layerIndex || t.parameter == null) continue;
                if (t.from != null ? t.from != active : t.to == active) continue;
                if (!Holds(t)) continue;
                int id = StringToHash(t.parameter);
                if (triggers.ContainsKey(id)) parameters[id] = 0f;
                Enter(layerIndex, t.to, 0f);
                return;
            }
        }

        void Advance(int layerIndex, float d)
        {
            var layer = layers[layerIndex];
            int epoch = layer.epoch;
            if (!string.IsNullOrEmpty(layer.state))
            {
                float t0 = layer.time;
                bool fresh = layer.fresh;
                layer.time += d;
                layer.fresh = false;
                Fire(layerIndex, layer.state, t0, layer.time, fresh, epoch);
                if (layer.epoch != epoch || !Running) return;
            }
            if (layer.next != null)
            {
                float t0 = layer.nextTime;
                bool fresh = layer.nextFresh;
                layer.nextTime += d;
                layer.nextFresh = false;
                Fire(layerIndex, layer.next, t0, layer.nextTime, fresh, epoch);
                if (layer.epoch != epoch || !Running) return;
                layer.fade += d;
                if (layer.fade >= layer.fadeDuration)
                {
                    layer.state = layer.next;
                    layer.time = layer.nextTime;
                    layer.next = null;
                }
                return;
            }
            if (string.IsNullOrEmpty(layer.state) || layer.time < LengthOf(layer.state)) return;
            var exit = transitions.FirstOrDefault(t => t.layer == layerIndex && t.parameter == null && t.from == layer.state);
            if (exit != null) Enter(layerIndex, exit.to, 0f);
        }

        /// <summary>Sends the state's events whose times the state passed from t0 to t1 (each loop, for a looping state).</summary>
        void Fire(int layerIndex, string state, float t0, float t1, bool fresh, int epoch)
        {
            var setup = Find(state);
            if (setup == null || setup.events.Count == 0 || t1 < t0) return;
            float length = Math.Max(setup.length, 1e-4f);
            var due = new List<(float at, EventSetup e)>();
            foreach (var e in setup.events)
            {
                if (!setup.loop)
                {
                    if (Passed(e.time, t0, t1, fresh)) due.Add((e.time, e));
                    continue;
                }
                long first = (long)Math.Floor(t0 / length), last = Math.Min((long)Math.Floor(t1 / length), first + 1000);
                for (long n = first; n <= last; n++)
                    if (Passed(n * length + e.time, t0, t1, fresh)) due.Add((n * length + e.time, e));
            }
            foreach (var (_, e) in due.OrderBy(x => x.at))
            {
                if (layers[layerIndex].epoch != epoch || !Running) return;
                SendEvent(e, setup);
            }
        }

        static bool Passed(float at, float t0, float t1, bool fresh) => (at > t0 || (fresh && at == t0)) && at <= t1;

        /// <summary>An animation event, as the engine sends it: to every script on the object that has the function.</summary>
        void SendEvent(EventSetup e, StateSetup state)
        {
            bool received = false;
            foreach (var m in gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                if (m.destroyed) continue;
                var methods = EventMethods(m.GetType(), e.function);
                if (methods.Length == 0) continue;
                received = true;
                var method = methods.FirstOrDefault(x => x.GetParameters().Length == 1 && e.arg != null && x.GetParameters()[0].ParameterType.IsInstanceOfType(e.arg))
                             ?? methods.FirstOrDefault(x => x.GetParameters().Length == (e.arg == null ? 0 : 1))
                             ?? methods[0];
                var ps = method.GetParameters();
                var result = Messages.Invoke(method, m, ps.Length == 0 ? null : new[] { Argument(e.arg, ps[0].ParameterType) });
                if (result is IEnumerator routine) Coroutines.Start(m, routine);
            }
            if (!received)
                Debug.LogError("AnimationEvent '" + e.function + "' on animation '" + ClipOf(state.name).name + "' has no receiver! Are you missing a component?");
        }

        /// <summary>The event's argument in the parameter's type; with none, the type's blank value ("" for a string).</summary>
        static object Argument(object arg, Type type)
        {
            if (arg == null) return type == typeof(string) ? "" : type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(arg)) return arg;
            if (type == typeof(string)) return arg.ToString();
            try
            {
                if (type.IsEnum) return Enum.ToObject(type, Convert.ToInt32(arg));
                if (arg is IConvertible) return Convert.ChangeType(arg, type, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is OverflowException) { }
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }

        static MethodInfo[] EventMethods(Type type, string name)
        {
            if (eventMethods.TryGetValue((type, name), out var found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            var list = new List<MethodInfo>();
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                list.AddRange(t.GetMethods(flags).Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition
                                                             && !list.Any(o => o.GetBaseDefinition() == m.GetBaseDefinition())));
            return eventMethods[(type, name)] = list.ToArray();
        }
    }
}
