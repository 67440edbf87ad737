/*
 * Lets the player aim and fire a ranged weapon held in the right hand. The ability is entered
 * while the player holds a gun and is aiming. OnEnterAbility finds the RangedWeapon and switches
 * on AimIK and the full-body left-hand effector, and OnExitAbility switches them back off. Each
 * frame, UpdateAbility ramps the shared AimManager aim percent after a short delay and records
 * attack presses, which LateUpdate turns into a Shoot call. A repeating timer refills a reload
 * meter every half second. Shoot fires only when that meter reads exactly 100 and there is enough
 * ammo, and it then empties the meter again.
 */
using UnityEngine;
using MelraTo.ThirdPersonSystem;
using Common;
using RootMotion.FinalIK;

namespace MelraTo.ThirdPersonSystem.ClimbingSystem
{
    public class GunAbility : Locomotion
    {
        [Header("Camera Settings")]
        [SerializeField] private float camShakeIntensity = 1f;
        [SerializeField] private float camShakeDuration = 1f;
        
        [Header("Gun Settings")]
        [SerializeField] private float aimForcePercentSpeed = 1f;
        [SerializeField] private float waitForAimDelay = 0.3f;
        /// <summary>
        /// Each 0.5 s timer tick adds 0.5 to reloadPastTime, so this is the number of timer seconds
        /// needed to refill: the default 100 takes 200 ticks after a shot.
        /// </summary>
        [SerializeField] private int reloadTotal = 100;
        [Header("Referances")]
        [SerializeField] private AimIK aimIk;
        [Header("Infos")]
        [SerializeField] private float reloadPerc = 100;
        [SerializeField] private float reloadPastTime;
        [Header("Debug")]
        [SerializeField] private bool pauseOnShoot = false;
        [SerializeField] private bool fakeAiming = false;

        #region Animations

        AnimationData GunIdle = new AnimationData("Gun.GunIdle", 0.2f);
        AnimationData GunShoot = new AnimationData("Gun.GunShoot", 0.2f);
        AnimationData Default = new AnimationData(Keys.Animator.EmptyState, 0.2f);

        #endregion

        #region Variables
        private RangedWeapon gun = null;
        private float _aimForcePercentVel;
        private float currentWaitForAimDelay;
        private bool ShootOnLateUpdate;
        private bool isGunAimingPrev;
        #endregion

        protected override void Awake()
        {
            base.Awake();

            // Starting at the cap means the first timer tick computes a full meter and the gun is
            // ready without waiting for a reload.
            reloadPastTime = reloadTotal;
          
        }

        public override bool TryEnterAbility()
        {
            // The debug flag writes true into the shared Player aiming flag on every call, so
            // entry never waits for real aim input.
            if (fakeAiming)
                Player.instance.isGunAiming = true;

            if (Player.instance.isHoldingGun && Player.instance.isGunAiming)
            {
                return true;
            }


            return false;
        }

        protected override void OnEnable()
        {
  
            // Ticks start at once and repeat every 0.5 s for as long as the component is enabled,
            // whether or not the ability is active, so the gun reloads while holstered.
            InvokeRepeating(nameof(UpdateForGunReloadPerSec), 0, 0.5f);

        }

        void OnDisable()
        {
            CancelInvoke(nameof(UpdateForGunReloadPerSec));

        }

        /// <summary>
        /// Does nothing until GameManager reports the game loaded. Otherwise it adds half a second,
        /// clamps at reloadTotal and pushes the new percent to the inventory. For example, 5 s
        /// after a shot, reloadPastTime is 5 of 100.
        /// </summary>
        private void UpdateForGunReloadPerSec()
        {

            if (GameManager.instance.isLoaded)
            {
                reloadPastTime += 0.5f;
                if (reloadPastTime > reloadTotal)
                    reloadPastTime = reloadTotal;

                reloadPerc = Helper.GetPercFloat(reloadTotal, reloadPastTime);
                Inventory.instance.UpdateGunsReload(reloadPerc);
            }

        }


        public override void OnEnterAbility()
        {
            base.OnEnterAbility();

            m_UseRootMotion = true;
            SetState(GunIdle, Keys.Animator.Player.Layers.BothHandsWithHead);

            // Later steps expect the weapon here: its aim transform, left-hand point and Shoot are
            // all used through this reference.
            gun = Player.instance.RightHand.GetComponentInChildren<RangedWeapon>();

            Player.instance.LockSlot(0.25f);

            // Resetting the shared aim percent and the delay makes every entry ramp in from zero
            // again.
            AimManager.instance.aimForcePercent = 0;

            currentWaitForAimDelay = waitForAimDelay;

            aimIk.enabled = true;
            // AimIK rotates the chain so the gun's aimTransform points at the AimManager target.
            // The full-body IK pins the left hand to the gun's grip point at full position and
            // rotation weight. OnExitAbility undoes both.
            aimIk.solver.transform = gun.aimTransform;
            aimIk.solver.target = AimManager.instance.GetTargetTransform();

            Player.instance.ik.solver.leftHandEffector.target = gun.leftHandPoint;

            Player.instance.ik.solver.SetEffectorWeights(FullBodyBipedEffector.LeftHand, 1, 1);
            Player.instance.ik.enabled = true;

        }

