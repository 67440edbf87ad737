using UnityEngine;
using System.Collections.Generic;

namespace MelraTo.ThirdPersonSystem.ClimbingSystem
{
    /// <summary>
    /// Jump ability with three outcomes: straight up with no input, forward at m_MaxHorSpeed with
    /// input, or along a computed arc onto a ledge found ahead. All the arc math assumes m_Gravity
    /// is negative.
    /// </summary>
    public class JumpProjectile : ThirdPersonAbility
    {
        [SerializeField] private string m_StationaryJumpState = "Air.JumpInPlace";
        [Tooltip("This value will change global gravity (Physics.gravity)")]
        [SerializeField] private float m_Gravity = -18;
        [Tooltip("The maximum height of the character jump.")]
        [SerializeField] private float m_MaxJumpHeight = 1.6f; 
        [Tooltip("The maximum horizontal speed that character can have during the jump")]
        [SerializeField] private float m_MaxHorSpeed = 7;
        [Tooltip("The maximum degree between character forward direction and direction to get ledge " +
                 "that character can predict a jump. 0 = character looking direct to ledge, 90 = " +
                 "ledge on the right or left side of character, 180 = ledge behing character")]
        [SerializeField] private float m_MaxDegreeToPredictPojectile = 80;

        // Data structure to store data of a calculated jump.
        private struct LaunchData
        {
            public readonly Vector3 initialVelocity;
            public readonly Vector3 target;
            public readonly float timeToTarget;
            public readonly bool foundSolution;

            public LaunchData(Vector3 launchVelocity, Vector3 targetPoint, float timeToReach, bool found)
            {
                initialVelocity = launchVelocity;
                target = targetPoint;
                timeToTarget = timeToReach;
                foundSolution = found;
            }
        }

        #region debug
        [Header("Debug")]
        [Tooltip("Should Editor draw jump trajectory curve?")]
        [SerializeField] private bool debugTrajectory = true;
        [SerializeField] private int m_Resolution = 30;

        #endregion

        /// <summary>
        /// Launch speed that peaks at m_MaxJumpHeight, from v² = -2gh. With -18 and 1.6 this is
        /// sqrt(57.6), about 7.59. A positive m_Gravity gives NaN.
        /// </summary>
        private float VerticalSpeed => Mathf.Sqrt(-2.0f * m_Gravity * m_MaxJumpHeight);

        // Calculates the max horizontal distance that character can jump
        private float MaxHorizontalDistance
        {
            get
            {
                // For a launch of (vx, vy), the flat-ground range v²·sin(2θ)/|g| reduces to
                // 2·vx·vy/|g|. With 7 and 7.59 that is about 5.9.
                var velocity = new Vector2(m_MaxHorSpeed, VerticalSpeed);
                var angle = Mathf.Asin(VerticalSpeed / velocity.magnitude);
                return Mathf.Abs(velocity.magnitude * velocity.magnitude * Mathf.Sin(2 * angle) / m_Gravity);
            }
        }

        // Returns the relative input if has input otherwise returns forward axis
        private Vector3 MoveDirection
        {
            get
            {
                var dir = m_Engine.InputManager.RelativeInput;
                // Jump to forward if no inputs detected
                if (Mathf.Approximately(dir.magnitude, 0))
                    dir = transform.forward;
                return dir;
            }
        }

        private ClimbingAbility m_Climbing;
        private Quaternion targetRot;
        private Vector3 GrabPosition;

        protected override void Awake()
        {
            base.Awake();
            // Sets a new gravity value when initialized
            Physics.gravity = Vector3.up * m_Gravity;
            m_Climbing = GetComponent<ClimbingAbility>();
        }

        protected override void FixedUpdate()
        {
            base.FixedUpdate();
            // If debug trajectory is active, draw path in editor
            if (debugTrajectory)
                DrawPath();
        }

        public override string GetEnterState()
        {
            // If has no inputs, enter in stationary jump state
            if (Mathf.Approximately(m_Engine.InputManager.RelativeInput.magnitude, 0))
                return m_StationaryJumpState;
            // override second jump state name
            return base.GetEnterState();
        }

