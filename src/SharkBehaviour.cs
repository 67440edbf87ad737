/*
 * Runs one shark's AI each frame. RefreshCache updates the cached position and distances, AI picks
 * a state (patrol, chase a swimming player, bite the raft, head for a trap), and Movement steers
 * toward either the main destination or a temporary detour point. A looping coroutine casts sphere
 * sensors at intervals to set or drop that detour point, and FixedUpdate advances the two timers
 * that gate attacks. Raft biting claims a bite point: a coroutine moves the shark onto it and pins
 * it there until StopBitingRaft releases the point. GetDamaged and Death handle damage, death and
 * loot, and Death disables the component.
 */
using System.Collections;
using System.Collections.Generic;
using Common;
using Models;
using Crest;
using UnityEngine;
using UnityEngine.Events;

public class SharkBehaviour : MonoBehaviour
{
    #region General Settings

    [Header("General Settings")]
    [SerializeField] float swimmingSpeedFast = 6.0f;
    [SerializeField] float swimmingSpeedNormal = 3.0f;
    [SerializeField] float swimmingSpeedSlow = 1.5f;
    /// <summary>
    /// Used as the Lerp fraction per frame after scaling by deltaTime, so at 60 fps the shark
    /// covers about 0.7/60 ≈ 1.2% of the remaining turn each frame.
    /// </summary>
    [SerializeField] float turningSpeed = 0.7f; //between 0.0 to 1.0
    [SerializeField] float waitTimeDefault = 10.0f;
    [SerializeField] float waitTimeBeforeAttackDefault = 5.0f;
    /// <summary>
    /// Radius for IsPlayerInSenseRange; outside it the shark is hidden and only patrols.
    /// </summary>
    [SerializeField] float senceDistance = 180.0f;
    /// <summary>
    /// The shark only joins the player's attacker list when the swimming player is closer than
    /// this.
    /// </summary>
    [SerializeField] float attackerNotifyDistance = 60.0f;
    [SerializeField] float playerBiteDistance = 1.8f;
    [SerializeField] float raftBiteDistance = 1.8f;
    /// <summary>
    /// Starting value of currentArrivingDist, which IsDestinationArrived compares against the
    /// distance to the destination.
    /// </summary>
    [SerializeField] float arrivingDistanceDefault = 1.5f;
    /// <summary>
    /// Growth per second of currentArrivingDist while the shark makes no progress. For example, 3 s
    /// stuck raises it from 1.5 to 3.0, so a point the shark cannot reach still counts as arrived.
    /// </summary>
    [SerializeField] float arrivingDistIncSpeed = 0.5f;
    #endregion


    #region Censors Settings

    [Header("Censors Settings")]
    [SerializeField] float censorViewDistance = 8.0f;
    [SerializeField] float censorRayRadius = 1.0f;
    /// <summary>
    /// Degrees around the shark's up axis, tried in this order. Index 0 is straight ahead and
    /// FindNewTempDestination treats it specially; the first clear direction after it becomes the
    /// detour.
    /// </summary>
    [SerializeField] int[] censorRayAngles = { 0, 25, -25, 60, -60, 130, -130, 180 };
    /// <summary>
    /// Sensor period when no detour is active; the fast period below applies while one is.
    /// </summary>
    [SerializeField] float sensorIntervalSecNormal = 1.0f;
    [SerializeField] float sensorIntervalSecFast = 0.5f;

    #endregion


    #region Referances

    [Header("Referances")]
    [SerializeField] Animator animator;
    [SerializeField] Transform partolPointsRoot;
    [SerializeField] ItemBase itemBase;
    [SerializeField] InteractionInfo info;
    [SerializeField] ParticleSystem bloodSmoosh;
    [SerializeField] ParticleSystem woodSmoosh;
    [SerializeField] Renderer modelRenderer;
    [SerializeField] MySimpleFloater myFloater;
    [SerializeField] DistanceOptimizer optimizer;
    [SerializeField] LayerMask obstacleLayers;
    /// <summary>
    /// One height sampler reused by every UpdateSeaLevel call.
    /// </summary>
    Crest.SampleHeightHelper _SampleCenteral = new Crest.SampleHeightHelper();

    #endregion


    #region Info

    [Header("Info")]
    [SerializeField] bool isDisabled = false;
    /// <summary>
    /// AI rewrites this to Patroling at the start of each pass before a branch may override it, and
    /// Animations and UpdateInteractionInfo read the result later in the same frame.
    /// </summary>
    [SerializeField] SharkState state;

