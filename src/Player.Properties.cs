/*
 * Holds the player's shared state: scene references, body-part transforms, a large block of status
 * flags that the rest of Player reads and writes, lock timers, scratch fields and a small registry
 * of attackers. Many flags in the Info block are set by Player.cs, for example isMoving and canRun
 * by CachePlayerPosition and isAttacking and isRolling from animator state tags, while the others
 * can be written by any code because they are public. All of them are drawn in the Inspector only
 * while showInfos is ticked. The two aiming properties differ from the plain flags because they
 * raise an EventsManager event whenever their value actually changes.
 */
using UnityEngine;
using RootMotion.FinalIK;
using MelraTo.ThirdPersonSystem.ClimbingSystem;
using MelraTo.ThirdPersonSystem;
using System.Collections.Generic;
using Common;
using UnityEngine.AI;
using Models;

public partial class Player
{
    /// <summary>
    /// OnEnable assigns this, so if several Player components are enabled, the one enabled last is
    /// the one reached through it.
    /// </summary>
    public static Player instance;

    #region Changing #1
    [Header("Referances")]
    public GameObject WaterWaves;
    /// <summary>
    /// SetVisible switches every entry on or off together. Each entry must be assigned, or
    /// SetVisible throws.
    /// </summary>
    public GameObject[] ModelsArray;
    #endregion

    [Header("Body Parts")]
    public Transform RightHand;
    public Transform LeftHand;
    public Transform Head;
    public Transform Chest;

    [Header("Settings")]
    [SerializeField]
    private LayerMask dropPointObstacles;
    [SerializeField]
    private float alertRadius;

    [Header("Info")]
    #region Changing #2