        public override bool TryEnterAbility()
        {
            // Verify jump input and if is grounded
            if (InputListener.instance.jumpButton.IsPressedDown && m_Engine.IsGrounded)
                return true;
            return base.TryEnterAbility();
        }

        public override bool TryExitAbility()
        {
            return m_Engine.IsGrounded;
        }

        public override void OnExitAbility()
        {
            base.OnExitAbility();
        }

        public override void OnEnterAbility()
        {
            base.OnEnterAbility();
            // Set ground distance to a small value to not detect Ground while jumping.
            // We need this to avoid enter in OnGround state while jumping
            m_Engine.SetGroundCheckDistance(0.01f);
            m_Engine.IsGrounded = false;
            if (Mathf.Approximately(m_Engine.InputManager.RelativeInput.magnitude, 0))
            {
                // Jump in place
                m_Engine.m_Rigidbody.velocity = Vector3.up * VerticalSpeed;
                return;
            }
            // Jump in forward
            var dir = MoveDirection;
            // Set velocity of rigidbody using MaxHorSpeed
            var velocity = dir * m_MaxHorSpeed + Vector3.up * VerticalSpeed;
            // verify if can auto-jump to Ledge
            var data = GetLaunchData();
            // The ledge arc, aimed from GrabPosition, replaces the default forward velocity only
            // when a launch from the current position along the move direction cannot reach the
            // same target.
            if (data.foundSolution && !CalculateLaunchData(transform.position, data.target, MoveDirection).foundSolution)
            {
                velocity = data.initialVelocity;
                dir = data.initialVelocity.normalized;
            }
            m_Engine.m_Rigidbody.velocity = velocity;
            // Without input the method returns before this, so targetRot keeps its previous value;
            // FixedUpdateAbility skips rotation in the stationary state. Lerp by 0.2 closes a
            // fifth of the remaining angle per fixed step, so after 10 steps about 11% remains.
            targetRot = GetRotationFromDirection(dir);
        }

        public override void FixedUpdateAbility()
        {
            base.FixedUpdateAbility();
            // Smooth rotation to target rotation
            if(m_CurrentStatePlaying != m_StationaryJumpState)
                transform.rotation = Quaternion.Lerp(transform.rotation, targetRot, 0.2f);
        }

        // Verifies if is exist a ledge in the jump predict range
        private bool FoundLedgeToGrab(out List<Collider> ledges)
        {
            // The search capsule has a radius equal to the flat jump range, and its axis is that
            // range ahead, from range above down to 3 below. With a range of 5.9 it spans roughly
            // 0 to 11.8 forward.
            var range = MaxHorizontalDistance;
            // Position forward character with max distance
            var capsuleTop = transform.position + Vector3.up * range + transform.forward * range;
            // Position to bottom center of capsule
            var capsuleBottom = capsuleTop + Vector3.down * 3;
            // Check ledge in former position
            ledges = new List<Collider>();
            // Overlap capsule to find ledges
            ledges.AddRange(Physics.OverlapCapsule(capsuleTop, capsuleBottom, range, (int)m_Climbing.ClimbingMask, QueryTriggerInteraction.Collide));
            // Verify if ground hit has a ledge in front of character
            if (m_Engine.GroundHitInfo.collider != null)
            {
                // If contains ground collider on ledges collider, remove the ground collider from ledges
                if (ledges.Contains(m_Engine.GroundHitInfo.collider))
                    ledges.Remove(m_Engine.GroundHitInfo.collider);
            }
            // Triggers on the climbing mask count as ledges. The collider being stood on is
            // dropped, so the current floor never counts as a ledge.
            return ledges.Count > 0;
        }