    [SerializeField] float currentArrivingDist = 0.0f;
    /// <summary>
    /// Recomputed each frame in RefreshCache, and its previous value is kept for stuck detection in
    /// IsDestinationArrived.
    /// </summary>
    [SerializeField] float distanceToDestination = 500.0f;
    [SerializeField] bool isTempDestinationActive = false;
    [SerializeField] float distanceToPlayer = 500.0f;
    [SerializeField] float distanceToBitePoint = 500.0f;
    /// <summary>
    /// Counts down in FixedUpdate and may go negative; a positive value means cooldown after a bite
    /// or an escape.
    /// </summary>
    [SerializeField] float waitTime;
    /// <summary>
    /// Counts up in FixedUpdate. Attacks on the player wait until it reaches
    /// waitTimeBeforeAttackDefault, and ClearDestination resets it to 0.
    /// </summary>
    [SerializeField] float waitTimeBeforeAttack;
    /// <summary>
    /// Distance ahead at which a detour point is placed. It resets to half of censorViewDistance (4
    /// with defaults) on a new patrol point or trap and grows by 0.1 with each detour found.
    /// </summary>
    [SerializeField] float tempDestPointInc;

    [SerializeField] bool isRaftBitePointFound;
    [SerializeField] SharkBitePoint foundBitePoint;

    [SerializeField] bool isBitingRaft;
    [SerializeField] bool isEscaping;
    /// <summary>
    /// Set when the destination was aimed at the player or a raft bite point, so ClearDestination
    /// resets the attack only once.
    /// </summary>
    [SerializeField] bool isMainDestinationDirty;
    /// <summary>
    /// Height cap for the shark and its detour points. Only attack code refreshes it, so during
    /// patrol the last sampled value applies.
    /// </summary>
    [SerializeField] float seaLevel;
    /// <summary>
    /// Counts raft hits toward the heavier fourth hit in Animator_GetHitFromRaft.
    /// </summary>
    [SerializeField] float numberOfHitFromRaft;

    #endregion


    #region Gizmo

    [Header("Gizmo")]
    [SerializeField] bool drawAlways;
    [SerializeField] bool drawDestination;
    [SerializeField] bool drawRoute;
    [SerializeField] bool drawObstacleSensors;
    [SerializeField] bool drawSenceAndAttackDistance;

    #endregion


    #region Debuging

    [Header("Debuging")]
    [SerializeField] bool isDebuging;
    [SerializeField] Transform debugPlayer;
    [SerializeField] bool debugIsSwimming = false;
    [SerializeField] bool debugIsRafting = false;
    [SerializeField] SharkBiteManager debugBiteManager;
    [SerializeField] bool debugGetDamaged = false;
    [SerializeField] bool debugDead = false;

    #endregion


    #region Simulation

    [Header("Simulation")]
    [SerializeField] bool simulate = false;
    [SerializeField] int simulationPartIdx = 0;
    [SerializeField] int simulationPartEndPointIdx = 0;
    [SerializeField, Range(0.0f, 100.0f)] float simulationPartPerc = 0.0f;
    [SerializeField, Range(-1.0f, 1.0f)] int simulationDirection = 0;
    [SerializeField, Range(0.0f, 10.0f)] float simulationSpeed = 0.0f;
    [SerializeField] Vector3 simulationDest;

    #endregion


    Transform trans;
    Vector3 position;
    Vector3 forward;
    Vector3 destination;
    Vector3 tempDestination;
    Raft foundRaft;
    /// <summary>
    /// World positions of partolPointsRoot's children taken when LoadRoute runs; moving those
    /// children later does not change the route.
    /// </summary>
    List<Vector3> patrolRoute;
    /// <summary>
    /// Shared by GetNextPatrolPoint and GetClosestRoutePoint, so a jump to the closest point lets
    /// patrol continue from there.
    /// </summary>
    int destinationIndex;

    float distanceToDestinationPrev;
    /// <summary>
    /// Read by DoAttackToRaft on the next frame to catch the moment the player enters the water.
    /// </summary>
    bool isPlayerSwimmingPrev;

    /// <summary>
    /// Scratch values reused between calls; they carry nothing from one frame to the next.
    /// </summary>
    float _newDistance;
    float _closestDist;
    Ray _sensorRay;
    SharkBitePoint _tempBitePoint;
    Vector3 _tempPos;



    /// <summary>
    /// The switch is read once at the start too, so sharks set off before the game loaded stay off.
    /// </summary>
    private void Awake()
    {
        EventsManager.instance.OnGameplaySettingChangedEvent.AddListener(OnGameplaySettingChanged);
        OnGameplaySettingChanged();
    }

    private void OnEnable()
    {
        // Runs on every enable, so the route is reloaded and the sensor loop restarts before the
        // shark heads to the nearest route point.
        Init();
        SetDestination(GetClosestRoutePoint());
    }

