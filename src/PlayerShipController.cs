/*
 * Runs the player's ship: sailing, steering, docking and boarding, cannon fire, wear and damage,
 * and the captain's hand-over into and out of the wheel. Control passes through stages:
 * Interaction starts a walk to the wheel, PlayAnimations tracks that walk in FixedUpdate,
 * PreparingToControlAsync blends the captain's IK onto the wheel and then calls StartControlling,
 * and PreparingToStopControlAsync reverses the blend before StopControlling. While the ship is
 * controlled, Update reads input each frame and feeds Controlling, which turns wind, sail angle
 * and steering into calls on the floater. One shared timer, controlChangeWaitTime, is raised to 1
 * by each state change and counted down in FixedUpdate; no new mast or control change is accepted
 * until it reaches 0. Health lives in PlayerData and is mirrored into the item's lifetime, and
 * repair points and broken sails follow from the health percentage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MelraTo.ThirdPersonSystem.ClimbingSystem;
using MelraTo.ThirdPersonSystem;

public class PlayerShipController : MonoBehaviour
{
    #region Public Fields

    /// <summary>
    /// Scene references wired in the inspector. Most methods dereference them without null checks,
    /// so each needed entry must be assigned.
    /// </summary>
    public Referances refs;

    [Header("Movement Settings")]

    [SerializeField]
    bool showMovementSettings = false;
    [SerializeField, DrawIf("showMovementSettings", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)]
    float movementSpeed = 2.0f;
    [SerializeField, DrawIf("showMovementSettings", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)]
    float movementResistanceForce = 0.1f;
    [SerializeField, DrawIf("showMovementSettings", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)]
    float speedUpTimeFactor = 1;
    [SerializeField]
    LayerMask obstaclesLayers;

    [Header("Rotation Settings")]

    [SerializeField]
    bool showRotationSettings = false;
    [SerializeField, DrawIf("showRotationSettings", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)]
    float raftRotationSpeed = 2.0f;
    [SerializeField, DrawIf("showRotationSettings", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)]
    float maxRotationSpeed = 18f;
    [SerializeField, DrawIf("showRotationSettings", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)]
    float rotationResistanceForce = 0.1f;
    [SerializeField, DrawIf("showRotationSettings", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)]
    float directionChangeSpeed = 1;

    [Header("Sailing Settings")]

    [SerializeField]
    bool showSailingSettings = false;
    [SerializeField, DrawIf("showSailingSettings", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)]
    float sailRotationSpeed = 2;
    [SerializeField, DrawIf("showSailingSettings", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)]
    Vector2 sailRotationLimits = new Vector2(-30f, -140f);
    [SerializeField, DrawIf("showSailingSettings", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)]
    float agingSpeed = 0.00002f;
    [SerializeField, DrawIf("showSailingSettings", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)]
    float maxDistanceToPlayer = 5;
    [SerializeField, DrawIf("showSailingSettings", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)]
    float windFactorWhenSailsBroken = .2f;
    [SerializeField, DrawIf("showSailingSettings", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)]
    float defaultSailRotation;

    [Header("Visual Settings")]
    
    [SerializeField]
    bool showVisualSettings = false;
    [SerializeField, DrawIf("showVisualSettings", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)]
    float shipWheelRotationLimit = 30;
    [SerializeField, DrawIf("showVisualSettings", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)]
    float captainRotationLimit = 30;
    [SerializeField, DrawIf("showVisualSettings", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)]
    float ikChangeSpeedSec = .5f;
    [SerializeField, DrawIf("showVisualSettings", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)]
    float shipTaleSlope = 7;
    [SerializeField, DrawIf("showVisualSettings", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)]
    float shipTaleRotationLimit = 30;
    /// <summary>
    /// Part of the steering input that produces no captain lean; DoTurn divides by one minus this
    /// value, so it must stay below 1.
    /// </summary>
    [SerializeField, DrawIf("showVisualSettings", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)]
    float captainRotationBuff = .4f;

    [Header("Cannon Settings")]
    
    [SerializeField]
    bool showCannonSettings = false;
    [SerializeField, DrawIf("showCannonSettings", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)]
    float CannonHorizontalLimit = 45;
    [SerializeField, DrawIf("showCannonSettings", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)]
    float CannonVerticalLimit = 45;
    [SerializeField, DrawIf("showCannonSettings", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw), Tooltip("Min:0.1 - Max:1")]
    float cannonAutoReloadSpeed = .25f;

    [Header("Trajectory Settings")]
    
    [SerializeField]
    bool showTrajectorySettings = false;
    [SerializeField, DrawIf("showTrajectorySettings", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)]
    Vector3 TrajectoryAimOffset = new Vector3(0,12,0);
    [SerializeField, DrawIf("showTrajectorySettings", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)]
    Vector3 TrajectoryRightOffset = new Vector3(0,.5f,0);
    [SerializeField, DrawIf("showTrajectorySettings", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)]
    Vector3 TrajectoryLeftOffset = new Vector3(0,.5f,0);
    [SerializeField]
    List<float> TrajectorWidthList;

    [Header("Sensor Settings")]

    [SerializeField]
    bool showSensorSettings = false;
    [SerializeField]
    bool showSensorGizmo = false;
    [SerializeField, DrawIf("showSensorSettings", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)]
    Vector3 forwardSensorOffset;
    [SerializeField, DrawIf("showSensorSettings", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)]
    Vector3 forwardSensorHalfExtents;

    [Header("Info")]
    
    [SerializeField]
    bool showInfos = false;
    [SerializeField, DrawIf("showInfos", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)]
    Vector3 trajectoryForward;
    [SerializeField, DrawIf("showInfos", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)]
    float trajectoryWidth;
    [SerializeField, DrawIf("showInfos", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)]
    float windFactor;
    /// <summary>
    /// True from the end of the IK blend in StartControlling until StopControlling.
    /// </summary>
    [SerializeField, DrawIf("showInfos", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)]
    bool isUnderControl;
    [DrawIf("showInfos", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)]
    public bool isMastsOpen = false;
    [SerializeField, DrawIf("showInfos", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)]
    bool isLoaded;
    [SerializeField, DrawIf("showInfos", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)]
    float sailsRotationTarget;
    /// <summary>
    /// Shared lockout timer. Any value above 0 blocks GetPlayerInputs, SetMastState and
    /// Interaction. FixedUpdate clamps it into 0..1 as it counts down.
    /// </summary>
    [SerializeField, DrawIf("showInfos", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)]
    float controlChangeWaitTime;
    [SerializeField, DrawIf("showInfos", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)]
    float sailingDirection;
    [SerializeField, DrawIf("showInfos", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)]
    float sailingDirectionTarget;
    [SerializeField, DrawIf("showInfos", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)]
    float currentSailsRotation;
    [SerializeField, DrawIf("showInfos", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)]
    float walkingTime;
    [SerializeField, DrawIf("showInfos", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)]
    bool isSailsBroken;
    [SerializeField, DrawIf("showInfos", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)]
    float distanceToPlayer;
    [DrawIf("showInfos", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)]
    public float leftCannonWaitTimePerc;
    [DrawIf("showInfos", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)]
    public float rightCannonWaitTimePerc;

    [Header("Debug Settings")]
   
    [SerializeField]
    bool showDebugSettings = false;
    [SerializeField, DrawIf("showDebugSettings", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)]
    bool drawForwardSensor;
    [SerializeField, DrawIf("showDebugSettings", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)]
    bool testDamaged;
    [SerializeField, DrawIf("showDebugSettings", true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)]
    bool testSink;
    #endregion Public Fields

    #region Private Fields

    /// <summary>
    /// Zone the ship was in when control began; StopControlling compares it with the current zone
    /// to decide whether to save.
    /// </summary>
    Common.ZoneId previousShipZone;
    Common.DirectionSide aimingSide 
    { 
        // Recomputed on every read. It compares a point 10 units along the camera's forward with
        // points 5 units to either side of the ship and returns the side whose point is nearer. A
        // tie returns Right. It uses the position cached by UpdateCache, so it reflects the last
        // Update.
        get 
        {
            _camFront = position + CameraController.forward * 10;
            _shipRight = position + trans.right * 5;
            _shipLeft = position + -trans.right * 5;
            _resultDirectionSide = Common.DirectionSide.Right;
            _aimDistanceToRightSide = Common.Helper.GetDistance(_camFront, _shipRight);
            if (Common.Helper.GetDistance(_camFront, _shipLeft) < _aimDistanceToRightSide) _resultDirectionSide = Common.DirectionSide.Left;
            return _resultDirectionSide; 
        } 
        
    }

    /// <summary>
    /// Scratch fields reused across calls instead of locals; their values mean nothing between
    /// calls.
    /// </summary>
    bool _isNpcFound = false;
    bool _isFired = false;
    
    int _numberOfActivePoints;
    int _numberOfRequiredPoints;
    int _randInt;
    int _resultInt;

    float _healthForEachRepairPoint;
    float _shipHealthPerc;
    float _sailingDirectionVelocity;
    float _newSailRotationVel;
    float _captainRotationPerc;
    float _aimDistanceToRightSide;
    float _newX;
    bool fullWindSoundPlayed = false;
    bool isStatingToControl = false;
    
    NpcShipController _npcShip;
    ItemBase _collisionItemBase;
    Collider[] _colliders;
    NpcBehaviour _crewNpc;
    Vector3 _camFront;
    Vector3 _shipRight;
    Vector3 _shipLeft;
    Common.DirectionSide _resultDirectionSide;
    Common.Keyword _fireErrorMsg;
    Vector3 _localForward;
    Vector3 _targetPos;
    float _horizontalAngle;
    float _verticalAngle;
    
    /// <summary>
    /// Cached transform values refreshed by UpdateCache at the start of each Update and read by
    /// aimingSide, CheckForward and CheckDistanceWithPlayer.
    /// </summary>
    Transform trans;

    Vector3 position;
    Vector3 forward;
    Vector3 right;    
    Vector3 up;
    Quaternion rotation;
    #endregion Private Fields

    #region MonoBehaviour

    void Start()
    {
        // The listeners are added in Start and never removed here.
        EventsManager.instance.OnZoneChangedEvent.AddListener(UpdateParentForZone);
        EventsManager.instance.OnShipAimingChangeEvent.AddListener(OnShipAimingChanged);
        // Actual and target sail angle start equal, so no smoothing sweep happens on the first
        // frame.
        currentSailsRotation = sailsRotationTarget = defaultSailRotation;
    }

    private void OnEnable()
    {
        UpdateRepairPoints();
        UpdateItemBaseLifeTime();
        // These are invoked by method name, so renaming UpdateRepairPointsAsync or UpdatePerSecond
        // without updating these strings silently stops the repeats. OnDisable cancels them by the
        // same names.
        InvokeRepeating("UpdateRepairPointsAsync", 0, 5);
        InvokeRepeating("UpdatePerSecond", 0, 1);
    }

    private void OnDisable()
    {
        CancelInvoke("UpdateRepairPointsAsync");
        CancelInvoke("UpdatePerSecond");
    }

    void Update()
    {
        // While a menu is open or loading is not finished, the floater is switched off so the ship
        // holds still, and nothing else runs this frame.
        if (MenuHUD.instance.IsVisible() || !GameManager.instance.isLoaded)
        {
            refs.floater.enabled = false;
            return;
        }

        // The floater is switched back on once the pause ends.
        if (this.enabled) refs.floater.enabled = true;

        refs.itemBase.item.TotalLifeTime = PlayerData.instance.Ship.Stats.ShipDurability;
        refs.itemBase.item.CurrentLifeTime = PlayerData.instance.Ship.Data.Health;

        // UpdateCache must come first because the following steps read the cached position and
        // axes.
        UpdateCache();
        ListeningCaptainsOrders();
        DebugWorks();
        CheckDistanceWithPlayer();
        UpdateForTrajectory();

        // The camera is driven manually only while the player is aboard.
        if (Player.instance.isInOurShip)
        {
            CameraController.instance.ManualUpdate();
        }
    }

    void FixedUpdate()
    {
        // This countdown is what ends every lockout: a value of 1 expires after one second of
        // fixed steps.
        controlChangeWaitTime = Mathf.Clamp(controlChangeWaitTime - Time.fixedDeltaTime, 0, 1);
        PlayAnimations();
        UpdateUI();
    }

    void OnCollisionEnter(Collision collision)
    {   
        // Only collisions while moving and not with the player count. Targets that carry an
        // ItemBase are skipped unless they belong to an NPC ship.
        if (refs.floater.GetSpeed() > 0 && !collision.collider.CompareTag("Player"))
        {
            _npcShip = collision.collider.GetComponentInParent<NpcShipController>();
            _collisionItemBase = collision.collider.GetComponent<ItemBase>();

            if (_collisionItemBase == null || _npcShip != null)
            {
                // Damage applies only above half the ship's speed stat. With durability 200 the
                // own ship loses 10 health and an NPC ship takes 20. Any qualifying hit stops the
                // ship, even a slow one.
                if (refs.floater.GetSpeed() > PlayerData.instance.Ship.Stats.ShipSpeed * .5f)
                {
                    GetDamaged(PlayerData.instance.Ship.Stats.ShipDurability / 20);
                    PlayDamageParctile(collision.GetContact(0).point);

                    if (_npcShip != null)
                    {
                        _npcShip.Damaged(PlayerData.instance.Ship.Stats.ShipDurability / 10);
                        PlayerData.instance.HasBeenCrashEnemyShip = true;
                    }
                }
                refs.floater.StopImmediately();
            }
        }
    }
    #endregion MonoBehaviour

    #region Public Methods

    public float GetSpeed()
    {
        return refs.floater.GetSpeed();
    }

    public Transform GetCamTarget()
    {
        return refs.camTarget;
    }

    /// <summary>
    /// Hands control back to the player: interaction, camera, inventory slot and mast state are
    /// restored, and the ship's save data is refreshed.
    /// </summary>
    public void StopControlling()
    {
        isUnderControl = false;
        refs.itemBase.item.SpecialInfo = "";
        refs.info.isDisabled = false;
        InteractionPointer.instace?.StartPointer();
        Player.instance.StopDrivingVehicle();
        Player.instance.GetLastSelectedSlot();
        Player.instance.CarryActiveItem();
        Player.instance.SetActionType(Common.ActionType.None);
        Player.instance.isSailing = false;
        Player.instance.isShipAiming = false;
        CameraController.instance.SetTargetToDefault();
        // The lockout the stop blend held at 1 is cleared, or SetMastState would drop the call and
        // leave the sails open.
        controlChangeWaitTime = 0;
        SetMastState(false);
        refs.wind.SetActive(false);
        SetVisibilityOfAimingObstacles(true);
        refs.itemBase.UpdateSaveDataObject();

        // A full save happens only if the ship ended in another zone than the one where control
        // began and health is above 10 percent.
        if (Player.instance.ActiveZoneManager.zoneId != previousShipZone && GetShipHealthPerc() > 10)
        {
            GameManager.instance.SaveAll();
        }
    }

    public void GetDamaged(float _damageValue)
    {
        // On Easy difficulty, damage is ignored while the player is not aboard.
        if ((GameMode.Difficulty.Equals(Common.GameDifficulty.Easy) || GameMode.Difficulty.Equals(Common.GameDifficulty.Easy)) && !Player.instance.isInOurShip) return;
        
        PlayerData.instance.Ship.Data.Health -= _damageValue;
        UpdateItemBaseLifeTime();
        CameraController.instance.ShakeCamera(2, 1.5f);

        if (PlayerData.instance.Ship.Data.Health > 0)
        {
            refs.hitEffectsAudioPlayer.Play(Common.SoundType.RaftHit);
            UpdateRepairPoints();
        }
        else
        {
            // When health is gone the ship sinks. The last save reloads after 8 seconds, and the
            // captain's IK is released so StopControlling still runs.
            StartCoroutine(LoadWithDelay(8));
            StartCoroutine(PreparingToStopControlAsync(ikChangeSpeedSec));
            refs.hitEffectsAudioPlayer.Play(Common.SoundType.RaftSink);
            // The player is detached first if parented to the ship, so they do not go down with
            // the hull.
            if(Player.instance.transform.parent?.gameObject == this.gameObject) Player.instance.gameObject.transform.parent = null;
            refs.sailRepairPoint.SetActive(false);
            for (int i = 0; i < refs.shipRepairPoints.Count; i++)
            {
                refs.shipRepairPoints[i].SetActive(false);
            }
            // Turning off this component and the floater while enabling gravity and non-kinematic
            // physics lets the rigidbody fall through the water.
            this.enabled = false;
            refs.floater.enabled = false;
            refs.rb.useGravity = true;
            refs.rb.isKinematic = false;
            refs.info.isDisabled = true;
            refs.waterEffect.SetActive(false);
            refs.oceanClipper.SetActive(false);
            refs.foam.SetActive(false);
            refs.wind.SetActive(false);
        }
    }

    /// <summary>
    /// Begins the walk to the wheel. It is refused during a climbing action or while crouching, and
    /// ignored while the ship is already controlled or the lockout is running.
    /// </summary>
    public void Interaction()
    {
        if (Player.instance.tps.ActiveAbility is MelraTo.ThirdPersonSystem.ClimbingSystem.ActionAbility || 
            Player.instance.tps.ActiveAbility is MelraTo.ThirdPersonSystem.CrouchAbility)
        {
            SubTitleManager.instance.Show(Common.Keyword.ICantDoThatRightNow);
            return;
        }

        if (isUnderControl.Equals(false) && controlChangeWaitTime.Equals(0))
        {
            Player.instance.EmptyHand(true, true, true);
            Player.instance.SetPosition(refs.drivingLocation.position, refs.drivingLocation.rotation);
            // Holds the lockout while PlayAnimations walks the player to the wheel.
            controlChangeWaitTime = 1;
            walkingTime = 0;
            refs.info.isDisabled = true;
            isStatingToControl = true;
        }
    }

    public float GetSpeedPerc()
    {
        // Current speed as a fraction of the ship's speed stat, not a 0-100 value.
        return refs.floater.GetSpeed() / PlayerData.instance.Ship.Stats.ShipSpeed;
    }

    public Transform GetPlayerDrivingLocation()
    {
        return refs.drivingLocation;
    }

    public void IncreaseHealth(int value)
    {
        // The sum is rounded to a whole number by Convert.ToInt32 and clamped to 0..durability.
        // For example, 57.6 + 10 becomes 68.
        PlayerData.instance.Ship.Data.Health = Common.Helper.Clamp(Convert.ToInt32(PlayerData.instance.Ship.Data.Health + value), 0, PlayerData.instance.Ship.Stats.ShipDurability);
        UpdateItemBaseLifeTime();
    }

    public void RepairBrokenSails()
    {
        SetSailsBrokenState(false);
    }

    public void StopShipForDocking()
    {
        if(isUnderControl) refs.floater.StopImmediately();
    }
    #endregion Public Methods

    #region Private Methods

    /// <summary>
    /// Runs once a second. Health wears down only while the ship is controlled and moving, and only
    /// when the object lifetime setting is On. With durability 1000, agingSpeed 0.00002 and normal
    /// difficulty, the loss is 10 * 0.00002 = 0.0002 per second.
    /// </summary>
    void UpdatePerSecond()
    {
        if (isUnderControl && refs.floater.GetSpeed() > 0)
        {
            if (PlayerData.instance.Ship.Data.Health > 0)
            {
                if (SettingsManager.instance.gameSetting.objectLifetime.Equals(Common.OnOffNull.On))
                {
                    PlayerData.instance.Ship.Data.Health -= PlayerData.instance.Ship.Stats.ShipDurability / 100 * agingSpeed * GameModeAgingSpeedFactor() * Time.timeScale;
                }
            }
            else
            {
                // Zero damage with health already at or below 0 sends GetDamaged into its sinking
                // branch.
                GetDamaged(0);
            }
        }
    }

    /// <summary>
    /// Multiplier on aging: Easy gives 0, so there is no wear; Hard gives 2; Impossible gives 4;
    /// any other difficulty gives 1.
    /// </summary>
    float GameModeAgingSpeedFactor()
    {
        switch (GameMode.Difficulty)
        {
            case Common.GameDifficulty.Easy:
                return 0;
            case Common.GameDifficulty.Hard:
                return 2;
            case Common.GameDifficulty.Impossible:
                return 4;
            default:
                return 1;
        }
    }

    /// <summary>
    /// Called from FixedUpdate. Each step keeps movement, slot and lockout held. If the player
    /// fails to reach the wheel within 3 seconds, or ends up more than 5 units from it, the attempt
    /// is cancelled and the interaction is re-enabled. On arrival, the IK blend starts.
    /// </summary>
    void PlayAnimations()
    {
        if (isStatingToControl)
        {
            Player.instance.LockMovement(.25f);
            Player.instance.LockSlot(.25f);
            controlChangeWaitTime = 1;
            if (!Player.instance.WalkHere(refs.drivingLocation.position, 0.3f))
            {
                walkingTime += Time.fixedDeltaTime;
                if (Common.Helper.GetDistance(refs.drivingLocation.position, Player.instance.position) > 5 || walkingTime > 3)
                {
                    walkingTime = 0;
                    isStatingToControl = false;
                    refs.info.isDisabled = false;
                    Player.instance.SetActionType(Common.ActionType.None);
                }
            }
            else
            {
                isStatingToControl = false;
                StartCoroutine(PreparingToControlAsync(ikChangeSpeedSec));
            }
        }
    }

    /// <summary>
    /// The player's rigidbody is made kinematic so physics does not fight the pose being set each
    /// frame.
    /// </summary>
    IEnumerator PreparingToControlAsync(float duration)
    {
        Player.instance.tps.m_Rigidbody.isKinematic = true;
        SetAllIks(0);
        Player.instance.ik.solver.leftHandEffector.target = refs.leftHandPoint;
        Player.instance.ik.solver.rightHandEffector.target = refs.rightHandPoint;
        Player.instance.ik.solver.leftFootEffector.target = refs.leftFootPoint;
        Player.instance.ik.solver.rightFootEffector.target = refs.rightFootPoint;
        Player.instance.ik.enabled = true;
        float time = 0;
        float ikWeight = 0;
        // Over the duration, the IK weight rises from 0 to 1 and the player is pulled toward the
        // driving location by the same fraction of the remaining gap. The lockout is re-held at 1
        // every frame. A duration of 0 skips the loop.
        while (time < duration)
        {
            controlChangeWaitTime = 1;
            ikWeight = Mathf.Lerp(0, 1, time / duration);
            SetAllIks(ikWeight);
            Player.instance.trans.SetPositionAndRotation(Vector3.Lerp(Player.instance.position, refs.drivingLocation.position, ikWeight), Quaternion.Slerp(Player.instance.rotation, refs.drivingLocation.rotation, ikWeight));
            // Clamping time to the duration makes the loop stop exactly at the end rather than
            // overshooting.
            time = Mathf.Clamp(time + Time.deltaTime, 0, duration);
            yield return null;
        }
        // Final snap to full weight and the exact pose. StartControlling then clears the lockout.
        SetAllIks(1);
        Player.instance.trans.SetPositionAndRotation(refs.drivingLocation.position, refs.drivingLocation.rotation);
        StartControlling();
    }

    /// <summary>
    /// Mirror of the control blend: the weights fall from 1 to 0 and IK is turned off.
    /// StopControlling runs last, which is also how sinking releases control.
    /// </summary>
    IEnumerator PreparingToStopControlAsync(float duration)
    {
        float time = 0;
        float ikWeight = 0;
        while (time < duration)
        {
            controlChangeWaitTime = 1;
            ikWeight = Mathf.Lerp(0, 1, time / duration);
            SetAllIks(1 - ikWeight);
            time = Mathf.Clamp(time + Time.deltaTime, 0, duration);
            yield return null;
        }
        SetAllIks(0);
        Player.instance.ik.enabled = false;
        StopControlling();
    }

    /// <summary>
    /// Sets position and rotation weight of both hands and both feet to the same value.
    /// </summary>
    void SetAllIks(float ikWeight)
    {
        Player.instance.ik.solver.leftHandEffector.positionWeight = Player.instance.ik.solver.leftHandEffector.rotationWeight =
        Player.instance.ik.solver.rightHandEffector.positionWeight = Player.instance.ik.solver.rightHandEffector.rotationWeight =
        Player.instance.ik.solver.leftFootEffector.positionWeight = Player.instance.ik.solver.leftFootEffector.rotationWeight =
        Player.instance.ik.solver.rightFootEffector.positionWeight = Player.instance.ik.solver.rightFootEffector.rotationWeight = ikWeight;
    }

    void UpdateCache()
    {
        trans = this.transform;
        position = trans.position;
        rotation = trans.rotation;
        forward = trans.forward;
        right = trans.right;
        up = trans.up;
    }

    /// <summary>
    /// Photo mode freezes all ship input, including the idle call below. While controlled with the
    /// world map closed, the player is kept locked in the sailing action each frame.
    /// </summary>
    void ListeningCaptainsOrders()
    {
        if (PhotoModeManager.instance.IsVisible()) return;
        if (isUnderControl && !WorldMapManager.instance.IsVisible())
        {
            Player.instance.LockMovement(.25f);
            Player.instance.LockSlot(.25f);
            Player.instance.CachePlayerPosition();
            Player.instance.SetActionType(Common.ActionType.Sailing);
            Player.instance.EmptyHand(true, true, true);
            // The sail input combines the scroll wheel scaled by -8 with ±2 from the switch
            // buttons. For example, scroll 0.1 with the right button held gives -0.8 + 2 = 1.2.
            Controlling(InputListener.instance.Move.normalized, InputListener.instance.MouseScroll * -8f + (InputListener.instance.rightSwitchButton.IsPressing ? 2 : 0) + (InputListener.instance.leftSwitchButton.IsPressing ? -2 : 0));
            Inventory.instance.Hide(.5f);
            SideInfoBox.instance.Set(this.gameObject, 1.1f);
            if (controlChangeWaitTime == 0)
            {
                // Buttons are read only once the lockout has elapsed.
                GetPlayerInputs();
            }
            ShipCombatUIManager.instance.ShowPanel(leftCannonWaitTimePerc, rightCannonWaitTimePerc);
        }
        else
        {
            // With no captain the ship still runs Controlling with zero input, so open masts keep
            // producing wind-driven motion and a ship the player has left is braked.
            Controlling(Vector2.zero , 0);
        }
    }

    /// <summary>
    /// The first matching action wins: leave the wheel, toggle the masts, board or dock with an NPC
    /// ship, or dock at a found dock. Cannon fire is handled separately afterwards.
    /// </summary>
    void GetPlayerInputs()
    {
        if (InputListener.instance.interactionButton.IsPressedDown)
        {
            StartCoroutine(PreparingToStopControlAsync(ikChangeSpeedSec));
        }
        else if (InputListener.instance.rollButton.IsPressedDown)
        {
            SetMastState(!isMastsOpen);
        }
        else if (refs.dockManager.IsShipDock())
        {
            PlayerData.instance.HasBeenDockToShip = true;

            if (PlayerData.instance.Ship.Data.CrewNumber > 0)
            {
                // Boarding needs crew and a plunder system that is ready; otherwise docking with
                // the ship is treated like an ordinary dock.
                if (refs.plunderSystem.IsReadyForAttack()) SendCrewToEnemyShip();
                else StandartDocking();
            }
            else StandartDocking();
        }

        else if (refs.dockManager.IsDockFound())
        {
            StandartDocking();
        }

        _isFired = false;
        _fireErrorMsg = Common.Keyword.ICantDoThatRightNow;
        if (Player.instance.isShipAiming && InputListener.instance.attackButton.IsPressedDown)
        {
            if(PlayerData.instance.Ship.Data.CrewNumber > 0)
            {
                foreach (CannonItem cannon in PlayerShipsManager.instance.currentShipItem.cannons)
                {
                    // Each cannon fires only if a crew NPC is standing within 0.5 units of its
                    // hold point, can fight and has its hands on the cannon.
                    if (cannon.side == aimingSide && cannon.gameObject.activeInHierarchy)
                    {
                        _isNpcFound = false;
                        _colliders = Physics.OverlapSphere(cannon.holdPos.position, .5f);
                        foreach (Collider coll in _colliders)
                        {
                            if (coll.CompareTag("Npc"))
                            {
                                _crewNpc = coll.GetComponent<NpcBehaviour>();
                                _isNpcFound = true;
                                break;
                            }
                        }
                        // The reload check sees the same full meter for every cannon on the side,
                        // because the timer resets only after the loop. One press therefore fires
                        // every manned cannon on that side.
                        if (_isNpcFound && _crewNpc.referances.combatAI.IsCrewAbleToFight() && _crewNpc.handIkWeight > 0 && IsAbleToFireCannons())
                        {
                            // Each shot uses one cannon ball. Running out stops the remaining
                            // cannons and reports missing ammo.
                            if (PlayerData.instance.Ship.UseItem(Common.ItemId.CannonBall, 1))
                            {
                                cannon.Fire(aimingSide.Equals(Common.DirectionSide.Right) ? refs.rightTrajectoryPoint.forward : refs.leftTrajectoryPoint.forward,PlayerData.instance.Ship.Stats.CannonRange, PlayerData.instance.Ship.Stats.CannonDamage);
                                _isFired = true;
                            }
                            else
                            {
                                _fireErrorMsg = Common.Keyword.INeedAmmoToDoThat;
                                break;
                            }
                        }
                    }
                }
            }
            else _fireErrorMsg = Common.Keyword.INeedCrewToDoThat;

            // With nothing fired, the message is the last error set: no crew, no ammo, or the
            // generic cannot-do by default.
            if (_isFired)
            {
                ResetCannonTimer();
                SubTitleManager.instance.Show(Common.Keyword.CaptainsOrderFire);
            }
            else SubTitleManager.instance.Show(_fireErrorMsg);
        }
    }

    /// <summary>
    /// Shows the dock hint until docking begins. A press of the secondary button starts docking,
    /// stops the ship and closes the masts.
    /// </summary>
    void StandartDocking()
    {
        if (refs.dockManager.IsDocking().Equals(false))
        {
            HintManager.instance.Show(Common.HintType.Center, Common.Keyword.PressButtonToAction, Common.Keyword.ApproachInteraction, Common.Buttons.SecondaryInteraction);

            if (InputListener.instance.secondaryButton.IsPressedDown)
            {
                refs.dockManager.StartDocking();
                StopShipForDocking();
                // Closing the masts must come before the lockout is raised, because SetMastState
                // ignores calls while the lockout is above 0.
                SetMastState(false);
                controlChangeWaitTime = 1;
            }
        }
    }

    void SendCrewToEnemyShip()
    {
        if (Player.instance.isPlundering.Equals(false))
        {
            HintManager.instance.Show(Common.HintType.Center, Common.Keyword.PressButtonToAction, Common.Keyword.PlunderInteraction, Common.Buttons.SecondaryInteraction);

            if (InputListener.instance.secondaryButton.IsPressedDown)
            {
                // Starts the plunder on the NPC ship owning the collider found by the dock
                // manager, then docks. The masts are closed before the lockout is raised, for the
                // same reason as in StandartDocking.
                StartCoroutine(refs.plunderSystem.StartPlunderAsync(refs.dockManager.GetFoundCollider().GetComponentInParent<NpcShipController>(), 0f));
                refs.dockManager.StartDocking();
                StopShipForDocking();
                SetMastState(false);
                controlChangeWaitTime = 3;
                SubTitleManager.instance.Show(Common.Keyword.CaptainsOrderAttack);
                SoundManager.instance.GameAudioPlayer.Play(Common.SoundType.CrewShouting);
            }
        }
    }

    bool IsAbleToFireCannons()
    {
        // Exact comparison with 1 works because UpdateUI clamps the progress with Clamp01, which
        // lands on exactly 1.
        if (aimingSide.Equals(Common.DirectionSide.Right) && rightCannonWaitTimePerc == 1) return true;
        if (aimingSide.Equals(Common.DirectionSide.Left) && leftCannonWaitTimePerc == 1) return true;
        return false;
    }

    void ResetCannonTimer()
    {
        if (aimingSide.Equals(Common.DirectionSide.Right)) rightCannonWaitTimePerc = 0;
        else leftCannonWaitTimePerc = 0;
    }

    /// <summary>
    /// Counts active cannons on the side aimingSide currently reports. StartControlling and
    /// OnShipAimingChanged use the count to size the trajectory line.
    /// </summary>
    int GetAmountOfActiveCannons()
    {
        _resultInt = 0;
        foreach (CannonItem cannon in PlayerShipsManager.instance.currentShipItem.cannons)
        {
            if (cannon.side == aimingSide && cannon.gameObject.activeInHierarchy)
            {
                _resultInt++;
            }
        }
        return _resultInt;
    }

    /// <summary>
    /// Called every frame with a stick direction and a sail turning input; it turns wind, sail
    /// angle and steering into floater commands.
    /// </summary>
    void Controlling(Vector2 inputDir, float sailInputPerc)
    {

        windFactor = GetWindFactor();
        refs.itemBase.item.SpecialInfo = $"{Common.Helper.Translate(Common.Keyword.Sails)}: {(int)(windFactor * 100f)}%";

        // The target moves by sailInputPerc times sailRotationSpeed per frame. For example, target
        // -30 with input -0.8 and speed 2 becomes -31.6. The displayed angle then follows over
        // about half a second.
        sailsRotationTarget = Mathf.Clamp(sailsRotationTarget + sailInputPerc * sailRotationSpeed, Mathf.Min(sailRotationLimits.x, sailRotationLimits.y), Mathf.Max(sailRotationLimits.x, sailRotationLimits.y));
        currentSailsRotation = Mathf.SmoothDamp(currentSailsRotation, sailsRotationTarget, ref _newSailRotationVel, .5f);
        foreach (Transform mast in refs.rotatingMastList)
        {
            mast.localRotation = Quaternion.Euler(0, currentSailsRotation, 0);
        }

        // Hysteresis: the full-wind sound plays once on reaching 0.7 and can play again only after
        // the factor drops to 0.55 or below.
        if (windFactor >= .7f)
        {
            if (!fullWindSoundPlayed)
            {
                fullWindSoundPlayed = true;
                SoundManager.instance.EnvorimentAudioPlayer.Play(Common.SoundType.RaftFullWind);
            }
        }
        else if (windFactor <= .55f)
        {
            fullWindSoundPlayed = false;
        }

        DoTurn(inputDir.x);

        // Forward thrust never comes from the stick: any non-negative forward input is replaced by
        // the wind factor, so only backward input keeps the player's value.
        if (inputDir.y >= 0)
        {
            inputDir = new Vector2(inputDir.x, windFactor);
        }

        if (inputDir.y > 0)
        {
            // Forward thrust is applied only when the sensor box ahead finds no obstacle.
            if (CheckForward(out Vector3 pos))
            {
                refs.floater.MoveForward(inputDir.y * movementSpeed, speedUpTimeFactor);
            }
        }
        // Braking at double speed happens when pulling back past -0.5 while moving, or every frame
        // the player is not aboard.
        if (inputDir.y < -.5f && refs.floater.GetSpeed() > 0 || !Player.instance.isInOurShip) refs.floater.MoveForward(-movementSpeed*2, speedUpTimeFactor);
        // The floater's speed cap is the ship's speed stat plus 4.
        refs.floater.Setup(PlayerData.instance.Ship.Stats.ShipSpeed + 4, maxRotationSpeed, rotationResistanceForce, movementResistanceForce);
    }

    /// <summary>
    /// Returns 0 with the masts closed, the fixed broken factor with broken sails, and otherwise
    /// the wind force for the ship's heading and the first mast's facing. The mast list must not be
    /// empty.
    /// </summary>
    float GetWindFactor()
    {
        if (isMastsOpen)
        {
            if (isSailsBroken) return windFactorWhenSailsBroken;
            return WindManager.instance.GetWindForce(transform.forward, refs.rotatingMastList[0].forward);
        }
        else return 0;
    }

    /// <summary>
    /// Runs on each zone change, but only while the ship is controlled. The ship is re-parented
    /// under the new zone's island, and the previous zone and player are saved if more than 20
    /// percent of the ship's lifetime remains.
    /// </summary>
    void UpdateParentForZone()
    {
        if (!isUnderControl) return;

        transform.SetParent(Player.instance.ActiveZoneManager.islandManager.transform);

        if (Common.Helper.GetPercOfLifeTime(refs.itemBase) > 20)
        {
            refs.itemBase.UpdateSaveDataObject();
            GameManager.instance.SaveZone(Player.instance.PreviousZoneManager,false);
            PlayerShipsManager.instance.Save();
            GameManager.instance.SavePlayer(false);
        }
    }

    void StartControlling()
    {
        // Recorded for StopControlling's zone comparison.
        previousShipZone = Player.instance.ActiveZoneManager.zoneId;
        isUnderControl = true;
        if(!PlayerData.instance.IsSailedShip)
        {
            PlayerData.instance.IsSailedShip = true;
            AchievementManager.instance.UnlockAchievement(Common.AchievementId.TheSailor);
        }
        InteractionPointer.instace?.StopPointer();
        Player.instance.StartDrivingVehicle(trans, Common.VehicleType.Ship);
        Player.instance.isSailing = true;
        refs.wind.SetActive(true);
        controlChangeWaitTime = 0;
        // For example, 3 active cannons select entry index 2, and no active cannons fall back to
        // the first entry.
        if (GetAmountOfActiveCannons() > 0) trajectoryWidth = TrajectorWidthList[GetAmountOfActiveCannons() - 1];
        else trajectoryWidth = TrajectorWidthList[0];
    }

    /// <summary>
    /// The sensor centre is the configured offset applied along the cached ship axes. The method
    /// returns true when the box overlaps nothing on the obstacle layers.
    /// </summary>
    bool CheckForward(out Vector3 _sensorPos)
    {
        _sensorPos = (forward * forwardSensorOffset.z) + (up * forwardSensorOffset.y) + (right * forwardSensorOffset.x) + position;
        _colliders = Physics.OverlapBox(_sensorPos, forwardSensorHalfExtents, rotation, obstaclesLayers);
        return _colliders.Length == 0;
    }

    void DoTurn(float dir)
    {
        // Resetting the smoothing velocity on a new target makes the turn start from rest instead
        // of carrying momentum from the previous direction.
        if (sailingDirectionTarget != dir) _sailingDirectionVelocity = 0;
        sailingDirectionTarget = dir;
        sailingDirection = Mathf.SmoothDamp(sailingDirection, dir, ref _sailingDirectionVelocity, directionChangeSpeed);
        refs.floater.TurnRight(raftRotationSpeed * sailingDirection);
        refs.floater.TurnLeft(raftRotationSpeed * -sailingDirection);
        refs.shipWheelTrans.localRotation = Quaternion.Euler(0, 0, shipWheelRotationLimit * -sailingDirection);
        refs.shipTaleTrans.localRotation = Quaternion.identity;
        // The rudder is reset, tilted by the fixed slope, and then yawed against the steering;
        // this order keeps the tilt independent of the yaw.
        refs.shipTaleTrans.Rotate(shipTaleSlope, 0, 0, Space.Self);
        refs.shipTaleTrans.Rotate(0, shipTaleRotationLimit * -sailingDirection, 0, Space.Self);
        // The captain leans only for the part of the steering beyond the buff. With a buff of 0.4
        // and a steering value of 0.7, (0.7 - 0.4) / 0.6 = 0.5, so the lean is half of the
        // 30-degree limit.
        _captainRotationPerc = Mathf.Clamp(Mathf.Abs(sailingDirection) - captainRotationBuff, 0, 1) / (1 - captainRotationBuff);
        Player.instance.trans.localRotation = Quaternion.Euler(Player.instance.trans.localEulerAngles.x, Player.instance.trans.localEulerAngles.y, captainRotationLimit * -sailingDirection * _captainRotationPerc);
    }

    /// <summary>
    /// Ignored while the lockout runs or if the state would not change; a successful change raises
    /// the lockout itself. Opening the masts cancels any docking in progress.
    /// </summary>
    void SetMastState(bool newState, bool playSoundEffects = true)
    {
        if (controlChangeWaitTime != 0 || isMastsOpen == newState) return;

        if (newState) refs.dockManager.StopDocking();
        controlChangeWaitTime = 1;
        isMastsOpen = newState;
        if (playSoundEffects)
        {
            if (newState)
            {
                refs.sailEffectsAudioPlayer.Play(Common.SoundType.ShipSailsUp);
            }
            else
            {
                refs.sailEffectsAudioPlayer.Play(Common.SoundType.ShipSailsDown);
            }
        }

        // Broken sails stay visible whether the masts are open or closed. Otherwise only the open
        // or closed set is shown.
        if (isSailsBroken)
        {
            foreach (Transform trans in refs.sailBrokenTransList)
            {
                trans.gameObject.SetActive(true);
            }
        }
        else
        {
            foreach (Transform trans in refs.sailOpenedTransList)
            {
                trans.gameObject.SetActive(isMastsOpen);
            }
            foreach (Transform trans in refs.sailClosedTransList)
            {
                trans.gameObject.SetActive(!isMastsOpen);
            }
        }
    }

    /// <summary>
    /// Both sides refill in fixed steps, but only while the ship is controlled.
    /// </summary>
    void UpdateUI()
    {
        if (isUnderControl)
        {
            leftCannonWaitTimePerc = Mathf.Clamp01(leftCannonWaitTimePerc + Time.fixedDeltaTime * cannonAutoReloadSpeed);
            rightCannonWaitTimePerc = Mathf.Clamp01(rightCannonWaitTimePerc + Time.fixedDeltaTime * cannonAutoReloadSpeed);
        }
    }

    /// <summary>
    /// Mirrors durability and health into the item, which shows them as lifetime.
    /// </summary>
    void UpdateItemBaseLifeTime()
    {
        refs.itemBase.item.TotalLifeTime = PlayerData.instance.Ship.Stats.ShipDurability;
        refs.itemBase.item.CurrentLifeTime = PlayerData.instance.Ship.Data.Health;
    }

    IEnumerator LoadWithDelay(float _delaySec)
    {
        yield return new WaitForSeconds(_delaySec);
        GameManager.instance.LoadLastSavedScene(Common.PenaltyType.Dead, 3, 2,true);
    }

    void UpdateRepairPoints()
    {
        _shipHealthPerc = GetShipHealthPerc();
        // At full health nothing changes. Below 10 percent the sails break and the sail repair
        // point is activated.
        if (_shipHealthPerc < 100)
        {
            if (_shipHealthPerc < 10)
            {
                SetSailsBrokenState(true);
                refs.sailRepairPoint.Activate(this, 0);
            }
            // Each point stands for an equal share of health. With 5 points the share is 20
            // percent, so health at 55 percent needs (100 - 55) / 20 = 2.25, rounded to 2 active
            // points.
            _healthForEachRepairPoint = Common.Helper.GetPercFloat(PlayerData.instance.Ship.Stats.ShipDurability, PlayerData.instance.Ship.Stats.ShipDurability / refs.shipRepairPoints.Count);
            _numberOfRequiredPoints = Convert.ToInt32((100 - _shipHealthPerc) / _healthForEachRepairPoint);
            _numberOfActivePoints = refs.shipRepairPoints.Count(x => x.isActive);
            // Random indices are drawn until enough points are active. Points already active are
            // never switched off here, so repairs lower the count only through the points
            // themselves.
            while (_numberOfRequiredPoints > _numberOfActivePoints)
            {
                _randInt = Common.Helper.GetRandomInt(1, refs.shipRepairPoints.Count);
                if (!refs.shipRepairPoints[_randInt - 1].isActive)
                {
                    refs.shipRepairPoints[_randInt - 1].Activate(this, PlayerData.instance.Ship.Stats.ShipDurability / refs.shipRepairPoints.Count);
                    _numberOfActivePoints++;
                }

            }
        }
    }

    /// <summary>
    /// Health relative to durability; callers compare it against 100 and 10 as a percentage.
    /// </summary>
    float GetShipHealthPerc()
    {
        return Common.Helper.GetPercFloat(PlayerData.instance.Ship.Stats.ShipDurability, PlayerData.instance.Ship.Data.Health);
    }

    /// <summary>
    /// Shows exactly one sail set: broken if the sails are broken, otherwise opened or closed
    /// according to the masts.
    /// </summary>
    void SetSailsBrokenState(bool _newState)
    {
        isSailsBroken = _newState;

        foreach (Transform trans in refs.sailOpenedTransList)
        {
            trans.gameObject.SetActive(!isSailsBroken && isMastsOpen);
        }
        foreach (Transform trans in refs.sailClosedTransList)
        {
            trans.gameObject.SetActive(!isSailsBroken && !isMastsOpen);
        }

        foreach (Transform trans in refs.sailBrokenTransList)
        {
            trans.gameObject.SetActive(isSailsBroken);
        }
    }

    /// <summary>
    /// Uses the first idle particle system in the pool. If every one is playing, the hit has no
    /// effect.
    /// </summary>
    void PlayDamageParctile(Vector3 _position)
    {
        for (int i = 0; i < refs.damageParticles.Count; i++)
        {
            if (!refs.damageParticles[i].isPlaying)
            {
                refs.damageParticles[i].transform.SetPositionAndRotation(_position, Quaternion.identity);
                refs.damageParticles[i].Play();
                break;
            }
        }
    }

    /// <summary>
    /// Called every 5 seconds by InvokeRepeating; while not controlled it does nothing.
    /// </summary>
    void UpdateRepairPointsAsync()
    {
        if (isUnderControl)
        {
            UpdateRepairPoints();
        }
    }

    /// <summary>
    /// Closing is still subject to the lockout, so it may be retried on later frames.
    /// </summary>
    void CheckDistanceWithPlayer()
    {
        distanceToPlayer = Common.Helper.GetDistance(Player.instance.position, this.position);
        if (distanceToPlayer > maxDistanceToPlayer)
        {
            if (isMastsOpen)
            {
                SetMastState(false,false);
            }
        }
    }

    /// <summary>
    /// Draws the cannon arc from whichever side the camera faces, each frame the player is aiming.
    /// </summary>
    void UpdateForTrajectory()
    {
        if (Player.instance.isShipAiming)
        {
            if (aimingSide.Equals(Common.DirectionSide.Right))
            {                
                DrawTrajectory(refs.rightTrajectoryPoint, transform.right + TrajectoryRightOffset, CannonVerticalLimit, CannonHorizontalLimit);
            }
            else
            {                
                DrawTrajectory(refs.leftTrajectoryPoint, -transform.right + TrajectoryLeftOffset, CannonVerticalLimit, CannonHorizontalLimit);
            }
        }
    }

    void DrawTrajectory(Transform trajectoryPoint, Vector3 orgForward, float verticalLimit, float horizontalLimit)
    {
        // The aim point is the camera position pushed forward by the cannon range. The direction
        // from the side's trajectory point to it is raised by TrajectoryAimOffset, then limited to
        // the side's firing cone.
        _targetPos = CameraController.instance.MainCamera.transform.position + (CameraController.instance.MainCamera.transform.forward * PlayerData.instance.Ship.Stats.CannonRange);
        trajectoryPoint.forward = _targetPos - trajectoryPoint.position + TrajectoryAimOffset;
        trajectoryPoint.forward = ApplyLimitations(orgForward, trajectoryPoint.forward, verticalLimit, horizontalLimit);
        TrajectoryManager.instance.UpdateTrajectory(Common.TrajectorType.Cannon, (trajectoryPoint.forward * PlayerData.instance.Ship.Stats.CannonRange), trajectoryPoint.position, 1, false, trajectoryWidth, trajectoryWidth);
    }

    /// <summary>
    /// Expresses the direction in the frame of originalForward, splits it into yaw from atan2(x, z)
    /// and pitch from asin(y / length), clamps both, and rebuilds it. For example, local (2, 0, 1)
    /// has a yaw of about 63.4 degrees and is clamped to 45. The forward vector must be non-zero.
    /// Pitch is negated in Euler because a positive X rotation tilts the forward vector down.
    /// </summary>
    Vector3 ApplyLimitations(Vector3 originalForward, Vector3 forward, float verticalLimit, float horizontalLimit)
    {
        _localForward = Quaternion.Inverse(Quaternion.LookRotation(originalForward)) * forward;
        _horizontalAngle = Mathf.Atan2(_localForward.x, _localForward.z) * Mathf.Rad2Deg;
        _verticalAngle = Mathf.Asin(_localForward.y / _localForward.magnitude) * Mathf.Rad2Deg;

        _horizontalAngle = Mathf.Clamp(_horizontalAngle, -horizontalLimit, horizontalLimit);
        _verticalAngle = Mathf.Clamp(_verticalAngle, -verticalLimit, verticalLimit);

        Quaternion rotation = Quaternion.Euler(-_verticalAngle, _horizontalAngle, 0);

        return Quaternion.LookRotation(originalForward) * rotation * Vector3.forward;
    }

    /// <summary>
    /// Reacts only while this ship is active. When aiming stops, the line is hidden and the
    /// obstacles fade back in. When aiming starts, the width is chosen from the cannon count and
    /// the obstacles fade out.
    /// </summary>
    void OnShipAimingChanged()
    {
        if (this.gameObject.activeInHierarchy)
        {
            if (!Player.instance.isShipAiming)
            {
                TrajectoryManager.instance.HideLine();
            }
            else
            {
                if (GetAmountOfActiveCannons() > 0) trajectoryWidth = TrajectorWidthList[GetAmountOfActiveCannons() - 1];
                else trajectoryWidth = TrajectorWidthList[0];
            }

                SetVisibilityOfAimingObstacles(!Player.instance.isShipAiming);
        }
    }

    /// <summary>
    /// Starts one fade per material toward 1 when showing or 0 when hiding, over 0.55 seconds.
    /// </summary>
    public void SetVisibilityOfAimingObstacles(bool newState)
    {
        for (int i = 0; i < refs.invisibleWhenAimingObjs.Count; i++)
        {
            StartCoroutine(Common.Helper.FadeMaterialInOut(refs.invisibleWhenAimingObjs[i], newState ? 1 : 0, .55f));
        }
    }
    void DebugWorks()
    {
    }
    #endregion Private Methods
    
    #region Gizmos
    void OnDrawGizmosSelected()
    {
    }
    #endregion

    #region Attributes

    /// <summary>
    /// Serializable so the whole group appears in the inspector as one foldout on the controller.
    /// </summary>
    [Serializable]
    public class Referances
    {
        public MyFloater floater;
        public Transform shipWheelTrans;
        public Transform shipTaleTrans;
        public Transform drivingLocation;
        public Transform leftHandPoint;
        public Transform rightHandPoint;
        public Transform leftFootPoint;
        public Transform rightFootPoint;
        public Transform rightTrajectoryPoint;
        public Transform leftTrajectoryPoint;
        public Transform camTarget;
        public ItemBase itemBase;
        public InteractionInfo info;
        public Rigidbody rb;
        public RandomAudioPlayer hitEffectsAudioPlayer;
        public RandomAudioPlayer sailEffectsAudioPlayer;
        public GameObject wind;
        public GameObject waterEffect;
        public GameObject oceanClipper;
        public GameObject foam;
        public PlayerShipPlunderSystem plunderSystem;
        public PlayerShipDockManager dockManager;
        public List<Transform> sailOpenedTransList;
        public List<Transform> sailClosedTransList;
        public List<Transform> sailBrokenTransList;
        public List<Transform> rotatingMastList;
        public ShipRepairPoint sailRepairPoint;
        public List<ShipRepairPoint> shipRepairPoints;
        public List<ParticleSystem> damageParticles;
        public List<Material> invisibleWhenAimingObjs;
    }
    #endregion Attributes
}
