/*
 * Drives one seagull through a state machine: it flies between random FlyingAreaPoints, after
 * enough air time claims a free SeagullLandingPoint and lands, stands a while, takes off, and
 * flees when the player comes within 5 units while landing or standing. Each Update caches
 * position and rotation, runs the state logic in AI, then CheckForObstacle, which can abort a
 * landing or pitch the bird up during takeoff. Flight goes through AI_FlyToDestination, where
 * RotateTo steers and banks and Move eases speed; useMeshAnimator picks between mesh-animator clip
 * indices and Animator bools.
 */
using System.Collections.Generic;
using UnityEngine;
using Common;
using FSG.MeshAnimator.Snapshot;

public class SeagullController : MonoBehaviour
{
    public enum     StateType           {   flying,  landing,  standing,  takeoff,  dead, fleeing  }

    [Header("Referances")]
    [SerializeField] private    List<Transform>                 FlyingAreaPoints;
    [SerializeField] private    List<SeagullLandingPoint>       LandingPoints;
    [SerializeField] private    Animator                        animator;
    [SerializeField] private    SnapshotMeshAnimator            meshAnimator;

    [Header("Settings")]
    [SerializeField] private    LayerMask                   AvoidanceLayers;
    [SerializeField] private    float                       flyingSpeed;
    [SerializeField] private    float                       verticalTurningSpeed;
    [SerializeField] private    float                       horizontalTurningSpeed;
    [SerializeField] private    float                       rotationAggression;
    [SerializeField] private    float                       landingSpeed;
    [SerializeField] private    float                       standingTimeLimit;
    [SerializeField] private    float                       flyingTimeLimit;
    [SerializeField] private    float                       arriveDist;
    [SerializeField] private    float                       maximumTurningOffset;
    [SerializeField] private    float                       flyingDownForce;
    [SerializeField] private    float                       flyingUpForce;
    [SerializeField] private    float                       crossFadeSpeed;
    [SerializeField] private    float                       standForLandingDist = 0.2f;
    [SerializeField] private    bool                        useMeshAnimator;
    
    [Header("Info")]
    [SerializeField]            Vector3                     destination;
    [SerializeField]            SeagullLandingPoint         landingPoint;
    [SerializeField]            float                       currentSpeed;
    [SerializeField]            float                       targetSpeed;
    [SerializeField]            float                       targetDist;
    [SerializeField]            float                       airTime;
    [SerializeField]            float                       standingTime;
    [SerializeField]            StateType                   state;
    [SerializeField]            float                       turningDiff;

    [SerializeField]            float                       additionalFlyingSpeed;
    [SerializeField]            float                       verticalLookDiff;

    /// <summary>
    /// Smoothed aim point trailing destination; Vector3.zero marks it unset, and RotateTo then
    /// starts it at destination.
    /// </summary>
    Vector3 smoothDest;
    Vector3 turningVelocity;

    [Header("Cache")]
    [SerializeField]            Transform                   trans;
    [SerializeField]            Vector3                     position;
    [SerializeField]            Quaternion                  rotation;
    /// <summary>
    /// Forward from the previous RotateTo call; it starts as zero, so the first turningDiff is 0.
    /// </summary>
    Vector3                     oldForward;
    Vector3                     turningWay;

    Vector3 _rotEulerAngles;

    [Header("Debug")]
    [SerializeField]            bool                        DrawTargetPath;
    [SerializeField]            bool                        DrawAvoidRays;
    [SerializeField]            bool                        DrawAlways;

    RaycastHit hit;
    /// <summary>
    /// Subtracted from flying speed; only the takeoff branch of CheckForObstacle sets or clears it,
    /// so its last takeoff value carries into later states.
    /// </summary>
    float slowDownSpeed;
    private void Awake()
    {
        trans = transform;

        SetNewDestination();
    }

    private void Update()
    {
        // CheckForObstacle sees the state AI just chose, but uses the position cached before this
        // frame's movement.
        RefreshCache();
        AI();
        CheckForObstacle();
    }

