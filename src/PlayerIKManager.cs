using UnityEngine;

/// <summary>
/// Plants each foot on the ground found by a downward ray and lowers the pelvis by the lower foot's
/// offset, limited to ±maxOffset and scaled by grounderWeight.
/// </summary>
public class PlayerIKManager : MonoBehaviour
{
    [Header("Referances")]
    public Animator anim;
    public LayerMask environmentLayer;
    public float pelvisOffset;

    [Header("Grounder")]
    public bool isGrounderEnabled = true;
    [Range(0, 2)] public float heightFromGroundRaycast = 1.14f;
    [Range(0, 2)] public float raycastDownDistance = 1.5f;
    [Range(0, 1)] public float maxOffset = 0.3f;
    [Range(0, 1)] public float grounderWeight = 1;
    [Range(0, 10)] public float grounderWeightSpeed = 1;

    Vector3 rightFootPosition;
    Vector3 leftFootPosition;
    Vector3 leftFootIkPosition;
    Vector3 rightFootIkPosition;
    float lastPelvisPositionY;
    float lastRightFootPositionY;
    float lastLeftFootPositionY;

    RaycastHit feetOutHit;
    Vector3 newPelvisPosition;
    Vector3 targetIkPosition;

    float totalOffset;
    float lOffsetPosition;
    float rOffsetPosition;
    float yVariable;

    Quaternion leftFootIkRotation;
    Quaternion rightFootIkRotation;
    Quaternion originalFootIkRotation;

    /// <summary>
    /// Foot rays run in the physics step. OnAnimatorIK runs the solver again so the targets match
    /// the pose being animated.
    /// </summary>
    void FixedUpdate()
    {
        if (!isGrounderEnabled) { return; }
        if (anim == null) { return; }
        // Ray origins sit heightFromGroundRaycast above the root rather than at the bone, so a
        // foot already below ground still finds it. With root y 0 the origin is at y 1.14, and the
        // ray length of 1.14 + 1.5 reaches y -1.5.
        AdjustFeetTarget(ref rightFootPosition, HumanBodyBones.RightFoot);
        AdjustFeetTarget(ref leftFootPosition, HumanBodyBones.LeftFoot);

        FeetPositionSolver(rightFootPosition, ref rightFootIkPosition, ref rightFootIkRotation); // handle the solver for right foot              
        FeetPositionSolver(leftFootPosition, ref leftFootIkPosition, ref leftFootIkRotation);//handle the solver for left foot
    }

    void OnAnimatorIK(int layerIndex)
    {
        if (!isGrounderEnabled) { return; }
        if (anim == null) { return; }
        // The pelvis is moved before the foot goals are read and offset.
        MovePelvisHeight();

        //Right Foot Ik Position
        FeetPositionSolver(rightFootPosition, ref rightFootIkPosition, ref rightFootIkRotation); // handle the solver for right foot
        MoveFeetToIkPoint(AvatarIKGoal.RightFoot, rightFootIkPosition, rightFootIkRotation, ref lastRightFootPositionY);

        //Left Foot Ik Position
        FeetPositionSolver(leftFootPosition, ref leftFootIkPosition, ref leftFootIkRotation);//handle the solver for left foot
        MoveFeetToIkPoint(AvatarIKGoal.LeftFoot, leftFootIkPosition, leftFootIkRotation, ref lastLeftFootPositionY);
    }

    void MoveFeetToIkPoint(AvatarIKGoal foot, Vector3 positionIkHolder, Quaternion rotationIkHolder, ref float lastFootPositionY)
    {
        targetIkPosition = anim.GetIKPosition(foot);

        // Vector3.zero marks a foot whose ray missed. The animated goal is then kept, rotation is
        // left alone and only the position weight is set.
        if (positionIkHolder != Vector3.zero)
        {
            // The offset is added in the root's local space, so "up" follows the character's tilt.
            targetIkPosition = transform.InverseTransformPoint(targetIkPosition);
            positionIkHolder = transform.InverseTransformPoint(positionIkHolder);

            // With t fixed at 1 this returns positionIkHolder.y unchanged; lastFootPositionY only
            // records it.
            yVariable = Mathf.Lerp(lastFootPositionY, positionIkHolder.y, 1);
            // The ground height is added on top of the animated foot height. A local foot at 0.1
            // over ground at local 0.2 ends at 0.3.
            targetIkPosition.y += yVariable;

            lastFootPositionY = yVariable;

            targetIkPosition = transform.TransformPoint(targetIkPosition);

            originalFootIkRotation = anim.GetIKRotation(foot);
            // Copies only the raw quaternion x component, not an Euler angle; the other components
            // stay animated.
            originalFootIkRotation.x = rotationIkHolder.x; // just for x rotation
            anim.SetIKRotation(foot, originalFootIkRotation);
            anim.SetIKRotationWeight(foot, grounderWeight); // it isn't critically important but it's good to ensure stability
        }

        anim.SetIKPositionWeight(foot, grounderWeight);
        anim.SetIKPosition(foot, targetIkPosition);
    }

