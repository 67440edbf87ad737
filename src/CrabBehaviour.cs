/*
 * Drives a crab that wanders on the NavMesh around the spot where it was last enabled, and charges
 * the player when close unless the difficulty is Easy. A repeating coroutine calls AI every
 * refreshRateSec. Each tick picks a destination, then RotateAndMove turns the pivot and hands the
 * destination to the agent, and CheckIfReachedDestination clears isMoving once the path is done.
 * isMoving, mirrored to the animator, stops a new destination from being picked while the crab is
 * still walking. GetDamaged shuts the crab down and hands control to the respawn checker; Restore
 * turns it back on, which reruns OnEnable.
 */
using UnityEngine;
using UnityEngine.AI;
using Common;
using System.Collections;
using System.Collections.Generic;

public class CrabBehaviour : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] private Animator animator = null;
    [SerializeField] private ItemBase itemBase = null;
    [SerializeField] private InteractionInfo info = null;
    [SerializeField] private NavMeshAgent agent = null;
    [SerializeField] private Transform pivot = null;
    [SerializeField] private DistanceOptimizer distanceOptimizer = null;
    [SerializeField] private RespawnChecker respawnChecker = null;
    [SerializeField] private LayerMask navMeshLayer;

    [Header("Settings")]
    [SerializeField] private float movementRadius = 6;
    [SerializeField] private float attackRadius = 3;
    [SerializeField] private float refreshRateSec = 3;
    [SerializeField] private float maxRotationAngle = 25;
    [SerializeField] private float rotationTimeSec = .25f;

    [Header("Info")]
    [SerializeField] private Vector3 destination = Vector3.zero;
    [SerializeField] private float playerDistance;
    [SerializeField] private bool isMoving = false;

    [Header("Debug")]
    [SerializeField] private bool showGizmo;

    private Vector3 startPosition;
    private Vector3 randomDirection;
    private Vector3 newDirection;
    private Vector3 direction;
    private Quaternion lookRotation;
    private Quaternion startRotation;
    private NavMeshHit navHit;
    private float angle;
    private float timeElapsed;
    private bool isLoaded;

    private void OnEnable()
    {
        // On the first enable only, the crab snaps to the nearest NavMesh point within 50 units
        // and turns the agent on; if no point is found, isLoaded stays false and AI does nothing
        // until a later enable succeeds.
        if(!isLoaded && NavMesh.SamplePosition(transform.position, out navHit, 50, NavMesh.AllAreas))
        {
            transform.position = navHit.position;
            isLoaded = true;
            agent.enabled = true;
        }
        
        // The wander centre is reset to the current spot on every enable, and the destination
        // starts at the crab's own position.
        startPosition = transform.position;
        destination = transform.position;

        // Stopping first keeps a re-enable from running two update loops at once.
        StopAllCoroutines();
        StartCoroutine(UpdateAsync());
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    private void OnTriggerEnter(Collider collider)
    {
        // Contact damages the player only when bone mode is off and this crab is alive.
        if (collider.CompareTag("Player") && !Player.instance.isBoneModeActive)
        {
            if (collider.CompareTag("Player") && !itemBase.isDead)
            {
                Player.instance.GetDamaged(itemBase.item.Damage, true, true, true, 1f);
            }
        }
    }

    private IEnumerator UpdateAsync()
    {
        while (true)
        {
            AI();
            yield return new WaitForSeconds(refreshRateSec);
        }
    }

    private void AI()
    {
        if (!isLoaded)
        {
            return;
        }

        SetNewDestination();

        StartCoroutine(RotateAndMove());
    }

    private void SetNewDestination()
    {
        if (isMoving) return;

        playerDistance = Helper.GetDistance(Player.instance.position, transform.position);

        // The lower bound of .1 leaves out a player standing at the crab's own position.
        if (playerDistance <= attackRadius && playerDistance > .1f)
        {
            // Player is in Attack Radius, Attack
            if (!GameMode.Difficulty.Equals(GameDifficulty.Easy))
            {
                destination = Player.instance.position;
                return;
            }
        }

        // Random points within movementRadius of startPosition are drawn and snapped to the
        // NavMesh until the direction to the point lies within maxRotationAngle of straight ahead
        // or straight behind. With maxRotationAngle 25, angles of 30 or 150 are redrawn while 20
        // or 160 are accepted, so the crab mostly travels along its forward axis in either
        // direction.
        do
        {
            randomDirection = UnityEngine.Random.insideUnitSphere * movementRadius;
            randomDirection += startPosition;

            NavMesh.SamplePosition(randomDirection, out navHit, movementRadius, NavMesh.AllAreas);
            destination = navHit.position;

            newDirection = (destination - transform.position).normalized;

            angle = Vector3.Angle(transform.forward, newDirection);
        }
        while (angle > maxRotationAngle && angle < 180 - maxRotationAngle);
    }

    private IEnumerator RotateAndMove()
    {
        SetIsMoving(true);

        direction = (destination - transform.position).normalized;

        angle = Vector3.Angle(transform.forward, direction);

        // A destination behind the crab (more than 90°) is faced by looking the opposite way, so
        // the turn never exceeds 90°.
        if (angle > 90)
        {
            lookRotation = Quaternion.LookRotation(-direction);
        }
        else
        {
            lookRotation = Quaternion.LookRotation(direction);
        }

        startRotation = pivot.rotation;
        timeElapsed = 0;

        while (timeElapsed < rotationTimeSec)
        {
            // The pivot blends from its current rotation to the look rotation plus a 90° yaw over
            // rotationTimeSec. The set after the loop lands exactly on the target, because the
            // last frame's fraction stays below 1.
            pivot.rotation = Quaternion.Slerp(startRotation, (lookRotation * Quaternion.Euler(0, 90, 0)), timeElapsed / rotationTimeSec);
            timeElapsed += Time.deltaTime;
            yield return null;
        }

        pivot.rotation = lookRotation * Quaternion.Euler(0, 90, 0);

        // The agent starts moving only after the turn has finished.
        agent.SetDestination(destination);

        StartCoroutine(CheckIfReachedDestination());
    }

    private IEnumerator CheckIfReachedDestination()
    {
        while (true)
        {
            // remainingDistance can read small before a new path is computed, so pathPending is
            // also checked before arrival is declared.
            if (agent.remainingDistance <= agent.stoppingDistance) //done with path
            {
                if (!agent.pathPending)
                {
                    SetIsMoving(false);
                    yield break;
                }
            }
            yield return null;
        }
    }

    public void GetDamaged()
    {
        // Further hits on a dead crab do nothing.
        if (itemBase.isDead) return;

        SoundManager.instance.AnimalAudioPlayer.Play(SoundType.CrabCrack, true, false, false, 0f, 0f, 25f);
        itemBase.isDead = true;
        
        // The interaction info is switched on only when PrepareLootItems returns true.
        if(Helper.PrepareLootItems(itemBase, transform))
        {
            info.isDisabled = false;
        }

        QuestManager.instance.Death(ItemId.Crab);
        
        // Coroutines are stopped before isMoving is cleared, so the arrival check cannot run
        // again. Disabling this component ends its update loop, and respawnChecker takes over.
        StopAllCoroutines();

        SetIsMoving(false);

        agent.enabled = false;
        enabled = false;
        distanceOptimizer.enabled = false;
        respawnChecker.enabled = true;
    }

    public void Restore()
    {
        respawnChecker.enabled = false;
        itemBase.isDead = false;
        itemBase.hidenForPointer = false;

        // Colliders are set back to triggers so that OnTriggerEnter contact damage works again.
        Helper.SetAllCollidersTriger(gameObject, true);

        agent.enabled = true;
        distanceOptimizer.enabled = true;
        // Enabling this component, with the object activated last, triggers OnEnable, which
        // restarts the AI loop around the current position. isLoaded stays true, so the NavMesh
        // snap is not repeated.
        enabled = true;

        info.isDisabled = true;

        gameObject.SetActive(true);
    }

    private void SetIsMoving(bool newValue)
    {
        isMoving = newValue;
        // Keeps the animator's walking state in step with the flag.
        animator.SetBool(Keys.Animator.Animal.Crab.IsMoving, isMoving);
    }
}