    /// <summary>
    /// Order matters: RefreshCache must come first because AI, Movement and the later steps all
    /// read the cached position and distances.
    /// </summary>
    void Update()
    {
        // While the menu is shown the whole frame update is skipped, but FixedUpdate has no such
        // check and its timers keep moving.
        if (MenuHUD.instance.IsVisible())
            return;

        if (isDisabled)
            return;

        RefreshCache();
        AI();
        Movement();
        Animations();
        AttackersList();
        DebugUpdates();
        UpdateInteractionInfo();

        // Stored after AI has run so the next frame can compare against it.
        isPlayerSwimmingPrev = IsPlayerSwimming();
    }

    private void FixedUpdate()
    {
        // Neither timer is clamped; both are only compared against thresholds.
        waitTimeBeforeAttack += Time.fixedDeltaTime;
        SetWaitTime(waitTime - Time.fixedDeltaTime);
    }


    void Init()
    {
        if (!Application.isEditor)
        {
            isDebuging = false;
        }

        // Stays off while alive; only Death turns it back on.
        myFloater.enabled = false;
        currentArrivingDist = arrivingDistanceDefault;
        LoadRoute();
        RefreshCache();

        // Clears any earlier loop so that only one sensor coroutine runs after a re-enable.
        StopAllCoroutines();
        StartCoroutine(UpdateForObstacleSensors());
    }


    void RefreshCache()
    {
        trans = transform;
        position = trans.position;
        forward = trans.forward;

        // Saved before recomputing so IsDestinationArrived can tell whether the shark moved.
        distanceToDestinationPrev = distanceToDestination;
        distanceToDestination = Helper.GetDistance(destination, position);
        distanceToPlayer = GetDistanceToPlayer();

        // Refreshed only while a bite point is held; otherwise the last value stays, and GetSpeed
        // still reads it.
        if (IsRaftBitePointFound())
        {
            distanceToBitePoint = Helper.GetDistance(foundBitePoint.point.position, position);
        }

        // An escape ends when the wait timer runs out. SetEscaping(true) sets that timer to twice
        // the default, so an escape lasts 20 s with defaults.
        if (waitTime <= 0)
        {
            SetEscaping(false);
        }
    }

    /// <summary>
    /// Priority order: a trap first, then the player within sense range. A swimming player is
    /// chased unless the shark is cooling down or biting. The raft is attacked while the player is
    /// rafting and the shark is not waiting, and a bite already in progress always continues.
    /// DoPatroling runs last but acts only if the state is still Patroling.
    /// </summary>
    void AI()
    {
        SetState(SharkState.Patroling);
        if (IsTrapFound())
        {
            GoToTrap();
        }

        else if (IsPlayerInSenseRange())
        {
            if (IsPlayerSwimming() && !IsWaiting() && !IsBitingRaft() && IsPlayerAbleToBeAttacked())
            {
                DoAttackToPlayer();
            }
            else if (((IsPlayerRafting() && !IsWaiting() && IsPlayerAbleToBeAttacked()) || IsBitingRaft()))
            {
                // After a player bite, waitTime is 10 s with defaults, so the first branch fails
                // and the shark either goes for the raft or releases its attack target here.
                DoAttackToRaft();
            }
            else
            {
                ClearDestination();
            }

            // Renderer and animator are switched on only within sense range.
            SetVisible(true);
        }
        else
        {
            SetVisible(false);
        }

        DoPatroling();
    }

    bool IsPlayerAbleToBeAttacked()
    {
        if (Player.instance.isBoneModeActive)
            return false;

        if (GameMode.Difficulty.Equals(GameDifficulty.Easy))
            return false;

        return true;
    }

    void Movement()
    {
        if (IsBitingRaft())
        {
            return;
        }

        // Turns a fraction of the way toward the detour or main destination, then moves along its
        // own forward axis, so the path curves rather than snapping.
        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(GetMixedDestination() - position), turningSpeed * Time.deltaTime);
        transform.Translate(0, 0, Time.deltaTime * GetSpeed());

