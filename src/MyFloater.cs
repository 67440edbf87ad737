/*
 * Moves a body on the Crest ocean with a simple force model. Turning and forward forces are built
 * up by steering calls, decayed by friction every physics step, and combined with a height and
 * tilt that follow the water. Each FixedUpdate rereads the transform and samples water height at
 * the centre, at a point to the right and at a point ahead. It then applies debug inputs, eases y
 * toward the centre height, decays and applies the forces, and writes the transform. Last, it
 * slerps the rotation toward the plane through the three samples. Setup supplies the maximum
 * speeds and friction; with their zero defaults, every force is clamped to zero.
 */
using Crest;
using UnityEngine;

public class MyFloater : MonoBehaviour
{
    /// <summary>
    /// SmoothDamp smooth time in seconds for height; smaller values follow the waves faster.
    /// </summary>
    [SerializeField, Range(0f, 1f)] private float floatingHeightSensitivity = 0.5f;
    /// <summary>
    /// Slerp fraction per step toward the target tilt: 0 keeps the current rotation and 1 snaps to
    /// the water plane.
    /// </summary>
    [SerializeField, DrawIf(nameof(isVerticalFloatingOnly), false, Common.ComparisonType.Equals, Common.DisablingType.DontDraw), Range(0f, 1f)] private float floatingRotationalSensitivity = 0.5f;
    /// <summary>
    /// Added to every sampled water height, including the debug heights.
    /// </summary>
    [HeaderAttribute("Floating Settings"), SerializeField] private float heightOffset;
    /// <summary>
    /// When true, the side and front samples copy the centre height and the rotation levels to yaw
    /// only; it is overwritten each step from Player.isClimbing when trackPlayer is set and
    /// debugging is off.
    /// </summary>
    [SerializeField] private bool isVerticalFloatingOnly;
    /// <summary>
    /// Distance of the right-hand sample from the centre; it is also the second argument to Init
    /// for all three samplers.
    /// </summary>
    [SerializeField, DrawIf(nameof(isVerticalFloatingOnly), false, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)] private float horizontalWaterCensorDistance = 1;
    /// <summary>
    /// Distance of the front sample ahead of the centre.
    /// </summary>
    [SerializeField, DrawIf(nameof(isVerticalFloatingOnly), false, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)] private float verticalWaterCensorDistance = 3;
    /// <summary>
    /// When the local up's dot with world up falls below 0.3 (a tilt beyond about 72°), the body
    /// rolls at 360° per second about its own forward axis.
    /// </summary>
    [SerializeField] private bool controlkBackFlipState;
    [SerializeField] private bool trackPlayer = true;
    /// <summary>
    /// Above this tilt from world up, alignment to the water plane stops and the body levels to yaw
    /// only.
    /// </summary>
    [SerializeField] private float maxFloatAngle = 45;

    [HeaderAttribute("Info"), SerializeField] private bool showInfo;
    /// <summary>
    /// Runtime state shown in the inspector: Setup supplies the friction values and maxima, and the
    /// steering calls build up the two forces.
    /// </summary>
    [SerializeField, DrawIf(nameof(showInfo), true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)] private float rotationFrictionalForce;
    [SerializeField, DrawIf(nameof(showInfo), true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)] private float movementFrictionalForce;
    /// <summary>
    /// Signed turning force, clamped to ±maximumRotationSpeed and applied as rotationForce ×
    /// maximumRotationSpeed degrees per second; force 10 with max 10 turns 100° per second.
    /// </summary>
    [SerializeField, DrawIf(nameof(showInfo), true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)] private float rotationForce;
    /// <summary>
    /// Forward speed in units per second; never negative, because MoveForward and the decay both
    /// clamp at 0.
    /// </summary>
    [SerializeField, DrawIf(nameof(showInfo), true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)] private float movementForce;
    [SerializeField, DrawIf(nameof(showInfo), true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)] private float maximumRotationSpeed;
    [SerializeField, DrawIf(nameof(showInfo), true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)] private float maximumMovementSpeed;

    [HeaderAttribute("Gizmo"), SerializeField] private bool drawAlways;
    [SerializeField] private bool drawWaterCensors;
    [SerializeField] private bool drawFrontBuffer;