    [SerializeField]
    private bool showInfos = false;

    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] 
    public int selectedSlotIndex = 0;

    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] public bool isSurrendingAvaible = false;
    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] public bool isCombating = false;
    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] public bool isDamaging = false;
    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] public bool isFishing = false;
    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] public bool isCarrying = false;
    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] public bool isDying = false;
    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] public bool isThirsty = false;
    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] public bool isHungry = false;
    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] public bool isFalling = false;
    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] public bool isSwimming = false;
    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] public bool isUnderwater = false;
    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] public bool isDrowning = false;
    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] public bool isAttacking = false;

    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] public bool isHoldingSword = false;
    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] public bool isHoldingSpear = false;
    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] public bool isHoldingGun = false;

    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] public bool isSpearAiming = false;
    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] public bool isGunAiming = false;
    
    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] public bool canRun = false;
    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] public bool isFeetsInsideWater = false;
    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] public bool isMoving = false;
    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] public bool isClimbing = false;
    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] public bool isDead = false;
    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] public bool isDeadTricking = false;
    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] public bool isEating = false;
    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] public bool isDrinking = false;
    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] public bool isBoneModeActive = false;
    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] public bool isBuildingPlacing = false;
    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] public bool isRolling = false;
    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] public bool isInTheJail = false;
    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] public bool isCrafting = false;
    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] public bool isSleeping = false;
    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] public bool isOnOcean = false;
    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] public bool isInOurRaft = false;
    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] public bool isInOurShip = false;
    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] public bool isPlundering = false;
    /// <summary>
    /// isMovingLocked and isSlotLocked mirror the movementLocked and slotLocked timers.
    /// UpdateInformationDatas refreshes them, so writing them directly has no lasting effect.
    /// </summary>
    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] public bool isMovingLocked = false;
    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] public bool isSlotLocked = false;
    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] public bool isRootMotionEnabled = false;
    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] public bool isCooking = false;
    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] public bool isRafting = false;
    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] public bool isSailing = false;
    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] public bool isCharacterCustomization = false;

    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] public VehicleType drivingVehicleType = VehicleType.None;
    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] public Transform drivingVehicleTrans;

    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)]
    public GameObject RightHandObject;
    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)]
    public GameObject LeftHandObject;
    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)]
    public bool isSwordFocusAvaible = false;
    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)]
    public bool isPressingFocusForSword = false;
    [SerializeField]
    [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)]
    public bool currentSwordFocusToggleState = false;
    [SerializeField] [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)]
    public bool isBlockingSwordAttack = false;
    #endregion

    #region isShipAiming
    /// <summary>
    /// The setter compares the new value with the backing field and invokes OnShipAimingChangeEvent
    /// only on a real change. Assigning the same value repeatedly fires nothing.
    /// EventsManager.instance must exist whenever the value changes.
    /// </summary>
    public bool isShipAiming
    {
        get
        {
            return _isShipAiming;
        }
        set
        {
            if (value != _isShipAiming)
            {
                _isShipAiming = value;
                EventsManager.instance.OnShipAimingChangeEvent.Invoke();
            }
        }
    }
    bool _isShipAiming = false;
    #endregion

    #region isCannonAiming
    /// <summary>
    /// Uses the same change-only pattern as isShipAiming, raising OnCannonAimingChangeEvent.
    /// </summary>
    public bool isCannonAiming
    {
        get
        {
            return _isCannonAiming;
        }
        set
        {
            if (value != _isCannonAiming)
            {
                _isCannonAiming = value;
                EventsManager.instance.OnCannonAimingChangeEvent.Invoke();
            }
        }
    }
    bool _isCannonAiming = false;

    /// <summary>
    /// Scratch fields shared by methods in Player.cs. Each value means something only during the
    /// call that set it; _itemBase, for example, is overwritten by CarryItem, DropItemNow and
    /// GetNearObjectByIds.
    /// </summary>
    bool _isPlayerSeen;
    int _childCount;
    int _addedItemSlot;
    float _rotationSpeed;
    Vector3 _vector3;
    Vector3 _dropPoint;
    Item _newItem;
    Item _item;
    GameObject _go;
    GameObject _dropedObj;
    ItemBase _itemBase;
    NavMeshObstacle _navMeshObs;
    BasicStoneAxe _basicStoneAxe;
    InteractionInfo _info;
    /// <summary>
    /// HitSharkFromRaft stores this shark, and Animator_HitSharkFromRaft strikes it when the
    /// animation reaches its event.
    /// </summary>
    SharkBehaviour sharkWillBeHitFromRaft;
    Collider[] _OverlapSphereColliders;
    List<Common.ItemId> _requestingItemIdList;
    List<NpcCombatAI> _nearNpcsWithCombatAI;
    List<NpcCombatAI> _foundSoliders;
    Rigidbody _dropedObjRb;
    #endregion


    #region debugSettings
    [Header("Debug Settings")]
    #region Changing #2

    [SerializeField]
    private bool showDebugSettings = false;

    [SerializeField]
    [DrawIf("showDebugSettings", true, ComparisonType.Equals, DisablingType.DontDraw)]
    private bool debugGetDamaged = false;
    [SerializeField]
    [DrawIf("showDebugSettings", true, ComparisonType.Equals, DisablingType.DontDraw)]
    private bool debugInstantDeath = false;
    #endregion
    #endregion

    [Header("Gizmos")]
    [SerializeField]
    private bool DrawDropPoint;
    [SerializeField]
    private bool ShowAlertRadius;

    #region References
    [HideInInspector]
    public ItemBase itemBase;
    [HideInInspector]
    public Animator animator;
    [HideInInspector]
    public PlayerFx fx;
    [HideInInspector]
    public FullBodyBipedIK ik;
    [HideInInspector]
    public SwordAbility swordAbility;
    [HideInInspector]
    public SwimAbility swimAbility;
    [HideInInspector]
    public Rigidbody rb;
    [HideInInspector]
    public ThirdPersonSystem tps;
    [HideInInspector]
    public PlayerBoneModeManager boneMode;
    [HideInInspector]
    public Transform trans;
    [HideInInspector]
    public Item selectedItem;
    /// <summary>
    /// Only SetActionType writes this. Pickup reads it to ignore new packages while a pickup action
    /// is already running.
    /// </summary>
    [HideInInspector]
    public ActionType actionType { get; private set; }
    [HideInInspector]
    public ZoneManager PreviousZoneManager;
    [HideInInspector]
    public PlayerCustomizer customizer;
    #endregion

    #region Cached Data
    /// <summary>
    /// CachePlayerPosition refreshes this transform snapshot. positionPrev keeps the value from the
    /// previous refresh, so position - positionPrev is the movement between two refreshes.
    /// </summary>
    [HideInInspector]
    public Quaternion rotation;
    [HideInInspector]
    public Vector3 position;
    [HideInInspector]
    public Vector3 positionPrev;
    [HideInInspector]
    public Vector3 forward;
    [HideInInspector]
    public Vector3 up;
    [HideInInspector]
    public Vector3 lastValidRunningPosition;

    ZoneManager _activeZoneManager;

    /// <summary>
    /// Plain pass-through property. When the temporary parent expires, UpdateTempParent reparents
    /// the player under this zone's islandManager, so the property must be set by then.
    /// </summary>
    public ZoneManager ActiveZoneManager
    {
        get
        {
            return _activeZoneManager;
        }
        set
        {
            _activeZoneManager = value;
        }
    }

    /// <summary>
    /// Rotation state shared by LookAt and LookingAt. A turn stops rotationMaxDuration seconds
    /// after rotateStartTime, even if targetRotation was not reached.
    /// </summary>
    float rotationMaxDuration;
    float rotateStartTime;
    bool isRotating;
    /// <summary>
    /// EmptyHand saves the slot here. GetLastSelectedSlot restores it, and UpdateLocks calls that
    /// when the slot lock runs out.
    /// </summary>
    int lastSelectedSlot;
    /// <summary>
    /// Seconds left on each lock, where any value above 0 means locked. slotLockedPrev holds the
    /// value from before the last UpdateLocks tick, so the moment the slot lock reaches 0 can be
    /// detected.
    /// </summary>
    float movementLocked;
    float slotLocked;
    float slotLockedPrev;
    /// <summary>
    /// Seconds until UpdateTempParent drops the temporary parent set by SetParentTemp.
    /// </summary>
    float parentTimeLeft;
    Quaternion targetRotation;
    RagdollManager ragdollManager;
    /// <summary>
    /// Pickup stores the package here. Animator_Pickup consumes it and sets the field back to null.
    /// </summary>
    PickupPackage waitingPickupPackage;
    /// <summary>
    /// Registry of attackers keyed by transform instance id. Add ignores a transform that is
    /// already present, so each transform appears at most once, and entries keep their insertion
    /// order.
    /// </summary>
    public class Attackers
    {
        int _instanceId;
        private List<Attacker> attackers = new List<Attacker>();

        public int Count
        {
            get
            {
                return attackers.Count;
            }
        }

        public bool isUnderattack
        {
            get
            {
                return Count > 0;
            }
        }

        public void Add(Transform _transform , NpcType _type)
        {
            if (!CheckExists(_transform.GetInstanceID()))
            {
                attackers.Add(new Attacker()
                {
                    instanceId = _transform.GetInstanceID(),
                    type = _type,
                    transform = _transform,

                }); 
            }
        }

        /// <summary>
        /// Removes the first entry with this transform's id and stops. An unknown transform leaves
        /// the list unchanged.
        /// </summary>
        public void Remove(Transform _transform)
        {
            _instanceId = _transform.GetInstanceID();
            for (int i = 0; i < attackers.Count; i++)
            {
                if (attackers[i].instanceId.Equals(_instanceId))
                {
                    attackers.RemoveAt(i);
                    break;
                }
            }
        }

        public bool CheckExists(int _instanceId)
        {
            for (int i = 0; i < attackers.Count; i++)
            {
                if (attackers[i].instanceId.Equals(_instanceId))
                {
                    return true;
                }
            }

            return false;
        }

        public bool HasAnyTypeOf(NpcType _type)
        {
            for (int i = 0; i < attackers.Count; i++)
            {
                if (attackers[i].type.Equals(_type))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns null instead of throwing when _index is at or past Count, so a caller can walk
        /// from 0 until it gets null.
        /// </summary>
        public Attacker GetAttackerAt(int _index)
        {
            if (attackers.Count > _index)
            {
                return attackers[_index];
            }

            return null;
        }

        Attacker GetAttacker(int _instanceId)
        {
            for (int i = 0; i < attackers.Count; i++)
            {
                if(attackers[i].instanceId.Equals(_instanceId))
                {
                    return attackers[i];
                }
            }
            return null;
        }

    }

    [HideInInspector]
    public Attackers attackers = new Attackers();
    #endregion
}
