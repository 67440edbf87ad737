/*
 * Drives a buildable raft: at start it either finishes building or shows a placement preview, then
 * lets the player teleport or walk to the helm and blends their IK limbs onto the steering points.
 * While steered, it turns move, scroll and switch-button input into sail angle and floater
 * movement. Update refreshes the cached transform axes before movement, so the forward obstacle
 * sensor uses this frame's pose. FixedUpdate runs the control-change cooldown and the shark-attack
 * timer, and a once-per-second invoke ages the raft while it moves. Damage, aging and repair all
 * work through item lifetime, which activates the repair point at 75 percent and sinks and deletes
 * the raft at zero.
 */
using Common;
using System.Collections;
using UnityEngine;
using Cinemachine;

public class Raft : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] private ItemBase itemBase;
    [SerializeField] private Oar oar;
    [SerializeField] private InteractionInfo info;
    [SerializeField] private AudioSource mainAudioSource;
    [SerializeField] private RandomAudioPlayer raftEffectsAudioPlayer;
    [SerializeField] private Transform drivingLocation;
    [SerializeField] private Transform leftHandPoint;
    [SerializeField] private Transform rightHandPoint;
    [SerializeField] private Transform leftFootPoint;
    [SerializeField] private Transform rightFootPoint;
    /// <summary>
    /// Switched on only by AfterBuildActions, once the raft counts as built.
    /// </summary>
    [SerializeField] private GameObject AfterBuildObjects;
    [SerializeField] private Rigidbody rb;
    [SerializeField] private GameObject wind;
    [SerializeField] private Transform sail;
    /// <summary>
    /// Does the buoyancy, turning and forward motion; Raft only sends it commands and limits.
    /// </summary>
    [SerializeField] private MyFloater floater;
    [SerializeField] private ShipRepairPoint repairPoint;
    /// <summary>
    /// After building, these stop being triggers and receive the RaftOrShip argument.
    /// </summary>
    [SerializeField] private Collider[] colliders;
    [SerializeField] private Models.SharkBiteManager biteManager;
    /// <summary>
    /// Layers the forward sensor box looks for; any overlap blocks wind-driven forward motion.
    /// </summary>
    [SerializeField] private LayerMask obstaclesLayers;

    [Header("Movement Settings")]
    [SerializeField] private float movementSpeed = 2f;
    [SerializeField] private float maxMovementSpeed = 3f;
    /// <summary>
    /// The speed cap and both resistance values are pushed to the floater through Setup on every
    /// controlled frame.
    /// </summary>
    [SerializeField] private float movementResistanceForce = 0.1f;

    [Header("Rotation Settings")]
    [SerializeField] private float raftRotationSpeed = 2f;
    [SerializeField] private float maxRotationSpeed = 18f;
    [SerializeField] private float rotationResistanceForce = 0.1f;

    [Header("Sensor Settings")]
    [SerializeField] private Vector3 forwardSensorOffset;
    [SerializeField] private Vector3 forwardSensorHalfExtents;

    [Header("Mast Settings")]
    [SerializeField] private float sailRotationSpeed = 2f;
    [SerializeField, MinMaxSlider(-90, 90)] private MinMax sailRotationLimits = new MinMax(-90, 90);

    [Header("Visual Settings")]
    [SerializeField] private float ikChangeSpeedSec = 0.5f;

    [Header("Info")]
    [SerializeField] private float windFactor;
    [SerializeField] private bool isUnderControl;
    /// <summary>
    /// Cooldown between control changes: each change sets it to 1 and both IK blends hold it there,
    /// FixedUpdate counts it down to 0, and interaction toggles control only at exactly 0.
    /// </summary>
    [SerializeField] private float controlChangeWaitTime;
    /// <summary>
    /// Seconds spent walking to the helm; after 3 the attempt is dropped.
    /// </summary>
    [SerializeField] private float walkingTime;
    /// <summary>
    /// Counts down while the player is on this raft and back up while they are away, clamped
    /// between 0 and sharkAttackWaitSec; on Normal and Hard, attacks wait for it to reach 0.
    /// </summary>
    [SerializeField] private float currentSharkAttackWait;

    [Header("Debuging")]
    [SerializeField] private bool passBuilding;
    [SerializeField] private bool drawForwardSensor;

    [Header("Other Settings")]
    [SerializeField] private float normalAgingSpeed = 0.25f;
    [SerializeField] private float sharkAttackWaitSec = 60f;

    private Transform trans;
    private Vector3 position;
    private Vector3 forward;
    private Vector3 right;
    private Vector3 up;
    private Quaternion rotation;
    private float currentSailRotation;
    private bool fullWindSoundPlayed;
    /// <summary>
    /// Set when the player is already aboard and must walk to the helm before the IK blend starts.
    /// </summary>
    private bool isStatingToControl;

    private Collider[] _colliders;

    /// <summary>
    /// Progress and blend factor shared by both IK coroutines.
    /// </summary>
    private float _time;
    private float _factor;
    private float _perc;
    private float _sharkAttactTimeIncrement;

    private Vector3 _playerOldPosition;
    private Quaternion _playerOldRotation;

    private void Start()
    {
        // Saved state is loaded first because the build check below reads isBuilded.
        itemBase.ApplySaveData();
        if (passBuilding || itemBase.isBuilded)
        {
            info.isDisabled = false;
            AfterBuildActions();
        }
        else if (!BuildingPlacer.instance.IsVisible())
        {
            // Not built and no placement preview open: the raft stays interactable and is made
            // transparent until it is built.
            info.isDisabled = false;
            BuildingPlacer.instance.MakeModelTransparent(gameObject);
        }
        else
        {
            // A placement preview is open, so the raft cannot be interacted with.
            info.isDisabled = true;
        }
        CheckForRepairPoint();
        ResetWaitTimeForNewSharkAttack();
        // The zone-change handler returns at once unless the raft is being steered.
        EventsManager.instance.OnZoneChangedEvent.AddListener(UpdateParentForZone);
    }
    private void Update()
    {
        if (itemBase.isBuilded)
        {
            // An open menu, a game still loading or a sleeping player rigidbody freezes the raft:
            // the floater goes off and no walking, input or movement is handled this frame.
            if (MenuHUD.instance.IsVisible() || !GameManager.instance.isLoaded || Player.instance.rb.IsSleeping())
            {
                floater.enabled = false;
                return;
            }
            else
            {
                floater.enabled = true;
            }
            // Must run before UpdateMovement, since the forward sensor reads these cached values.
            UpdateCache();
            UpdateMovement();
            PlayAnimations();
            DebugWorks();
        }
    }
    private void FixedUpdate()
    {
        if (itemBase.isBuilded)
        {
            // Each physics step removes fixedDeltaTime from the cooldown, so a change that set it
            // to 1 clears after one second.
            controlChangeWaitTime = Mathf.Clamp(controlChangeWaitTime - Time.fixedDeltaTime, 0, 1);
            if (Player.instance.isInOurRaft)
            {
                // Aboard, the attack timer drains; with the default 60 seconds, an attack becomes
                // possible after a minute on the raft.
                currentSharkAttackWait = Mathf.Clamp(currentSharkAttackWait - Time.fixedDeltaTime, 0, sharkAttackWaitSec);
            }
            else
            {
                currentSharkAttackWait = Mathf.Clamp(currentSharkAttackWait + Time.fixedDeltaTime, 0, sharkAttackWaitSec);
            }
        }
    }
    private void OnCollisionEnter(Collision collision)
    {
        // Only impacts while moving count, and only with something that is neither the player nor
        // an item; any such hit stops the raft.
        if (floater.GetSpeed() > 0 && !collision.collider.CompareTag("Player") && collision.collider.GetComponent<ItemBase>() == null)
        {
            // Above half the speed cap (1.5 with defaults), the hit also costs a tenth of total
            // lifetime, so ten such crashes sink a raft from full.
            if (floater.GetSpeed() > maxMovementSpeed * 0.5f)
            {
                GetDamaged(itemBase.item.TotalLifeTime / 10);
            }
            floater.StopImmediately();
        }
    }
    private void OnEnable()
    {
        // UpdatePerSecond runs once a second only while the component is enabled.
        InvokeRepeating(nameof(UpdatePerSecond), 0, 1);
    }
    private void OnDisable()
    {
        CancelInvoke(nameof(UpdatePerSecond));
    }

    private void PlayAnimations()
    {
        // Each frame walks the player toward the helm, briefly locking movement and slot and
        // holding the cooldown at 1 until the walk ends.
        if (isStatingToControl)
        {
            Player.instance.LockMovement(0.25f);
            Player.instance.LockSlot(0.25f);
            controlChangeWaitTime = 1;
            if (!Player.instance.WalkHere(drivingLocation.position, 0.3f))
            {
                walkingTime += Time.deltaTime;
                // The walk is dropped if the player is more than 5 units away, has walked over 3
                // seconds, or interaction has been disabled.
                if (Helper.GetDistance(drivingLocation.position, Player.instance.position) > 5 || walkingTime > 3 || info.isDisabled)
                {
                    walkingTime = 0;
                    isStatingToControl = false;
                    Player.instance.SetActionType(ActionType.None);
                    Player.instance.isRafting = false;
                }
            }
            else
            {
                isStatingToControl = false;
                // Once at the helm, IK blends in over ikChangeSpeedSec.
                StartCoroutine(PreparingToControlAsync(ikChangeSpeedSec));
            }
        }
    }
    private IEnumerator PreparingToControlAsync(float duration)
    {
        // Weights start at 0 so that pinning the effectors to the raft points gives no visible
        // snap.
        SetAllIks(0);
        Player.instance.ik.solver.leftHandEffector.target = leftHandPoint;
        Player.instance.ik.solver.rightHandEffector.target = rightHandPoint;
        Player.instance.ik.solver.leftFootEffector.target = leftFootPoint;
        Player.instance.ik.solver.rightFootEffector.target = rightFootPoint;
        Player.instance.ik.enabled = true;
        // Kinematic, so physics does not push the player while code moves them in.
        Player.instance.tps.m_Rigidbody.isKinematic = true;

        _time = _factor = 0;
        while (_time < duration)
        {
            controlChangeWaitTime = 1;
            // Time is clamped to the duration, so the last pass uses factor 1; for example, a 0.5
            // s blend at 60 fps takes about 30 frames.
            _time = Mathf.Clamp(_time + Time.deltaTime, 0, duration);
            _factor = Mathf.Lerp(0, 1, _time / duration);
            SetAllIks(_factor);
            // Each frame moves the player part of the way from their current pose toward the helm
            // by the growing factor.
            Player.instance.trans.SetPositionAndRotation(Vector3.Lerp(Player.instance.position, drivingLocation.position, _factor), Quaternion.Slerp(Player.instance.rotation, drivingLocation.rotation, _factor));
            Player.instance.rb.velocity = Vector3.zero;
            yield return null;
        }
        // Exact final weights and pose are set before control starts.
        SetAllIks(1);
        Player.instance.trans.SetPositionAndRotation(drivingLocation.position, drivingLocation.rotation);
        StartControlling();
    }
    private IEnumerator PreparingToStopControlAsync(float duration, float delay = 0)
    {
        // Waits delay seconds first; leaving control passes 0.25.
        yield return new WaitForSeconds(delay);
        _time = _factor = 0;
        while (_time < duration)
        {
            controlChangeWaitTime = 1;
            // The factor is computed before time advances, so the last pass stays below 1 and the
            // SetAllIks(0) after the loop finishes the blend.
            _factor = Mathf.Lerp(0, 1, _time / duration);
            SetAllIks(1 - _factor);
            _time = Mathf.Clamp(_time + Time.deltaTime, 0, duration);
            yield return null;
        }
        SetAllIks(0);
        Player.instance.ik.enabled = false;
        // Control is released only after the limbs have let go.
        StopControlling();
    }
    private void SetAllIks(float ikWeight)
    {
        // One weight for the position and rotation of both hands and both feet.
        Player.instance.ik.solver.leftHandEffector.positionWeight = Player.instance.ik.solver.leftHandEffector.rotationWeight =
                Player.instance.ik.solver.rightHandEffector.positionWeight = Player.instance.ik.solver.rightHandEffector.rotationWeight =
                Player.instance.ik.solver.leftFootEffector.positionWeight = Player.instance.ik.solver.leftFootEffector.rotationWeight =
                Player.instance.ik.solver.rightFootEffector.positionWeight = Player.instance.ik.solver.rightFootEffector.rotationWeight = ikWeight;
    }
    private void UpdateCache()
    {
        // Refreshed every active built frame; position, rotation and axes feed CheckForward.
        trans = transform;
        position = trans.position;
        rotation = trans.rotation;
        forward = trans.forward;
        right = trans.right;
        up = trans.up;
    }
    private void UpdateMovement()
    {
        if (isUnderControl)
        {
            if (WorldMapManager.instance.IsVisible())
            {
                // With the world map open, the raft stays steered but gets zero move and sail
                // input.
                Controlling(Vector2.zero, 0);
            }
            else
            {
                // Sail input is scroll times -8, plus 2 while the right switch button is held and
                // -2 while the left one is; for example, scroll 0.1 with the right button held
                // gives -0.8 + 2 = 1.2.
                Controlling(
                    InputListener.instance.Move.normalized,
                    InputListener.instance.MouseScroll * -8 + (InputListener.instance.rightSwitchButton.IsPressing ? 2 : 0) + (InputListener.instance.leftSwitchButton.IsPressing ? -2 : 0));
            }
            // The shark hint takes priority over the sailing hint, which shows until the raft has
            // been steered once.
            if (IsUnderAttack() && !PlayerData.instance.HasBeenKickedShark)
            {
                HintManager.instance.Show(HintType.Right, "<b>" + Helper.Translate(Keyword.Shark) + "</b>" + "<br><br>" + Helper.Translate(Keyword.TipForSharkHunt));
            }
            else if (!PlayerData.instance.HasBeenRotatedTheRaft)
            {
                HintManager.instance.Show(HintType.Right, "<b>" + Helper.Translate(Keyword.Sailing) + "</b>" + "<br><br>" + Helper.Translate(Keyword.TipForSailing));
            }
            // Leaving control needs the cooldown at 0, and the blend out starts after a
            // quarter-second delay.
            if (InputListener.instance.interactionButton.IsPressedDown && isUnderControl && controlChangeWaitTime == 0)
            {
                controlChangeWaitTime = 1;
                oar.SetHandedState(false);
                StartCoroutine(PreparingToStopControlAsync(ikChangeSpeedSec, 0.25f));
            }
            // The inventory is hidden on every steered frame.
            Inventory.instance.Hide(0.5f);
        }
        // The wind object is active only while the raft is steered.
        wind.SetActive(isUnderControl);
    }
    private void Controlling(Vector2 inputDir, float sailInputPerc)
    {
        // Each frame pins the player to the helm, empties their hands and renews short movement
        // and slot locks.
        Player.instance.LockMovement(0.25f);
        Player.instance.LockSlot(0.25f);
        Player.instance.CachePlayerPosition();
        Player.instance.SetActionType(ActionType.Rafting);
        Player.instance.isRafting = true;
        Player.instance.EmptyHand(true, true, true);
        Player.instance.trans.SetPositionAndRotation(drivingLocation.position, drivingLocation.rotation);

        // Wind force depends on both the raft's heading and the sail's facing.
        windFactor = WindManager.instance.GetWindForce(transform.forward, sail.forward, 0.25f);
        itemBase.item.SpecialInfo = Helper.Translate(Keyword.Sails) + ": " + (int)(windFactor * 100) + "%";

        // The sail angle builds up frame by frame, is clamped to the slider limits, and is applied
        // as a local yaw.
        currentSailRotation = Mathf.Clamp(currentSailRotation + sailInputPerc * sailRotationSpeed, sailRotationLimits.Min, sailRotationLimits.Max);
        sail.localRotation = Quaternion.Euler(0, currentSailRotation, 0);

        if (inputDir != Vector2.zero)
        {
            PlayerData.instance.HasBeenRotatedTheRaft = true;
        }

        // Hysteresis: the full-wind sound plays once on reaching 0.7 and can play again only after
        // the force drops to 0.55 or below.
        if (windFactor >= 0.7f)
        {
            if (!fullWindSoundPlayed)
            {
                fullWindSoundPlayed = true;
                SoundManager.instance.EnvorimentAudioPlayer.Play(SoundType.RaftFullWind, true, true, false, 0, 0, 25);
            }
        }
        else if (windFactor <= 0.55f)
        {
            fullWindSoundPlayed = false;
        }
        // While a shark is biting, steering and propulsion are skipped; only the oar targets below
        // update.
        if (!IsUnderAttack())
        {
            if (inputDir.x > 0)
            {
                floater.TurnRight(raftRotationSpeed);
            }
            else if (inputDir.x < 0)
            {
                floater.TurnLeft(raftRotationSpeed);
            }

            oar.horizontalSpeedTarget = inputDir.x;
            // Forward or no vertical input sails with the wind, but only if the sensor box ahead
            // is clear; backward input passes a negative amount scaled by movementSpeed, whatever
            // is ahead.
            if (inputDir.y >= 0)
            {
                if (CheckForward(out _))
                {
                    floater.MoveForward(windFactor * movementSpeed);
                }
            }
            else
            {
                floater.MoveForward(inputDir.y * movementSpeed);
                oar.verticalSpeedTarget = inputDir.y;
            }
        }
        // Turning takes priority for the oar; otherwise the oar follows the floater's speed or the
        // reverse input.
        if (inputDir.x != 0)
        {
            oar.horizontalSpeedTarget = inputDir.x;
            oar.verticalSpeedTarget = 0;
        }
        else if (inputDir.y >= 0)
        {
            oar.verticalSpeedTarget = floater.GetSpeed();
        }
        else
        {
            oar.verticalSpeedTarget = inputDir.y * movementSpeed;
        }

        // Limits are reapplied on every controlled frame.
        floater.Setup(maxMovementSpeed, maxRotationSpeed, rotationResistanceForce, movementResistanceForce);
        SideInfoBox.instance.Set(gameObject, 1.1f);
    }
    private void UpdatePerSecond()
    {
        // Ages only while steered and moving.
        if (isUnderControl && floater.GetSpeed() > 0)
        {
            if (itemBase.item.CurrentLifeTime > 0)
            {
                if (SettingsManager.instance.gameSetting.objectLifetime.Equals(OnOffNull.On))
                {
                    itemBase.item.CurrentLifeTime -= normalAgingSpeed;
                }
                CheckForRepairPoint();
            }
            else
            {
                // At zero lifetime, a zero-damage hit runs the sinking branch of GetDamaged.
                GetDamaged(0);
            }
        }
    }
    private void UpdateParentForZone()
    {
        if (!isUnderControl)
        {
            return;
        }

        // Moves the raft under the new zone's island manager.
        transform.SetParent(Player.instance.ActiveZoneManager.islandManager.transform);
        // Both zones and the player are saved only when Helper's lifetime percentage for this item
        // is above 20.
        if (Helper.GetPercOfLifeTime(itemBase) > 20)
        {
            itemBase.UpdateSaveDataObject();
            GameManager.instance.SaveZone(Player.instance.PreviousZoneManager, true);
            GameManager.instance.SaveZone(Player.instance.ActiveZoneManager, true);
            GameManager.instance.SavePlayer(false);
        }
    }
    private void StopControlling()
    {
        isUnderControl = false;
        // Clears the sail readout.
        itemBase.item.SpecialInfo = "";
        InteractionPointer.instace?.StartPointer();
        Player.instance.StopDrivingVehicle();
        Player.instance.GetLastSelectedSlot();
        Player.instance.SetActionType(ActionType.None);
        Player.instance.isRafting = false;
        oar.horizontalSpeedTarget = 0;
        oar.verticalSpeedTarget = 0;
        // Writes the raft's current state into its save data.
        itemBase.UpdateSaveDataObject();
    }
    private void StartControlling()
    {
        isUnderControl = true;
        InteractionPointer.instace?.StopPointer();
        oar.SetHandedState(true);
        Player.instance.StartDrivingVehicle(trans, VehicleType.Raft);
    }
    public void GetDamaged(float _damageValue, bool shakeCamera = true)
    {
        // Damage is subtracted directly, so lifetime can drop below zero; the repair point check
        // follows.
        itemBase.item.CurrentLifeTime -= _damageValue;
        CheckForRepairPoint();
        if (shakeCamera)
        {
            CameraController.instance.ShakeCamera(1, 1);
        }
        // Any lifetime left only plays a hit sound; zero or below sinks the raft.
        if (itemBase.item.CurrentLifeTime > 0)
        {
            raftEffectsAudioPlayer.Play(SoundType.RaftHit, true, false, false, 0, 1, 15);
        }
        else
        {
            raftEffectsAudioPlayer.Play(SoundType.RaftSink, true, false, false, 0, 1, 15);
            repairPoint.SetActive(false);
            // A player parented to the raft is detached so they are not destroyed along with it.
            if (Player.instance.transform.parent != null && Player.instance.transform.parent.gameObject == gameObject)
            {
                Player.instance.transform.parent = null;
            }
            SetAllIks(0);
            Player.instance.ik.enabled = false;
            StopControlling();
            // Disabling also cancels the per-second invoke; afterwards gravity pulls the
            // non-kinematic body down.
            enabled = false;
            oar.animator.enabled = false;
            floater.enabled = false;
            rb.useGravity = true;
            rb.isKinematic = false;
            info.isDisabled = true;
            // Marks the raft for deletion from the save.
            itemBase.UpdateSaveDataObject(ItemDataType.Delete);
            biteManager.Stop();
            Destroy(this);
            // The object stays ten seconds while it sinks.
            Destroy(gameObject, 10);
        }
    }
    public void Interaction()
    {
        // An unbuilt raft opens the building panel, and AfterBuildActions runs when building
        // completes.
        if (!itemBase.isBuilded && !passBuilding && !BuildingPlacer.instance.IsVisible())
        {
            // A fresh event replaces any earlier listeners, so only this raft's callback runs.
            BuildingManager.instance.afterCompleteBuildingEvent = new UnityEngine.Events.UnityEvent();
            BuildingManager.instance.afterCompleteBuildingEvent.AddListener(delegate { AfterBuildActions(); });
            BuildingManager.instance.ShowPanel(gameObject, false);
            return;
        }
        else if (Player.instance.tps.ActiveAbility is MelraTo.ThirdPersonSystem.ClimbingSystem.ActionAbility ||
            Player.instance.tps.ActiveAbility is MelraTo.ThirdPersonSystem.CrouchAbility)
        {
            // Climbing or crouching blocks taking control.
            SubTitleManager.instance.Show(Keyword.ICantDoThatRightNow, true);
            return;
        }
        else if (!isUnderControl && controlChangeWaitTime == 0)
        {
            Player.instance.EmptyHand(true, true, true);
            // A player not on this raft is placed at the helm at once and blended in; one already
            // aboard first walks there through PlayAnimations.
            if (!Player.instance.isInOurRaft)
            {
                Player.instance.SetPosition(drivingLocation.position, drivingLocation.rotation);
                Player.instance.isRafting = true;
                Player.instance.isSwimming = false;
                StartCoroutine(PreparingToControlAsync(ikChangeSpeedSec));
            }
            else
            {
                isStatingToControl = true;
            }
            controlChangeWaitTime = 1;
            walkingTime = 0;
            info.isDisabled = false;
        }
    }
    private void AfterBuildActions()
    {
        // Turns the placed model into a working raft: extra objects shown, interaction switched to
        // control, floater on without gravity.
        AfterBuildObjects.SetActive(true);
        info.Action = Keyword.ControlInteraction;
        mainAudioSource.Play();
        floater.enabled = true;
        rb.useGravity = false;
        rb.isKinematic = false;
        repairPoint.SetActive(false);
        CheckForRepairPoint();
        // Colliders become solid instead of triggers.
        Helper.SetAllCollidersTriger(colliders, false, "RaftOrShip");
    }
    private bool CheckForward(out Vector3 _sensorPos)
    {
        // The sensor centre is the local offset expressed in the raft's right, up and forward
        // axes, plus its position; for example, offset (0, 0, 3) puts the box 3 units ahead.
        _sensorPos = (forward * forwardSensorOffset.z) + (up * forwardSensorOffset.y) + (right * forwardSensorOffset.x) + position;
        _colliders = Physics.OverlapBox(_sensorPos, forwardSensorHalfExtents, rotation, obstaclesLayers);
        // True when nothing on the obstacle layers overlaps the rotated box.
        return _colliders.Length == 0;
    }
    private bool IsUnderAttack()
    {
        return biteManager.IsAnyUnderAttack();
    }
    private void CheckForRepairPoint()
    {
        // The repair point opens once lifetime falls to 75 percent or less; for example, 150 of
        // 200 gives 0.75 and activates it.
        if (GetPercOfLifeTime() <= 0.75f && !repairPoint.isActive)
        {
            repairPoint.Activate(this);
        }
    }

    public Models.SharkBiteManager GetBiteManager()
    {
        return biteManager;
    }
    public void ResetWaitTimeForNewSharkAttack()
    {
        currentSharkAttackWait = sharkAttackWaitSec;
    }
    public bool CanSharkAttackNow()
    {
        // Normal also needs no shark to be holding the raft, Hard needs only the timer at 0, and
        // any other difficulty allows attacks at any time.
        if (GameMode.Difficulty.Equals(GameDifficulty.Normal))
        {
            return currentSharkAttackWait.Equals(0) && biteManager.IsRaftTaken().Equals(false);
        }
        else if (GameMode.Difficulty.Equals(GameDifficulty.Hard))
        {
            return currentSharkAttackWait.Equals(0);
        }
        return true;
    }
    private float GetGameModeFactorForWait()
    {
        switch (GameMode.Difficulty)
        {
            case GameDifficulty.Hard:
                return 0.75f;
            case GameDifficulty.Impossible:
                return 0.5f;
            case GameDifficulty.Normal:
            default:
                return 1;
        }
    }

    internal float GetPercOfLifeTime()
    {
        // Ratio of current to total lifetime, 1 when full and below 0 after heavy damage.
        _perc = itemBase.item.CurrentLifeTime / itemBase.item.TotalLifeTime;
        return _perc;
    }
    public void Repaired()
    {
        // Restores full lifetime and saves it.
        itemBase.item.CurrentLifeTime = itemBase.item.TotalLifeTime;
        itemBase.UpdateSaveDataObject();
    }
    private void DebugWorks()
    {
    }
}