        // Calculates launch data to targetr point passed by parameters
        private LaunchData CalculateLaunchData(Vector3 startPoint, Vector3 targetPoint, Vector3 direction)
        {
            // Default launch data
            var failedLaunchData = new LaunchData(Vector3.zero, targetPoint, -1, false);
            // Calculate the displacement will be applied in Projection math
            var displacement = targetPoint - startPoint;
            // Displacement height
            var displacementY = displacement.y;
            // Displacement horizontal
            var displacementXZ = new Vector3(displacement.x, 0, displacement.z);
            // Return no solution found if target is higher than character jump max height
            if (displacementY - m_MaxJumpHeight > 0)
                return failedLaunchData;
            // Get angle between target dir and character forward dir
            // If this angle is highter
            if (Vector3.Dot(displacement.normalized, direction) < Mathf.Cos(m_MaxDegreeToPredictPojectile * Mathf.Deg2Rad))
                return failedLaunchData;
            // Target height cannot less thant 0.5f
            var targetHeight = Mathf.Clamp(displacementY, 0.5f, m_MaxJumpHeight);
            // The time to reach ledge with max jump height value
            var timeToMaxHeigh = Mathf.Sqrt((-2 * m_MaxJumpHeight) / m_Gravity)
                               + Mathf.Sqrt(2 * (displacementY - m_MaxJumpHeight) / m_Gravity);
            // The time to reach the target height
            var timeToTargetHeight = Mathf.Sqrt((-2 * targetHeight) / m_Gravity)
                                   + Mathf.Sqrt(2 * (displacementY - targetHeight) / m_Gravity);
            // Velocity to reach target with max height
            var velocityFromMaxHeigh = displacementXZ / timeToMaxHeigh;
            // Velocity to reach target with target height (fast jump to target position)
            var velocityFromTargeHeigh = displacementXZ / timeToTargetHeight;
            // Verify if velocity to reach max jump height is less than horizontal speed
            if (velocityFromMaxHeigh.magnitude > m_MaxHorSpeed)
                return failedLaunchData;
            // Time to target height is less than time to max height and velocityFromTargeHeigh is less than maxHorSpeed * 1.5f
            var notUseBigJump = (timeToTargetHeight < timeToMaxHeigh && velocityFromTargeHeigh.magnitude < m_MaxHorSpeed * 1.5f);
            // Flight time is the rise to the apex plus the fall to the target. With dy = 1 and h =
            // 1.6 that is 0.42 + 0.26 ≈ 0.68 s at full height, versus 0.33 s with the apex at 1.
            // Crossing 4 m then needs 5.9 m/s (within 7) or 12 m/s (over 10.5), so the full-height
            // jump is taken. Square-root arguments stay non-negative because dy never exceeds
            // m_MaxJumpHeight and the apex is clamped to at least 0.5.
            var usedHeight = Mathf.Sqrt(-2.0f * m_Gravity * (notUseBigJump ? targetHeight : m_MaxJumpHeight));
            var velocityFinal = notUseBigJump ? velocityFromTargeHeigh : velocityFromMaxHeigh;
            // The vertical part is replaced by the apex launch speed, signed against gravity so it
            // points up for a negative m_Gravity.
            velocityFinal.y = usedHeight * -Mathf.Sign(m_Gravity);
            // timeToTarget holds the full-height flight time for both arcs; DrawPath spreads its
            // samples over it.
            return new LaunchData(velocityFinal, targetPoint, timeToMaxHeigh, true);
        }

        // Gets a list of points target from ledges list
        private List<Vector3> GetTargetPoints(List<Collider> ledges)
        {
            var targetPoints = new List<Vector3>();
            foreach (var ledge in ledges)
            {
                var characterPosition = transform.position;
                // Raises the probe point to the top of the ledge's bounds, so ClosestPoint and
                // both sphere casts work from ledge-top height.
                characterPosition.y = ledge.bounds.center.y + ledge.bounds.extents.y;
                var ledgeTargetPoint = ledge.ClosestPoint(characterPosition);
                targetPoints.Add(ledgeTargetPoint);
                // spherecast
                if (Physics.SphereCast(characterPosition, 0.5f, MoveDirection, out var hitInfo))
                {
                    if (hitInfo.collider == ledge)
                        targetPoints.Add(hitInfo.point);
                }
                // The second probe direction lies halfway between the move direction and the
                // closest point. Each ledge yields one to three points, and cast hits on other
                // colliders are dropped.
                var center = Vector3.Lerp(MoveDirection, (ledgeTargetPoint - characterPosition).normalized, 0.5f);
                if (Physics.SphereCast(characterPosition, 0.5f, center, out var hitInfo2))
                {
                    if (hitInfo2.collider == ledge)
                        targetPoints.Add(hitInfo2.point);
                }
            }
            return targetPoints;
        }

