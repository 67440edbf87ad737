// Stand-in for the third-person controller asset's ThirdPersonSystem: the component on the character that
// runs its abilities. Every frame it asks the active ability whether to leave (TryExitAbility, or its
// state's end with m_FinishOnAnimationEnd) and the others whether to enter (TryEnterAbility), in the order
// of the components on the object: an ability earlier than the active one replaces it, Locomotion is the
// fallback. It runs the active ability's UpdateAbility each frame and FixedUpdateAbility each fixed step,
// and with the ability's root motion lets the animator's movement drive the body (OnAnimatorMove).
// After each physics step it keeps the character out of the solids it does not step onto (a wall, bars,
// a step's side), then finds the ground with a short ray below the feet and keeps a falling body on it.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using StandIn;
using UnityEngine;

namespace MelraTo.ThirdPersonSystem
{
    public class ThirdPersonSystem : MonoBehaviour
    {
        /// <summary>How far below the feet the ground still counts, unless an ability sets it.</summary>
        const float DefaultGroundCheckDistance = 0.3f;

        /// <summary>The ground ray starts this high above the feet (more when falling fast).</summary>
        const float GroundRayLift = 0.5f;

        /// <summary>A body rising faster than this (m/s) is off the ground.</summary>
        const float RisingSpeed = 1f;

        public Rigidbody m_Rigidbody;
        public CapsuleCollider m_Capsule;

        /// <summary>The controllers that take part in the physics steps (enabled, on active objects).</summary>
        static readonly List<ThirdPersonSystem> live = new List<ThirdPersonSystem>();
        static bool hooked;

        readonly List<ThirdPersonAbility> abilities = new List<ThirdPersonAbility>();
        AnimatorManager animatorManager;
        InputManager inputManager;
        float groundCheckDistance = DefaultGroundCheckDistance;
        bool capsuleChanged;
        float capsuleHeight, capsuleRadius;
        Vector3 capsuleCenter;

        public bool IsGrounded { get; set; }

        public RaycastHit GroundHitInfo { get; private set; }

        public ThirdPersonAbility ActiveAbility { get; private set; }

        public InputManager InputManager => inputManager ?? (inputManager = new InputManager());

        internal AnimatorManager AnimatorManager
        {
            get
            {
                if (animatorManager == null || animatorManager.Owner != this) animatorManager = new AnimatorManager(this);
                return animatorManager;
            }
        }

        /// <summary>A copy (Instantiate) starts afresh: no active ability, its own parts.</summary>
        void Awake()
        {
            ActiveAbility = null;
            IsGrounded = false;
            GroundHitInfo = default;
            capsuleChanged = false;
            groundCheckDistance = DefaultGroundCheckDistance;
            TakeParts();
        }

        void OnEnable()
        {
            if (!hooked)
            {
                // The physics world hooks its step first, so the ground is found where the step left the body.
                RuntimeHelpers.RunClassConstructor(typeof(PhysicsWorld).TypeHandle);
                Host.FixedStep += AfterPhysicsStep;
                hooked = true;
            }
            if (!live.Contains(this)) live.Add(this);
        }

        void OnDisable() => live.Remove(this);

        void OnDestroy() => live.Remove(this);

        void Start()
        {
            if (m_Rigidbody == null || m_Capsule == null) TakeParts();
            FindAbilities();
            CheckGround();
            if (ActiveAbility == null) Switch(Fallback());
        }

