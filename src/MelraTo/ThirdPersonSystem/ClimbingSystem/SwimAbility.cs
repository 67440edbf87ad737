/*
 * Floats and steers the player in a Crest ocean. RefreshCache runs from both TryEnterAbility and
 * TryExitAbility. It samples the wave height at the player, builds sea-level, swimming and
 * underwater reference points, and sets Player.isSwimming and isUnderwater, with a debounce after
 * every change of swimming state. While the ability is active, FixedUpdateAbility runs a fixed
 * sequence each physics step: input, buoyancy, animation, target rotation, applied rotation,
 * movement and wave snapping. Entry turns gravity off and applies the swim capsule; exit turns
 * gravity back on and rotates the body upright. Other code feeds in through OnPlayerDamaged and
 * SwimUpDown.
 */
using UnityEngine;
using MelraTo.ThirdPersonSystem;
using Common;
using Crest;

namespace MelraTo.ThirdPersonSystem.ClimbingSystem
{
    public class SwimAbility : ThirdPersonAbility
    {
		#region Public Properties

        /// <summary>
        /// True for a skeleton body without the LearnSwimming skill. UpdateBuoyancy then uses
        /// boneModeBuoyancyForce, so with the default negative value the body sinks.
        /// </summary>
        public bool IsSkeletonAndCanNotSwimming
		{
			get
			{
                return Player.instance.isBoneModeActive && !SkillTreePanelManager.instance.IsSkillActive(SkillId.LearnSwimming);
            }
        }


		#endregion

		#region Referances

		[Header("Referances")]
        [SerializeField] private CameraData surfaceCameraData;
        [SerializeField] private CameraData underwaterCameraData;
        [SerializeField] private LayerMask groundLayers;

        #endregion

        #region Floating Settings

        [Header("Floating Settings")]
        [SerializeField] private float startUnderwaterDepth = 0.85f;
        [SerializeField] private float startSwimmingDepth = 1.1f;

        /// <summary>
        /// Slow wave snapping applies only while the surface is less than this far above the
        /// swimming point.
        /// </summary>
        [SerializeField] private float waveSnapCatchDistance = 1;
        /// <summary>
        /// A ray is cast down from the surface point. Ground hit within this distance counts as
        /// standing, which ends swimming.
        /// </summary>
        [SerializeField] private float stopSwimmingGroundHeight = 1;
        /// <summary>
        /// Used as SmoothDamp smooth time 1 - value, so 0.95 gives 0.05 s.
        /// </summary>
        [SerializeField, Range(0, 1)] private float surfaceFloatingSensitivityFast = 0.95f;
        [SerializeField, Range(0, 1)] private float surfaceFloatingSensitivitySlow = 0.95f;

        /// <summary>
        /// Buoyancy smooth time is this value times fixedDeltaTime; 18 with a 0.02 s step gives
        /// 0.36 s.
        /// </summary>
        [SerializeField] private float waterLightness = 18;

        /// <summary>
        /// Target vertical speed underwater: positive rises. The bone-mode value replaces it for a
        /// skeleton that can't swim.
        /// </summary>
        [SerializeField] private float buoyancyForce = 0.3f;
        [SerializeField] private float boneModeBuoyancyForce = -0.8f;

        [SerializeField] private float getUpMaxTime = 1;
        [SerializeField] private float getUpSpeed = 1;

        #endregion

        #region Swimming Controls

        [Header("Swimming Settings")]
       
        [SerializeField] private float diveAngle = 35;

        /// <summary>
        /// Rotation speed used to level the body when there is no move input.
        /// </summary>
        [SerializeField] private float correctionSpeed = 0.5f;

        [SerializeField] private float surfaceRotationSpeed = 3;
        [SerializeField] private float surfaceSwimmingSpeed = 5;

        [SerializeField] private float underwaterRotationSpeed = 2.5f;
        [SerializeField] private float underwaterSwimmingSpeed = 1.5f;

        #endregion

        #region Animations

        [Header("Animations")]
        [SerializeField] private string SurfaceIdleAnim = "Swimming.SurfaceIdle";
        [SerializeField] private float SurfaceIdleTrans = 0.2f;
        [SerializeField] private string SurfaceForwardAnim = "Swimming.SurfaceForward";
        [SerializeField] private float SurfaceForwardTrans = 0.2f;

        [SerializeField] private string UnderwaterIdleAnim = "Swimming.UnderwaterIdle";
        [SerializeField] private float UnderwaterIdleTrans = 0.2f;
        [SerializeField] private string UnderwaterForwardAnim = "Swimming.UnderwaterForward";
        [SerializeField] private float UnderwaterForwardTrans = 0.2f;