        // Choose the best launch data to jumo on ledges
        private LaunchData ChooseBestLaunchData(List<LaunchData> allData)
        {
            // Get the max height to jump
            var maxHeightData = allData[0];
            // allData must hold at least one entry; GetLaunchData only calls this when it does.
            foreach (var item in allData)
            {
                var data = item;
                if (data.target.y > maxHeightData.target.y)
                    maxHeightData = data;
            }
            // Gets a list of all datas that have their max heights similars
            var maxHeigtDatas = new List<LaunchData>();
            foreach (var item in allData)
            {
                var data = item;
                // Targets within 0.2 of the highest count as equally high, so the choice among
                // them falls to direction alone.
                if (Mathf.Abs(data.target.y - maxHeightData.target.y) < 0.2f)
                    maxHeigtDatas.Add(data);
            }
            // Iterate of the maxHeightDatas to check comparison between direction angle and move direction and use
            // the data based on best result
            var bestData = maxHeigtDatas[0];
            // GrabPosition is lifted to each target's height so the direction is compared
            // horizontally. Ties keep the earlier entry.
            var initialGrabPos = GrabPosition; initialGrabPos.y = bestData.target.y;
            var currentMoveDir = (bestData.target - initialGrabPos).normalized;
            var bestDotResult = Vector3.Dot(MoveDirection, currentMoveDir);
            foreach (var item in maxHeigtDatas)
            {
                var data = item;
                initialGrabPos.y = data.target.y;
                var dir = (data.target - initialGrabPos).normalized;
                var dotResult = Vector3.Dot(MoveDirection, dir);
                if (dotResult > bestDotResult)
                {
                    bestDotResult = dotResult;
                    bestData = data;
                }
            }
            return bestData;
        }

        // Get a launch data based on ledges inside of jumps predict range
        // Return a new launch data with foundSolution false when not find a ledge
        private LaunchData GetLaunchData()
        {
            GrabPosition = transform.position;
            // Verify if ledges inside jump predict range
            if(FoundLedgeToGrab(out var ledges))
            {
                // Gets a all data of all target points found in ledges
                var allData = new List<LaunchData>();
                foreach (var target in GetTargetPoints(ledges))
                {
                    // Verify if angle between the character forward and direction to target is less than m_MaxDegreeToPerdictPojectile
                    if (Vector3.Angle(MoveDirection, (target - GrabPosition).normalized) < m_MaxDegreeToPredictPojectile)
                    {
                        // Calculate all datas to reach the ledges targets and push to allData list
                        var data = CalculateLaunchData(GrabPosition, target, MoveDirection);
                        if (data.foundSolution)
                            allData.Add(data);
                    }
                }
                // Verify to ensure if allData contains at least 1 data
                if (allData.Count > 0)
                {
                    // Chose the best launch data to use with current forward
                    return ChooseBestLaunchData(allData);
                }
            }
            // The default struct has foundSolution false and zero velocity, and callers test that
            // flag.
            return new LaunchData();
        }

        // Take a launch data result and draw the jump on Editor
        private void DrawPath()
        {
            // Runs the full ledge search, with its overlap and sphere casts, on every fixed step
            // while the flag is on.
            var data = GetLaunchData();
            var previousDrawPoint = GrabPosition;
            if (!data.foundSolution)
                return;
            for (int i = 1; i <= m_Resolution; i++)
            {
                float simulationTime = i / (float)m_Resolution * data.timeToTarget;
                // Position from p = v·t + ½·g·t², sampled at m_Resolution even steps of
                // timeToTarget.
                Vector3 displacement = data.initialVelocity * simulationTime + Vector3.up * m_Gravity * Mathf.Pow(simulationTime, 2) / 2f;
                Vector3 drawPoint = GrabPosition + displacement;
                Debug.DrawLine(previousDrawPoint, drawPoint, Color.blue);
                previousDrawPoint = drawPoint;
            }
        }
    }
}
