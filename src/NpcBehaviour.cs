/*
 * Runs one NPC in a Unity scene. Each frame it picks a behaviour by the in-game hour, steps
 * through that behaviour's actions (idle, walk waypoints, rotate, animate, toggle components) and
 * feeds speed and flags into the Animator. Walking is split in two: GoTo stores a destination and
 * raises a flag, a repeating timer (CalculatingPath) rebuilds the NavMesh corner list, and GoTo
 * then steers the agent toward the next corner, handing off-mesh links to a scripted traversal
 * coroutine. Pause breaks off the schedule and records a snapshot of position and component
 * states, which UpdateAI walks back to and restores once pausedTime reaches zero. Death, Restore,
 * Surrender and scaring change health, ragdoll, combat and interaction state, and held items are
 * spawned into hand transforms and placed from comma-separated offsets.
 */
using Common;
using Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Unity.Jobs;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Jobs;

/// <summary>
/// The MonoBehaviour's per-frame work happens only after Init has run once for the current enable,
/// and only while CanUpdateRun allows it.
/// </summary>
public class NpcBehaviour : MonoBehaviour
{
    #region Animation Lookups
    /// <summary>
    /// Mirror of the Animator's integer parameter, read back every frame in UpdateAnimator; writing
    /// it here has no effect on the Animator.
    /// </summary>
    [HideInInspector]
    public Common.NpcAnimationType AnimationType;
    #endregion
    #region Character Settings
    /// <summary>
    /// Applied once in Init, and only when overideDefaultHealth is set: it replaces both the item's
    /// total and current lifetime, so the NPC starts at full health with this maximum.
    /// </summary>
    [SerializeField]
    [DrawIf(nameof(overideDefaultHealth), true, ComparisonType.Equals, DisablingType.DontDraw)]
    private float overidedMaxHealth = 100;
    [Header("Character Settings")]
    public NpcId NpcId;
    public bool isFemale;
    public bool isSkeleton;
    public bool isCrewMember;
    [SerializeField]
    private bool isInjured;
    [SerializeField]
    private bool isStaticNpc;
    [SerializeField]
    private bool overideDefaultHealth;
    [SerializeField]
    private bool dontReRootAfterDeath;
    [SerializeField]
    private Transform movingPlatform;
    [SerializeField]
    private NpcLinkMoverProfile linkMoverProfile;
    [Space(5f)]
    public MainBehaviour[] mainBehaviours;
    /// <summary>
    /// Health lives on the item's CurrentLifeTime, so anything holding the same item sees the
    /// change; the setter does no clamping.
    /// </summary>
    public float Health
    {
        get
        {
            return referances.itemBase.item.CurrentLifeTime;
        }
        set
        {
            referances.itemBase.item.CurrentLifeTime = value;
        }
    }
    public float TotalHealth
    {
        get
        {
            return referances.itemBase.item.TotalLifeTime;
        }
    }
    #endregion
    /// <summary>
    /// Backing cache for NpcItem; it is refilled from Cache on access whenever it is null or
    /// carries NpcId.None.
    /// </summary>
    private NpcItem _NpcItem = null;
    /// <summary>
    /// A lookup that yields an item with Id None is retried on every access instead of being
    /// cached.
    /// </summary>
    public NpcItem NpcItem
    {
        get
        {
            if (_NpcItem == null || _NpcItem.Id == NpcId.None)
            {
                _NpcItem = Cache.GetNpcItem(NpcId);
            }
            return _NpcItem;
        }
    }
    #region Behaviour Settings
    /// <summary>
    /// Refreshed from the transform by RefreshCache at the start of each Update, before any AI
    /// logic reads it; previousPosition keeps the prior frame's value.
    /// </summary>
    [HideInInspector]
    public Vector3 position;
    [HideInInspector]
    public Vector3 destination;
    [HideInInspector]
    public Vector3 previousPosition;
    [HideInInspector]
    public Vector3 previousDestination;
    [HideInInspector]
    public Vector3 forward;
    /// <summary>
    /// Result of the last NavMesh.CalculatePath run; while false, GoTo stops the NPC instead of
    /// steering.
    /// </summary>
    [HideInInspector]
    public bool isPathValid = true;
    /// <summary>
    /// UpdateAI and the hand IK logic do nothing until this is true; Init sets it when behaviours
    /// exist, and CreateBlankBehaviour sets it otherwise.
    /// </summary>
    [HideInInspector]
    public bool hasBehaviors = false;
    /// <summary>
    /// Holds the behaviour NextAction will switch to when the current action list wraps; it falls
    /// back to the active behaviour when none fits the hour.
    /// </summary>
    private MainBehaviour _nextAvaibleBehaviour = null;
    [Space(5f)]
    [Header("Navigation Settings")]
    [SerializeField] private float pathFindingRate = 0.1f;
    /// <summary>
    /// Factor per second for the Lerp in UpdateTransform; larger values bring speed to targetSpeed
    /// faster.
    /// </summary>
    [SerializeField] private float acceleration = 1f;
    [SerializeField] private float runningSpeed = 1f;
    [SerializeField] private float walkingSpeed = 0.5f;
    [SerializeField] private float turningSpeed = 1f;
    /// <summary>
    /// currentArrivingDist starts at this value and is reset to it each time a path corner is
    /// reached.
    /// </summary>
    [SerializeField] private float arrivingDistanceDefault = 1.5f;
    /// <summary>
    /// Growth per second of currentArrivingDist while the NPC makes no progress toward the next
    /// corner. Example: with 1.5 and 0.5, two stuck seconds widen the arrival radius to 2.5.
    /// </summary>
    [SerializeField] private float arrivingDistIncSpeed = 0.5f;
    /// <summary>
    /// Counted down in FixedUpdate and clamped at zero; UpdateAI only runs actions when it is
    /// exactly 0, and hand IK fades out while it is above 0.
    /// </summary>
    [HideInInspector]
    public float pausedTime = 0;
    [HideInInspector]
    public float speed = 0;
    [HideInInspector]
    public float targetSpeed = 0;

    /// <summary>
    /// 1 for forward and -1 for backward movement, set by GoTo and sent to the Animator.
    /// </summary>
    [HideInInspector] public float speedDirection;
    [DrawIf(nameof(showInfos), true, ComparisonType.Equals, DisablingType.DontDraw)]
    [SerializeField]
    private float traverseTimePoint = 0;
    /// <summary>
    /// Every traversal frame resets traverseWaitTime to this value, so GoTo cannot start another
    /// traversal until this many seconds after the previous one ends.
    /// </summary>
    [SerializeField] private float traverseWaitTimeSec = 3;
    [HideInInspector]
    public float runAwayDistance;
    /// <summary>
    /// Raised by the sphere caster through LocalAvoidanceListener; GoTo(Waypoint) reads it to
    /// decide whether to compute an avoidance point.
    /// </summary>
    private bool localAvoidanceObstacle = false;
    /// <summary>
    /// Request flag: CalculatePath sets it, and the repeating CalculatingPath timer consumes it, so
    /// path work runs at most once per pathFindingRate.
    /// </summary>
    private bool doCalculatePath = false;
    private bool isTalking = false;
    /// <summary>
    /// Cleared in OnEnable, so Init runs again on the first Update after every enable.
    /// </summary>
    private bool isLoaded = false;
    /// <summary>
    /// actionIndex points into activeBehaviour.behaviourActions; waypointIndex points into the
    /// active action's waypoints.
    /// </summary>
    private int actionIndex = 0;
    private int waypointIndex = 0;
    [Space(5f)]
    [Header("Head Settings")]
    [SerializeField] private bool turnHeadToPlayer = true;
    [DrawIf(nameof(turnHeadToPlayer), true, ComparisonType.Equals, DisablingType.DontDraw)]
    public float headTurnDistance = 4;
    [DrawIf(nameof(turnHeadToPlayer), true, ComparisonType.Equals, DisablingType.DontDraw)]
    public float HeadTurnSpeed = 1.2f;
    [DrawIf(nameof(turnHeadToPlayer), true, ComparisonType.Equals, DisablingType.DontDraw)]
    public float headFrontAccuracyPerc = 0.7f;
    /// <summary>
    /// Ramps between 0 and 1 at HeadTurnSpeed per second. Example: at 1.2 a full turn takes about
    /// 0.83 seconds.
    /// </summary>
    private float headTurnWeight = 0;
    /// <summary>
    /// Distance to path[1] this frame and the previous frame; when both round to the same two
    /// decimals, the NPC counts as stuck and the arrival radius grows.
    /// </summary>
    private float distanceToNextPath = 0;
    private float distanceToNextPathPrev = 0;
    /// <summary>
    /// Cooldown in seconds before the next link traversal may start, decremented in FixedUpdate.
    /// </summary>
    private float traverseWaitTime = 0;

    [HideInInspector]
    public Models.ActionBehaviour activeAction;
    [HideInInspector]
    public Models.MainBehaviour activeBehaviour;