        void Update()
        {
            FindAbilities();
            var fallback = Fallback();
            if (ActiveAbility == null) Switch(fallback);

            var active = ActiveAbility;
            ThirdPersonAbility left = null;
            if (active != null && active != fallback)
            {
                bool leave = active.TryExitAbility();
                if (!leave && active.AnimationEnded) leave = true;
                if (leave && ActiveAbility == active)
                {
                    Switch(fallback);
                    left = active;
                }
            }

            // Every other ability is asked (but the one that has just left), so that the checks with side
            // effects (swimming) run every frame; the first that wants to enter does, if it comes before the
            // active one or the fallback is active.
            ThirdPersonAbility entering = null;
            bool beforeActive = true;
            foreach (var ability in abilities)
            {
                if (ability == ActiveAbility) { beforeActive = false; continue; }
                if (ability == fallback || ability == left || ability == null || !ability.enabled) continue;
                if (ability.TryEnterAbility() && entering == null && (beforeActive || ActiveAbility == fallback || ActiveAbility == null))
                    entering = ability;
            }
            if (entering != null) Switch(entering);

            if (ActiveAbility != null)
            {
                ActiveAbility.UpdateAbility();
                AnimatorManager.SetRootMotion(ActiveAbility.UsesRootMotion);
            }
        }

        void FixedUpdate()
        {
            if (ActiveAbility != null) ActiveAbility.FixedUpdateAbility();
        }

        /// <summary>With root motion, the animation moves the body: its step's movement becomes the
        /// horizontal velocity (and the vertical one, with vertical root motion), and its turn turns the
        /// character (with rotation root motion).</summary>
        void OnAnimatorMove()
        {
            var ability = ActiveAbility;
            var animator = AnimatorManager.Animator;
            if (ability == null || !ability.UsesRootMotion || animator == null || Time.deltaTime <= 0f) return;
            if (ability.UsesRotationRootMotion) transform.rotation = animator.deltaRotation * transform.rotation;
            if (m_Rigidbody == null || m_Rigidbody.isKinematic) return;
            var velocity = animator.deltaPosition / Time.deltaTime;
            if (!ability.UsesVerticalRootMotion) velocity.y = m_Rigidbody.velocity.y;
            m_Rigidbody.velocity = velocity;
        }

        public void SetKinematic(bool isKinematic)
        {
            if (m_Rigidbody != null) m_Rigidbody.isKinematic = isKinematic;
        }

        /// <summary>How far below the feet the ground counts, until the active ability ends.</summary>
        public void SetGroundCheckDistance(float distance) => groundCheckDistance = distance;

        /// <summary>Turns the character to the main camera's heading.</summary>
        public void RotateByCamera()
        {
            var camera = Camera.main;
            if (camera == null) return;
            var forward = camera.transform.forward;
            forward.y = 0f;
            if (forward.sqrMagnitude > 1e-8f) transform.rotation = Quaternion.LookRotation(forward.normalized, Vector3.up);
        }

        /// <summary>Resizes the capsule until the active ability ends.</summary>
        public void ChangeCapsuleSize(float height, Vector3 center, float radius)
        {
            if (m_Capsule == null) return;
            if (!capsuleChanged)
            {
                capsuleChanged = true;
                capsuleHeight = m_Capsule.height;
                capsuleCenter = m_Capsule.center;
                capsuleRadius = m_Capsule.radius;
            }
            m_Capsule.height = height;
            m_Capsule.center = center;
            m_Capsule.radius = radius;
        }

        /// <summary>The rigidbody and the capsule on the character's object.</summary>
        void TakeParts()
        {
            m_Rigidbody = GetComponent<Rigidbody>();
            m_Capsule = GetComponent<CapsuleCollider>();
            if (m_Rigidbody != null) m_Rigidbody.controlled = true;
        }

        /// <summary>The abilities on the object, in the order of the components; each given this controller.</summary>
        void FindAbilities()
        {
            GetComponents(abilities);
            foreach (var ability in abilities)
                if (!ability.IsBound) ability.Bind(this);
        }

        /// <summary>The Locomotion component itself (not an ability built on it).</summary>
        ThirdPersonAbility Fallback()
        {
            foreach (var ability in abilities)
                if (ability != null && ability.GetType() == typeof(Locomotion)) return ability;
            return null;
        }