        [SerializeField] private string Damaged = "Swimming.Damaged";
        [SerializeField] private float DamagedTrans = 0.2f;


        #endregion

        #region Infos
        [Header("Infos")]
        [SerializeField] private float seaLevel;
        [SerializeField] private float distanceToSeaSurface;
        [SerializeField] private Vector3 _newVelocity;
        [SerializeField] private bool isGrounded;
      
        [SerializeField] private float camAngle;
        #endregion

        [Header("Gizmos")]
        [SerializeField] private bool drawGizmos;

        /// <summary>
        /// Set by SwimUpDown and cleared at the end of each Move, so the call must repeat every
        /// step to keep rising or sinking.
        /// </summary>
        private int moveUpDown = 0;
        private bool _isRotating;
        private bool isSwimmingPrev;
        private bool isPlayerDamaged;

        private float _newBuoyancyForce;
        private float _buoyancyVelocity;
        private float targetRotation;
        private float _rotationSpeed;
        private float targetDivingRotation;
        /// <summary>
        /// Counts down after each change of swimming state; state checks resume only once it
        /// reaches zero.
        /// </summary>
        private float swimmingCheckTimer;
        private float swimmingChecWaitSec = 1;

        private Vector2 input;

        private Vector3 targetPosition;
        private Vector3 surfaceFloatingSmoothVel;
        private Vector3 startSwimmingPoint;
        private Vector3 startUnderwaterPoint;
        private Vector3 seaLevelPoint;
        private Vector3 upDownVelocity;

        private Quaternion _targetRotation;
        private RaycastHit groundCheckHit;
        private Vector3 _dest;
        private Crest.SampleHeightHelper seaHeightHelper = new Crest.SampleHeightHelper();

        [SerializeField] private float capsuleHeight = 1.5f;
        [SerializeField] private Vector3 capsuleCenter = new Vector3(0, 0.65f, 0);
        [SerializeField] private float capsuleRadius = 0.35f;

        [SerializeField] private float upDownSpeed = 1;
        [SerializeField] private float upDownSmoothTime = 1;

        public override bool TryEnterAbility()
        {
            // Refreshes the sea state first, so the flag returned below is current.
            RefreshCache();

            return Player.instance.isSwimming;
        }

        public override void OnEnterAbility()
        {
            base.OnEnterAbility();

            Player.instance.EmptyHand(false, true, true);

            // Gravity is off because UpdateBuoyancy drives vertical velocity directly.
            m_Engine.m_Rigidbody.useGravity = false;
            m_Engine.ChangeCapsuleSize(capsuleHeight, capsuleCenter, capsuleRadius);
        }



        public override void FixedUpdateAbility()
        {
            // The order matters. UpdateInput removes horizontal velocity before buoyancy reads it,
            // SetRotation sets the target that LookingAt applies, and SnapToOceanWaves runs last,
            // so its position change comes after Move.
            UpdateInput();
            UpdateBuoyancy();
            SetAnimation();
            SetRotation();
            LookingAt();
            Move();
            SnapToOceanWaves();
        }


        public override bool TryExitAbility()
        {
            RefreshCache();

            return !Player.instance.isSwimming;
        }

        public override void OnExitAbility()
        {
            base.OnExitAbility();

            // Gravity, the underwater flag and the carried item are restored only when swimming
            // has really ended.
            if (!Player.instance.isSwimming)//fixed gravity
            {
                m_Engine.m_Rigidbody.useGravity = true;
                Player.instance.isUnderwater = false;

                if (!Player.instance.isRafting)
                    Player.instance.CarryActiveItem();

                StartCoroutine(Helper.RotateUpSingleAsync(Player.instance.trans, getUpMaxTime, getUpSpeed));
            }

        }