    /// <summary>
    /// Radius within which a waypoint or path corner counts as reached.
    /// </summary>
    [DrawIf(nameof(showInfos), true, ComparisonType.Equals, DisablingType.DontDraw)]
    public float currentArrivingDist;
    [DrawIf(nameof(showInfos), true, ComparisonType.Equals, DisablingType.DontDraw)]
    public bool isScared;
    [DrawIf(nameof(showInfos), true, ComparisonType.Equals, DisablingType.DontDraw)]
    public bool isSleeping;
    [DrawIf(nameof(showInfos), true, ComparisonType.Equals, DisablingType.DontDraw)]
    public bool isImmortal;
    [DrawIf(nameof(showInfos), true, ComparisonType.Equals, DisablingType.DontDraw)]
    public float handIkWeight;
    /// <summary>
    /// Set by Pause; while true, UpdateAI returns the NPC to the snapshot location instead of
    /// running its actions.
    /// </summary>
    [DrawIf(nameof(showInfos), true, ComparisonType.Equals, DisablingType.DontDraw)]
    public bool isSnapShotForReturn = false;
    /// <summary>
    /// Reused NavMesh query result for the sample and edge fallbacks in CalculatingPath.
    /// </summary>
    private NavMeshHit _hit;
    /// <summary>
    /// Vector3.zero means no avoidance point is pending; any other value replaces the destination
    /// in GoTo.
    /// </summary>
    private Vector3 avoidancePoint;
    /// <summary>
    /// Destination and position sampled by the previous SelfCorrection run, 30 seconds earlier.
    /// </summary>
    private Vector3 selfCorrectionDestination;
    private Vector3 selfControlPosition;
    [SerializeField]
    [DrawIf("useDebugTime", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)]
    private float debugTime = 0;
    /// <summary>
    /// Created in OnEnable and disposed in OnDisable for non-static NPCs.
    /// </summary>
    private TransformAccessArray transformArray;
    private JobHandle jobHandle;

    #endregion

    #region External Componenets

    /// <summary>
    /// Components and bones assigned in the inspector that the behaviour drives.
    /// </summary>
    [Serializable]
    public class Referances
    {
        public Animator animator;

        public RandomAudioPlayer audioPlayer;
        public ItemBase itemBase;
        public RagdollManager ragdollManager;

        public GameObject RightHand;
        public GameObject LeftHand;
        public GameObject Hips;
        public NavMeshAgent agent;
        public Collider mainCollider;
        public SphareCaster sphareCaster;
        public InteractionInfo interactionInfo;
        public SkinnedMeshRenderer renderer;
        public SkinnedMeshRenderer skeletonRenderer;
        public NpcCombatAI combatAI;
        public RespawnChecker respawnChecker;
        public CrewStateManager crewState;
    }
    public Referances referances;

    /// <summary>
    /// States captured by Pause and written back by ReturnToSnapShot once the NPC is back at the
    /// recorded spot.
    /// </summary>
    [Serializable]
    private class NpcSnapShot
    {
        public bool IsMainColliderActive;
        public bool IsAgentActive;
        public bool IsSphareCasterActive;
        public bool IsHeadTurningActive;
        public bool IsSleeping;
        public bool useRightHandIk;
        public bool useLeftHandIk;
    }
    #endregion

    #region Debug Settings
    [Header("Debug")]
    [SerializeField]
    private bool SkipToNextAction;
    [SerializeField]
    private bool isDebugMode;
    [SerializeField]
    private bool testDeath;
    [SerializeField]
    private bool testSurrender;
    [SerializeField]
    private bool testRestore;
    [SerializeField]
    private bool testAddToCrew;
    [DrawIf(nameof(isDebugMode), true, ComparisonType.Equals, DisablingType.DontDraw)]
    [SerializeField]
    private bool useDebugTime;
    #endregion

    #region Gizmos

    [Header("Info")]
    [SerializeField]
    private bool showInfos;
    private Color? pathColor = null;
    [Header("Gizmos")]
    [SerializeField]
    private bool ShowGizmos;
    [DrawIf(nameof(ShowGizmos), true, ComparisonType.Equals, DisablingType.DontDraw)]
    [SerializeField]
    private bool ShowGizmosAlways;
    [DrawIf(nameof(ShowGizmos), true, ComparisonType.Equals, DisablingType.DontDraw)]
    [SerializeField]
    private bool ShowActionPath;
    [DrawIf(nameof(ShowGizmos), true, ComparisonType.Equals, DisablingType.DontDraw)]
    [SerializeField]
    private bool ShowCurrentPath;

    #endregion

    #region Update Variables
    /// <summary>
    /// The fields below mostly hold intermediate values of a single call; _mover, _offMeshLink and
    /// _traverseSettings keep the last traversed link, and SetRopeHolding relies on _mover.
    /// </summary>
    private Quaternion _targetRotation;
    private List<Vector3> path = new List<Vector3>();
    private MainBehaviour result_MainBehaviour = null;
    private MainBehaviour previousBehavior = null;
    private ActionBehaviour previousAction;
    /// <summary>
    /// Reused by CalculatingPath; its corners are copied into path.
    /// </summary>
    private NavMeshPath navMeshPath = null;
    private Coroutine animateCoroutine = null;
    /// <summary>
    /// Non-null only between Pause and the end of ReturnToSnapShot.
    /// </summary>
    private NpcSnapShot snapShotForReturn = null;
    /// <summary>
    /// A scene GameObject created on the first Pause and reused afterwards; it is placed under the
    /// NPC's parent so it keeps the NPC's frame of reference.
    /// </summary>
    private Transform snapShotLastLocation = null;
    private bool _previousRootMotionState;
    private bool _isStartToEnd;
    private string[] _stringArray;
    private float _yOffset;
    private float _positionLerp;
    private float _wastedTime;
    private Vector3 _slidePos;
    private Vector3 _startPos;
    private Vector3 _endPos;
    private Vector3 _position;
    private Vector3 _hipsPosition;
    private Quaternion _slideRot;
    private Quaternion _rotation;
    private NpcTraverseAnimType _selectedTraverseAnim;
    private MainBehaviour _behaviour;
    private GameObject _gameObject;
    private GameObject _newIkPoint;
    private ItemBase _itemObj;
    private MeshCollider _msh;
    private ActionBehaviour _ba;
    private NpcQuestManager _npcQuestManager;
    [DrawIf(nameof(showInfos), true, ComparisonType.Equals, DisablingType.DontDraw)]
    [SerializeField]
    private bool isArrived = false;
    [DrawIf(nameof(showInfos), true, ComparisonType.Equals, DisablingType.DontDraw)]
    [SerializeField]
    private bool isWaiting = false;
    [DrawIf(nameof(showInfos), true, ComparisonType.Equals, DisablingType.DontDraw)]
    [SerializeField]
    private bool isHoldingRope = false;
    [DrawIf(nameof(showInfos), true, ComparisonType.Equals, DisablingType.DontDraw)]
    [SerializeField]
    private bool isTraversing = false;
    private NpcNavMeshLinkMover _mover;
    private TraverseSettings _traverseSettings;
    private LineRenderer ropeLine;
    [DrawIf(nameof(showInfos), true, ComparisonType.Equals, DisablingType.DontDraw)]
    [SerializeField]
    private bool applyingRootMotion = false;
    private OffMeshLink _offMeshLink;
    [DrawIf(nameof(showInfos), true, ComparisonType.Equals, DisablingType.DontDraw)]
    [SerializeField]
    private float snapShotArrivingDistance = 0;
    [DrawIf(nameof(showInfos), true, ComparisonType.Equals, DisablingType.DontDraw)]
    [SerializeField]
    private bool isOnMovingPlatform = false;
    #endregion