        // Keeps the shark at or below the last sampled sea level.
        if (transform.position.y > seaLevel)
        {
            transform.position = new Vector3(transform.position.x, seaLevel, transform.position.z);
        }
    }

    void Animations()
    {
        switch (state)
        {
            case SharkState.AttackingPlayer:
                animator.SetBool(Keys.Animator.Animal.Shark.IsAttacking, true);
                break;
            case SharkState.AttackingRaft:
                animator.SetBool(Keys.Animator.Animal.Shark.IsAttacking, true);
                break;
            default:
                animator.SetBool(Keys.Animator.Animal.Shark.IsAttacking, false);
                break;
        }

        animator.SetBool(Keys.Animator.Animal.Shark.IsBitingRaft, IsBitingRaft());
    }

    /// <summary>
    /// Runs only when not debugging and with the player in range; out of range, the list entry is
    /// left as it is.
    /// </summary>
    void AttackersList()
    {
        if (!isDebuging && IsPlayerInSenseRange())
        {
            if (IsPlayerSwimming() && distanceToPlayer < attackerNotifyDistance && !IsWaitingBeforeAttack() && IsPlayerAbleToBeAttacked())
            {
                Player.instance.attackers.Add(transform, NpcType.Shark);
            }
            else if (IsBitingRaft())
            {
                Player.instance.attackers.Add(transform, NpcType.Shark);
            }
            else if (!(IsPlayerSwimming() && IsWaiting() && !IsWaitingBeforeAttack()))
            {
                // The entry is kept only while the player swims, the shark is in its post-bite
                // cooldown and the pre-attack delay has passed, so the shark stays registered
                // between bites.
                Player.instance.attackers.Remove(transform);
            }
        }
    }

    void DebugUpdates()
    {
    }

    /// <summary>
    /// AttackingTrap has no case, so the prompt keeps whatever the previous state set.
    /// </summary>
    void UpdateInteractionInfo()
    {
        switch (state)
        {
            case SharkState.Patroling:
            case SharkState.AttackingPlayer:
                info.isDisabled = true;
                break;
            case SharkState.AttackingRaft:
                info.Set(Keyword.PressButtonToAction, Keyword.AttackInteraction, Buttons.Attack);
                info.Event = info.SpecialEvent;
                info.isDisabled = false;
                break;
            case SharkState.Dead:
                info.Set(Keyword.PressButtonToAction, Keyword.LootIInteraction, Buttons.Interaction);
                info.Event = info.ItemBaseEvent;
                info.isDisabled = false;
                break;
        }
    }


    /// <summary>
    /// The order of the children under the root sets the patrol order.
    /// </summary>
    void LoadRoute()
    {
        patrolRoute = new List<Vector3>();

        for (int i = 0; i < partolPointsRoot.childCount; i++)
        {
            patrolRoute.Add(partolPointsRoot.GetChild(i).position);
        }
    }

    /// <summary>
    /// Runs until stopped. Without a detour it looks for one. On reaching a detour it resets the
    /// arrival radius, then drops the detour if the straight path to the main destination is clear
    /// or picks another one. Otherwise it re-scans, which can keep the current detour.
    /// </summary>
    IEnumerator UpdateForObstacleSensors()
    {
        for (; ; )
        {
            if (!IsBitingRaft())
            {
                if (!isTempDestinationActive)
                {
                    FindNewTempDestination();
                }
                else if (Helper.CheckDistance(position, tempDestination, currentArrivingDist))
                {
                    // Restores the radius that IsDestinationArrived may have widened.
                    currentArrivingDist = arrivingDistanceDefault;

                    if (IsPathClear(destination))
                    {
                        isTempDestinationActive = false;
                    }
                    else
                    {
                        FindNewTempDestination(false);
                    }
                }
                else
                {
                    FindNewTempDestination();
                }
            }

            // The interval is chosen after this tick's update, so a detour just found speeds up
            // the next check.
            yield return new WaitForSeconds(isTempDestinationActive ? sensorIntervalSecFast : sensorIntervalSecNormal);
        }
    }

    /// <summary>
    /// Tries each sensor angle in order and takes the first with no obstacle hit. If no ray is
    /// clear, nothing changes.
    /// </summary>
    void FindNewTempDestination(bool returnIfForwardIsClear = true)
    {
        for (int i = 0; i < censorRayAngles.Length; i++)
        {
            _sensorRay = new Ray(position, Quaternion.AngleAxis(censorRayAngles[i], transform.up) * forward);

            // The forward ray is cast 2 units shorter (6 instead of 8 with defaults).
            if (!Physics.SphereCast(_sensorRay, censorRayRadius, censorViewDistance + (i == 0 ? -2 : 0), obstacleLayers))
            {
                if ((i == 0) && returnIfForwardIsClear)
                {
                    // With the forward ray clear, it keeps things as they are if there is no
                    // detour or the current one is still reachable. Otherwise it goes on to the
                    // side rays.
                    if (!isTempDestinationActive || IsPathClear(tempDestination))
                        return;
                }
                else
                {
                    isTempDestinationActive = true;
                    // Each new detour reaches 0.1 farther. For example, from 4.0 the next point is
                    // 4.1 units out along the chosen angle.
                    tempDestPointInc += 0.1f;
                    tempDestination = (position + (Quaternion.Euler(0, censorRayAngles[i], 0) * forward * tempDestPointInc));
                    if (tempDestination.y > seaLevel)
                    {
                        tempDestination.y = seaLevel;
                    }
                    break;
                }
            }
        }
    }


    /// <summary>
    /// Acts only when the last target was the player or a raft. StopBitingRaft also releases any
    /// bite point and sends the shark to the nearest route point, and the pre-attack delay starts
    /// over.
    /// </summary>
    void ClearDestination()
    {
        if (isMainDestinationDirty)
        {
            isMainDestinationDirty = false;
            StopBitingRaft();
            waitTimeBeforeAttack = 0;
        }
    }

    void DoPatroling()
    {
        if (state == SharkState.Patroling)
        {
            if (IsDestinationArrived())
            {
                // Each new patrol point also resets the detour distance.
                SetDestination(GetNextPatrolPoint());
                tempDestPointInc = censorViewDistance * 0.5f;
            }
        }
    }

    void DoAttackToPlayer()
    {
        if (IsWaitingBeforeAttack())
            return;

        SetState(SharkState.AttackingPlayer);

        // Sampled at the shark's own position and used to cap its height while it chases.
        UpdateSeaLevel();
        SetDestination(GetPlayerPosition());
        isMainDestinationDirty = true;

        // After a bite the shark turns back to its route, and BitePlayer's cooldown blocks the
        // next attack.
        if (CanBitePlayerNow())
        {
            BitePlayer();
            SetDestination(GetClosestRoutePoint());
        }
    }

    /// <summary>
    /// Without a bite point it searches for one. With one that is far away it swims to it, and once
    /// close it starts the reposition. While biting it lets go if the point or raft is gone.
    /// </summary>
    void DoAttackToRaft()
    {
        SetState(SharkState.AttackingRaft);

        if (!IsBitingRaft())
        {
            if (IsRaftBitePointFound())
            {
                if (CanBiteRaftNow())
                {
                    StartBitingRaft();
                }
                else
                {
                    SetDestination(foundBitePoint.point.position);
                }
            }
            else
            {
                SetRaftBitePointFound(SearchForRaftBitePoint());
                // Patroling is restored for this frame so DoPatroling keeps the shark moving while
                // it searches.
                SetState(SharkState.Patroling);
            }

            UpdateSeaLevel();
            isMainDestinationDirty = true;
        }
        else
        {
            if (foundBitePoint == null || foundRaft == null)
            {
                StopBitingRaft();
            }

            if (IsPlayerSwimming() && !isPlayerSwimmingPrev)
            {
                // Each new entry into the water starts its own 5 s check.
                StartCoroutine(CatchPlayerIfSwimming(5.0f));
            }
        }
    }

    /// <summary>
    /// After the delay the shark leaves the raft only if the player is still swimming and the bite
    /// is still going on.
    /// </summary>
    IEnumerator CatchPlayerIfSwimming(float _delay)
    {
        yield return new WaitForSeconds(_delay);

        if (IsPlayerSwimming() && IsBitingRaft())
            StopBitingRaft();
    }

    void BitePlayer()
    {
        StartCoroutine(BiteBlood(0.25f));
        animator.SetTrigger(Keys.Animator.Animal.Shark.Bite);

        // Damage and sound apply only outside debugging and while the player has health left; the
        // blood effect and animation always play.
        if (!isDebuging && PlayerData.instance.Health > 0.0f)
        {
            SoundManager.instance.AnimalAudioPlayer.Play(SoundType.SharkAttack, true, false);
            Player.instance.GetDamaged(itemBase.item.Damage);
        }

        // Starts the cooldown that IsWaiting checks.
        SetWaitTime(waitTimeDefault);
    }

    /// <summary>
    /// Handle for the running reposition coroutine; null means none is running.
    /// </summary>
    Coroutine repositionCoroutine;

    /// <summary>
    /// The handle check stops a second reposition from starting while one is in progress.
    /// </summary>
    void StartBitingRaft()
    {
        if (repositionCoroutine == null)
        {
            repositionCoroutine = StartCoroutine(RepositionForRaftBitingAsync());
        }
    }

    Vector3 _startPosition;
    Quaternion _startRotation;
    float _time;

    /// <summary>
    /// Blends position and rotation toward the bite point over about one second of frame time. The
    /// end pose is read each frame, so a moving raft is followed, and time does not advance while
    /// the point is missing. After that it sets the biting flag and pins the shark to the point
    /// every frame.
    /// </summary>
    IEnumerator RepositionForRaftBitingAsync()
    {
        _startPosition = transform.position;
        _startRotation = transform.rotation;
        _time = 0f;

        while (_time <= 1)
        {
            if (foundBitePoint != null && foundBitePoint.point != null)
            {
                Vector3 _endPosition = foundBitePoint.point.position;
                transform.position = Vector3.Lerp(_startPosition, _endPosition, _time);
                transform.rotation = Quaternion.Lerp(_startRotation, foundBitePoint.point.rotation, _time);
                _time += Time.deltaTime;
            }

            yield return null;
        }

        SetBitingRaft(true);

        // Pinning lasts until isBitingRaft turns false; StopBitingRaft also stops this coroutine
        // directly.
        while (IsBitingRaft())
        {
            transform.position = foundBitePoint.point.position;
            transform.rotation = foundBitePoint.point.rotation;
            yield return null;
        }

        repositionCoroutine = null;
    }

    public void Animator_BiteRaft()
    {
        if (IsBitingRaft())
        {
            if (!isDebuging && foundRaft != null)
            {
                // Each call deals 5 damage to the raft, and only while the shark is biting.
                foundRaft.GetDamaged(5f, false);
            }

            woodSmoosh.Play();
        }
    }

    GameObject trapObj;
    SharkTrap foundTrap;

    /// <summary>
    /// Acts only once BiteTheTrap has stored the trap object and SetTrapAsTarget the trap. The trap
    /// is destroyed, the shark returns to its route, and it dies 5 s later.
    /// </summary>
    public void Animator_Bite()
    {
        if ((trapObj != null) && (foundTrap != null))
        {
            StartCoroutine(BiteBlood(0.0f));
            myFloater.SetSensitivity(60f);

            SetState(SharkState.Patroling);
            SetDestination(GetClosestRoutePoint());

            Destroy(trapObj);
            foundTrap = null;

            // The Invoke is not cancelled by StopAllCoroutines; Death's isDead check makes a
            // second call do nothing.
            Invoke(nameof(Death), 5f);
        }
    }

    /// <summary>
    /// Locks and turns the player and passes this shark to Player.HitSharkFromRaft.
    /// </summary>
    public void GetHitFromRaft()
    {
        Player.instance.LockMovement(0.25f);
        Player.instance.LookAt(transform.position, true);
        Player.instance.HitSharkFromRaft(this);
    }

    public void Animator_GetHitFromRaft()
    {
        CameraController.instance.ShakeCamera(1.5f, 0.25f);

        // The first three hits deal 6, 7 and 8 damage without forcing an escape. The counter then
        // reads 3, so the fourth hit resets it, deals 16 with an escape and records the kick.
        if (numberOfHitFromRaft <= 2)
        {
            numberOfHitFromRaft++;
            GetDamaged(5f + numberOfHitFromRaft, false);
        }
        else
        {
            numberOfHitFromRaft = 0;
            GetDamaged(16f);
            PlayerData.instance.HasBeenKickedShark = true;
            AchievementManager.instance.UnlockAchievement(AchievementId.TheFlyingKick);
        }
    }

    /// <summary>
    /// Dead sharks ignore damage. In debug mode health is untouched, so the shark never dies from
    /// damage.
    /// </summary>
    public void GetDamaged(float damageValue, bool escape = true)
    {
        if (itemBase.isDead)
            return;

        if (!isDebuging)
        {
            SoundManager.instance.AnimalAudioPlayer.Play(SoundType.AnimalDamaged, true, false);
            itemBase.item.CurrentLifeTime -= damageValue;
        }

        // A shark hit while biting leaves the raft and backs off to a point 5 units behind its
        // cached position, escaping for twice the default wait.
        if (IsBitingRaft() && escape)
        {
            StopBitingRaft();
            SetEscaping(true);
            tempDestination = position + (-transform.forward * 5f);
            isTempDestinationActive = true;
        }

        if (!isDebuging && itemBase.item.CurrentLifeTime <= 0.0f)
        {
            Death();
        }
        else
        {
            animator.SetTrigger(Keys.Animator.Animal.Shark.GetDamaged);
        }
    }

    /// <summary>
    /// Releases any raft first, then plays death. Outside debugging it turns the item into a dead
    /// shark if it was one, prepares loot, enables floating and leaves the attacker list.
    /// </summary>
    public void Death()
    {
        if (itemBase.isDead)
            return;

        if (IsBitingRaft())
            StopBitingRaft();

        SetState(SharkState.Dead);
        animator.SetTrigger(Keys.Animator.Animal.Shark.Death);

        if (!isDebuging)
        {
            SoundManager.instance.GameMusicalsAudioPlayer.Play(SoundType.SharkDeath, true, false);
            QuestManager.instance.Death(itemBase.itemId);

            if (itemBase.itemId.Equals(ItemId.Shark))
            {
                itemBase.itemId = ItemId.DeadShark;
                itemBase.item = new Item(ItemId.DeadShark, 1);
            }

            itemBase.isDead = true;
            Helper.PrepareLootItems(itemBase, transform);
            myFloater.enabled = true;

            Player.instance.attackers.Remove(transform);
        }

        // Update will not run again after this, so the interaction prompt is refreshed here
        // directly.
        StopAllCoroutines();
        UpdateInteractionInfo();
        enabled = false;
    }

    public void StopBitingRaft()
    {
        SetBitingRaft(false);
        SetRaftBitePointFound(false);
        SetDestination(GetClosestRoutePoint());
        // The reposition coroutine may still be running, so it is stopped here before the handle
        // is cleared.
        if (repositionCoroutine != null) StopCoroutine(repositionCoroutine);
        repositionCoroutine = null;

        // The raft's attack timer is reset before the reference is dropped.
        foundRaft?.ResetWaitTimeForNewSharkAttack();

        foundRaft = null;
        // Clears the point's claim so another shark can take it.
        if (foundBitePoint != null)
        {
            foundBitePoint.isTaken = false;
            foundBitePoint.shark = null;
            foundBitePoint.isUnderAttack = false;
            foundBitePoint = null;
        }
    }

    bool IsTrapFound()
    {
        return foundTrap != null;
    }

    /// <summary>
    /// Uses the same detour reset as a new patrol point.
    /// </summary>
    void GoToTrap()
    {
        SetState(SharkState.AttackingTrap);
        SetDestination(foundTrap.transform.position);
        tempDestPointInc = censorViewDistance * 0.5f;
    }

    /// <summary>
    /// Set from outside; AI then puts the trap ahead of everything else.
    /// </summary>
    public void SetTrapAsTarget(SharkTrap trap)
    {
        foundTrap = trap;
    }

    public void BiteTheTrap(GameObject trapRef)
    {
        animator.SetTrigger(Keys.Animator.Animal.Shark.Bite);
        trapObj = trapRef;
    }

    IEnumerator BiteBlood(float delay)
    {
        yield return new WaitForSeconds(delay);
        bloodSmoosh.Play();
    }

    /// <summary>
    /// Renderer and animator are always switched together, and an unchanged value is skipped.
    /// </summary>
    void SetVisible(bool newValue)
    {
        if (newValue == modelRenderer.enabled)
            return;

        modelRenderer.enabled = newValue;
        animator.enabled = newValue;
    }

    /// <summary>
    /// Sampled water height at the shark plus the ocean's base level, minus 0.3. For example, a
    /// sample of 1.2 over a base of 0 gives 0.9, just under the surface.
    /// </summary>
    void UpdateSeaLevel()
    {
        _tempPos = position;

        _SampleCenteral.Init(_tempPos, 0f, false);

        seaLevel = _SampleCenteral.GetSampleHeight() + OceanRenderer.Instance.SeaLevel - 0.3f;
    }

    bool IsWaitingBeforeAttack()
    {
        return waitTimeBeforeAttack < waitTimeBeforeAttackDefault;
    }

    public Vector3 GetPosition()
    {
        return position;
    }

    /// <summary>
    /// Finds the current destination in the route by exact equality. If it is not on the route,
    /// such as a player position, the last index stays. The index then advances and wraps.
    /// </summary>
    Vector3 GetNextPatrolPoint()
    {
        for (int i = 0; i < patrolRoute.Count; i++)
        {
            if (patrolRoute[i] == destination)
            {
                destinationIndex = i;
            }
        }

        // With 4 points and index 3, the next index is 0.
        if (destinationIndex == patrolRoute.Count - 1)
        {
            destinationIndex = 0;
        }
        else
        {
            destinationIndex++;
        }

        return patrolRoute[destinationIndex];
    }

    void SetDestination(Vector3 _newDest)
    {
        destination = _newDest;
    }

    bool IsEscaping()
    {
        return isEscaping;
    }

    void SetEscaping(bool newValue)
    {
        isEscaping = newValue;

        if (isEscaping)
        {
            SetWaitTime(waitTimeDefault * 2);
        }
    }

    bool IsBitingRaft()
    {
        return isBitingRaft;
    }

    void SetBitingRaft(bool newValue)
    {
        isBitingRaft = newValue;

        if (foundBitePoint != null)
        {
            foundBitePoint.isUnderAttack = newValue;
        }
    }

    void SetRaftBitePointFound(bool newValue)
    {
        isRaftBitePointFound = newValue;

        if (newValue)
        {
            foundBitePoint.isTaken = true;
            foundBitePoint.shark = this;
        }
    }

    bool IsRaftBitePointFound()
    {
        return isRaftBitePointFound;
    }

    void SetState(SharkState newStateInput)
    {
        state = newStateInput;
    }

    /// <summary>
    /// Linear scan that also stores the winning index for GetNextPatrolPoint. It needs at least one
    /// patrol point.
    /// </summary>
    Vector3 GetClosestRoutePoint()
    {
        _closestDist = float.MaxValue;

        for (int i = 0; i < patrolRoute.Count; i++)
        {
            _newDistance = Helper.GetDistance(patrolRoute[i], position);

            if (_newDistance < _closestDist)
            {
                _closestDist = _newDistance;
                destinationIndex = i;
            }
        }

        return patrolRoute[destinationIndex];
    }

    /// <summary>
    /// Only looks censorViewDistance ahead, so obstacles farther along the path are not seen.
    /// </summary>
    bool IsPathClear(Vector3 dest)
    {
        _sensorRay = new Ray(position, dest - position);
        return !Physics.SphereCast(_sensorRay, censorRayRadius, censorViewDistance, obstacleLayers);
    }

    Vector3 GetMixedDestination()
    {
        return isTempDestinationActive ? tempDestination : destination;
    }

    bool IsWaiting()
    {
        return waitTime > 0;
    }

    void SetWaitTime(float newValue)
    {
        waitTime = newValue;
    }

    bool CanBitePlayerNow()
    {
        return distanceToPlayer < playerBiteDistance;
    }

    bool CanBiteRaftNow()
    {
        return distanceToBitePoint < raftBiteDistance;
    }

    float GetDistanceToPlayer()
    {
        return isDebuging ? Helper.GetDistance(debugPlayer.position, position) : Helper.GetDistance(Player.instance.position, position);
    }

    /// <summary>
    /// Priority: escaping, then detouring, then attacking raft or trap, then attacking the player,
    /// else slow patrol speed.
    /// </summary>
    float GetSpeed()
    {
        if (IsEscaping())
        {
            return swimmingSpeedNormal;
        }
        if (isTempDestinationActive)
        {
            return swimmingSpeedSlow;
        }
        if (state == SharkState.AttackingRaft || state == SharkState.AttackingTrap)
        {
            // Both states use distanceToBitePoint. With the default speeds both branches give 6.
            return distanceToBitePoint > 10.0f ? swimmingSpeedFast : swimmingSpeedNormal * 2;
        }
        if (state == SharkState.AttackingPlayer)
        {
            return swimmingSpeedNormal;
        }

        return swimmingSpeedSlow;
    }

    /// <summary>
    /// An arrival resets the radius. Otherwise, if the distance is unchanged to two decimals since
    /// last frame, the radius grows so a stuck shark eventually arrives.
    /// </summary>
    bool IsDestinationArrived()
    {
        if (distanceToDestination < currentArrivingDist)
        {
            currentArrivingDist = arrivingDistanceDefault;
            return true;
        }

        if (System.Math.Round (distanceToDestination, 2) == System.Math.Round(distanceToDestinationPrev, 2))
        {
            currentArrivingDist += arrivingDistIncSpeed * Time.deltaTime;
        }

        return false;
    }

    bool IsPlayerInSenseRange()
    {
        return Helper.CheckDistance(GetPlayerPosition(), position, senceDistance);
    }

    Vector3 GetPlayerPosition()
    {
        return isDebuging ? debugPlayer.position : Player.instance.position;
    }

    /// <summary>
    /// The player counts as rafting when driving a raft or standing on this game's raft.
    /// </summary>
    bool IsPlayerRafting()
    {
        return isDebuging ? debugIsRafting : (Player.instance.drivingVehicleType.Equals(VehicleType.Raft) || Player.instance.isInOurRaft);
    }

    bool IsPlayerSwimming()
    {
        return isDebuging ? debugIsSwimming : Player.instance.isSwimming;
    }

    /// <summary>
    /// The raft comes from the player's parent transform and is cached in foundRaft; the raft then
    /// decides whether an attack is allowed before its bite manager returns an untaken point.
    /// </summary>
    bool SearchForRaftBitePoint(out SharkBitePoint _foundBitePoint)
    {
        if (isDebuging)
        {
            return debugBiteManager.TryGetUntakenBitePoint(out _foundBitePoint);
        }
        else
        {
            if (foundRaft == null)
            {
                foundRaft = Player.instance.trans.parent.GetComponent<Raft>();
            }

            if (foundRaft.CanSharkAttackNow())
            {
                return foundRaft.GetBiteManager().TryGetUntakenBitePoint(out _foundBitePoint);
            }
            else
            {
                _foundBitePoint = null;
                return false;
            }
        }
    }

    /// <summary>
    /// Writes the result straight into foundBitePoint.
    /// </summary>
    bool SearchForRaftBitePoint()
    {
        return SearchForRaftBitePoint(out foundBitePoint);
    }

    /// <summary>
    /// Off hides the shark, stops its frame logic and turns off the optimizer. On re-enables logic,
    /// and turns the optimizer back on only for a living shark. Visibility returns later through AI
    /// when the player is in range.
    /// </summary>
    void OnGameplaySettingChanged()
    {
        if (SettingsManager.instance.gameSetting.sharks.Equals(OnOffNull.Off))
        {
            SetVisible(false);
            isDisabled = true;
            optimizer.enabled = false;
        }
        else
        {
            isDisabled = false;

            if (!itemBase.isDead)
            {
                optimizer.enabled = true;
            }
        }
    }
}
