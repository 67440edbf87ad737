/*
 * Moves a fish between randomly chosen patrol points and turns it into a lootable dead-fish item
 * when hit. Each frame Update eases the speed, swaps to a new random point once the fish is close
 * enough, aims and swims forward, then eases the rotation toward that aim. MoveToDestinationPoint
 * and CheckPosition share turningDistanceIncreased, so a fish that keeps circling within one unit
 * of its point eventually gives up on it. GetDamaged ends this loop and hands the body to physics.
 */
using UnityEngine;
using Common;
using FSG.MeshAnimator.Snapshot;

public class FishController : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] private    ItemBase                itemBase;
    [SerializeField] private    Transform[]             PatrolPoints;
    [Header("Animation")]
    [SerializeField] private    SnapshotMeshAnimator    animator;
    [Header("Settings")]
    public                      float                   speedNormal = 1.5f;
    public                      float              turningSpeed = 1f; 
    [Header("Gizmo")]
    [SerializeField] private    bool                    showGizmos;
    [HideInInspector] public    Transform               destinationPoint;
    [HideInInspector] public    Transform               previousDestPoint;
    [HideInInspector] public    float                   speed;
    /// <summary>
    /// Switch threshold read by CheckPosition: reset to turningDistanceNormal whenever the fish is
    /// a unit or more from its target, and grown by one unit per second while it is closer.
    /// </summary>
    [HideInInspector] public    float                   turningDistanceIncreased;
    [HideInInspector] public    float                   turningDistanceNormal;
    private                     Rigidbody               rb;
    private                     Quaternion              targetRotation;
    private                     bool                    isRotating;

    private void OnEnable()
    {
        SwimToNextRandomDestination();
    }

    private void Update()
    {
        // CheckPosition may replace destinationPoint before MoveToDestinationPoint aims at it, and
        // LookingAt applies the rotation that LookAt has just requested.
        UpdateSpeed();
        CheckPosition();
        MoveToDestinationPoint();
        LookingAt();
    }

    public void SwimToNextRandomDestination()
    {
        destinationPoint = GetRandomPatrolPoint();

        while (destinationPoint.localPosition == transform.localPosition)
            destinationPoint = GetRandomPatrolPoint();
    }

    private Transform GetRandomPatrolPoint()
    {
        return PatrolPoints[Random.Range(0, PatrolPoints.Length)];
    }

    public void GetDamaged()
    {
        if (itemBase.isDead)
            return;

        animator.enabled = false;
        itemBase.itemId = ItemId.DeadFish;
        itemBase.item = new Item(ItemId.DeadFish, 1);
        itemBase.isDead = true;

        Helper.PrepareLootItems(itemBase, transform);

        QuestManager.instance.Catch(ItemId.Fish);

        // Disabling the component stops Update, so the AI no longer steers; the Rigidbody's high
        // drag lets the body settle slowly.
        enabled = false;

        rb = gameObject.AddComponent<Rigidbody>();

        rb.drag = 20f;
        rb.angularDrag = 50f;
    }

    #region FishAI

    private void MoveToDestinationPoint()
    {
        LookAt(destinationPoint.position);
        transform.Translate(Vector3.forward * Time.deltaTime * speed);

        // With turningDistanceNormal 0.5 and the fish hovering 0.8 units away, the threshold
        // climbs to 0.8 in about 0.3 s, and CheckPosition then picks a new point.
        if (GetDistanceToTarget() < 1f) {
            turningDistanceIncreased += 1f * Time.deltaTime;
            return;
        }
        turningDistanceIncreased = turningDistanceNormal;
    }

    private void LookAt(Vector3 viewPoint)
    {
        targetRotation = Quaternion.LookRotation(viewPoint - transform.position, Vector3.up);
        isRotating = true;
    }

    private void LookingAt()
    {
        if (isRotating)
        {
            transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, Time.deltaTime * turningSpeed);

            if (transform.rotation.eulerAngles == targetRotation.eulerAngles)
                isRotating = false;
        }
    }

    private void CheckPosition()
    {
        if (GetDistanceToTarget() <= turningDistanceIncreased)
        {
            previousDestPoint = destinationPoint;
            SwimToNextRandomDestination();
        }
    }

    private float GetDistanceToTarget()
    {
        return Helper.GetDistance(destinationPoint.position, transform.position);
    }

    private void UpdateSpeed()
    {
        // With t = Time.deltaTime, about 1.7% of the gap closes per frame at 60 fps.
        speed = Mathf.Lerp(speed, speedNormal, Time.deltaTime);
    }

    #endregion
}