    /// <summary>
    /// Only crew members subscribe to skeleton-mode changes.
    /// </summary>
    private void Start()
    {
        if (isCrewMember)
        {
            EventsManager.instance.OnPlayerSkelotonModeChanged.AddListener(TransformToSkeletonMode);
        }
    }
    /// <summary>
    /// Static NPCs only cache their transform. Others are snapped onto the NavMesh within 50 units
    /// and get their timers started.
    /// </summary>
    private void OnEnable()
    {
        // Object-type NPCs are always treated as static, whatever the inspector says.
        if (NpcItem.Type == NpcType.Object)
        {
            isStaticNpc = true;
        }
        if (isStaticNpc)
        {
            RefreshCache();
            return;
        }
        if (NavMesh.SamplePosition(transform.position, out var navHit, 50f, NavMesh.AllAreas))
        {
            transform.position = navHit.position;
        }
        // Cancelling before InvokeRepeating keeps a re-enable from stacking a second timer.
        CancelInvoke(nameof(CalculatingPath));
        InvokeRepeating(nameof(CalculatingPath), 0f, pathFindingRate);

        CancelInvoke(nameof(SelfCorrection));
        // Stuck check every 30 seconds; see SelfCorrection.
        InvokeRepeating(nameof(SelfCorrection), 0, 30);

        transformArray = new TransformAccessArray(new Transform[] { this.transform });
        isWaiting = false;
        isLoaded = false;
        // Automatic link crossing is off so that TraversingAsync moves the NPC across links.
        referances.agent.autoTraverseOffMeshLink = false;
        // Outside the editor, debug mode is forced off, so GetTime always uses the game clock.
        if (Application.isEditor.Equals(false))
        {
            isDebugMode = false;
        }
    }
    private void OnDisable()
    {
        if (isStaticNpc)
        {
            return;
        }
        CancelInvoke(nameof(CalculatingPath));
        CancelInvoke(nameof(SelfCorrection));
        transformArray.Dispose();
    }
    /// <summary>
    /// Order matters: the position cache is refreshed before Init and the AI read it, and speed is
    /// smoothed before the Animator receives it.
    /// </summary>
    private void Update()
    { 
        if (CanUpdateRun().Equals(false))
        {
            return;
        }
        RefreshCache();

        Init();

        UpdateTransform();

        UpdateAnimator();

        UpdateAI();

        UpdateForDebug();

        UpdateRopeLine();
    }
    /// <summary>
    /// Timers tick on the fixed step so pauses and traversal cooldowns do not depend on frame rate.
    /// </summary>
    private void FixedUpdate()
    {
        if (CanUpdateRun().Equals(false))
        {
            return;
        }

        UpdateTimeVariables();
    }