        void RefreshCache()
        {
            seaHeightHelper.Init(Player.instance.position, 0f, true, null);
            // Sea level is the sampled wave height plus the ocean's base SeaLevel.
            seaLevel = seaHeightHelper.GetSampleHeight() + OceanRenderer.Instance.SeaLevel;
            // Positive when the surface is above the player. For example, a player at y 2 and a
            // sea level of 3.5 gives 1.5, a swimming point at 3.1 and an underwater point at 2.85.
            // Both lie below the surface, so the player is swimming and underwater.
            distanceToSeaSurface = seaLevel - Player.instance.position.y;

            seaLevelPoint = Player.instance.position + Vector3.up * distanceToSeaSurface;
            startUnderwaterPoint = Player.instance.position + Vector3.up * startUnderwaterDepth;
            startSwimmingPoint = Player.instance.position + Vector3.up * startSwimmingDepth;
            // The value from before this call, so a flip can be detected further down.
            isSwimmingPrev = Player.instance.isSwimming;

            if (swimmingCheckTimer == 0)
            {

                if (Player.instance.isSwimming)
                {

                    // A 10-unit ray down from the surface on groundLayers. With a stop height of
                    // 1, ground 0.8 below the surface counts as grounded.
                    if (Physics.Raycast(seaLevelPoint, -Vector3.up, out groundCheckHit, 10, groundLayers))
                    {
                        isGrounded = groundCheckHit.distance <= stopSwimmingGroundHeight;
                    }
                    else
                        isGrounded = false;

                    // Swimming continues unless the player is grounded or climbing.
                    Player.instance.isSwimming = !isGrounded && !Player.instance.isClimbing;

                }
                else
                    Player.instance.isSwimming = (seaLevelPoint.y > startSwimmingPoint.y && !Player.instance.isClimbing);


                // Updated even when the player is not swimming.
                Player.instance.isUnderwater = startUnderwaterPoint.y < seaLevelPoint.y;

                if (Player.instance.isSwimming != isSwimmingPrev)//change of state
                    swimmingCheckTimer = swimmingChecWaitSec;

                // Driving any vehicle cancels swimming. This runs after the flip check, so it does
                // not start the debounce.
                if (Player.instance.isSwimming && Player.instance.drivingVehicleType != Common.VehicleType.None)
                    Player.instance.isSwimming = false;

            }

            // Clamping lands exactly on zero, so the equality test above works. The timer counts
            // down only when RefreshCache runs.
            swimmingCheckTimer = Mathf.Clamp(swimmingCheckTimer - Time.deltaTime, 0, swimmingChecWaitSec);
        }

        void UpdateInput()
        {
            input = m_Engine.InputManager.Move;
            // Keeps only vertical velocity, because horizontal motion is applied through the
            // transform in Move.
            m_Engine.m_Rigidbody.velocity = m_Engine.m_Rigidbody.velocity.y * Vector3.up;
        }

        void UpdateBuoyancy()
        {
            // While the unlocking UI is visible, the body is frozen as kinematic and the rest of
            // buoyancy is skipped.
            if (UnlockingManager.instance.IsVisible())
            {
                m_Engine.SetKinematic(true);
                m_Engine.m_Rigidbody.velocity = Vector3.zero;
                return;
            }

            m_Engine.SetKinematic(false);
            _newVelocity = m_Engine.m_Rigidbody.velocity;

            // Underwater, or a skeleton that can't swim, eases toward the buoyancy speed; at the
            // surface, vertical speed eases toward zero.
            if (Player.instance.isUnderwater || IsSkeletonAndCanNotSwimming)
            {
                _newBuoyancyForce = buoyancyForce;

                if (IsSkeletonAndCanNotSwimming)
                    _newBuoyancyForce = boneModeBuoyancyForce;

                _newVelocity.y = Mathf.SmoothDamp(_newVelocity.y, _newBuoyancyForce, ref _buoyancyVelocity, waterLightness * Time.fixedDeltaTime);
            }
            else
                _newVelocity.y = Mathf.SmoothDamp(_newVelocity.y, 0, ref _buoyancyVelocity, waterLightness * Time.fixedDeltaTime);

            m_Engine.m_Rigidbody.velocity = _newVelocity;
        }

        private void SetAnimation()
        {

            // Damaged is requested once; when it has finished on the base layer, isDamaging is
            // cleared.
            if (Player.instance.isDamaging)
            {
                if (m_AnimatorManager.HasFinishedAnimation(Damaged, Keys.Animator.Player.Layers.Base))
                {
                    Player.instance.isDamaging = false;
                }
                else
                {
                    if (m_CurrentStatePlaying != Damaged)
                    {
                        isPlayerDamaged = true;
                        SetState(Damaged, DamagedTrans);
                    }
                }             
            }
            else
            {
                // isPlayerDamaged, set above or by OnPlayerDamaged, makes the first step after
                // damage ends request Damaged once more and clear the flag before normal states
                // resume.
                if (isPlayerDamaged)
                {
                    isPlayerDamaged = false;
                    SetState(Damaged, DamagedTrans);
                }
                else
				{
                    // The state is chosen from underwater or surface, and from whether there is
                    // any move input.
                    if (Player.instance.isUnderwater)
                    {
                        //under
                        if (input != Vector2.zero)
                        {
                            SetState(UnderwaterForwardAnim, UnderwaterForwardTrans);
                        }
                        else
                        {
                            SetState(UnderwaterIdleAnim, UnderwaterIdleTrans);
                        }
                    }
                    else
                    {
                        //surface

                        if (input != Vector2.zero)
                        {
                            SetState(SurfaceForwardAnim, SurfaceForwardTrans);
                        }
                        else
                        {
                            SetState(SurfaceIdleAnim, SurfaceIdleTrans);
                        }
                    }

                }


            }

        }