        /// <summary>Leaves the active ability (what it changed of the body is put back) and enters the next.</summary>
        void Switch(ThirdPersonAbility next)
        {
            var previous = ActiveAbility;
            if (previous == next) return;
            if (previous != null) previous.OnExitAbility();
            groundCheckDistance = DefaultGroundCheckDistance;
            if (capsuleChanged && m_Capsule != null)
            {
                m_Capsule.height = capsuleHeight;
                m_Capsule.center = capsuleCenter;
                m_Capsule.radius = capsuleRadius;
            }
            capsuleChanged = false;
            ActiveAbility = next;
            if (next != null) next.OnEnterAbility();
        }

        static void AfterPhysicsStep()
        {
            foreach (var system in live.ToArray())
                if (!system.destroyed && system.isActiveAndEnabled)
                {
                    system.KeepOutOfWalls();
                    system.CheckGround();
                }
        }

        /// <summary>The moving capsule, above the height the ground check steps onto, is put out of the solid
        /// colliders (not the character's own) the level way, round another upright capsule, and its motion
        /// into them stops.</summary>
        void KeepOutOfWalls()
        {
            var body = m_Rigidbody;
            if (body == null || body.isKinematic || m_Capsule == null || !m_Capsule.enabled) return;
            var capsule = m_Capsule.bounds;
            float bottom = transform.position.y + GroundRayLift + 0.01f;
            if (capsule.max.y <= bottom) return;
            var centre = new Vector3(capsule.center.x, (bottom + capsule.max.y) / 2f, capsule.center.z);
            var half = new Vector3(capsule.extents.x, (capsule.max.y - bottom) / 2f, capsule.extents.z);
            var level = Physics.Axes(Quaternion.identity);
            var reach = new Bounds(centre, half * 2f);
            foreach (var wall in PhysicsWorld.LiveColliders())
            {
                if (wall.isTrigger || !wall.WorldBounds().Intersects(reach) || wall.transform.IsChildOf(transform)) continue;
                if (!Physics.BoxPenetration((centre, level, half), wall.OrientedBox(), true, out var push, out float depth) || push == Vector3.zero) continue;
                if (wall is CapsuleCollider round && round.direction == 1)
                {
                    var apart = centre - round.bounds.center;
                    apart.y = 0f;
                    depth = half.x + round.bounds.extents.x - apart.magnitude;
                    if (depth <= 0f) continue;
                    push = apart.sqrMagnitude > 1e-8f ? apart.normalized : push;
                }
                transform.position += push * depth;
                centre += push * depth;
                body.Stop(push);
            }
        }

        /// <summary>A ray down from above the feet: the ground is the nearest collider (not the character's
        /// own, not a trigger) within the check distance below them. A body that falls with gravity is
        /// put back onto it.</summary>
        void CheckGround()
        {
            var body = m_Rigidbody;
            bool moving = body != null && !body.isKinematic;
            float fall = moving ? Mathf.Max(0f, -body.velocity.y) : 0f;
            float lift = GroundRayLift + fall * Time.fixedDeltaTime;
            if (moving && body.velocity.y > RisingSpeed)
            {
                IsGrounded = false;
                GroundHitInfo = default;
                return;
            }

            var feet = transform.position;
            var hits = Physics.RaycastAll(new Ray(feet + Vector3.up * lift, Vector3.down), lift + groundCheckDistance,
                Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore);
            RaycastHit ground = default;
            bool found = false;
            foreach (var hit in hits)
            {
                if (hit.collider.transform.IsChildOf(transform)) continue;
                ground = hit;
                found = true;
                break;
            }
            IsGrounded = found;
            GroundHitInfo = ground;
            if (!found || !moving || !body.useGravity) return;

            float gap = ground.distance - lift;
            if (Mathf.Abs(gap) > 1e-5f) transform.position = feet - Vector3.up * gap;
            if (body.velocity.y < 0f) body.velocity = new Vector3(body.velocity.x, 0f, body.velocity.z);
        }
    }
}
