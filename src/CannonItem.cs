using UnityEngine;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Ship cannon fired either by crew through Fire with a random delay, or by the player after
/// walking to holdPos, reloading from ship stock and aiming.
/// </summary>
public class CannonItem : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] private ItemBase itemBase;
    [SerializeField] private InteractionInfo info;
    [SerializeField] private RandomAudioPlayer audioPlayer;
    [SerializeField] private Transform fireStartPoint; // the emit position
    [SerializeField] private CannonBallItem cannonBall; // the fired object
    [SerializeField] private List<ParticleSystem> fireEffects; // fire flash particles

    [Header("IK Ponts")]
    public Transform holdPos; // the hand reach and body parent
    public Transform rightHandPos; // right hand reach (ulna)
    public Transform leftHandPos; // left hand reach (ulna)

    [Header("Settings")]
    public Common.DirectionSide side; // the orientation of cannon back to the front (left or right)
    [SerializeField] private bool isPlayerShipCannon;
    [SerializeField] private Vector3 cameraAimOffset;
    [SerializeField] private float manuelReloadSpeed = 20f;
    [SerializeField] private float cannonfireDelaySecMin = 0.3f;
    [SerializeField] private float cannonfireDelaySecMax = 0.35f;

    [Header("Self Controlling")]
    [SerializeField] private float ikChangeSpeedSec = 0.35f;
    [SerializeField] private float trajectoryWidth = 2.0f;
    [SerializeField] private float horizontaRotationLimit = 30.0f; // the limited rotation at local x axis
    
    [Header("Info")]
    [SerializeField] private bool showInfos;    
    [DrawIf("showInfos", true)][SerializeField] private bool isLoaded;
    [DrawIf("showInfos", true)][SerializeField] private bool isWalkingToCannon;
    [DrawIf("showInfos", true)][SerializeField] private float walkingTime;
    [DrawIf("showInfos", true)][SerializeField] private bool isUnderControl; 
    [DrawIf("showInfos", true)][SerializeField] private bool isReloading;

    private float _factor, _time, _limitedY;
    private Vector3 _playerOldPosition;
    private Quaternion _playerOldRotation;

    // the call function when player press interact key when inspecting the cannon
    public void Interaction()
    {     
        // Both flags block a second walk or blend from starting while one is already running.
        if (CanControlManually() && isUnderControl.Equals(false) && isWalkingToCannon.Equals(false))
        {
            Player.instance.LockMovement(0.25f); // disable player movement
            Player.instance.LockSlot(0.25f); // clear player hand
            // Stays disabled until the walk gives up or StopControlling runs, so the prompt cannot
            // start a second walk.
            info.isDisabled = true;
            
            isWalkingToCannon = true;// holding state for walking
            StartCoroutine(WalkToCannonAsync());
            return;
        }

        SubTitleManager.instance.Show(Common.Keyword.ICantDoThatRightNow, true);
    }

    // the ik blending from cannon to player and clear all data for control
    public IEnumerator PreparingToStopControlAsync(float duration = 0.2f)
    {
        if (!isUnderControl) yield break;

        _time = 0.0f;
        _factor = 0.0f;

        while (_time < duration)
        {
            // The factor is taken before time advances, so the loop ends before 1 - factor reaches
            // 0; the weights are zeroed after the loop.
            _factor = Mathf.Lerp(0.0f, 1.0f, _time / duration);
            SetAllIks(1 - _factor);

            _time = Mathf.Clamp(_time + Time.deltaTime, 0, duration);
            yield return null;
        }

        SetAllIks(0);

        Player.instance.ik.enabled = false;
        StopControlling();
    }

    // check is standing in right position for cannon firing
    public bool CanControlManually()
    {
        for (int a = 0; a < PlayerShipsManager.instance.currentShipItem.cannons.Count; a++)
        {
            // Cannons and crewMembers are paired by index, so crewMembers needs an entry for every
            // cannon index.
            if (PlayerShipsManager.instance.currentShipItem.cannons[a].transform.GetInstanceID() == transform.GetInstanceID()) // finding cannon instance id
            {
                // if crew is on that cannon or crew is dead
                if (!PlayerShipsManager.instance.currentShipItem.crewMembers[a].gameObject.activeInHierarchy || PlayerShipsManager.instance.currentShipItem.crewMembers[a].behaviour.referances.itemBase.isDead)
                {            
                    return true;
                }      
                // Once this cannon is found its crew member decides; a cannon not on the current
                // ship never qualifies.
                break;
            }
        }
        return false;
    }

    // the main fire function called by cannon controlier object with properties
    public void Fire(Vector3 startingVelocity, float range, float hitDamage)
    {
        // Range scales the direction, e.g. (0, 0, 1) with range 50 gives (0, 0, 50).
        StartCoroutine(FireAsync(startingVelocity * range, hitDamage));
    }

    // the time delay async for realistic fire
    public IEnumerator FireAsync(Vector3 startingVelocity, float hitDamage)
    {
        // Each call draws its own delay, 0.3 to 0.35 s by default, so cannons ordered together go
        // off staggered.
        yield return new WaitForSeconds(Common.Helper.GetRandomFloat(cannonfireDelaySecMin, cannonfireDelaySecMax));
        FireCore(startingVelocity, hitDamage);
    }

    // get the fire emitter position for controlling sistem
    public Vector3 GetFirePosition()
    {
        return fireStartPoint.position;
    }

    // the fire function from player by self manually. while player is control the cannon this called unitiy event system
    public void ManuelFire()
    {
        isLoaded = false;
        PlayerData.instance.HasBeenFireCannonManually = true; // used as reload sound effect

        // Same velocity as DrawTrajectory uses, so the ball follows the shown line; manual fire
        // has no delay.
        FireCore(fireStartPoint.forward * PlayerData.instance.Ship.Stats.CannonRange, PlayerData.instance.Ship.Stats.CannonDamage);
    }

    // the manuel reload cannon function with condition checking
    public void Reload()
    {
        if (isReloading || isLoaded)
        {
            return;
        }

        if (PlayerData.instance.Ship.GetAmountOfItem(Common.ItemId.CannonBall) > 0)
        {
            StartCoroutine(ReloadAsync());
            return;
        }

        SubTitleManager.instance.Show(Common.Keyword.INeedAmmoToDoThat, true);
    }

    // is cannon loaded for controlling function trigger events
    public bool IsLoaded()
    {
        return isLoaded;
    }

    // the function that draw trajectory call unity update event while is player control the cannon
    public void DrawTrajectory()
    {
        // Local yaw is in 0..360, with values above 180 on the other side. With a limit of 30, 200
        // becomes 330, 100 becomes 30, and 350 and 20 stay.
        fireStartPoint.forward = CameraController.forward + cameraAimOffset;
        _limitedY = fireStartPoint.localEulerAngles.y;

        // horizontal angle checking
        if (fireStartPoint.localEulerAngles.y > 180 && fireStartPoint.localEulerAngles.y < (360 - horizontaRotationLimit))
        {
            _limitedY = 360 - horizontaRotationLimit;
        }
        else if (fireStartPoint.localEulerAngles.y < 180 && fireStartPoint.localEulerAngles.y > horizontaRotationLimit)
        {
            _limitedY = horizontaRotationLimit;
        }

        fireStartPoint.localEulerAngles = new Vector3(fireStartPoint.localEulerAngles.x, _limitedY, fireStartPoint.localEulerAngles.z);

        TrajectoryManager.instance.UpdateTrajectory(Common.TrajectorType.Cannon, fireStartPoint.forward * PlayerData.instance.Ship.Stats.CannonRange, fireStartPoint.position, 1, false, trajectoryWidth, trajectoryWidth);
    }


    // the cannon fire core function
    private void FireCore(Vector3 startingVelocity, float hitDamage)
    {
        // One ball object is reused and repositioned for every shot.
        cannonBall.enabled = true;
        cannonBall.transform.position = fireStartPoint.position;
        cannonBall.transform.rotation = Quaternion.LookRotation(startingVelocity.normalized);
        cannonBall.Throw(startingVelocity, fireStartPoint.position, hitDamage, isPlayerShipCannon);

        audioPlayer.Play(Common.SoundType.CannonFire, true, true, false, 0, 1, 180);

        foreach (ParticleSystem effect in fireEffects)
        {
            effect.Play();
        }
    }

    // relaod cannon with animation effect
    private IEnumerator ReloadAsync()
    {    
        GameLoadingBar.instance.SetVisible(true, 100, 0);
        CraftingManager.instance.PlayAudio(Common.SoundType.Crafting, true, true);

        while (true)
        {
            // The bar runs 0 to 100, so the default speed of 20 takes about 5 seconds.
            GameLoadingBar.instance.Value += Time.deltaTime * manuelReloadSpeed;
            isReloading = true;

            if (GameLoadingBar.instance.Value >= 100)
            {
                StopReloading();
                // Ammo is taken only when the bar completes; the stock is checked only when the
                // reload starts.
                PlayerData.instance.Ship.UseItem(Common.ItemId.CannonBall, 1);
                SoundManager.instance.GameAudioPlayer.Play(Common.SoundType.StructurePlaced, true, false, false, 0, 0, 25);

                isLoaded = true;
                break;
            }

            yield return new WaitForEndOfFrame();
        }
    }

    // stop reload animation
    private void StopReloading()
    {
        GameLoadingBar.instance.SetVisible(false);
        CraftingManager.instance.StopAudio();

        isReloading = false;
    }

    // walking to cannon until close enought
    private IEnumerator WalkToCannonAsync()
    {     
        while (isWalkingToCannon)
        {
            if (Player.instance.WalkHere(holdPos.position, 0.3f).Equals(false))
            {
                // Counts in fixed steps because the loop waits fixedDeltaTime each pass.
                walkingTime += Time.fixedDeltaTime;          

                // if the player moves to far or cant reach the cannon after 3 seconds close the moving progress
                // the reason is to avoid stuck from corner and other problems
                if (Common.Helper.GetDistance(holdPos.position, Player.instance.position) > 5 || walkingTime > 3)
                {                 
                    // Re-enables the prompt so the player can try again.
                    isWalkingToCannon = false;
                    walkingTime = 0;
                    info.isDisabled = false;

                    Player.instance.SetActionType(Common.ActionType.None);
                }
            }
            else
            {
                isWalkingToCannon = false;
                walkingTime = 0;

                StartCoroutine(PreparingToControlAsync(ikChangeSpeedSec));
            }
            yield return new WaitForSeconds(Time.fixedDeltaTime);
        }
    }

    // prepare and blend ik and player to cannon position with hold animation
    private IEnumerator PreparingToControlAsync(float duration)
    {     
        // Weights start at 0 so the hands blend in from the current pose.
        SetAllIks(0);

        Player.instance.ik.solver.leftHandEffector.target = leftHandPos;
        Player.instance.ik.solver.rightHandEffector.target = rightHandPos;
        Player.instance.ik.enabled = true; // enable ik
        // Kinematic body and trigger capsule let the player be placed at holdPos without physics
        // pushing back.
        Player.instance.tps.m_Rigidbody.isKinematic = true;    // disable rigibody controller on player by disableling physics
        Player.instance.tps.m_Capsule.isTrigger = true;     // disable player colldier on player by changing his capsule
    

        _time = 0.0f;
        _factor = 0.0f;

        // posittion blending
        while (_time < duration)
        {
            // Time advances before the factor is taken, so the last frame reaches a factor of
            // exactly 1.
            _time = Mathf.Clamp(_time + Time.deltaTime, 0, duration);
            _factor = Mathf.Lerp(0.0f, 1.0f, _time / duration);

            SetAllIks(_factor);
            // Lerps from the current pose each frame, so the approach eases in and ends at
            // holdPos.
            Player.instance.trans.SetPositionAndRotation(Vector3.Lerp(Player.instance.position, holdPos.position, _factor), Quaternion.Slerp(Player.instance.rotation, holdPos.rotation, _factor));

            yield return null;
        }

        Player.instance.trans.SetPositionAndRotation(holdPos.position, holdPos.rotation);
        SetAllIks(1f);

        // set cotnrol variables 
        isUnderControl = true;
        InteractionPointer.instace?.StopPointer();
        Player.instance.StartDrivingVehicle(transform, Common.VehicleType.Cannon);
        Player.instance.SetActionType(Common.ActionType.HoldingCannon);
        Player.instance.EmptyHand(true, true, true); // stop other animation actions
    }

    // clean all data after control
    private void StopControlling()
    {
        isUnderControl = false;
        itemBase.item.SpecialInfo = "";
        info.isDisabled = false;

        StopReloading();
        InteractionPointer.instace?.StartPointer();
        Player.instance.StopDrivingVehicle();
        Player.instance.GetLastSelectedSlot();
        Player.instance.CarryActiveItem();
        Player.instance.SetActionType(Common.ActionType.None);
        Player.instance.isCannonAiming = false;
 
        TrajectoryManager.instance.HideLine();

        PlayerShipsManager.instance.currentShipController.SetVisibilityOfAimingObstacles(true);
    }

    private void SetAllIks(float ikWeight)
    {
        // Only position weights are set, and both hands share one weight.
        Player.instance.ik.solver.leftHandEffector.positionWeight = Player.instance.ik.solver.rightHandEffector.positionWeight = ikWeight;
    }
}
