using UnityEngine;

/// <summary>
/// The raft's oar. Raft sets the speed targets every frame it is driven and clears them when the
/// player lets go; the oar eases its animator's Horizontal and Vertical parameters toward them at
/// changeSpeed a second, so the paddling follows turning and speed. SetHandedState tells the
/// animator whether the player holds the oar.
/// </summary>
public class Oar : MonoBehaviour
{
    private static readonly int Horizontal = Animator.StringToHash("Horizontal");
    private static readonly int Vertical = Animator.StringToHash("Vertical");
    private static readonly int IsHanded = Animator.StringToHash("IsHanded");

    [Header("Referances")]
    public Animator animator;

    [Header("Settings")]
    [SerializeField] private float changeSpeed = 2f;

    [Header("Info")]
    public float horizontalSpeedTarget;
    public float verticalSpeedTarget;
    [SerializeField] private float horizontalSpeed;
    [SerializeField] private float verticalSpeed;

    private void Update()
    {
        horizontalSpeed = Mathf.MoveTowards(horizontalSpeed, horizontalSpeedTarget, changeSpeed * Time.deltaTime);
        verticalSpeed = Mathf.MoveTowards(verticalSpeed, verticalSpeedTarget, changeSpeed * Time.deltaTime);

        animator.SetFloat(Horizontal, horizontalSpeed);
        animator.SetFloat(Vertical, verticalSpeed);
    }

    public void SetHandedState(bool isHanded)
    {
        animator.SetBool(IsHanded, isHanded);
    }
}