    void MovePelvisHeight()
    {
        //When reset is called (it's called the first startup or when disabling and enabling the gameobject and if you are using an animator set same values as the first)
        //This check resets the model for desired values, it may look jumpy but mostly it works when you place it on desired location
        if (rightFootIkPosition == Vector3.zero || leftFootIkPosition == Vector3.zero || lastPelvisPositionY == 0)
        {
            lastPelvisPositionY = anim.bodyPosition.y;
            return;
        }

        //I assumed that y = 0 is ground level but you can change it the surface level using position offset
        //and so these give ground level with accurate height for both feets
        lOffsetPosition = leftFootIkPosition.y - transform.position.y;
        rOffsetPosition = rightFootIkPosition.y - transform.position.y;

        //We want the body to stay on middle of the legs.Since one of the offsets can be negative and one can be positive,
        //the smaller one is always the side where we should place the body.Here comes the min variable that
        //assigns the smallest value of rOffsetPosition and lOffsetPosition to total offset. It's a little bit misleading since we are using
        //Ik movements above but the body will be placed in the middle of the legs.
        totalOffset = (lOffsetPosition < rOffsetPosition) ? lOffsetPosition : rOffsetPosition;

        //Since we are using the animators y position there may be a situation that we want to place it in 
        //a location that is out of our scope.For this reason we are clamping the value between our maximum and minimum values.
        if (totalOffset > maxOffset)
        {
            totalOffset = maxOffset;
        }
        else if (totalOffset < -maxOffset)
        {
            totalOffset = -maxOffset;
        }

        //Add the place we want it to be
        newPelvisPosition = anim.bodyPosition + Vector3.up * totalOffset * grounderWeight;

        //and finally apply lerp to it to avoid sudden movements
        newPelvisPosition.y = Mathf.Lerp(lastPelvisPositionY, newPelvisPosition.y, 1);

        anim.bodyPosition = newPelvisPosition;
        lastPelvisPositionY = anim.bodyPosition.y;
    }

    void FeetPositionSolver(Vector3 fromSkyPosition, ref Vector3 feetIkPositions, ref Quaternion feetIkRotations)
    {
        //raycast handling section 
        if (Physics.Raycast(fromSkyPosition, Vector3.down, out feetOutHit, raycastDownDistance + heightFromGroundRaycast, environmentLayer))
        {
            //finding hit position and rotation
            feetIkPositions = fromSkyPosition;
            // pelvisOffset lifts the target above the hit point.
            feetIkPositions.y = feetOutHit.point.y + pelvisOffset;
            // Tilts the root rotation by the slope's normal.
            feetIkRotations = Quaternion.FromToRotation(Vector3.up, feetOutHit.normal) * transform.rotation;
            return;
        }

        // This zero is the "no ground" marker checked by MoveFeetToIkPoint and MovePelvisHeight.
        feetIkPositions = Vector3.zero; //it didn't work :(
    }

    void AdjustFeetTarget(ref Vector3 feetPositions, HumanBodyBones foot)
    {
        feetPositions = anim.GetBoneTransform(foot).position;
        feetPositions.y = transform.position.y + heightFromGroundRaycast;
    }

    public void SetGrounderWeight(float newValue)
    {
        if (newValue > 1f)
            newValue = 1f;
        else if (newValue < 0f)
            newValue = 0f;

        // The target is clamped to 0..1 first. Each call only moves part of the way, so it must be
        // called every frame to arrive.
        grounderWeight = Mathf.Lerp(grounderWeight, newValue, grounderWeightSpeed * Time.deltaTime);
    }
}
