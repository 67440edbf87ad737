using UnityEngine;

/// <summary>
/// Runs in edit mode too, so cutscene IK can be previewed without entering play mode.
/// </summary>
[ExecuteAlways]
public class MyCinematicIkManager : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] private Animator animator;
    /// <summary>
    /// When set, this instance only forwards its goals and weights to the target and applies no IK
    /// itself.
    /// </summary>
    [SerializeField] private MyCinematicIkManager targetIkManager;

    [Header("Right Hand")]
    public bool isRightHandIKActive;
    public GameObject rightHandIKGoal;
    [Range(0f, 1f)] public float rightHandPositionWeight;

    [Header("Left Hand")]
    public bool isLeftHandIKActive;
    public GameObject leftHandIKGoal;
    [Range(0f, 1f)] public float leftHandPositionWeight;

    [Header("Right Foot")]
    public bool isRightFootIKActive;
    public GameObject rightFootIKGoal;
    [Range(0f, 1f)] public float rightFootPositionWeight;

    [Header("Left Foot")]
    public bool isLeftFootIKActive;
    public GameObject leftFootIKGoal;
    [Range(0f, 1f)] public float leftFootPositionWeight;

    private void OnEnable()
    {
        if (targetIkManager != null)
        {
            // Goals are copied only on enable. Later changes here reach the target only after
            // re-enabling.
            targetIkManager.rightHandIKGoal = rightHandIKGoal;
            targetIkManager.leftHandIKGoal = leftHandIKGoal;

            targetIkManager.rightFootIKGoal = rightFootIKGoal;
            targetIkManager.leftFootIKGoal = leftFootIKGoal;
        }
        else
            animator.Update(0);
    }

    /// <summary>
    /// Weights are forwarded every frame, so animating them here, for example from a timeline,
    /// drives the target.
    /// </summary>
    private void LateUpdate()
    {
        if (targetIkManager != null)
        {
            targetIkManager.rightHandPositionWeight = rightHandPositionWeight;
            targetIkManager.leftHandPositionWeight = leftHandPositionWeight;

            targetIkManager.rightFootPositionWeight = rightFootPositionWeight;
            targetIkManager.leftFootPositionWeight = leftFootPositionWeight;
        }
    }

    private void OnAnimatorIK(int layerIndex)
    {
        if (targetIkManager == null)
        {
            // The position weight also serves as the rotation weight. Inactive limbs or zero
            // weights leave the Animator's weight untouched.
            if (isRightHandIKActive && rightHandPositionWeight > 0)
            {
                animator.SetIKPositionWeight(AvatarIKGoal.RightHand, rightHandPositionWeight);
                animator.SetIKRotationWeight(AvatarIKGoal.RightHand, rightHandPositionWeight);
            }

            if (isLeftHandIKActive && leftHandPositionWeight > 0)
            {
                animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, leftHandPositionWeight);
                animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, leftHandPositionWeight);
            }

            if (isRightFootIKActive && rightFootPositionWeight > 0)
            {
                animator.SetIKPositionWeight(AvatarIKGoal.RightFoot, rightFootPositionWeight);
                animator.SetIKRotationWeight(AvatarIKGoal.RightFoot, rightFootPositionWeight);
            }

            if (isLeftFootIKActive && leftFootPositionWeight > 0)
            {
                animator.SetIKPositionWeight(AvatarIKGoal.LeftFoot, leftFootPositionWeight);
                animator.SetIKRotationWeight(AvatarIKGoal.LeftFoot, leftFootPositionWeight);
            }

            if (enabled)
            {
                // An active limb with weight above 0 needs its goal object assigned.
                if (isRightHandIKActive && rightHandPositionWeight > 0)
                {
                    animator.SetIKPosition(AvatarIKGoal.RightHand, rightHandIKGoal.transform.position);
                    animator.SetIKRotation(AvatarIKGoal.RightHand, rightHandIKGoal.transform.rotation);
                }

                if (isLeftHandIKActive && leftHandPositionWeight > 0)
                {
                    animator.SetIKPosition(AvatarIKGoal.LeftHand, leftHandIKGoal.transform.position);
                    animator.SetIKRotation(AvatarIKGoal.LeftHand, leftHandIKGoal.transform.rotation);
                }

                if (isRightFootIKActive && rightFootPositionWeight > 0)
                {
                    animator.SetIKPosition(AvatarIKGoal.RightFoot, rightFootIKGoal.transform.position);
                    animator.SetIKRotation(AvatarIKGoal.RightFoot, rightFootIKGoal.transform.rotation);
                }

                if (isLeftFootIKActive && leftFootPositionWeight > 0)
                {
                    animator.SetIKPosition(AvatarIKGoal.LeftFoot, leftFootIKGoal.transform.position);
                    animator.SetIKRotation(AvatarIKGoal.LeftFoot, leftFootIKGoal.transform.rotation);
                }
            }
        }
    }
}