    [HeaderAttribute("Debug"), SerializeField] private bool isDebuging;
    /// <summary>
    /// With isDebuging on, these inputs drive the steering methods and the three debug heights
    /// replace water sampling.
    /// </summary>
    [SerializeField, DrawIf(nameof(isDebuging), true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)] private bool turnRight;
    [SerializeField, DrawIf(nameof(isDebuging), true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)] private bool turnLeft;
    [SerializeField, DrawIf(nameof(isDebuging), true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)] private bool lookAt;
    [SerializeField, DrawIf(nameof(isDebuging), true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)] private bool turnForAttack;
    [SerializeField, DrawIf(nameof(isDebuging), true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)] private bool goForward;
    [SerializeField, DrawIf(nameof(isDebuging), true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)] private bool stopImmediatelyDebug;
    [SerializeField, DrawIf(nameof(isDebuging), true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)] private Transform debugTarget;
    [SerializeField, DrawIf(nameof(isDebuging), true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)] private float debugSailingSpeed;
    [SerializeField, DrawIf(nameof(isDebuging), true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)] private float debugRotatingSpeed;
    [SerializeField, DrawIf(nameof(isDebuging), true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)] private float debugFrontBuffer;
    [SerializeField, DrawIf(nameof(isDebuging), true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)] private float waterHeightCenteralDebug;
    [SerializeField, DrawIf(nameof(isDebuging), true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)] private float waterHeightVerticalDebug;
    [SerializeField, DrawIf(nameof(isDebuging), true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)] private float waterHeightHorizontalDebug;
    [SerializeField, DrawIf(nameof(isDebuging), true, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)] private int targetFrameRate = 60;

    //caches       
    private Vector3 position, up, forward,
        horizontalCensorPos, verticalCensorPos, verticalWaterHeightPos,
        horizontalWaterHeightPos, centralWaterHeightPos;

    //caches       
    private Quaternion rotation, lastSavedSafeRotation;

    /// <summary>
    /// One reusable sampler per sample point, each reinitialised at its position every step.
    /// </summary>
    private SampleHeightHelper
        _SampleCenteral = new SampleHeightHelper(),
        _SampleHorizontal = new SampleHeightHelper(),
        _SampleVertical = new SampleHeightHelper();

    private bool _isRightSide;
    private Vector3 _newDir, _tempPos, _normal;
    /// <summary>
    /// SmoothDamp's velocity must persist between steps for the easing to stay continuous.
    /// </summary>
    private float _floatingHeightVelocity;