        public override void UpdateAbility()
        {
            base.UpdateAbility();

            // The lock is renewed on every update, so it holds for as long as the ability runs.
            Player.instance.LockSlot(0.25f);

            if (fakeAiming)
                Player.instance.isGunAiming = true;

            if (Player.instance.isGunAiming && gun != null)
            {
                if (currentWaitForAimDelay <= 0)
                {
                    // SmoothDamp eases toward 1 with aimForcePercentSpeed as its smooth time.
                    // _aimForcePercentVel carries the damping velocity from frame to frame.
                    AimManager.instance.aimForcePercent = Mathf.SmoothDamp(AimManager.instance.aimForcePercent, 1, ref _aimForcePercentVel, aimForcePercentSpeed);
                }
                else
                {
                    currentWaitForAimDelay -= Time.deltaTime;
                }

                if (InputListener.instance.attackButton.IsPressedDown)
                {
                    // The press only sets a flag. The shot itself happens in LateUpdate, after all
                    // Update calls of the frame.
                    ShootOnLateUpdate = true;
                }

                // isGunAimingPrev latches, so the item is repositioned with false only once per
                // entry. OnExitAbility clears the latch.
                if (Player.instance.isGunAiming && !isGunAimingPrev)
                {
                    isGunAimingPrev = true;
                    Player.instance.FixItemPositionRotation(Player.instance.selectedItem, Player.instance.RightHandObject, false);
                }

            }
			else
			{
                AimManager.instance.aimForcePercent = 0;

            }

        }

        public override void FixedUpdateAbility()
        {
            base.FixedUpdateAbility();
        }

        private void LateUpdate()
        {
            if (ShootOnLateUpdate)
            {
                // The flag is cleared before Shoot runs, so one press gives at most one shot.
                ShootOnLateUpdate = false;
                Shoot();
            }


            if (Player.instance.isGunAiming && gun != null)
            {
                Debug.DrawLine(gun.transform.position, gun.transform.position + gun.transform.forward * gun.GetRange(), Color.blue);

            }
        }


        public override bool TryExitAbility()
        {
            // Swimming ends the ability at once, even in the middle of the shoot animation.
            if (Player.instance.isSwimming)
            {
                return true;
            }


            if (!Player.instance.isHoldingGun || !Player.instance.isGunAiming)
            {
                // When aiming stops during GunShoot, exit waits until that animation has finished
                // on the same layer; in any other state it exits right away.
                if (GetCurrentStatePlaying(Keys.Animator.Player.Layers.BothHandsWithHead) == GunShoot.name)
                {
                    //wait
                    if (m_AnimatorManager.HasFinishedAnimation(GunShoot, Keys.Animator.Player.Layers.BothHandsWithHead))
                        return true;
                }
                else
                    return true;

            }


            return false;
        }

        public override void OnExitAbility()
        {
            base.OnExitAbility();

            TrajectoryManager.instance.HideLine();
            AimManager.instance.aimForcePercent = 0;

            Player.instance.FixItemPositionRotation(Player.instance.selectedItem, Player.instance.RightHandObject, true);

            SetState(Default, Keys.Animator.Player.Layers.BothHandsWithHead);

            aimIk.enabled = false;

            Player.instance.FixItemPositionRotation(Player.instance.selectedItem, Player.instance.RightHandObject, true);

            isGunAimingPrev = false;
            Debug.Log("Sağ El Değerine Geçtim");

            // Clearing the target and zeroing both weights releases the left hand before the
            // full-body IK is switched off.
            Player.instance.ik.solver.leftHandEffector.target = null;

            Player.instance.ik.solver.SetEffectorWeights(FullBodyBipedEffector.LeftHand, 0, 0);
            Player.instance.ik.enabled = false;

        }

        void Shoot()
        {
            if (IsLoaded())
            {

                // Fires only if the stored ammo minus the gun's bullet count stays zero or above.
                // For example, Ammo 2 with a count of 3 gives -1, so the "need ammo" subtitle is
                // shown instead.
                if (PlayerData.instance.Ammo - gun.GetBulletsCount() >= 0)
                {
                    CameraController.instance.ShakeCamera(camShakeIntensity, camShakeDuration);
                    SetState(GunShoot, Keys.Animator.Player.Layers.BothHandsWithHead);
                    gun.ResetBullets();
                    gun.Shoot(Player.instance.itemBase);
                    PlayerData.instance.Ammo -= gun.GetBulletsCount();

                    // Emptying the elapsed time makes the next timer tick recompute reloadPerc
                    // from zero.
                    reloadPastTime = 0;

                    if (pauseOnShoot)
                        Debug.Break();
                }
                else
                {


                    SubTitleManager.instance.Show(Keyword.INeedAmmoToDoThat, true);
                }

            }
            else
            {

                SubTitleManager.instance.Show(Keyword.ICantDoThatRightNow, true);

            }

        }

        bool IsLoaded()
        {


            // Exact float equality, so any value below 100 counts as not loaded.
            return (reloadPerc == 100);


        }
    }
}