    private void CheckForObstacle()
    {
        switch (state)
        {
            case StateType.landing:
                // Ray length stops one unit short of the point, e.g. 6 units away tests only the
                // first 5; the clamp keeps it non-negative once closer than one unit.
                if (Physics.Raycast(position, destination - position, out hit, Mathf.Clamp(Helper.GetDistance(position, destination) - 1f, 0f, 999f), AvoidanceLayers))
                {
                    state           = StateType.flying;
                    // Aborting frees the claimed point and sets airTime back 5 s, delaying the
                    // next landing attempt.
                    airTime        -= 5f;
                    landingPoint.isLocked    = false;

                    SetNewDestination();
                    break;
                }
                break;

            case StateType.takeoff:
                slowDownSpeed = 0f;
                // A hit within 3 units ahead lowers speed by one and pitches the bird about the
                // world X axis at 120° per second.
                if (Physics.SphereCast(position, 0.25f, trans.forward * 2f, out hit, 3f, AvoidanceLayers))
                {
                    slowDownSpeed = 1f;
                    transform.Rotate(-120f * Time.deltaTime, 0f, 0f, Space.World);
                }
                break;
        }
    }

    private void AI()
    {
        targetDist = Helper.GetDistance(destination, position);

        switch (state)
        {
            case StateType.flying:
                // Landing is only tried once airTime passes the limit; a failed search sets
                // airTime back 10 s.
                if (airTime > flyingTimeLimit && TryToGetAvaibleLandPoint())
                {
                    state = StateType.landing;
                    break;
                }

                if (targetDist > arriveDist)
                {
                    AI_FlyToDestination();
                    airTime += Time.fixedDeltaTime;
                }
                else
                {
                    SetNewDestination();
                }
                break;

            case StateType.landing:
                // The bird first flies to the claimed point; inside arriveDist it is pulled onto
                // it by Lerp instead of steering, and becomes standing within 0.01 units.
                if (targetDist > arriveDist)
                { AI_FlyToDestination(); }
                else if (Helper.GetDistance(position, landingPoint.position) > 0.01f)
                {
                    trans.position = Vector3.Lerp(position, landingPoint.position, landingSpeed * Time.deltaTime);

                    _rotEulerAngles = rotation.eulerAngles;
                    // Pitch and roll ease toward level; angles above 180 head for 360 instead of
                    // 0, so 350° levels through 360 rather than swinging back through 180.
                    trans.rotation = Quaternion.Euler(
                        Mathf.Lerp(_rotEulerAngles.x, _rotEulerAngles.x > 180f ? 360 : 0, landingSpeed * Time.deltaTime),
                        _rotEulerAngles.y,
                        Mathf.Lerp(_rotEulerAngles.z, _rotEulerAngles.z > 180f ? 360 : 0, landingSpeed * Time.deltaTime));

                    if (Helper.GetDistance(position, landingPoint.position) < standForLandingDist)
                    {
                        if (useMeshAnimator)
                        {
                            meshAnimator.Crossfade(2, crossFadeSpeed + 0.25f);
                        }
                        else
                        {
                            animator.speed = 1f;
                            animator.SetBool("IsStanding", true);
                            animator.SetBool("IsFlapping", false);
                        }
                    }
                    else
                    {
                        if (useMeshAnimator)
                        {
                            meshAnimator.Crossfade(3, crossFadeSpeed);
                        }
                        else
                        {
                            animator.speed = 3f;
                            animator.SetBool("IsFlapping", true);
                        }
                    }
                }
                else
                {
                    airTime         = 0f;
                    state           = StateType.standing;

                    turningVelocity = Vector3.zero;
                    // Clearing turningVelocity and placing smoothDest one unit ahead makes the
                    // next RotateTo start from the current heading, not an old aim point.
                    smoothDest      = trans.position + trans.forward;
                }

                FleeIfScared();
                break;

            case StateType.standing:
                // standingTime is cleared only on arrival after takeoff or fleeing, or in
                // FleeIfScared, so each standing period counts from zero.
                if (standingTime > standingTimeLimit)
                {
                    landingPoint.isLocked = false;
                    SetNewDestination();
                    state = StateType.takeoff;
                }
                else standingTime += Time.fixedDeltaTime;

                FleeIfScared();
                break;

            case StateType.takeoff:
            case StateType.fleeing:
                if (targetDist > arriveDist)
                {
                    AI_FlyToDestination();
                }
                else
                {
                    airTime         = 0f;
                    standingTime    = 0f;
                    state           = StateType.flying;

                    SetNewDestination();
                }
                break;
        }
    }