    private void FixedUpdate()
    {
        // Caching comes first so that steering this step uses the current position, forward vector
        // and water heights.
        RefreshCache();

        if (isDebuging)
        {
            Application.targetFrameRate = targetFrameRate;

            // The turn options are exclusive in this order; forward motion and stop are
            // independent, and stop runs after forward, so stop wins.
            if (turnRight)
                TurnRight(debugRotatingSpeed);

            else if (turnLeft)
                TurnLeft(debugRotatingSpeed);

            else if (lookAt)
                LookAt(debugTarget.position, debugRotatingSpeed, debugFrontBuffer);

            else if (turnForAttack)
                TurnSideTo(debugTarget.position, debugRotatingSpeed, debugFrontBuffer);

            if (goForward)
                MoveForward(debugSailingSpeed);

            if (stopImmediatelyDebug)
                StopImmediately();
        }

        // Only y eases toward the centre sample. After this, friction pulls each force toward zero
        // without crossing it (friction 2 at dt 0.02 takes force 1 to 0.96), the forces become yaw
        // and forward motion, and the transform is written before the tilt pass.
        position.y = Mathf.SmoothDamp(position.y, centralWaterHeightPos.y, ref _floatingHeightVelocity, floatingHeightSensitivity);

        //rotation force work ....
        if (rotationForce > 0)
            rotationForce = Mathf.Clamp(rotationForce - rotationFrictionalForce * Time.deltaTime, 0, maximumRotationSpeed);

        else if (rotationForce < 0)
            rotationForce = Mathf.Clamp(rotationForce + rotationFrictionalForce * Time.deltaTime, -maximumRotationSpeed, 0);

        //movement force word ...
        if (movementForce > 0)
            movementForce = Mathf.Clamp(movementForce - movementFrictionalForce * Time.deltaTime, 0, maximumMovementSpeed);

        //rotation force applyment...
        rotation = Quaternion.Euler(Vector3.up * rotationForce * maximumRotationSpeed * Time.deltaTime) * rotation;

        //movement force applyment...
        position += forward * movementForce * Time.deltaTime;

        //backflip state control...
        if (controlkBackFlipState && Vector3.Dot(up, Vector3.up) < 0.3f)
            rotation *= Quaternion.Euler(Vector3.forward * 360 * Time.deltaTime);


        //applyment ...
        transform.SetPositionAndRotation(position, rotation);

        // The flag is overwritten every step, so SetFloatingVerticalOnlyState lasts only while
        // trackPlayer is off or debugging is on.
        if (isDebuging.Equals(false) && trackPlayer)
            isVerticalFloatingOnly = Player.instance.isClimbing;

        //floating work ...
        if (isVerticalFloatingOnly.Equals(false) && Vector3.Angle(up, Vector3.up) < maxFloatAngle)
        {
            // Cross(right offset, front offset) points down in Unity's left-handed axes; flat
            // water gives (0,-1,0) times a scale, which matches -up when level, so no correction
            // results.
            _normal = Vector3.Cross(horizontalWaterHeightPos - centralWaterHeightPos, verticalWaterHeightPos - centralWaterHeightPos);

            // transform.up here is read after the write above. The target rotates the body's down
            // vector onto the water normal, and the slerp starts from the force-applied rotation
            // each step.
            transform.rotation = Quaternion.Slerp(
                rotation,
                Quaternion.FromToRotation(transform.up * -1, _normal) * rotation,
                floatingRotationalSensitivity
                );
        }

        else
        {
            // Removes pitch and roll while keeping yaw, at the same slerp rate.
            transform.rotation = Quaternion.Slerp(
                rotation,
                Quaternion.Euler(0, rotation.eulerAngles.y, 0),
                floatingRotationalSensitivity
                );
        }
    }

    /// <summary>
    /// The centre must be sampled before the other two, because in vertical-only mode they copy its
    /// y.
    /// </summary>
    private void RefreshCache()
    {
        position = transform.position;
        rotation = transform.rotation;

        up = transform.up;
        forward = transform.forward;

        centralWaterHeightPos = GetCentralWaterHeightPos();
        verticalWaterHeightPos = GetVerticalWaterHeightPos();
        horizontalWaterHeightPos = GetHorizontalWaterHeightPos();
    }

    /// <summary>
    /// Debug mode uses the fixed debug height, and outside play mode the current position is
    /// returned unchanged; otherwise y = sample + sea level + offset.
    /// </summary>
    private Vector3 GetCentralWaterHeightPos()
    {
        _tempPos = position;

        if (isDebuging)
        {
            _tempPos.y = waterHeightCenteralDebug + heightOffset;
            return _tempPos;
        }

        else if (Application.isPlaying)
        {
            _SampleCenteral.Init(_tempPos, horizontalWaterCensorDistance);
            _tempPos.y = _SampleCenteral.GetSampleHeight() + OceanRenderer.Instance.SeaLevel + heightOffset;
            return _tempPos;
        }

        else
            return _tempPos;
    }

    private Vector3 GetHorizontalWaterHeightPos()
    {
        // The point to the right comes from transform.right and is also stored in
        // horizontalCensorPos.
        _tempPos = horizontalCensorPos = position + transform.right.normalized * horizontalWaterCensorDistance;

        if (isVerticalFloatingOnly.Equals(false))
        {
            if (isDebuging)
            {
                _tempPos.y = waterHeightHorizontalDebug + heightOffset;
                return _tempPos;
            }

            else if (Application.isPlaying)
            {
                _SampleHorizontal.Init(_tempPos, horizontalWaterCensorDistance);
                _tempPos.y = _SampleHorizontal.GetSampleHeight() + OceanRenderer.Instance.SeaLevel + heightOffset;
                return _tempPos;
            }

            else
                return _tempPos;
        }

        else
        {
            // In vertical-only mode this point gets the centre height, which makes the sampled
            // plane level.
            _tempPos.y = centralWaterHeightPos.y;
            return _tempPos;
        }
    }

