using UnityEngine;

public class HeadLookTarget : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] private Animator animator;
    [SerializeField] private GameObject targetObj;

    [SerializeField, Range(0f, 1f)] private float weight;

    /// <summary>
    /// Called only when the Animator layer has IK Pass enabled. A weight of 0 turns the look-at
    /// off.
    /// </summary>
    private void OnAnimatorIK(int layerIndex)
    {
        animator.SetLookAtPosition(targetObj.transform.position);
        animator.SetLookAtWeight(weight);
    }
}
