/*
 * Switches a humanoid between animation and a physics ragdoll, then blends it back to animation.
 * Activate makes the bone rigidbodies dynamic and turns the Animator off. Deactivate records every
 * bone's pose and the fallen hip, head and feet, makes the bodies kinematic, re-enables the
 * Animator and fires a get-up trigger. LateUpdate then moves and turns the root under the fallen
 * body and blends the recorded pose into the animated one. The state only steps from animated to
 * ragdolled to blendToAnim and back to animated.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class RagdollHelper : MonoBehaviour
{
    private enum RagdollState { animated = 0, ragdolled = 1, blendToAnim = 2}

    [Header("Referances")]
    [SerializeField] private Animator anim;
    [SerializeField] private Transform root;
    [Header("Settings")]
    [SerializeField][Range(0, 1)] private float ragdollToMecanimBlendTime = 0.8f;
    /// <summary>
    /// Seconds after Deactivate during which the root is realigned with the fallen body while the
    /// bones stay fully on the recorded ragdoll pose.
    /// </summary>
    [SerializeField][Range(0, 1)] private float mecanimToGetUpTransitionTime = 0.2f;
    [Header("Animator")]
    [SerializeField] private string GetUpFromFront;
    [SerializeField] private string GetUpFromBack;
    [Header("Debug / Info")]
    [SerializeField] private RagdollState state;
    private float ragdollBlendAmount;
    private float ragdollingEndTime;
    private RaycastHit[] hits;
    /// <summary>
    /// Filled once in Start with every transform under root, root included. Each entry holds the
    /// pose recorded by Deactivate.
    /// </summary>
    private List<BodyPart> bodyParts = new List<BodyPart>();
    private Vector3 ragdolledHipPosition, ragdolledHeadPosition, ragdolledFeetPosition;
    private Vector3 animatedToRagdolled, newRootPosition, ragdolledDirection, 
                    meanFeetPosition, animatedDirection;

    private void Start()
    {
        // Starts with the ragdoll bodies kinematic and their colliders as triggers, so they do not
        // act on the animated character.
        SetKinematic(true);
        Component[] ragdollComponents = root.GetComponentsInChildren(typeof(Transform));
        foreach (Component c in ragdollComponents)
        {
            BodyPart bodyPart = new BodyPart();
            bodyPart.transform = c as Transform;
            bodyParts.Add(bodyPart);
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.J))
        {
            Deactivate();
        }
        else if(Input.GetKeyDown(KeyCode.H))
        {
            Activate();
        }
    }

    private void LateUpdate()
    {
        if (state == RagdollState.blendToAnim)
        {
            // During the transition window, the root is moved and turned every frame after the
            // Animator has posed the bones. This makes the animated hips land where the ragdoll
            // hips lay.
            if (Time.time <= ragdollingEndTime + mecanimToGetUpTransitionTime)
            {
                animatedToRagdolled = ragdolledHipPosition - anim.GetBoneTransform(HumanBodyBones.Hips).position;
                newRootPosition = transform.position + animatedToRagdolled;

                // The ray is cast straight down from the new root, and hits on the character's own
                // children are skipped. The highest remaining hit sets the root height, and zero
                // is kept when nothing else is hit or every hit is lower.
                hits = Physics.RaycastAll(new Ray(newRootPosition, Vector3.down));
                newRootPosition.y = 0;

                foreach (RaycastHit hit in hits)
                {
                    if (!hit.transform.IsChildOf(transform))
                    {
                        newRootPosition.y = Mathf.Max(newRootPosition.y, hit.point.y);
                    }
                }

                transform.position = newRootPosition;

                // Both facing directions are flattened so the turn is only about the vertical
                // axis. The ragdoll uses its toes and the animation uses its feet as the foot
                // point.
                ragdolledDirection = ragdolledHeadPosition - ragdolledFeetPosition;
                ragdolledDirection.y = 0;

                meanFeetPosition = 0.5f * (anim.GetBoneTransform(HumanBodyBones.LeftFoot).position
                                    + anim.GetBoneTransform(HumanBodyBones.RightFoot).position);
                animatedDirection = anim.GetBoneTransform(HumanBodyBones.Head).position - meanFeetPosition;
                animatedDirection.y = 0;

                transform.rotation *= Quaternion.FromToRotation(animatedDirection.normalized, ragdolledDirection.normalized);
            }

            // This is the weight on the recorded pose. It is above one and clamped to one during
            // the transition window, then falls to zero over ragdollToMecanimBlendTime. With 0.2
            // and 0.8, 0.6 seconds after Deactivate gives 1 - 0.4 / 0.8 = 0.5.
            ragdollBlendAmount = 1.0f - (Time.time - ragdollingEndTime - mecanimToGetUpTransitionTime) / ragdollToMecanimBlendTime;
            ragdollBlendAmount = Mathf.Clamp01(ragdollBlendAmount);

            foreach (BodyPart b in bodyParts)
            {
                if (b.transform != transform)
                {
                    // Only the hips are blended back in position; every other bone is only
                    // rotated.
                    if (b.transform == anim.GetBoneTransform(HumanBodyBones.Hips))
                    {
                        b.transform.position = Vector3.Lerp(b.transform.position, b.storedPosition, ragdollBlendAmount);
                    }

                    b.transform.rotation = Quaternion.Slerp(b.transform.rotation, b.storedRotation, ragdollBlendAmount);
                }
            }

            if (ragdollBlendAmount == 0)
            {
                state = RagdollState.animated;
                return;
            }
        }
    }

    private void SetKinematic(bool newValue)
    {
        Component[] components = root.GetComponentsInChildren(typeof(Rigidbody));

        foreach (Component c in components)
        {
            (c as Rigidbody).isKinematic = newValue;
        }

        Component[] components2 = root.GetComponentsInChildren(typeof(Rigidbody));

        foreach (Component c in components2)
        {
            // Colliders on the rigidbody objects become triggers while kinematic and solid while
            // dynamic.
            if(c.GetComponent<Collider>() != null)
            {
                c.GetComponent<Collider>().isTrigger = newValue;
            }
        }
    }

    public void Activate()
    {
        if (state == RagdollState.animated)
        {
            SetKinematic(false);
            anim.enabled = false;
            state = RagdollState.ragdolled;
        }
    }

    public void Deactivate()
    {
        if (state == RagdollState.ragdolled)
        {
            SetKinematic(true);
            ragdollingEndTime = Time.time;
            anim.enabled = true;
            state = RagdollState.blendToAnim;

            // Recorded now, while the bones still hold the ragdoll pose, as the blend source that
            // LateUpdate fades out.
            foreach (BodyPart b in bodyParts)
            {
                b.storedPosition = b.transform.position;
                b.storedRotation = b.transform.rotation;
            }

            ragdolledFeetPosition = 0.5f * (anim.GetBoneTransform(HumanBodyBones.LeftToes).position
                                            + anim.GetBoneTransform(HumanBodyBones.RightToes).position);
            ragdolledHeadPosition = anim.GetBoneTransform(HumanBodyBones.Head).position;
            ragdolledHipPosition = anim.GetBoneTransform(HumanBodyBones.Hips).position;

            Transform chest = anim.GetBoneTransform(HumanBodyBones.Chest);

            // A chest forward vector pointing up means the body lies on its back.
            if (chest.forward.y > 0)
            {
                anim.SetTrigger(GetUpFromBack);
            }
            else
            {
                anim.SetTrigger(GetUpFromFront);
            }
        }
    }

    public class BodyPart
    {
        public Transform transform;
        public Vector3 storedPosition;
        public Quaternion storedRotation;
    }
}