    /// <summary>
    /// Checked in this order: static, game not loaded, menu open, debug toggles, dead. Each debug
    /// toggle fires once, clears itself and skips the rest of that frame.
    /// </summary>
    private bool CanUpdateRun()
    {
        if (isStaticNpc)
        {
            return false;
        }
        if (GameManager.instance.isLoaded.Equals(false))
        {
            return false;
        }
        if (MenuHUD.instance.IsVisible())
        {
            return false;
        }
        if (testDeath)
        {
            testDeath = false;
            Death();
            return false;
        }
        if (testRestore)
        {
            testRestore = false;
            Restore();
            return false;
        }
        if (testSurrender)
        {
            testSurrender = false;
            Surrender();
            return false;
        }
        if (testAddToCrew)
        {
            testAddToCrew = false;
            AddToCrewMembers();
            return false;
        }
        if (referances.itemBase.isDead)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Current health as a percentage of total, computed by Helper.GetPercFloat.
    /// </summary>
    public float GetHealthPerc()
    {
        return Helper.GetPercFloat(TotalHealth, Health);
    }
    /// <summary>
    /// The talk sound plays only when talking starts; while isTalking is true, UpdateAI stops the
    /// NPC and turns it toward the player.
    /// </summary>
    public void SetTalking(bool isActive)
    {
        if (isActive)
        {
            referances.audioPlayer.Play(isFemale ? SoundType.NPC_Woman_Talk : SoundType.NPC_Man_Talk, true, false, false, 0, 0, 25);
        }
        isTalking = isActive;
    }
    /// <summary>
    /// Ignored while the sphere caster is disabled, so a stale obstacle signal cannot start
    /// avoidance.
    /// </summary>
    public void LocalAvoidanceListener(bool value)
    {
        if (referances.sphareCaster.enabled)
        {
            localAvoidanceObstacle = value;
        }
    }
    /// <summary>
    /// Both timers are clamped at zero because other code tests them with exact equality to 0.
    /// </summary>
    public void UpdateTimeVariables()
    {
        pausedTime -= Time.fixedDeltaTime;
        if (pausedTime < 0)
        {
            pausedTime = 0;
        }
        traverseWaitTime -= Time.fixedDeltaTime;
        if (traverseWaitTime < 0)
        {
            traverseWaitTime = 0;
        }
    }
    /// <summary>
    /// Skipped while the Animator is inactive, so parameters are not written to a disabled
    /// Animator.
    /// </summary>
    public void UpdateAnimator()
    {
        if (referances.animator.isActiveAndEnabled)
        {
            AnimationType = (NpcAnimationType)referances.animator.GetInteger(Keys.Animator.NPC.AnimationType);
            referances.animator.applyRootMotion = applyingRootMotion;
            referances.animator.SetFloat(Keys.Animator.NPC.Speed, speed);
            referances.animator.SetFloat(Keys.Animator.NPC.SpeedDirection, speedDirection);
            referances.animator.SetBool(Keys.Animator.NPC.IsScared, isScared);
        }
    }
    /// <summary>
    /// Re-selects the current action every frame; SetActiveAction only resets the waypoint path
    /// when the action object changes. Nothing runs while paused or surrendering, and a pending
    /// snapshot return comes before any scheduled action.
    /// </summary>
    public void UpdateAI()
    {
        if (hasBehaviors)
        {
            SetActiveAction(activeBehaviour.behaviourActions[actionIndex]);

            if (pausedTime == 0 && referances.itemBase.isSurrendering.Equals(false))
            {
                if (isSnapShotForReturn)
                {
                    ReturnToSnapShot();
                    return;
                }
                else
                {
                    if (isTalking.Equals(false))
                    {
                        #region Norlmal Behaviors
                        switch (activeAction.actionType)
                        {
                            // Idle only zeroes targetSpeed; the action never advances on its own.
                            case BehaviourType.Idle:
                                StopWalking();
                                break;

                            case BehaviourType.Moving:
                                // destination is the current waypoint position, or the avoidance
                                // point while one is set; reaching that point only clears it.
                                // After the last waypoint the action ends; otherwise the next
                                // waypoint is taken and walked to at once.
                                if (position.CheckDistance(destination, currentArrivingDist))
                                {
                                    // A non-zero avoidancePoint is the only sign that the point
                                    // just reached was a detour and not a waypoint.
                                    bool reachedAvoidancePoint = avoidancePoint != Vector3.zero;
                                    avoidancePoint = Vector3.zero;
                                    localAvoidanceObstacle = false;
                                    if (reachedAvoidancePoint)
                                    {
                                        GoTo(activeAction.waypoints[waypointIndex], activeAction.isRunning);
                                    }
                                    else if (activeAction.waypoints.Count() == waypointIndex + 1)
                                    {
                                        targetSpeed = 0;

                                        NextAction();
                                    }
                                    else
                                    {
                                        NextActionWaypoint();
                                        GoTo(activeAction.waypoints[waypointIndex], activeAction.isRunning);
                                    }
                                }
                                else
                                {
                                    GoTo(activeAction.waypoints[waypointIndex], activeAction.isRunning);
                                }
                                break;

                            // Facing counts at a 0.98 alignment. In a behaviour with a single
                            // action, the NPC keeps facing the point and never advances.
                            case BehaviourType.Rotating:
                                if (Helper.IsLookingThat(transform, activeAction.rotationPoint.position, false, 0.98f))
                                {
                                    if (activeBehaviour.behaviourActions.Count > 1)
                                        NextAction();
                                }
                                else
                                {
                                    TurnTowards(activeAction.rotationPoint.position, false);
                                    StopWalking();
                                }
                                break;

                            // isWaiting makes the start block run once per action. With
                            // animationTime > 0, a repeating action replays after each wait,
                            // because the coroutine clears isWaiting; a non-repeating action
                            // advances after the wait.
                            case BehaviourType.Animating:

                                if (isWaiting == false)
                                {
                                    isWaiting = true;
                                    targetSpeed = 0;

                                    if (activeAction.animationTime > 0)
                                    {
                                        if (activeAction.animationRepeat)
                                        {
                                            animateCoroutine = StartCoroutine(Animate(activeAction.animationType, activeAction.animationTime));
                                        }
                                        else
                                        {
                                            animateCoroutine = StartCoroutine(WaitForNextAction(activeAction.animationTime));
                                        }
                                    }
                                    // The animation starts at once; the coroutines only schedule
                                    // the replay or the move to the next action.
                                    Animate(activeAction.animationType);
                                }
                                else
                                {
                                    // With no duration, the action holds until the clock leaves
                                    // the behaviour's window. Example: for a window of 8 to 12,
                                    // NextAction fires once GetTime returns a value above 12 or
                                    // below 8.
                                    if (activeAction.animationTime == 0)
                                    {
                                        if (GetTime() > activeBehaviour.endTime || GetTime() < activeBehaviour.startTime)
                                        {
                                            NextAction();
                                        }
                                    }
                                }

                                // The lock is reapplied every frame so the NPC stays pinned to the
                                // animation spot.
                                if (activeAction.usePositionLock)
                                {
                                    referances.agent.transform.position = activeAction.animPosStaticTrans.position;
                                    transform.rotation = activeAction.animPosStaticTrans.rotation;
                                }

                                break;

                            // One-frame action: it applies the component and activation states,
                            // starts a slide to startPosition, and advances straight away while
                            // the slide coroutine keeps running.
                            case BehaviourType.Activation:
                                StopWalking();
                                StartCoroutine(SlideToNewTransPos(activeAction.startPosition));
                                referances.mainCollider.enabled = activeAction.isMainColliderActive;
                                referances.agent.enabled = activeAction.isAgentActive;
                                referances.sphareCaster.enabled = activeAction.isSphareCasterActive;
                                SetHeadTurning(activeAction.isHeadTurningActive);
                                isSleeping = activeAction.isSleeping;
                                referances.animator.gameObject.SetActive(activeAction.isModelHidden == false);

                                foreach (GameObjectActivation _goA in activeAction.gameObjectActivations)
                                {
                                    _goA.gameObject.SetActive(_goA.activationState);
                                }
                                foreach (MonoBehaviourActivation _monoA in activeAction.monoActivations)
                                {
                                    _monoA.component.enabled = _monoA.activationState;
                                }

                                NextAction();
                                break;
                        }
                        #endregion
                    }
                    else
                    {
                        // While talking, the NPC turns toward the player only from the default
                        // idle state.
                        StopWalking();
                        if (isTalking && IsSuitableForTurning())
                        {
                            TurnTowards(Player.instance.position, true);
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Exponential approach to targetSpeed that snaps once within 0.01. Example: speed 0, target 1,
    /// acceleration 1, frame 0.016 s gives 0.016 after one frame.
    /// </summary>
    public void UpdateTransform()
    {
        if (Mathf.Abs(targetSpeed - speed) > 0.01)
        {
            speed = Mathf.Lerp(speed, targetSpeed, acceleration * Time.deltaTime);
        }
        else
        {
            speed = targetSpeed;
        }
    }
    /// <summary>
    /// Agent moves are dropped while the agent is disabled.
    /// </summary>
    internal void Move(Vector3 deltaPosition)
    {
        if (referances.agent.enabled)
            referances.agent.Move(deltaPosition);
    }
    /// <summary>
    /// Blends head look-at and hand IK each call; Unity applies these Animator IK setters only
    /// during an IK pass. Dead NPCs are skipped unless debug mode is on.
    /// </summary>
    public void UpdateBodyIKs()
    {
        if (!isDebugMode && referances.itemBase.isDead)
        {
            return;
        }

        // Head Turning
        if (turnHeadToPlayer)
        {
            // Weight rises while the player is within headTurnDistance and roughly in front
            // (headFrontAccuracyPerc), and falls otherwise.
            if (Helper.CheckDistance(Player.instance.position, position, headTurnDistance) &&
                Helper.IsLookingThat(transform, Player.instance.position, true, headFrontAccuracyPerc))
            {
                headTurnWeight += Time.deltaTime * HeadTurnSpeed;
                if (headTurnWeight > 1) headTurnWeight = 1;
            }
            else
            {
                headTurnWeight -= Time.deltaTime * HeadTurnSpeed;
                if (headTurnWeight < 0) headTurnWeight = 0;
            }
            if (headTurnWeight != 0)
            {
                referances.animator.SetLookAtPosition(Player.instance.Head.position);
                referances.animator.SetLookAtWeight(headTurnWeight);
            }
        }

        if (hasBehaviors)
        {
            if (activeAction.useRightHandIk || activeAction.useLeftHandIk)
            {
                // Hand IK blends in only while the NPC is calm, unpaused, standing still, not
                // returning to a snapshot, not surrendering and not in combat; it fades out at 1
                // per second in every other case.
                if (isScared.Equals(false) &&
                    pausedTime == 0 &&
                    speed == 0 &&
                    isSnapShotForReturn.Equals(false) &&
                    referances.itemBase.isSurrendering.Equals(false) &&
                    referances.combatAI.IsInCombatAction().Equals(false))
                {
                    handIkWeight += Time.deltaTime;
                    if (handIkWeight > 1)
                    {
                        handIkWeight = 1;
                    }
                }
                else
                {
                    handIkWeight -= Time.deltaTime;
                    if (handIkWeight < 0)
                    {
                        handIkWeight = 0;
                    }
                }
            }
            else
            {
                handIkWeight -= Time.deltaTime;
                if (handIkWeight < 0)
                {
                    handIkWeight = 0;
                }
            }

            // When the weight already matches the Animator's right-hand weight, for example steady
            // at 1 or 0, the targets are not rewritten.
            if (handIkWeight != referances.animator.GetIKPositionWeight(AvatarIKGoal.RightHand))
            {
                if (activeAction.useRightHandIk)
                {
                    // A missing target is looked up by tag among a hand's children and cached on
                    // the action for later frames.
                    if (activeAction.rightHandIkTarget == null)
                    {
                        _newIkPoint = referances.LeftHand.transform.FindObjectWithTag("RightHandPoint");
                        if (_newIkPoint != null)
                        {
                            activeAction.rightHandIkTarget = _newIkPoint.transform;
                        }
                    }
                    if (activeAction.rightHandIkTarget != null)
                    {
                        referances.animator.SetIKPosition(AvatarIKGoal.RightHand, activeAction.rightHandIkTarget.position);
                        referances.animator.SetIKRotation(AvatarIKGoal.RightHand, activeAction.rightHandIkTarget.rotation);
                        referances.animator.SetIKPositionWeight(AvatarIKGoal.RightHand, handIkWeight);
                        referances.animator.SetIKRotationWeight(AvatarIKGoal.RightHand, handIkWeight);
                    }
                }

                if (activeAction.useLeftHandIk)
                {
                    if (activeAction.leftHandIkTarget == null)
                    {
                        _newIkPoint = referances.RightHand.transform.FindObjectWithTag("LeftHandPoint");
                        if (_newIkPoint != null)
                        {
                            activeAction.leftHandIkTarget = _newIkPoint.transform;
                        }
                    }
                    if (activeAction.leftHandIkTarget != null)
                    {
                        referances.animator.SetIKPosition(AvatarIKGoal.LeftHand, activeAction.leftHandIkTarget.position);
                        referances.animator.SetIKRotation(AvatarIKGoal.LeftHand, activeAction.leftHandIkTarget.rotation);
                        referances.animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, handIkWeight);
                        referances.animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, handIkWeight);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs once: later calls, or any call while immortal, return at once. The order sets health
    /// and the dead flag, starts the animation, sound and ragdoll, then handles loot, quests and
    /// wanted status, and disables the component.
    /// </summary>
    public void Death()
    {
        if (referances.itemBase.isDead)
        {
            return;
        }
        if (isImmortal)
        {
            return;
        }
        Health = 0;
        referances.itemBase.isDead = true;
        referances.animator.SetTrigger(Keys.Animator.NPC.Death);
        referances.audioPlayer.Stop();
        referances.audioPlayer.Play(isFemale ? SoundType.NPC_Woman_Death : SoundType.NPC_Man_Death, true, true, false, 0, 0, 25);
        referances.ragdollManager.Activate();
        // When loot can be prepared, the body becomes lootable; otherwise interaction is turned
        // off.
        if (Helper.PrepareLootItems(referances.itemBase, transform))
        {
            referances.interactionInfo.Set(InteractionInfoType.Loot);
        }
        else
        {
            referances.interactionInfo.isDisabled = true;
        }

        if (QuestManager.instance != null)
        {
            QuestManager.instance.Death(ItemId.NPC);
            QuestManager.instance.Death(NpcItem.Id);
        }
        // Killing anyone but a pirate makes the player wanted, unless bone mode is active.
        if (Player.instance.isBoneModeActive == false && NpcItem.Id != NpcId.Pirate)
        {
            WantedManager.instance.SetWanted();
        }
        _npcQuestManager = gameObject.GetComponentInChildren<NpcQuestManager>();
        if (_npcQuestManager != null)
        {
            _npcQuestManager.gameObject.SetActive(false);
        }

        // Disabling stops Update, FixedUpdate and the path timers through OnDisable.
        enabled = false;

        // These NPCs cannot be lost: their death reloads the last save after the given delays.
        if (NpcItem.Id.Equals(NpcId.NatureWoman) ||
            NpcItem.Id.Equals(NpcId.OldMan) ||
            NpcItem.Id.Equals(NpcId.OldMansDaughter))
        {
            GameManager.instance.LoadLastSavedScene(PenaltyType.None, 3f, 2f, true);
        }
        // Crew deaths are reported to the ship manager; other NPCs arm the respawn checker.
        if (NpcItem.Type.Equals(NpcType.Crew))
        {
            PlayerShipsManager.instance.CrewDeath();
        }
        else
        {
            referances.respawnChecker.enabled = true;
        }
    }
    /// <summary>
    /// Only acts on a dead NPC. It brings back full health and rebinds the Animator, hides held
    /// items without destroying them, and removes spears left in the body.
    /// </summary>
    public void Restore()
    {
        if (referances.itemBase.isDead.Equals(false))
        {
            return;
        }
        Health = TotalHealth;
        referances.itemBase.isDead = false;
        referances.itemBase.hidenForPointer = false;
        referances.ragdollManager.Deactivate();
        referances.interactionInfo.isDisabled = true;
        referances.animator.Rebind();
        referances.combatAI.Restore();
        EmptyHand(true, true, false);
        enabled = true;
        foreach (var item in GetComponentsInChildren<ItemBase>())
        {
            if (item.itemId.Equals((ItemId.BasicSpear)))
            {
                Destroy(item.gameObject);
            }
        }
        EmptyHand(true, true, false);
        // An NPC that died during a snapshot return is put back at the recorded spot.
        if (isSnapShotForReturn)
        {
            transform.SetPositionAndRotation(snapShotLastLocation.position, snapShotLastLocation.rotation);
        }
    }

    #region Actions

    /// <summary>
    /// The waypoint path is reset only when a different action object arrives, so the per-frame
    /// call from UpdateAI does not restart walking.
    /// </summary>
    public void SetActiveAction(ActionBehaviour actionBehaviour)
    {
        previousAction = activeAction;
        activeAction = actionBehaviour;

        if (activeAction != previousAction)
        {
            SetActiveActionPath();
        }
        referances.animator.SetBool(Keys.Animator.NPC.IsFemale, isFemale);
        referances.animator.SetBool(Keys.Animator.NPC.IsInjured, isInjured);
    }

    /// <summary>
    /// Yaw-only turn: zeroing the quaternion's x and z keeps only rotation around up before the
    /// Lerp. Example: turningSpeed 1, a frame of 0.016 s and timeScale 1 cover 1.6% of the
    /// remaining angle. checkRotationBefore skips the turn when already aligned at 0.98.
    /// </summary>
    public void TurnTowards(Vector3 viewPoint, bool checkRotationBefore)
    {
        if (checkRotationBefore && Helper.IsLookingThat(transform, viewPoint, true, 0.98f))
        {
            return;
        }
        _targetRotation = Quaternion.LookRotation(viewPoint - position, Vector3.up);
        _targetRotation.x = 0;
        _targetRotation.z = 0;
        transform.rotation = Quaternion.Lerp(transform.rotation, _targetRotation, turningSpeed * Time.deltaTime * Time.timeScale);
    }
    public void StopWalking()
    {
        targetSpeed = 0;
    }

    /// <summary>
    /// Steers toward path[1], the next corner after the start corner. A path rebuild is requested
    /// when the destination changes, when the NPC moved under 0.1 units since last frame, or when
    /// the path has fewer than two corners; the rebuild itself waits for the timer.
    /// </summary>
    public void GoTo(Vector3 targetDest, bool updateRotation = true, bool _isRunning = false, bool _isForward = true, bool _autoOffset = true)
    {
        // Nothing moves while the game is frozen.
        if (Time.timeScale == 0)
        {
            return;
        }

        referances.agent.enabled = true;

        destination = targetDest;

        // An avoidance point replaces both the destination and the next corner, but only while
        // unpaused.
        if (avoidancePoint != Vector3.zero)
        {
            if (pausedTime == 0)
            {
                destination = avoidancePoint;
                if (path != null && path.Count > 1)
                {
                    path[1] = avoidancePoint;
                }
            }
        }

        if (destination != previousDestination || position.CheckDistance(previousPosition, 0.1f) || path == null || path.Count < 2)
        {
            CalculatePath();
        }

        if (isPathValid && path.Count > 1)
        {
            distanceToNextPathPrev = distanceToNextPath;
            distanceToNextPath = position.GetDistance(path[1]);

            // Scared villagers always run.
            if (NpcItem.Type == NpcType.Villager && isScared)
            {
                _isRunning = true;
            }

            speedDirection = _isForward ? 1 : -1;
            targetSpeed = _isRunning ? runningSpeed : walkingSpeed;

            referances.agent.SetDestination(path[1]);

            // A traversal starts only on a link, when none is running and the cooldown has run
            // out.
            if (referances.agent.isOnOffMeshLink && isTraversing == false && traverseWaitTime == 0)
            {
                StartCoroutine(TraversingAsync());
            }

            if (updateRotation && isTraversing.Equals(false))
            {
                TurnTowards(path[1], true);
            }

            // Reaching a corner drops the first entry, so the following corner becomes path[1],
            // and restores the default arrival radius.
            if (distanceToNextPath <= currentArrivingDist)
            {
                ResetArrivingDistance();
                path.RemoveAt(0);
            }
            else
            {
                if (isTraversing.Equals(false))
                {
                    // No change at two decimals between frames counts as being stuck, so the
                    // arrival radius widens until the corner counts as reached.
                    if (Math.Round(distanceToNextPath, 2).Equals(Math.Round(distanceToNextPathPrev, 2)))
                    {
                        currentArrivingDist += (arrivingDistIncSpeed * Time.deltaTime);
                    }
                }
            }
        }
        else
        {
            StopWalking();
        }
        previousDestination = destination;
    }

    /// <summary>
    /// Moves the NPC across an OffMeshLink by script; other link owners fail the cast, and nothing
    /// happens for them. It travels toward the endpoint farther from the NPC and plays the
    /// animation from the first profile entry that matches.
    /// </summary>
    private IEnumerator TraversingAsync()
    {
        _offMeshLink = referances.agent.navMeshOwner as OffMeshLink;
        if (_offMeshLink != null)
        {
            isTraversing = true;

            _startPos = referances.agent.transform.position;
            _mover = _offMeshLink.GetComponent<NpcNavMeshLinkMover>();

            _isStartToEnd = _mover.IsStartPointCloser(position);
            if (_isStartToEnd)
                _selectedTraverseAnim = _mover.startToEndAnim;
            else
                _selectedTraverseAnim = _mover.endToStartAnim;

            _endPos = _isStartToEnd ? _offMeshLink.endTransform.position : _offMeshLink.startTransform.position;
            transform.rotation = Quaternion.LookRotation(_endPos - position, Vector3.up);

            foreach (var profile in linkMoverProfile.settings)
            {
                if (profile.animationType.Equals(_selectedTraverseAnim))
                {
                    _traverseSettings = profile;
                    break;
                }
            }

            referances.animator.SetTrigger(_traverseSettings.animationType.ToString());
            _previousRootMotionState = referances.animator.applyRootMotion;

            traverseTimePoint = 0;
            // The loop runs for at least one second. Because normalizedTime % 1 is below 1, the
            // second test holds whenever the current state carries the TraverseClip tag, so the
            // loop also lasts as long as that state plays.
            while (traverseTimePoint < 1 ||
                   referances.animator.GetCurrentAnimatorStateInfo(0).IsTag("TraverseClip") && (referances.animator.GetCurrentAnimatorStateInfo(0).normalizedTime % 1) < 1)
            {
                _yOffset = _traverseSettings.heightCurve.Evaluate(traverseTimePoint);
                _positionLerp = _traverseSettings.positionCurve.Evaluate(traverseTimePoint);
                // While the position curve is strictly between 0 and 1, the NPC is placed by
                // script with root motion off. Example: 0.5 puts it halfway between start and end,
                // raised by the height curve. Outside that range, root motion drives it.
                if (_positionLerp > 0 && _positionLerp < 1)
                {
                    referances.animator.applyRootMotion = false;
                    referances.agent.transform.position = Vector3.Lerp(_startPos, GetTraversingEndPosition(_isStartToEnd, _offMeshLink), _positionLerp) + _yOffset * Vector3.up;
                }
                else
                {
                    referances.animator.applyRootMotion = true;
                }
                traverseTimePoint += Time.deltaTime;
                // The cooldown is refreshed every frame, so it counts from the end of the
                // traversal.
                LockTraversing();
                speed = targetSpeed = 0;
                yield return null;
            }
            referances.animator.applyRootMotion = _previousRootMotionState;
            referances.agent.transform.position = GetTraversingEndPosition(_isStartToEnd, _offMeshLink) + _yOffset * Vector3.up;
            isTraversing = false;

            // The agent is told the link is done only after the final snap to the endpoint.
            referances.agent.CompleteOffMeshLink();

            // Parenting to the endpoint transform lets the NPC move with whatever carries that
            // endpoint.
            transform.SetParent(_isStartToEnd ? _offMeshLink.endTransform : _offMeshLink.startTransform);
        }
    }

    /// <summary>
    /// The endpoint is raised by the agent's baseOffset so the body sits where the agent expects
    /// it.
    /// </summary>
    private Vector3 GetTraversingEndPosition(bool isStartToEnd, OffMeshLink offMeshLink)
    {
        return (isStartToEnd ? offMeshLink.endTransform.position : offMeshLink.startTransform.position) + Vector3.up * referances.agent.baseOffset;
    }

    private void LockTraversing()
    {
        traverseWaitTime = traverseWaitTimeSec;
    }
    /// <summary>
    /// Default pause is 1.5 seconds. A running animation action is cancelled and its hands emptied.
    /// A snapshot is taken only if none is pending, so repeated pauses keep the first recorded
    /// spot.
    /// </summary>
    public void Pause(float time = 1.5f)
    {
        pausedTime = time;
        if (isWaiting && activeAction.actionType == BehaviourType.Animating)
        {
            isWaiting = false;
            if (animateCoroutine != null)
            {
                StopCoroutine(animateCoroutine);
                animateCoroutine = null;
            }
            referances.animator.SetBool(activeBehaviour.behaviourActions[actionIndex].animationType.ToString(), false);
            EmptyHand();
        }
        if (isSnapShotForReturn == false)
        {
            Helper.Log("snapShotForReturn Started!");

            if (snapShotLastLocation == null)
            {
                snapShotLastLocation = new GameObject("SnapShotFor" + transform.name).transform;
            }
            snapShotLastLocation.SetPositionAndRotation(transform.position, transform.rotation);
            snapShotLastLocation.SetParent(transform.parent);
            snapShotForReturn = new NpcSnapShot()
            {
                IsMainColliderActive = referances.mainCollider.enabled,
                IsAgentActive = referances.agent.isActiveAndEnabled,
                IsSphareCasterActive = referances.sphareCaster.enabled,
                IsHeadTurningActive = turnHeadToPlayer,
                IsSleeping = isSleeping,
                useLeftHandIk = activeAction != null ? activeAction.useLeftHandIk : false,
                useRightHandIk = activeAction != null ? activeAction.useRightHandIk : false,
            };
            isSnapShotForReturn = true;
        }
    }

    /// <summary>
    /// The 10-second panic timer is not extended by a new scare while already scared; dead NPCs
    /// never scare.
    /// </summary>
    public void StartScaring()
    {
        if (isScared)
        {
            return;
        }
        if (referances.itemBase.isDead)
        {
            return;
        }
        isScared = true;
        CancelInvoke(nameof(StopScaring));
        Invoke(nameof(StopScaring), 10); // Panic Time After Scare

        referances.audioPlayer.Play(isFemale ? SoundType.NPC_Woman_Scream : SoundType.NPC_Man_Scream, true, false, false, 0, 1, 40);
        referances.combatAI.Action_NotifyForces();
    }
    /// <summary>
    /// Hand IK is turned back on for each hand that has a target.
    /// </summary>
    public void StopScaring()
    {
        isScared = false;
        if (activeAction != null)
        {
            activeAction.useLeftHandIk = activeAction.leftHandIkTarget != null;
            activeAction.useRightHandIk = activeAction.rightHandIkTarget != null;
        }
        if (NpcId.Equals(NpcId.NatureWoman))
        {
            referances.combatAI.SetIsAttacked(false);
            referances.combatAI.ResetTargetSpot();
        }
    }

    /// <summary>
    /// Surrendering disables the agent and stops UpdateAI through isSurrendering; nothing in this
    /// class clears that flag.
    /// </summary>
    public void Surrender()
    {
        referances.animator.SetTrigger(Keys.Animator.NPC.Surrender);
        speed = targetSpeed = 0;
        referances.itemBase.isSurrendering = true;
        referances.agent.enabled = false;
        SetHeadTurning(true);
        EmptyHand(true, true, false);
        referances.interactionInfo.Set(InteractionInfoType.Surrender);
    }
    public void AddToCrewMembers()
    {
        PlayerShipsManager.instance.AddToCrewMembers(Cache.GetItem(ItemId.Crew).Price, this);
    }
    /// <summary>
    /// Drops any pending snapshot return, disables the agent and rewrites the current action to
    /// hold at the given position with both hands on the given targets; activeAction must be set.
    /// </summary>
    public void ResetBehaviourForCrewMember(Transform _holdPos, Transform _rightHandPos, Transform _leftHandPos)
    {
        isSnapShotForReturn = false;
        snapShotForReturn = null;
        referances.agent.enabled = false;
        referances.combatAI.SetSearchForEnemies(false);
        transform.SetPositionAndRotation(_holdPos.position, _holdPos.rotation);
        activeAction.startPosition = _holdPos;
        activeAction.rightHandIkTarget = _rightHandPos;
        activeAction.useRightHandIk = true;
        activeAction.leftHandIkTarget = _leftHandPos;
        activeAction.useLeftHandIk = true;
    }
    /// <summary>
    /// After a ragdoll, the root is moved to the hips' world position and the hips' local offset is
    /// zeroed, so the root follows where the body came to rest.
    /// </summary>
    public void MoveRootToHipsPos()
    {
        if (dontReRootAfterDeath) return;
        _hipsPosition = referances.Hips.transform.position;
        transform.position = _hipsPosition;
        referances.Hips.transform.localPosition = Vector3.zero;
    }

    public void ResetArrivingDistance()
    {
        currentArrivingDist = arrivingDistanceDefault;
    }

    #endregion

    #region Private Area
    /// <summary>
    /// Runs once per enable: it clears every behaviour's isActive flag, picks the behaviour for the
    /// current hour or creates a blank one, and starts with fresh path objects and the default
    /// arrival radius.
    /// </summary>
    private void Init()
    {
        if (isLoaded)
        {
            return;
        }
        referances.animator.SetBool(Keys.Animator.NPC.IsFemale, isFemale);
        referances.animator.SetBool(Keys.Animator.NPC.IsInjured, isInjured);

        actionIndex = 0;

        foreach (MainBehaviour behaviors in mainBehaviours)
        {
            behaviors.isActive = false;
        }

        if (mainBehaviours != null && mainBehaviours.Length > 0)
        {
            hasBehaviors = true;
        }

        activeBehaviour = previousBehavior = GetNextAvaibleBehaviour();
        if (activeBehaviour != null)
        {
            activeBehaviour.isActive = true;
        }
        else
        {
            CreateBlankBehaviour();
        }

        // activeAction is cleared so the first SetActiveAction counts as a change and sets up the
        // waypoint path.
        activeAction = null;
        navMeshPath = new NavMeshPath();
        path = new List<Vector3>();
        currentArrivingDist = arrivingDistanceDefault;
        isOnMovingPlatform = movingPlatform != null;
        ShowGizmosAlways = false;

        if (overideDefaultHealth)
        {
            referances.itemBase.item.TotalLifeTime = overidedMaxHealth;
            referances.itemBase.item.CurrentLifeTime = referances.itemBase.item.TotalLifeTime;
        }

        isLoaded = true;
    }

    /// <summary>
    /// previousPosition must be taken before position is overwritten, or the stuck checks in GoTo
    /// would compare a value with itself.
    /// </summary>
    private void RefreshCache()
    {
        previousPosition = position;

        position = transform.position;
        forward = transform.forward;
    }
    /// <summary>
    /// Returns the first behaviour whose window [startTime, endTime) contains the hour, or null.
    /// Example: for 6 to 18, hour 18 is outside. A match counts only while actionIndex is at the
    /// first or last action.
    /// </summary>
    private MainBehaviour GetNextAvaibleBehaviour()
    {
        result_MainBehaviour = null;
        for (int i = 0; i < mainBehaviours.Length; i++)
        {
            _behaviour = mainBehaviours[i];

            if (GetTime() >= _behaviour.startTime && GetTime() < _behaviour.endTime)
            {
                if (actionIndex == 0 || actionIndex == activeBehaviour.behaviourActions.Count - 1)
                {
                    result_MainBehaviour = _behaviour;
                    break;
                }
            }
        }
        return result_MainBehaviour;
    }
    /// <summary>
    /// Within 2 units, the NPC glides 25% of the remaining distance every 0.01 real seconds, then
    /// snaps. Example: from 1.9 units, about 11 steps bring it under 0.1. The glide stops early if
    /// a moving or rotating action takes over, or once the summed fixedDeltaTime exceeds 2. Farther
    /// targets are warped to at once, and a null target does nothing.
    /// </summary>
    private IEnumerator SlideToNewTransPos(Transform _transform)
    {
        if (_transform != null)
        {
            _position = _transform.position;
            _rotation = _transform.rotation;
            if (transform.position.GetDistance(_position) < 2f)
            {
                _wastedTime = 0;
                while (transform.position.GetDistance(_position) > 0.1f)
                {
                    _slidePos = Vector3.Lerp(transform.position, _position, 0.25f);
                    _slideRot = Quaternion.Lerp(transform.rotation, _rotation, 0.25f);
                    _wastedTime += Time.fixedDeltaTime;

                    if (referances.agent.isActiveAndEnabled)
                        referances.agent.Warp(_slidePos);

                    transform.SetPositionAndRotation(_slidePos, _slideRot);

                    if (activeAction.actionType == BehaviourType.Moving || activeAction.actionType == BehaviourType.Rotating || _wastedTime > 2)
                    {
                        break;
                    }
                    yield return new WaitForSecondsRealtime(0.01f);
                }
                if (referances.agent.isActiveAndEnabled)
                    referances.agent.Warp(_position);
                transform.SetPositionAndRotation(_position, _rotation);
                transform.position = _position;
            }
            else
            {
                if (referances.agent.isActiveAndEnabled)
                    referances.agent.Warp(_position);
                transform.SetPositionAndRotation(_position, _rotation);
                transform.position = _position;
                yield return null;
            }
        }
        yield return null;
    }
    /// <summary>
    /// Head turning is forced off when no player exists.
    /// </summary>
    private void SetHeadTurning(bool isActive)
    {
        turnHeadToPlayer = isActive;
        if (Player.instance == null)
        {
            turnHeadToPlayer = false;
            Helper.LogWarning("NpcBehaviour Player Not Found And HeadTurning Disabled : " + transform.name);
        }
    }
    /// <summary>
    /// Vector3.zero counts as no location and is ignored.
    /// </summary>
    private void SetNewLocation(Vector3 newLocation)
    {
        if (newLocation != Vector3.zero)
        {
            if (referances.agent.isActiveAndEnabled)
                referances.agent.Warp(newLocation);
            transform.position = newLocation;
        }
    }

    /// <summary>
    /// Wraps to the first waypoint after the last.
    /// </summary>
    private void NextActionWaypoint()
    {
        waypointIndex++;
        if (waypointIndex >= activeAction.waypoints.Count)
        {
            waypointIndex = 0;
        }
    }
    /// <summary>
    /// Advances to the next action and, on wrapping past the last one, hands over to the behaviour
    /// that fits the hour. A stopAfter action halts the schedule when no other behaviour would take
    /// over.
    /// </summary>
    private void NextAction()
    {
        isWaiting = false;

        _nextAvaibleBehaviour = GetNextAvaibleBehaviour();
        if (_nextAvaibleBehaviour == null)
        {
            _nextAvaibleBehaviour = activeBehaviour;
        }
        if (activeAction.stopAfter && _nextAvaibleBehaviour == activeBehaviour)
        {
            return;
        }

        CancelInvoke(nameof(NextAction));
        if (animateCoroutine != null)
        {
            StopCoroutine(animateCoroutine);
        }

        // Leaving an animating action clears its Animator bool, root motion, held items and the
        // model's local offset.
        if (activeBehaviour.behaviourActions[actionIndex].actionType == BehaviourType.Animating)
        {
            referances.animator.SetBool(activeBehaviour.behaviourActions[actionIndex].animationType.ToString(), false);
            SetRootMotion(false);
            EmptyHand();
            ResetAnimatorPos();
        }

        actionIndex++;
        if (actionIndex > activeBehaviour.behaviourActions.Count - 1)
        {
            actionIndex = 0;
            previousBehavior = activeBehaviour;
            activeBehaviour = _nextAvaibleBehaviour;

            previousBehavior.isActive = false;
            activeBehaviour.isActive = true;
        }

        SetActiveActionPath();

        referances.audioPlayer.Stop();
    }

    /// <summary>
    /// Animations with root motion can shift the model under the root; this puts it back.
    /// </summary>
    private void ResetAnimatorPos()
    {
        referances.animator.transform.localPosition = Vector3.zero;
        referances.animator.transform.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// Actions without waypoints keep the previous destination.
    /// </summary>
    private void SetActiveActionPath()
    {
        if (activeAction.waypoints?.Count > 0)
        {
            waypointIndex = 0;
            destination = activeAction.waypoints[waypointIndex].position;
        }
    }
    /// <summary>
    /// A new avoidance point is chosen only when none is pending and the sphere caster is active.
    /// </summary>
    private void GoTo(Waypoint waypoint, bool _isRunning = false)
    {
        if (referances.sphareCaster.enabled && avoidancePoint == Vector3.zero)
        {
            if (localAvoidanceObstacle)
            {
                avoidancePoint = waypoint.GetAvoidancePoint(position);
            }
            else
            {
                avoidancePoint = Vector3.zero;
            }
        }

        GoTo(waypoint.position, true, _isRunning, true, true);
    }
    /// <summary>
    /// Beyond 1 unit, the NPC walks back. Closer in, it slides 30% of the remaining gap per frame
    /// while the tolerance grows, then restores the snapshot states, snaps to the spot and ends the
    /// return.
    /// </summary>
    private void ReturnToSnapShot()
    {
        if (position.GetDistance(snapShotLastLocation.position) > 1)
        {
            Debug.DrawLine(position, snapShotLastLocation.position);
            GoTo(snapShotLastLocation.position, true);
            snapShotArrivingDistance = 0.25f;
        }
        else
        {
            Debug.DrawLine(position, snapShotLastLocation.position);
            if (position.CheckDistance(snapShotLastLocation.position, snapShotArrivingDistance))
            {
                referances.mainCollider.enabled = snapShotForReturn.IsMainColliderActive;
                referances.agent.enabled = snapShotForReturn.IsAgentActive;
                referances.sphareCaster.enabled = snapShotForReturn.IsSphareCasterActive;
                SetHeadTurning(snapShotForReturn.IsHeadTurningActive);
                isSleeping = snapShotForReturn.IsSleeping;
                if (activeAction != null)
                {
                    activeAction.useRightHandIk = snapShotForReturn.useRightHandIk;
                    activeAction.useLeftHandIk = snapShotForReturn.useLeftHandIk;
                    // A hand is emptied only when the action holds no item in it.
                    EmptyHand(right: activeAction.rightHandItem == ItemId.None, left: activeAction.leftHandItem == ItemId.None);
                }
                if (referances.agent.isActiveAndEnabled)
                    referances.agent.Warp(snapShotLastLocation.position);
                transform.SetPositionAndRotation(snapShotLastLocation.position, snapShotLastLocation.rotation);
                isSnapShotForReturn = false;
                snapShotForReturn = null;
                referances.combatAI.SetSearchForEnemies(false);
                Helper.Log("LoadFromSnapShot Finished!");
            }
            else
            {
                _slidePos = Vector3.Lerp(transform.position, snapShotLastLocation.position, 0.3f);
                _slideRot = Quaternion.Lerp(transform.rotation, snapShotLastLocation.rotation, 0.5f);
                if (referances.agent.isActiveAndEnabled)
                    referances.agent.Warp(_slidePos);
                transform.SetPositionAndRotation(_slidePos, _slideRot);
                snapShotArrivingDistance += Time.deltaTime * 0.5f;
            }
        }
    }

    /// <summary>
    /// Every 30 seconds: if the destination is unchanged, the NPC is unpaused, has moved less than
    /// 0.5 units and wants at least speed 0.5, it is warped straight to the destination.
    /// </summary>
    private void SelfCorrection()
    {
        if (selfCorrectionDestination == destination && pausedTime == 0 && (selfControlPosition.GetDistance(position) < 0.5) && targetSpeed >= 0.5)
        {
            SetNewLocation(destination);
            Helper.Log("Self Correction Applied : " + transform.name);
        }
        selfCorrectionDestination = destination;
        selfControlPosition = position;
    }

    /// <summary>
    /// The name must match the idle state path in the Animator.
    /// </summary>
    private bool IsSuitableForTurning()
    {
        return referances.animator.GetCurrentAnimatorStateInfo(0).IsName("IdleSM.IdleDefault");
    }

    private void UpdateForDebug()
    {
        if (SkipToNextAction)
        {
            SkipToNextAction = false;
            NextAction();
        }
    }
    /// <summary>
    /// Hour of day; debugTime replaces the game clock only when both debug flags are set.
    /// </summary>
    private float GetTime()
    {
        if (isDebugMode && useDebugTime)
        {
            return debugTime;
        }
        else
        {
            return TimeManager.instance.HourOfDay;
        }
    }
    /// <summary>
    /// A 0–24 window covers every hour, so this idle behaviour is always available.
    /// </summary>
    private void CreateBlankBehaviour()
    {
        activeBehaviour = new MainBehaviour()
        {
            behaviourActions = new List<ActionBehaviour>(),
            startTime = 0,
            endTime = 24
        };
        activeBehaviour.behaviourActions.Add(new ActionBehaviour()
        {
            actionType = BehaviourType.Idle,
            isAgentActive = true,
            isHeadTurningActive = true,
            isMainColliderActive = true
        });
        hasBehaviors = true;
    }

    /// <summary>
    /// Only acts when the FinalCaptain skill is active: bone mode swaps to the skeleton renderer
    /// and makes the NPC immortal, and leaving it reverses both.
    /// </summary>
    private void TransformToSkeletonMode()
    {
        if (PlayerData.instance.ActivetedSkills.Contains(SkillId.FinalCaptain))
        {
            if (Player.instance.isBoneModeActive)
            {
                referances.renderer.gameObject.SetActive(false);
                referances.skeletonRenderer.gameObject.SetActive(true);
                isImmortal = true;
            }
            else
            {
                referances.renderer.gameObject.SetActive(true);
                referances.skeletonRenderer.gameObject.SetActive(false);
                isImmortal = false;
            }
        }
    }

    /// <summary>
    /// Animator parameter names equal the enum names: names starting with "Is" are bools and the
    /// rest are triggers. All are reset first so only this animation is set.
    /// </summary>
    private void Animate(NPC_AnimationType type)
    {
        ResetForAllAnimationTypes();
        if (type.ToString().StartsWith("Is"))
        {
            referances.animator.SetBool(type.ToString(), true);
        }
        else
        {
            referances.animator.SetTrigger(type.ToString());
        }

        if (type.Equals(NPC_AnimationType.PutDown))
        {
            // PutDown empties both hands, destroying the items, 1.2 seconds in.
            StartCoroutine(EmptyHandWithDelayAsync(1.2f, true, true));
        }
        CheckHoldItem();
        SetRootMotion(activeAction.rootMotion);
    }

    private void ResetForAllAnimationTypes()
    {
        foreach (var item in Helper.GetEnumNames<NPC_AnimationType>())
        {
            if (item.StartsWith("Is"))
            {
                referances.animator.SetBool(item, false);
            }
            else
            {
                referances.animator.ResetTrigger(item);
            }
        }
    }

    /// <summary>
    /// Waits, then clears isWaiting so UpdateAI's Animating case runs its start block again on the
    /// next frame.
    /// </summary>
    private IEnumerator Animate(NPC_AnimationType type, float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        isWaiting = false;
        Animate(type);
    }
    private IEnumerator WaitForNextAction(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        NextAction();
    }

    private void SetRootMotion(bool isRootMotionActive)
    {
        applyingRootMotion = isRootMotionActive;
    }

    private IEnumerator EmptyHandWithDelayAsync(float waitTime, bool rightHand, bool leftHand)
    {
        yield return new WaitForSeconds(waitTime);
        EmptyHand(rightHand, leftHand);
    }
    /// <summary>
    /// Each hand's item appears after that hand's own delay.
    /// </summary>
    private IEnumerator CarryItemWithDelayAsync(ActionBehaviour behaviour, bool isRightHand)
    {
        yield return new WaitForSeconds(isRightHand ? behaviour.rightItemDelay : behaviour.leftItemDelay);
        CarryItem(new Item(isRightHand ? behaviour.rightHandItem : behaviour.leftHandItem, 1), isRightHand);
    }
    /// <summary>
    /// Both hands are cleared, destroying their items, before the action's items are spawned.
    /// </summary>
    private void CheckHoldItem()
    {
        EmptyHand();
        if (activeBehaviour.behaviourActions[actionIndex].rightHandItem != ItemId.None)
        {
            StartCoroutine(CarryItemWithDelayAsync(activeBehaviour.behaviourActions[actionIndex], true));
        }
        if (activeBehaviour.behaviourActions[actionIndex].leftHandItem != ItemId.None)
        {
            StartCoroutine(CarryItemWithDelayAsync(activeBehaviour.behaviourActions[actionIndex], false));
        }
    }

    /// <summary>
    /// Only active children are affected; with destroy false they are hidden instead.
    /// </summary>
    public void EmptyHand(bool right = true, bool left = true, bool destroy = true)
    {
        if (right)
        {
            for (int i = 0; i < referances.RightHand.transform.childCount; i++)
            {
                _gameObject = referances.RightHand.transform.GetChild(i).gameObject;
                if (_gameObject.activeSelf)
                {
                    if (destroy)
                    {
                        Destroy(_gameObject);
                    }
                    else
                    {
                        _gameObject.SetActive(false);
                    }
                }
            }
        }
        if (left)
        {
            for (int i = 0; i < referances.LeftHand.transform.childCount; i++)
            {
                _gameObject = referances.LeftHand.transform.GetChild(i).gameObject;
                if (_gameObject.activeSelf)
                {
                    if (destroy)
                    {
                        Destroy(_gameObject);
                    }
                    else
                    {
                        _gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The item is parented to the hand, made trigger-only and kinematic, and hidden from the
    /// pointer so it behaves as carried and not as a pickup.
    /// </summary>
    private void CarryItem(Item item, bool isRightHand = true)
    {
        if (item != null && item.Model != null)
        {
            _gameObject = Instantiate(item.Model, isRightHand ? referances.RightHand.transform.position : referances.LeftHand.transform.position, Quaternion.identity, isRightHand ? referances.RightHand.transform : referances.LeftHand.transform);
            _itemObj = _gameObject.GetComponent<ItemBase>();
            Helper.SetAllCollidersTriger(_itemObj.gameObject, true);
            _itemObj.gameObject.GetComponent<Rigidbody>().isKinematic = true;
            _itemObj.isHanded = true;
            _itemObj.item = item;
            _itemObj.hidenForPointer = true;
            _msh = _gameObject.GetComponent<MeshCollider>();
            if (_msh != null)
            {
                _msh.enabled = false;
            }
            FixItemPositionRotation(item, _gameObject, isRightHand);
        }
    }

    /// <summary>
    /// Offsets are "x,y,z" strings, for example "0.1,0,-0.05", and need at least three parts; an
    /// empty string leaves the transform as it is.
    /// </summary>
    public void FixItemPositionRotation(Item item, GameObject go, bool isRightHand)
    {
        if (go == null) return;
        if (isRightHand)
        {
            if (string.IsNullOrEmpty(item.RightHandPosition) == false)
            {
                _stringArray = item.RightHandPosition.Split(',');
                go.transform.localPosition = new Vector3(Converter.ToFloat(_stringArray[0]), Converter.ToFloat(_stringArray[1]), Converter.ToFloat(_stringArray[2]));
            }
            if (string.IsNullOrEmpty(item.RightHandRotation) == false)
            {
                _stringArray = item.RightHandRotation.Split(',');
                go.transform.localEulerAngles = new Vector3(Converter.ToFloat(_stringArray[0]), Converter.ToFloat(_stringArray[1]), Converter.ToFloat(_stringArray[2]));
            }
        }
        else
        {
            if (string.IsNullOrEmpty(item.LeftHandPosition) == false)
            {
                _stringArray = item.LeftHandPosition.Split(',');
                go.transform.localPosition = new Vector3(Converter.ToFloat(_stringArray[0]), Converter.ToFloat(_stringArray[1]), Converter.ToFloat(_stringArray[2]));
            }
            if (string.IsNullOrEmpty(item.LeftHandRotation) == false)
            {
                _stringArray = item.LeftHandRotation.Split(',');
                go.transform.localEulerAngles = new Vector3(Converter.ToFloat(_stringArray[0]), Converter.ToFloat(_stringArray[1]), Converter.ToFloat(_stringArray[2]));
            }
        }
    }

    /// <summary>
    /// Uses the mover of the last traversed link; a rope is released by its GameObject's instance
    /// id.
    /// </summary>
    public void SetRopeHolding(bool newState)
    {
        if (newState)
        {
            isHoldingRope = true;
            ropeLine = _mover.GetNewRope();
        }
        else
        {
            isHoldingRope = false;
            _mover.DropRope(ropeLine.gameObject.GetInstanceID());
        }
    }

    public void UpdateRopeLine()
    {
        if (isHoldingRope)
        {
            // Point 0 is written in the rope's local space so it follows the right hand.
            ropeLine.SetPosition(0, ropeLine.transform.InverseTransformPoint(referances.RightHand.transform.position));
        }
    }

    /// <summary>
    /// Only raises the request; CalculatingPath does the work on its next tick.
    /// </summary>
    private void CalculatePath()
    {
        doCalculatePath = true;
    }

    /// <summary>
    /// Skipped while traversing. A failed path is retried toward the nearest NavMesh point within 2
    /// units, then toward the closest edge, and destination is rewritten to that point; path is
    /// then replaced with the resulting corners.
    /// </summary>
    private void CalculatingPath()
    {
        if (doCalculatePath && isTraversing.Equals(false))
        {
            doCalculatePath = false;
            navMeshPath = new NavMeshPath();
            isPathValid = NavMesh.CalculatePath(position, destination, NavMesh.AllAreas, navMeshPath);

            if (isPathValid == false)
            {
                if (NavMesh.SamplePosition(destination, out _hit, 2, NavMesh.AllAreas))
                {
                    destination = _hit.position;
                    isPathValid = NavMesh.CalculatePath(position, destination, NavMesh.AllAreas, navMeshPath);
                }
                else
                {
                    if (NavMesh.FindClosestEdge(destination, out _hit, NavMesh.AllAreas))
                    {
                        destination = _hit.position;
                        isPathValid = NavMesh.CalculatePath(position, destination, NavMesh.AllAreas, navMeshPath);
                    }
                }
            }
            path.Clear();
            path.AddRange(navMeshPath.corners);
        }
    }
    #endregion
}