    private Vector3 GetVerticalWaterHeightPos()
    {
        _tempPos = verticalCensorPos = position + forward.normalized * verticalWaterCensorDistance;

        if (isVerticalFloatingOnly.Equals(false))
        {
            if (isDebuging)
            {
                _tempPos.y = waterHeightVerticalDebug + heightOffset;
                return _tempPos;
            }

            else if (Application.isPlaying)
            {
                _SampleVertical.Init(_tempPos, horizontalWaterCensorDistance);
                _tempPos.y = _SampleVertical.GetSampleHeight() + OceanRenderer.Instance.SeaLevel + heightOffset;
                return _tempPos;
            }

            else
                return _tempPos;
        }

        else
        {
            _tempPos.y = centralWaterHeightPos.y;
            return _tempPos;
        }
    }

    /// <summary>
    /// Sets the limits and friction only; the current forces are not reset.
    /// </summary>
    internal void Setup(float _maxMovementSpeed, float _maxRotationSpeed, float _rotationResistanceForce, float _movementResistanceForce)
    {
        maximumMovementSpeed = _maxMovementSpeed;
        maximumRotationSpeed = _maxRotationSpeed;
        movementFrictionalForce = _movementResistanceForce;
        rotationFrictionalForce = _rotationResistanceForce;
    }

    internal void StopImmediately()
    {
        // Also zeroes the maximum speed, so later MoveForward calls clamp to 0 until Setup runs
        // again.
        maximumMovementSpeed = movementForce = 0;
    }

    internal void MoveForward(float _spd, float _speedUpTimeFactor = 1)
    {
        // Adds speed × factor × dt per call; speed 5 at dt 0.02 adds 0.1 per step before friction.
        movementForce = Mathf.Clamp(movementForce + _spd * _speedUpTimeFactor * Time.deltaTime, 0, maximumMovementSpeed);
    }

    internal void TurnRight(float _spd)
    {
        // Positive turning force turns right, and TurnLeft subtracts by the same rule.
        rotationForce = Mathf.Clamp(rotationForce + _spd * Time.deltaTime, -maximumRotationSpeed, maximumRotationSpeed);
    }

    internal void TurnLeft(float _spd)
    {
        rotationForce = Mathf.Clamp(rotationForce - _spd * Time.deltaTime, -maximumRotationSpeed, maximumRotationSpeed);
    }

    internal void LookAt(Vector3 _target, float _spd, float _frontBuffer)
    {
        // Right or Left from GetSideOf steers toward the target; any other result leaves
        // rotationForce unchanged.
        switch (Common.Helper.GetSideOf(_target, position, forward, Vector3.up, _frontBuffer))
        {
            case Common.DirectionSide.Right:
                TurnRight(_spd);
                break;

            case Common.DirectionSide.Left:
                TurnLeft(_spd);
                break;
        }
    }

    internal void TurnSideTo(Vector3 _target, float _spd, float _frontBuffer)
    {
        // Finds which side the target is on, then turns the offset from target to body by 90°
        // about the target (−90° if it is on the right).
        _isRightSide = Common.Helper.GetSideOf(_target, position, forward, Vector3.up) == Common.DirectionSide.Right;

        // Example: body at origin, target at (10,0,0) on the right; offset (-10,0,0) turned by
        // −90° gives (0,0,-10), so the reference point is (10,0,-10).
        _newDir = _target + Quaternion.Euler(0, _isRightSide ? -90 : 90, 0) * (position - _target);

        // Unlike LookAt, the side is judged from the reference point instead of from the body's
        // own position.
        switch (Common.Helper.GetSideOf(_target, _newDir, forward, Vector3.up, _frontBuffer))
        {
            case Common.DirectionSide.Right:
                TurnRight(_spd);
                break;

            case Common.DirectionSide.Left:
                TurnLeft(_spd);
                break;
        }
    }

    internal float GetSpeed()
    {
        // Returns the current forward force, not the maximum.
        return movementForce;
    }

    internal void SetFloatingVerticalOnlyState(bool _newState)
    {
        isVerticalFloatingOnly = _newState;
    }
}
