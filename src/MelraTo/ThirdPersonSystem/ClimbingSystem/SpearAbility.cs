/*
 * Lets the player aim and throw a spear held in the right hand. The ability is entered while the
 * player holds a spear and is aiming. Each frame, UpdateAbility turns the body with the camera,
 * ramps the shared aim percent after a delay, runs the spear's own update with the debug settings,
 * and throws when attack is pressed. LateUpdate recomputes the launch velocity and redraws the
 * trajectory preview from it. On exit, the ability waits for the throw animation to finish.
 */
using UnityEngine;
using MelraTo.ThirdPersonSystem;
using Common;

namespace MelraTo.ThirdPersonSystem.ClimbingSystem
{
    public class SpearAbility : Locomotion
    {
        [Header("Settings")]
        [SerializeField] private float throwingForce = 12.0f;
        [SerializeField] private float mass = 1;
        /// <summary>
        /// Passed together with mass and throwingForce to Spear.Throw. The preview in LateUpdate
        /// uses only force and mass.
        /// </summary>
        [SerializeField] private ForceMode forceMode = ForceMode.Impulse;
        [SerializeField] private float aimForcePercentSpeed = 1f;
        [SerializeField] private float waitForAimDelay = 0.3f;
        [SerializeField] private Vector2 aimingOffset;

        [Header("Debug")]
        [SerializeField] private bool showGizmos;
        [SerializeField] private bool stopWhenThrow;
        [SerializeField] private bool infiniteAmmo;
        #region Animations

        AnimationData SpearIdle = new AnimationData("Spear.SpearIdle", 0.2f);
        AnimationData SpearThrow = new AnimationData("Spear.SpearThrow", 0.2f);
        AnimationData Default = new AnimationData(Keys.Animator.EmptyState, 0.2f);

        #endregion

        #region Variables
        private Spear spear = null;
        private Vector3 _throwVelocity;
        private float _aimForcePercentVel;
        private float currentWaitForAimDelay;
        #endregion

        protected override void Awake()
        {
            base.Awake();

        }

        public override bool TryEnterAbility()
        {
            if (Player.instance.isHoldingSpear && Player.instance.isSpearAiming)
            {
                return true;
            }


            return false;
        }

        public override void OnEnterAbility()
        {
            // Outside the editor, the debug flags are forced off on every entry, whatever the
            // inspector holds.
            if (!Application.isEditor)
            {
                infiniteAmmo = false;
                stopWhenThrow = false;
            }


            base.OnEnterAbility();

            m_UseRootMotion = true;
            SetState(SpearIdle, Keys.Animator.Player.Layers.RightHandWithHead);

            // May find nothing. Every later use checks spear against null.
            spear = Player.instance.RightHand.GetComponentInChildren<Spear>();

            Player.instance.LockSlot(0.25f);

            AimManager.instance.aimForcePercent = 0;

            currentWaitForAimDelay = waitForAimDelay;
        }

        public override void UpdateAbility()
        {
            base.UpdateAbility();

            m_Engine.RotateByCamera();
            Player.instance.LockSlot(0.25f);

            if (Player.instance.isSpearAiming && spear != null)
            {
                if (currentWaitForAimDelay <= 0)
                {
                    AimManager.instance.aimForcePercent = Mathf.SmoothDamp(AimManager.instance.aimForcePercent, 1, ref _aimForcePercentVel, aimForcePercentSpeed);
                }
                else
                {
                    currentWaitForAimDelay -= Time.deltaTime;
                }
                // Called each frame while aiming, with the debug flags and the aiming offset.
                spear.ManuelUpdate(showGizmos, stopWhenThrow, infiniteAmmo, aimingOffset);
            }
            else
			{
                AimManager.instance.aimForcePercent = 0;
                // When not aiming, the preview is hidden and the aim percent drops straight to
                // zero with no easing.
                TrajectoryManager.instance.HideLine();
            }

            // Throwing needs only a spear reference, not the aiming flag.
            if (InputListener.instance.attackButton.IsPressedDown && spear != null)
            {
                Throw();
            }

        }

        public override void FixedUpdateAbility()
        {
            base.FixedUpdateAbility();
        }

        private void LateUpdate()
        {
            if (Player.instance.isHoldingSpear && Player.instance.isSpearAiming && spear != null)
            {
                // Velocity along the spear's forward axis equals force divided by mass. For
                // example, 12 and 1 give 12 units per second, and a mass of 2 gives 6.
                _throwVelocity = spear.transform.forward * throwingForce / mass;
                // The preview is drawn with the current aim percent, so it follows the ramp from
                // UpdateAbility.
                TrajectoryManager.instance.UpdateTrajectory(TrajectorType.Spear, _throwVelocity, spear.transform.position, AimManager.instance.aimForcePercent, true);
            }

            if (InputListener.instance.attackButton.IsPressedDown) {
                Debug.Log("IsPressedDown");
            }
        }


        public override bool TryExitAbility()
        {
            if (Player.instance.isSwimming)
            {
                return true;
            }

            if (!Player.instance.isHoldingSpear || !Player.instance.isSpearAiming)
            {
                // Same exit rule as the gun: a running SpearThrow on this layer delays exit until
                // the animation has finished.
                if (GetCurrentStatePlaying(Keys.Animator.Player.Layers.RightHandWithHead) == SpearThrow.name)
                {
                    //wait
                    if (m_AnimatorManager.HasFinishedAnimation(SpearThrow, Keys.Animator.Player.Layers.RightHandWithHead))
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

            // Item placement is restored before the hand layer is reset to the empty state.
            Player.instance.FixItemPositionRotation(Player.instance.selectedItem, Player.instance.RightHandObject, true);

            SetState(Default, Keys.Animator.Player.Layers.RightHandWithHead);
        }

        void Throw()
        {
            SetState(SpearThrow, Keys.Animator.Player.Layers.RightHandWithHead);
            spear.Throw(throwingForce, forceMode, mass);
            // Hides the preview at the moment of the throw. LateUpdate draws it again while the
            // player still holds and aims a spear.
            TrajectoryManager.instance.HideLine();
        }

    }
}