        void SetRotation()
        {
            camAngle = CameraController.instance.LocalEulerAngles.x;
            // Wraps the Euler pitch, so 350 becomes -10. Positive values mean the camera looks
            // down.
            camAngle = camAngle > 180 ? camAngle - 360 : camAngle;


            if (input != Vector2.zero)
            {
                // Yaw is the input direction plus the camera yaw. For example, input (1,0) with a
                // camera yaw of 90 gives 180.
                targetRotation = Mathf.Atan2(m_Engine.InputManager.Move.normalized.x, m_Engine.InputManager.Move.normalized.y) * Mathf.Rad2Deg + CameraController.instance.transform.localEulerAngles.y;
                // Pitch follows the camera only while swimming and either underwater or looking
                // down past diveAngle; otherwise the body stays level.
                targetDivingRotation = Player.instance.isSwimming && (Player.instance.isUnderwater || camAngle > diveAngle) ? CameraController.instance.LocalEulerAngles.x : 0;
                LookAt(Quaternion.Euler(new Vector3(targetDivingRotation, targetRotation, 0)), Player.instance.isUnderwater ? underwaterRotationSpeed : surfaceRotationSpeed);

            }
            else
            {
                // Without input the pitch levels to 0 and the last yaw is kept.
                LookAt(Quaternion.Euler(new Vector3(0, targetRotation, 0)), correctionSpeed);
            }
        }

        private void LookingAt()
        {
            if (_isRotating && Time.timeScale > 0)
            {
                // Rotates about the chest, moving a fraction of speed times fixedDeltaTime toward
                // the target each step.
                Helper.RotateAround(transform, Player.instance.Chest, Quaternion.Lerp(transform.rotation, _targetRotation, _rotationSpeed * Time.fixedDeltaTime));

                if (transform.rotation.eulerAngles == _targetRotation.eulerAngles)
                    _isRotating = false;
            }
        }
        private void Move()
        {
            if (input != Vector2.zero)
            {
                // Moves along forward, including pitch, at the speed for the current depth. Inside
                // FixedUpdate, Time.deltaTime returns the fixed step.
                transform.position = Vector3.MoveTowards(transform.position, transform.position + transform.forward, (Player.instance.isUnderwater ? underwaterSwimmingSpeed : surfaceSwimmingSpeed) * Time.deltaTime);
            }

            if (moveUpDown != 0)
            {
                // The target lies upDownSpeed units above or below; with no request, the target is
                // the current position.
                _dest = transform.position + ((moveUpDown > 0) ? Vector3.up : Vector3.down) * upDownSpeed;
            }
			else
			{
                _dest = transform.position;
            }


            
            transform.position = Vector3.SmoothDamp(transform.position, _dest, ref upDownVelocity, Time.deltaTime * upDownSmoothTime);

            moveUpDown = 0;
        }

        void SnapToOceanWaves()
        {
            // In shallow water, where the surface is below the swimming point, the body is pulled
            // quickly so it sits startSwimmingDepth under the surface. For example, a sea level of
            // 3.5 and a depth of 1.1 put the target at 2.4.
            if (seaLevelPoint.y < startSwimmingPoint.y)
            {
                targetPosition = Player.instance.position;
                targetPosition.y = seaLevelPoint.y - startSwimmingDepth;
                transform.position = Vector3.SmoothDamp(transform.position, targetPosition, ref surfaceFloatingSmoothVel, 1 - surfaceFloatingSensitivityFast);

            }
            else
            {
                // In deeper water, snapping is slower and happens only when the camera is not
                // diving and the surface is within the catch distance above the swimming point.
                if (camAngle < diveAngle && seaLevelPoint.y - startSwimmingPoint.y < waveSnapCatchDistance)
                {
                    targetPosition = Player.instance.position;
                    targetPosition.y = seaLevelPoint.y - startSwimmingDepth;
                    transform.position = Vector3.SmoothDamp(transform.position, targetPosition, ref surfaceFloatingSmoothVel, 1 - surfaceFloatingSensitivitySlow);
                }

            }


        }


        /// <summary>
        /// Only stores the target; LookingAt applies it over the following fixed steps.
        /// </summary>
        void LookAt(Quaternion quaternion, float speed)
        {
            _targetRotation = quaternion;
            _rotationSpeed = speed;
            _isRotating = true;
        }

        public void OnPlayerDamaged()
        {
            isPlayerDamaged = true;
        }

        /// <summary>
        /// Requests one step of vertical movement: 1 moves up, -1 moves down.
        /// </summary>
        public void SwimUpDown(bool isUpwards)
        {
            moveUpDown = isUpwards ? 1 : -1;
        }
    }
}