    private void FleeIfScared()
    {
        // Called only from landing and standing, so a flying bird ignores the player, and fleeing
        // is never re-entered.
        if (state != StateType.fleeing)
            if (Helper.GetDistance(position, Player.instance.position) < 5f)
            {
                SetNewDestination();
                state = StateType.fleeing;
                airTime = standingTime = 0f;

                // Guarded because no point may have been claimed; unlocking frees the perch for
                // other seagulls.
                if (landingPoint != null)
                    landingPoint.isLocked = false;

                SoundManager.instance.AnimalAudioPlayer.Play(SoundType.SeagullFleeFlaps, true, true, false, 0f, 0f, 25f);
            }
    }

    private bool TryToGetAvaibleLandPoint()
    {
        // Takes and locks the first unlocked point in list order.
        for (int i = 0; i < LandingPoints.Count; i++)
        {
            if (!LandingPoints[i].isLocked)
            {
                LandingPoints[i].isLocked = true;
                destination = LandingPoints[i].transform.position;
                landingPoint = LandingPoints[i];
                return true;
            }
        }

        airTime -= 10f;
        return false;
    }

    private void AI_FlyToDestination()
    {
        RotateTo(destination);
        Move(flyingSpeed + additionalFlyingSpeed - slowDownSpeed);

        if (useMeshAnimator)
        {
            if (state == StateType.fleeing)
                meshAnimator.Crossfade(3, crossFadeSpeed);
            else if (additionalFlyingSpeed < 0f)
                meshAnimator.Crossfade(1, crossFadeSpeed);
            else meshAnimator.Crossfade(0, crossFadeSpeed);
        }
        else
        {
            if (state == StateType.fleeing)
            {
                animator.speed = 3f;
                animator.SetBool("IsStanding", false);
                animator.SetBool("IsFlapping", true);
            }
            else
            {
                animator.speed = 1f;
                animator.SetBool("IsStanding", false);
                animator.SetBool("IsFlapping", additionalFlyingSpeed < 0f);
            }
        }
    }

    private void Move(float _targetSpeed)
    {
        targetSpeed     = _targetSpeed;
        currentSpeed    = Mathf.Lerp(currentSpeed, targetSpeed, Time.deltaTime);

        trans.Translate(Vector3.forward * currentSpeed * Time.deltaTime);
    }

    private void RefreshCache()
    {
        position    = trans.position;
        rotation    = trans.rotation;
    }

    private void RotateTo(Vector3 dest)
    {
        if (smoothDest == Vector3.zero)
        {
            smoothDest = destination;
        }

        // rotationAggression is the SmoothDamp smooth time: larger values make the aim point, and
        // the turn, lag further behind a new destination.
        smoothDest = Vector3.SmoothDamp(smoothDest, dest, ref turningVelocity, rotationAggression);

        trans.rotation = Quaternion.Lerp(trans.rotation, Quaternion.LookRotation(smoothDest - position, Vector3.up), Time.deltaTime * verticalTurningSpeed);

        // Y of the cross product is the signed yaw change since last frame, positive for a right
        // turn; ×1000 scales it, e.g. a 0.5° turn gives about 8.7.
        turningDiff = Vector3.Cross(oldForward, trans.forward).y * 1000f;

        // The target lies along local Z, so it becomes a roll (bank) when applied below; the Lerp
        // factor is horizontalTurningSpeed itself, not scaled by frame time.
        turningWay = Vector3.Lerp(turningWay, Vector3.forward * maximumTurningOffset * turningDiff, horizontalTurningSpeed);

        trans.rotation = trans.rotation * Quaternion.Euler(turningWay * Time.deltaTime);

        oldForward = trans.forward;

        // This equals the negated Y of the forward vector, positive when the nose points down;
        // 0.25 matches a pitch of about 14.5°.
        verticalLookDiff = Vector3.Cross(Vector3.forward, trans.forward).x;

        // A negative extra speed from either force makes AI_FlyToDestination pick the flapping
        // animation.
        if (verticalLookDiff > 0.25f)
            additionalFlyingSpeed = flyingDownForce;
        else if (verticalLookDiff < -0.25f)
            additionalFlyingSpeed = flyingUpForce;
        else
            additionalFlyingSpeed = 0f;
    }

    private void SetNewDestination()
    {
        // The int overload of Random.Range excludes the upper bound, giving indices 0 to Count−1;
        // an empty list makes the access throw.
        destination = FlyingAreaPoints[Random.Range(0, FlyingAreaPoints.Count)].position;
    }
}
