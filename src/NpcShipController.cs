/*
 * Drives an NPC ship each physics step by steering a MyFloater toward a chosen point and setting
 * its forward speed. Ships with a real player can fight, patrol, or flee. FixedUpdate runs in a
 * fixed order: refresh the cached transform and player distance, apply distance-based floater
 * throttling, build the patrol list once, then run the AI picked by npcId. The AI only runs while
 * sails are intact, the captain is alive and no crew member is busy. Obstacle sensors can replace
 * the steering point with a temporary detour. Damaged moves the ship through fire, broken-sail and
 * sinking states, and Restore undoes sinking so the ship can be reused.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Crest;
using Cinemachine;
using Common;

public class NpcShipController : MonoBehaviour
{
    #region Variables

    #region Referances

    [Header("Referances")]
    [SerializeField]
    private MyFloater floater;
    [SerializeField]
    private Rigidbody rb;
    [SerializeField]
    private MeshCollider mainCollider;
    [SerializeField]
    private GameObject smallFires;
    [SerializeField]
    private GameObject bigFires;
    [SerializeField]
    private GameObject shipPlunderPoints;
    [SerializeField]
    private RespawnChecker respawnChecker;
    [SerializeField]
    private DistanceOptimizer distanceOptimizer;
    [SerializeField]
    private List<GameObject> normalSails;
    [SerializeField]
    private List<GameObject> brokenSails;
    [SerializeField]
    private List<Transform> patrolTransforms;
    [SerializeField]
    private List<CannonItem> cannonItems;
    [SerializeField]
    private StorageBoxRenewer storageBoxRenewer;
    [SerializeField]
    private NpcBehaviour captainNpc;
    /// <summary>
    /// Every entry is polled by IsEveryoneReadyToGo before the ship moves, and each is restored by
    /// Restore; an empty list never holds the ship back.
    /// </summary>
    public List<NpcBehaviour> crewAndCaptain;
    [SerializeField]
    private List<GameObject> disableWhenSunkList;

    #endregion Referances

    #region AI Settings

    [Header("AI Settings")]
    [SerializeField]
    public NpcId npcId;
    [SerializeField]
    private float shipVisionRange;
    [SerializeField, DrawIf("npcId", NpcId.TradeShip, ComparisonType.Equals, DisablingType.DontDraw)]
    private float fleeDistance;
    [SerializeField]
    public bool addCaptainLootWhenShipSink;

    #endregion AI Settings

    #region Sailing Settings

    [Header("Sailing Settings")]
    [SerializeField]
    private float frontBuffer = 5;
    [SerializeField]
    private float patrolArriveDist = 1;
    [SerializeField]
    private float crashSpeed = 0.25f;
    [SerializeField]
    private float slowSpeed = 0.5f;
    [SerializeField]
    private float normalSpeed = 0.7f;
    [SerializeField]
    private float fastSpeed = 1f;
    [SerializeField]
    private float rotationSpeed = 1f;
    [SerializeField]
    private float rotationResistanceForce = 0.6f;
    [SerializeField]
    private float movementResistanceForce = 1.2f;
    [SerializeField]
    private float maxRotationSpeed = 20;
    [SerializeField]
    private float maxMovementSpeed = 10;

    #endregion Sailing Settings

    #region Combat Settings

    [Header("Combat Settings")]
    [SerializeField]
    private float health = 100;
    [SerializeField, DrawIf("npcId", NpcId.TradeShip, ComparisonType.NotEqual, DisablingType.DontDraw)]
    private float firePower = 10;
    [SerializeField, DrawIf("npcId", NpcId.TradeShip, ComparisonType.NotEqual, DisablingType.DontDraw)]
    private float fireRange = 5;
    [SerializeField, DrawIf("npcId", NpcId.TradeShip, ComparisonType.NotEqual, DisablingType.DontDraw)]
    private float sideFireWidth = 5;
    [SerializeField, DrawIf("npcId", NpcId.TradeShip, ComparisonType.NotEqual, DisablingType.DontDraw)]
    private float attackCoolDownTime = 7;
    public float shipHeight = 10;
    #endregion Combat Settings

    #region Censors Settings

    [Header("Censors Settings")]
    [SerializeField]
    private float censorViewDistance;
    [SerializeField]
    private float censorRayRadius = 1;
    /// <summary>
    /// Tried in this order by SetNewTempDestination, so straight ahead is preferred and wider turns
    /// come later; index 0 is also the only ray CheckForward uses.
    /// </summary>
    [SerializeField]
    private int[] censorRayAngles = new int[] { 0, 25, -25, 50, -50, 90, -90 };
    [SerializeField]
    private LayerMask obstacleLayers;

    #endregion Censors Settings

    #region Cargo Settings

    [Header("Cargo Settings")]
    [SerializeField]
    private StorageBox storageBox;
    [SerializeField]
    private GameObject sunkShipItemBarrelPrefab;

    #endregion Cargo Settings

    #region Optimization Settings

    [Header("Optimization Settings")]
    [SerializeField]
    private bool isPerformanceOptimizerEnabled = true;
    [SerializeField, DrawIf("isPerformanceOptimizerEnabled", true, ComparisonType.Equals, DisablingType.DontDraw)]
    private float floatFullDistance = 200;
    [SerializeField, DrawIf("isPerformanceOptimizerEnabled", true, ComparisonType.Equals, DisablingType.DontDraw)]
    private float movementDistance = 1500;
    [SerializeField, DrawIf("isPerformanceOptimizerEnabled", true, ComparisonType.Equals, DisablingType.DontDraw)]
    private bool isLoaded;
    [SerializeField, DrawIf("isPerformanceOptimizerEnabled", true, ComparisonType.Equals, DisablingType.DontDraw)]
    private bool isVisible;

    #endregion Optimization Settings

    #region Info

    [Header("Info")]
    [SerializeField]
    private bool showInfos;
    /// <summary>
    /// Backing store for the destination property; written as a side effect by GetFleePosition,
    /// GetPlayerAttackPosition, TurnForAttack and the patrol setters.
    /// </summary>
    private Vector3 _destination;
    [SerializeField, DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)]
    private Vector3 tempDestination;
    [SerializeField, DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)]
    private Transform target;
    [SerializeField, DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)]
    private bool isAttacked;
    [SerializeField, DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)]
    private float sailingSpeed = 1;
    /// <summary>
    /// Set once in Awake from the inspector health, it serves as the maximum for the percentage
    /// thresholds and as the value Restore refills.
    /// </summary>
    [SerializeField, DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)]
    private float totalHealth;
    [SerializeField, DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)]
    public bool isCombating;
    [SerializeField, DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)]
    private int patrolIndex;
    /// <summary>
    /// Counts down to exactly zero and no further, which is what IsWeaponsReadyForFire tests for.
    /// </summary>
    [SerializeField, DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)]
    private float attackWaitTime;
    /// <summary>
    /// Seconds left before the obstacle sensors run again; reset to 1 after each run.
    /// </summary>
    [SerializeField, DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)]
    private float sensorWaitTime;
    [SerializeField, DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)]
    private bool isPlayerCatched;
    [SerializeField, DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)]
    private bool isTempDestinationActive;
    [SerializeField, DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)]
    public bool isSailsBroken;
    [SerializeField]
    private List<Vector3> patrolPointsList;
    [SerializeField, DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)]
    private bool isFoundWay;
    /// <summary>
    /// Grows while a detour point is blocked and unreached, widening the radius at which the detour
    /// counts as reached; cleared when the detour is reached or no detour is active.
    /// </summary>
    [SerializeField, DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)]
    private float patrolArriveDistBuff;

    /// <summary>
    /// Reads the debug follow target instead of the stored point when testFollowTarget is on, so
    /// patrol arrival checks and steering chase that transform; writes always go to _destination.
    /// </summary>
    private Vector3 destination
    {
        get { return testFollowTarget ? testFollowTargetTrans.position : _destination; }
        set { _destination = value; }
    }

    #endregion Info

    #region Cache

    [Header("Cache")]
    private Transform trans;
    public Vector3 position;
    private Vector3 forward;
    private Vector3 up;
    private float playerDistance;

    #endregion

    #endregion Variables

    private void Awake()
    {
        // Records the inspector health as the maximum before any damage can change it.
        totalHealth = health;
    }

    private void OnEnable()
    {
        // Outside the editor the debug path is forced off, so the early-return guards in
        // FixedUpdate and the real Player and PlayerData singletons are always used in builds.
        if (!Application.isEditor)
        {
            isDebuging = false;
        }

        // Plunder points stay hidden until Damaged breaks the sails.
        shipPlunderPoints.SetActive(false);
    }

    #region FixedUpdate

    #region Debugging

    [Header("Debug")]
    [SerializeField]
    private bool isDebuging;
    [SerializeField]
    private Transform playerForDebuging;
    [SerializeField]
    private bool isPlayerWantedDebug;
    [SerializeField]
    private bool testGetDamagedDebug;
    [SerializeField]
    private bool testStartSinkingDebug;
    [SerializeField]
    private bool testRestore;
    [SerializeField]
    private bool testFollowTarget;
    [SerializeField, DrawIf("testFollowTarget", true, ComparisonType.Equals, DisablingType.DontDraw)]
    private Transform testFollowTargetTrans;

    #endregion Debugging

    private void FixedUpdate()
    {
        #region Debugging 

        // One-shot inspector triggers: each flag clears itself so the action happens on a single
        // step.
        if (testGetDamagedDebug)
        {
            testGetDamagedDebug = false;
            Damaged(20f);
        }

        if (testStartSinkingDebug)
        {
            testStartSinkingDebug = false;
            StartSinking();
        }

        // Unless debugging, a disabled component, an unloaded game or a ship at zero health skips
        // everything below; health is 0 after StartSinking, so a sinking ship stops steering here.
        if (!isDebuging)
        {
            if (!this.enabled || !GameManager.instance.isLoaded || health <= 0)
            {
                return;
            }
        }

        #endregion

        // Cache first, since the optimizer and every AI check read position and playerDistance
        // from it.
        UpdateCache();

        // May turn the floater off when the player is far away, which skips the whole AI block
        // below this step.
        PerformanceOptimizer();

        if (floater.enabled)
        {
            if (!isLoaded)
            {
                // Runs on the first step the floater is active, so patrol points are read from the
                // transforms only once.
                Init();
            }

            // Broken sails, a dead captain or any crew member still acting leave the ship with no
            // new steering or speed orders from this step.
            if (!isSailsBroken && !captainNpc.referances.itemBase.isDead && IsEveryoneReadyToGo())
            {
                UpdateForObstacleSensors();

                switch (npcId)
                {
                    case NpcId.PirateShip:
                    case NpcId.SmugglerShip:
                        // For prevent easy mode. lets make pirates aggressive too
                        if (GameMode.Difficulty.Equals(GameDifficulty.Easy))
                        {
                            AI_Natural();
                        }
                        else
                        {
                            AI_Aggressive();
                        }
                        break;
                    case NpcId.NavyShip:
                        AI_Natural();
                        break;
                    case NpcId.TradeShip:
                        AI_Passive();
                        break;
                    default:
                        break;
                }
            }
        }

        // The docking hint repeats each step while the sails are broken and the player has never
        // docked to a ship.
        if (isSailsBroken && !PlayerData.instance.HasBeenDockToShip)
        {
            HintManager.instance.Show(HintType.Right, $"<b>{Helper.Translate(Keyword.DockingShipTipTitle)}</b><br><br>{Helper.Translate(Keyword.TipForDockingShip)}", 1, false);
        }
    }

    #region AI

    /// <summary>
    /// Engages whenever the player is visible. It chases a point just behind the player until
    /// within patrolArriveDist of it, which marks the player as caught. From then on it slows and
    /// turns its side toward the player, and it fires a broadside when the player is inside the
    /// side box and the cooldown is over.
    /// </summary>
    private void AI_Aggressive()
    {
        UpdateAttackWaitTime();

        if (IsPlayerInVisionRange()) 
        {
            if (IsPlayerInFireRange())
            {
                SetCombating(true);

                if (isPlayerCatched)
                {
                    SetSailingSpeed(slowSpeed);
                }
                else
                {
                    SetSailingSpeed(normalSpeed);
                }
            }
            else
            {
                isPlayerCatched = false;
                SetSailingSpeed(normalSpeed);
                SetCombating(false);
            }

            // A sensor detour overrides the chase heading until UpdateForObstacleSensors clears
            // it.
            if (!isTempDestinationActive)
            {
                if (isPlayerCatched)
                {
                    TurnForAttack();
                }
                else
                {
                    LookAt(GetPlayerAttackPosition());
                }
            }
            else
            {
                LookAt(tempDestination);
            }

            if (IsPlayerInSideFireArea() && IsWeaponsReadyForFire() && IsPlayerReadyForAttack())
            {
                AttackPlayer();
            }

            if (Helper.CheckDistance(position, GetPlayerAttackPosition(), patrolArriveDist))
            {
                isPlayerCatched = true;
            }
        }
        else
        {
            // Leaving combat snaps the patrol back to the nearest point rather than resuming the
            // old index.
            if (isCombating)
            {
                SetClosestPointForDestination();
            }
            SetCombating(false);
            isPlayerCatched = false;
            GoToPatrol();
        }
    }

    /// <summary>
    /// Touches the player's attackers collection only on a real state change, so repeated calls
    /// with the same value never add or remove twice.
    /// </summary>
    private void SetCombating(bool newState)
    {
        if (isCombating!=newState)
        {
            isCombating = newState;
            if (isCombating)
            {
                Player.instance.attackers.Add(transform, NpcType.Ship);
            }
            else
            {
                Player.instance.attackers.Remove(transform);
            }
        }
    }

    /// <summary>
    /// Same chase-and-broadside flow as AI_Aggressive, but only when the ship has been hit or the
    /// player is wanted; otherwise it patrols even with the player in view.
    /// </summary>
    private void AI_Natural()
    {
        UpdateAttackWaitTime();

        if (IsPlayerInVisionRange())
        {
            if (isAttacked || IsPlayerWanted())
            {
                if (IsPlayerInFireRange())
                {
                    SetCombating(true);

                    if (isPlayerCatched)
                    {
                        SetSailingSpeed(slowSpeed);
                    }
                    else
                    {
                        SetSailingSpeed(normalSpeed);
                    }
                }
                else
                {
                    isPlayerCatched = false;
                    SetSailingSpeed(normalSpeed);
                    SetCombating(false);
                }
            
                if (!isTempDestinationActive)
                {
                    if (isPlayerCatched)
                    {
                        TurnForAttack();
                    }
                    else
                    {
                        LookAt(GetPlayerAttackPosition());
                    }
                }
                else
                {
                    LookAt(tempDestination);
                }

                if (IsPlayerInSideFireArea() && IsWeaponsReadyForFire() && IsPlayerReadyForAttack())
                {
                    AttackPlayer();
                }

                if (Helper.CheckDistance(position, GetPlayerAttackPosition(), patrolArriveDist))
                {
                    isPlayerCatched = true;
                }
            }
            else
            {
                if (isCombating)
                {
                    SetClosestPointForDestination();
                }
                SetCombating(false);
                isPlayerCatched = false;
                GoToPatrol();
            }
        }
        else
        {
            if (isCombating)
            {
                SetClosestPointForDestination();
            }
            SetCombating(false);
            isPlayerCatched = false;
            GoToPatrol();
        }
    }

    /// <summary>
    /// Flees while the player is visible and the ship was attacked or the player is wanted. It sets
    /// isCombating directly, so a trade ship never enters the player's attackers list. It sails at
    /// fastSpeed unless a detour or a blocked path lowers it in SetSailingSpeed.
    /// </summary>
    private void AI_Passive() // Running away for player
    {
        if (IsPlayerInVisionRange())
        {
            if (isAttacked || IsPlayerWanted())
            {
                isCombating = true;
                SetSailingSpeed(fastSpeed);

                if (isTempDestinationActive.Equals(false))
                {
                    LookAt(GetFleePosition());
                }
                else
                {
                    LookAt(tempDestination);
                }
                return;
            }
        }

        // The nearest-point reset runs only on the step the flight ends, because isCombating is
        // cleared right after.
        if (isCombating)
        {
            SetClosestPointForDestination();
        }

        isCombating = false;
        isPlayerCatched = false;
        GoToPatrol();
    }

    #endregion AI

    #region Generals

    private Vector3 GetFleePosition()
    {
        // A 180-degree turn about Y flips the horizontal part of the ship-to-player direction. For
        // example, with the ship at the origin and the player at (10,0,0), the direction (1,0,0)
        // becomes (-1,0,0) and the flee point is (-shipVisionRange,0,0). It is also stored as
        // destination.
        return destination = position + (Quaternion.Euler(0, 180, 0) * (GetPlayerPosition() - position).normalized) * shipVisionRange;
    }

    private bool IsPlayerWanted()
    {
        return isDebuging ? isPlayerWantedDebug : PlayerData.instance.IsWanted;
    }

    private Vector3 GetPlayerAttackPosition()
    {
        // The chase point sits half the fire range behind the player's heading, e.g. 2.5 units
        // back with fireRange 5. It is also stored as destination.
        return destination = isDebuging ? playerForDebuging.position + playerForDebuging.forward * -fireRange * 0.5f : Player.instance.position + Player.instance.forward * -fireRange * 0.5f;
    }

    private void UpdateAttackWaitTime()
    {
        // Uses the fixed step because this runs from FixedUpdate; with attackCoolDownTime 7 and a
        // 0.02 s step, firing is blocked for 350 steps.
        attackWaitTime -= Time.fixedDeltaTime;

        if (attackWaitTime < 0)
        {
            attackWaitTime = 0;
        }
    }

    private bool IsWeaponsReadyForFire()
    {
        return attackWaitTime == 0;
    }

    private Collider[] _colliders;
    private bool IsPlayerInSideFireArea()
    {
        // Half-extents give a box reaching fireRange to each side of the hull, 15 units up and
        // down, and sideFireWidth long along the keel. It is rotated with the ship, so it covers
        // the broadside zones on both sides.
        _colliders = Physics.OverlapBox(position, new Vector3(fireRange * 2, 30, sideFireWidth)*0.5f, transform.rotation);
        
        for (int i = 0; i < _colliders.Length; i++)
        {
            if (_colliders[i].CompareTag("Player"))
            {
                return true;
            }
        }

        return false;
    }

    private void TurnForAttack()
    {
        floater.Setup(maxMovementSpeed, maxRotationSpeed, rotationResistanceForce, movementResistanceForce);
        // Targets the player's actual position rather than the chase point, so the broadside faces
        // the player.
        floater.TurnSideTo(destination = GetPlayerPosition(), rotationSpeed, frontBuffer);
    }

    private bool IsPlayerInVisionRange()
    {
        if (!isDebuging)
        {
            // An underwater player is never seen, except while debugging.
            if (Player.instance.isUnderwater)
            {
                return false;
            }
        }

        // Vision also requires IsPlayerReadyForAttack, so outside debugging a player who is not on
        // their ship is never engaged.
        return IsPlayerReadyForAttack() && playerDistance < shipVisionRange;
    }

    private bool IsPlayerInFireRange()
    {
        // Point-blank distances of 10 or less are excluded, as well as anything at or beyond
        // fireRange.
        return playerDistance < fireRange && playerDistance > 10;
    }

    private bool IsPlayerReadyForAttack()
    {
        if (isDebuging)
        {
            return true;
        }
        
        return Player.instance.isInOurShip;
    }

    private Common.DirectionSide _sideOfPlayer;
    private void AttackPlayer()
    {
        Common.Helper.Log("Attacked !");
        // The cooldown restarts before firing, so the next volley waits the full
        // attackCoolDownTime.
        attackWaitTime = attackCoolDownTime;
        // Only cannons whose side matches the player's side fire; each gets its own velocity,
        // because the aim point is randomised per cannon.
        _sideOfPlayer = Helper.GetSideOf(GetPlayerPosition(), position, forward, up, 0, 0);
        // We have to fire all cannons. some for missing the target and some for hit.
        for (int i = 0; i < cannonItems.Count; i++)
        {
            if (cannonItems[i].side == _sideOfPlayer)
            {
                cannonItems[i].Fire(GetLaunchVelocityToPlayerShip(cannonItems[i].GetFirePosition()), 1, firePower);
            }
        }
    }

    private void GoToPatrol()
    {
        // Advances to the next patrol point on arrival; the check reads destination, so it also
        // covers points set by chase or flee code.
        if (Helper.CheckDistance(position, destination, patrolArriveDist))
        {
            SetNextDestination();
        }

        if (isTempDestinationActive.Equals(false))
        {
            LookAt(destination);
        }
        else
        {
            LookAt(tempDestination);
        }

        SetSailingSpeed(normalSpeed);
    }

    private void SetNextDestination()
    {
        patrolIndex++;
        // Wraps to the start; with three points the index goes 2 to 3 and back to 0.
        if (patrolIndex > patrolPointsList.Count - 1)
        {
            patrolIndex = 0;
        }
        destination = patrolPointsList[patrolIndex];
    }

    private void SetSailingSpeed(float _speed)
    {
        // The overrides stack in order: a detour caps the speed at slowSpeed, and a blocked
        // forward sensor then forces 0 regardless.
        if (isTempDestinationActive)
        {
            _speed = slowSpeed;
        }
        if (isFoundWay.Equals(false))
        {
            _speed = 0f;
        }
        // At zero speed a fixed movement resistance of 2 replaces movementResistanceForce; the
        // applied speed is mirrored into sailingSpeed for the inspector.
        floater.Setup(maxMovementSpeed, maxRotationSpeed, rotationResistanceForce, _speed > 0 ? movementResistanceForce : 2);
        floater.MoveForward(sailingSpeed = _speed, 1);
    }

    private void LookAt(Vector3 _dest)
    {
        floater.Setup(maxMovementSpeed, maxRotationSpeed, rotationResistanceForce, movementResistanceForce);
        floater.LookAt(_dest, rotationSpeed, frontBuffer);
    }

    private void SetClosestPointForDestination()
    {
        // Used on init and when combat or fleeing ends, so patrol resumes from wherever the ship
        // now is.
        patrolIndex = Helper.GetNearestPatrolPointIndex(position, patrolPointsList);
        destination = patrolPointsList[patrolIndex];
    }

    private Vector3 GetPlayerPosition()
    {
        return isDebuging ? playerForDebuging.position : Player.instance.position;
    }

    private int GetPlayerShipLength()
    {
        // Yields 0 while debugging or with no current player ship, which makes every shot aim at
        // the player's position itself.
        return isDebuging ? 0 : PlayerShipsManager.instance.currentShipTrans == null ? 0 : PlayerShipsManager.instance.currentShipItem.shipLength;
    }

    private Vector3 GetPlayerForward()
    {
        return isDebuging ? playerForDebuging.forward : Player.instance.forward;
    }

    private Vector3 GetRandomTargetHitPoint()
    {
        // Spreads shots along the player's heading by a random whole number of units between 0 and
        // the ship length, so a volley lands along the hull.
        return GetPlayerPosition() + GetPlayerForward() * Helper.GetRandomInt(0, GetPlayerShipLength());
    }
    
    private void StartSinking()
    {
        for (int i = 0; i < disableWhenSunkList.Count; i++)
        {
            disableWhenSunkList[i].gameObject.SetActive(false);
        }

        // Unity needs a convex MeshCollider on a non-kinematic Rigidbody, so it switches before
        // physics and gravity take over from the floater.
        mainCollider.convex = true;
        rb.isKinematic = false;
        rb.useGravity = true;

        // The loot barrel appears 13 seconds after sinking starts.
        Invoke(nameof(CreateSunkBarrel), 13);
        StopAllCoroutines();
        // Zero health makes FixedUpdate return early and makes Damaged ignore further hits.
        health = 0;
        if (respawnChecker!=null) respawnChecker.enabled = true;
        distanceOptimizer.enabled = false;
        floater.enabled = false;
        this.enabled = false;
        shipPlunderPoints.SetActive(false);
        QuestManager.instance.SinkShip(npcId);
        EventsManager.instance.OnSinkEnemyShipEvent.Invoke();
        // Kills every living combat NPC under the ship; ones already dead are skipped so Death is
        // not called on them again.
        _allNpcsInTheShip = GetComponentsInChildren<NpcCombatAI>();
        for (int i = 0; i < _allNpcsInTheShip.Length; i++)
        {
            if (_allNpcsInTheShip[i].behaviour.referances.itemBase.isDead.Equals(false))
            {
                _allNpcsInTheShip[i].Death();
            }
        }
        // Crew shouting plays only if the player is on their ship and has crew.
        if (Player.instance.isInOurShip && PlayerData.instance.Ship.Data.CrewNumber>0)
        {
            SoundManager.instance.GameAudioPlayer.Play(SoundType.CrewShouting, true, true, false, 1, 0, 25);
        }
    }

    private NpcCombatAI[] _allNpcsInTheShip;
    private List<Item> _sunkedItems;
    private GameObject _barrel;
    private ItemBase _barrelItemBase;
    private void CreateSunkBarrel()
    {
        // No barrel is made when the hold yields nothing, and then captain loot is not added
        // either.
        _sunkedItems = storageBox.GetSunkItems();
        if (_sunkedItems.Count>0)
        {
            // Spawned five units above the ship along its up axis; the reference is kept so
            // Restore can destroy it.
            _barrel = Instantiate(sunkShipItemBarrelPrefab, transform.position + transform.up * 5, Quaternion.identity);
            _barrelItemBase = _barrel.GetComponent<ItemBase>();
            _barrelItemBase.DropItemList = _sunkedItems;

            if (addCaptainLootWhenShipSink)
            {
                // Each lootable ItemBase under the captain is appended to the barrel's drop list
                // that was just taken from the storage box.
                for (int i = 0; i < captainNpc.GetComponentsInChildren<ItemBase>().Length; i++)
                {
                    if (captainNpc.GetComponentsInChildren<ItemBase>()[i] !=null)
                    {
                        if (Helper.IsLootableItemType(captainNpc.GetComponentsInChildren<ItemBase>()[i].item.ItemType))
                        {
                            _barrelItemBase.DropItemList.Add(captainNpc.GetComponentsInChildren<ItemBase>()[i].item);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns a launch velocity vector. It is passed as the first argument to CannonItem.Fire.
    /// </summary>
    private Vector3 GetLaunchVelocityToPlayerShip(Vector3 cannonBallPos)
    {
        var targetPosition = GetRandomTargetHitPoint();
        // Example: target 50 units away at cannon height gives 3.5 extra rise, so firstYLen is 3.5
        // and secondYLen is 0.
        var distanceFactorForHeight = Helper.GetDistance(targetPosition, cannonBallPos) * 0.07f; // Height will be increased when distance is increased
        var firstYLen = targetPosition.y - cannonBallPos.y + distanceFactorForHeight;
        // A target far enough below clamps the rise to 0. For example, 4 below at distance 40
        // gives -4 + 2.8 = -1.2, which becomes 0: the ball leaves level and timePart2 covers the
        // whole drop, here sqrt(8/9.81), about 0.90 s.
        if (firstYLen < 0)
        {
            firstYLen = 0;
        }
        var secondYLen = targetPosition.y - cannonBallPos.y;
        Vector3 velocityXZ = new Vector3(targetPosition.x - cannonBallPos.x, 0, targetPosition.z - cannonBallPos.z);
        // Time up to the apex, then time falling from the apex to the target height. With gravity
        // -9.81 and the 3.5 example, each part is sqrt(7/9.81), about 0.845 s, for a total of
        // about 1.69 s.
        float timePart1 = Mathf.Sqrt(-2 * firstYLen / Physics.gravity.y);
        float timePart2 = Mathf.Sqrt(2 * (secondYLen - firstYLen) / Physics.gravity.y);
        float time = timePart1 + timePart2;
        // Vertical speed needed to climb firstYLen, about 8.29 in the example; the horizontal
        // offset divided by the total time gives about 29.6 across 50 units.
        Vector3 velocityY = Vector3.up * Mathf.Sqrt(-2 * Physics.gravity.y * firstYLen);
        Vector3 velocityXZLocal = velocityXZ / time;
        // Points the vertical component opposite to gravity, so it is upward under normal gravity.
        Vector3 velocityYLocal = velocityY * -Mathf.Sign(Physics.gravity.y);
        return velocityXZLocal + velocityYLocal;
    }

    #endregion Generals

    #region Vitality

    private float _healthPerc;
    public void Damaged(float damageAmount)
    {
        // A sinking ship takes no more hits, so it sinks and is counted once.
        if (health <= 0) return;
        isAttacked = true;
        // Any hit marks the ship as attacked, which lets the natural and passive AIs react.
        health -= damageAmount;

        if (npcId.Equals(NpcId.NavyShip))
        {
            WantedManager.instance.SetWanted();
        }

        if (health<=0)
        {
            // With intact sails the ship cannot sink. Health is pinned to 1, which drops the
            // percentage under 20 and breaks the sails. Only a later hit while sails are broken
            // sinks it. Example with totalHealth 100: health 10 hit for 20 becomes 1, the sails
            // break, and the next hit sinks the ship.
            if (isSailsBroken)
            {
                // Sinking any ship other than a pirate or smuggler makes the player wanted.
                if (npcId.Equals(NpcId.PirateShip).Equals(false) && npcId.Equals(NpcId.SmugglerShip).Equals(false))
                {
                    WantedManager.instance.SetWanted();
                }
                StartSinking();
                return;
            }
            else
            {
                health = 1;
            }
        }

        // Bands, as the inline comments mark them: at or below 20 the sails break and the plunder
        // points show; below 65 big fires start; otherwise small fires start. Once shown, fires
        // stay on until Restore.
        _healthPerc = Helper.GetPercFloat(totalHealth, health);
        if (_healthPerc <= 20) // 20%
        {
            // Broken sails end combat and stop all AI movement in FixedUpdate.
            SetCombating(false);
            isSailsBroken = true;
            
            // Changing sails
            for (int i = 0; i < normalSails.Count; i++)
            {
                normalSails[i].SetActive(false);
            }
            for (int i = 0; i < brokenSails.Count; i++)
            {
                brokenSails[i].SetActive(true);
            }

            shipPlunderPoints.gameObject.SetActive(true);
        }
        else if (_healthPerc < 65) // 65%
        {
            bigFires.SetActive(true);
        }
        else
        {
            smallFires.SetActive(true);
        }

    }

    public float GetCurrentHealth()
    {
        return health;
    }

    public float GetTotalHealth()
    {
        return totalHealth;
    }

    public void Restore()
    {
        // Returns the hull to kinematic floater control and places it level at sea height zero,
        // facing world forward, reversing StartSinking.
        rb.isKinematic = true;
        rb.useGravity = false;

        transform.SetPositionAndRotation(new Vector3(transform.position.x, 0, transform.position.z), Quaternion.identity);

        // Enabling Ship Components
        for (int i = 0; i < disableWhenSunkList.Count; i++)
        {
            disableWhenSunkList[i].SetActive(true);
        }
        smallFires.SetActive(false);
        bigFires.SetActive(false);

        // Enabling Npcs
        foreach (var npcBehaviour in crewAndCaptain)
        {
            npcBehaviour.Restore();
        }

        // Refills the hold through the renewer; the cargo had been handed to the barrel when the
        // ship sank.
        storageBoxRenewer.RestoreChest();
        // Changing sails
        isSailsBroken = false;
        for (int i = 0; i < normalSails.Count; i++)
        {
            normalSails[i].SetActive(true);
        }
        for (int i = 0; i < brokenSails.Count; i++)
        {
            brokenSails[i].SetActive(false);
        }
        mainCollider.convex = false;
        if (_barrel!=null) Destroy(_barrel);
        // Full health plus re-enabled components let FixedUpdate run again on the next step.
        health = totalHealth;
        distanceOptimizer.enabled = true;
        floater.enabled = true;
        this.enabled = true;
    }

    #endregion

    #region Sensors

    private Ray sensorRay;
    private RaycastHit[] _hits;
    private List<RaycastHit> _hitList;
    private bool _isForwardClear;

    #endregion Sensors

    #region Gizmo

    [Header("Gizmo")]
    [SerializeField]
    private bool drawAlways;
    [SerializeField]
    private bool drawPatrolPath;
    [SerializeField]
    private bool drawDestination;
    [SerializeField]
    private bool drawTarget;
    [SerializeField]
    private bool drawDistanceBuffer;
    [SerializeField]
    private bool drawVisionkRange;
    [SerializeField]
    private bool drawAttackPositionDistance;
    [SerializeField]
    private bool drawFireRange;
    [SerializeField]
    private bool drawPatrolArriveRange;
    [SerializeField]
    private bool drawObstacleSensors;
    [SerializeField]
    private bool drawFrontBuffer;
    [SerializeField]
    private bool drawFireArea;

    #endregion Gizmo

    #endregion FixedUpdate

    #region Coroutines

    private Coroutine ObstacleSensorsCoroutine;

    private void Init()
    {
        // Patrol positions are copied from the transforms at init, so moving those transforms
        // later does not change the route.
        patrolPointsList = new List<Vector3>();
        foreach (var patrol in patrolTransforms)
        {
            patrolPointsList.Add(patrol.position);
        }
        SetClosestPointForDestination();
        isLoaded = true;
    }

    private int _counter;
    /// <summary>
    /// Returns false as soon as any crew member is in a combat action or flagged with
    /// isSnapShotForReturn; an empty crew list returns true.
    /// </summary>
    private bool IsEveryoneReadyToGo()
    {
        _counter = 0;
        while (_counter < crewAndCaptain.Count)
        {
            if (crewAndCaptain[_counter].referances.combatAI.IsInCombatAction())
            {
                return false;
            }
            if (crewAndCaptain[_counter].isSnapShotForReturn)
            {
                return false;
            }
            _counter++;
        }
        return true;
    }

    private void UpdateCache()
    {
        // Cached once per step so the many distance and side checks in the same step agree on one
        // pose.
        trans = transform;
        position = trans.position;
        forward = trans.forward;
        up = trans.up;
        
        playerDistance = Helper.GetDistance(position, GetPlayerPosition());
    }

    private void PerformanceOptimizer()
    {
        if (!isPerformanceOptimizerEnabled)
        {
            return;
        }

        // Within floatFullDistance the floater runs in full mode; beyond it, vertical-only. Past
        // movementDistance the floater is off. Example with defaults: at 800 units the ship only
        // bobs vertically; at 1600 it is frozen and its AI is skipped.
        floater.SetFloatingVerticalOnlyState(playerDistance < floatFullDistance ? false : true);
        floater.enabled = playerDistance < movementDistance;
    }

    private void UpdateForObstacleSensors()
    {
        // Throttles the sensors to roughly one run per second.
        if (sensorWaitTime > 0)
        {
            sensorWaitTime -= Time.deltaTime;
            return;
        }
        else
        {
            sensorWaitTime = 1;
        }

        // Cleared before the floater test, so a disabled floater leaves isFoundWay false and
        // SetSailingSpeed forces zero speed.
        isFoundWay = false;

        if (!floater.enabled)
        {
            return;
        }

        isFoundWay = CheckForward();
        if (isTempDestinationActive)
        {
            // A detour counts as reached inside the patrol radius plus the growing buffer. On
            // arrival, the detour is dropped only if both the line to the real destination and the
            // forward ray are clear; otherwise a new detour is picked from the current heading.
            if (Helper.CheckDistance(position, tempDestination, patrolArriveDist + patrolArriveDistBuff))
            {
                patrolArriveDistBuff = 0f;
                if (Physics.SphereCast(new Ray(position, destination - position), censorRayRadius, censorViewDistance, obstacleLayers).Equals(false))
                {
                    if (CheckForward())
                    {
                        isTempDestinationActive = false;
                        return;
                    }
                    SetNewTempDestination();
                }
                else
                {
                    SetNewTempDestination();
                }
            }
            else
            {
                if (isFoundWay.Equals(false))
                {
                    // The growth uses the fixed step but happens once per sensor run; with a 0.02
                    // s step the radius widens by 1 unit per run while the path stays blocked.
                    patrolArriveDistBuff += Time.fixedDeltaTime * 50f;
                }
            }
        }
        else
        {
            patrolArriveDistBuff = 0f;
            if (isFoundWay.Equals(false))
            {
                // A blocked forward ray with no detour starts one immediately.
                SetNewTempDestination();
            }
        }
    }

    private void SetNewTempDestination()
    {
        for (int i = 0; i < censorRayAngles.Length; i++)
        {
            sensorRay = new Ray(position, Quaternion.Euler(0, censorRayAngles[i], 0) * forward);
            _hitList = Physics.SphereCastAll(sensorRay, censorRayRadius, censorViewDistance, obstacleLayers).ToList();

            // The ship's own collider can appear in the cast, so the first hit on its own
            // transform is removed before testing whether the direction is clear.
            for (int j = 0; j < _hitList.Count; j++)
            {
                if (_hitList[j].transform.GetInstanceID() == trans.GetInstanceID())
                {
                    _hitList.RemoveAt(j);
                    break;
                }
            }

            if (_hitList.Count.Equals(0))
            {
                isTempDestinationActive = true;
                // The detour point lies censorViewDistance along the first clear angle. If every
                // angle is blocked, no new detour is set and the previous detour state is kept.
                tempDestination = position + Quaternion.Euler(0, censorRayAngles[i], 0) * forward * censorViewDistance;
                break;
            }
            else
            {
                continue;
            }
        }
    }

    private bool CheckForward()
    {
        sensorRay = new Ray(position, Quaternion.Euler(0, censorRayAngles[0], 0) * forward);
        _hits = Physics.SphereCastAll(sensorRay, censorRayRadius, censorViewDistance, obstacleLayers);
        _isForwardClear = true;
        for (int i = 0; i < _hits.Length; i++)
        {
            // Forward counts as clear only when every hit belongs to the ship's own transform; no
            // hits at all also count as clear.
            if (_hits[i].transform.GetInstanceID() != trans.GetInstanceID())
            {
                _isForwardClear = false;
            }
        }
        return _isForwardClear;
    }
    #endregion Coroutines
}
