using Common;
using UnityEngine;

/// <summary>
/// The third-person camera rig. This object follows its target (the player) at head height and turns
/// with the look input around the vertical axis; the main camera, its child, pitches up and down and
/// sits behind it on the shoulder the settings choose. A shake turns the camera by a small random
/// angle. The static members mirror the main camera's transform after each update, so other scripts
/// read them without touching the camera.
/// </summary>
public class CameraController : MonoBehaviour
{
    public static CameraController instance;

    #region Main camera mirrors
    public static Camera main;
    public static Transform trans;
    public static Vector3 position;
    public static Vector3 forward;
    public static Vector3 right;
    public static Vector3 up;
    #endregion

    [Header("Settings")]
    [SerializeField] private float targetHeight = 1.6f;
    [SerializeField] private float distance = 4f;
    [SerializeField] private float shoulderOffset = 0.6f;
    [SerializeField] private float minPitch = -40f;
    [SerializeField] private float maxPitch = 70f;
    /// <summary>
    /// Degrees per unit of mouse look, times the camera sensitivity setting (1-20).
    /// </summary>
    [SerializeField] private float mouseLookSpeed = 0.01f;
    /// <summary>
    /// Degrees per second at full stick, times the camera rotation speed setting (1-10).
    /// </summary>
    [SerializeField] private float gamepadLookSpeed = 30f;

    [Header("Info")]
    [SerializeField] private bool isWorking = true;
    [SerializeField] private float yaw;
    [SerializeField] private float pitch;
    [SerializeField] private float lockTimeLeft;
    [SerializeField] private float shakeIntensity;
    [SerializeField] private float shakeDuration;
    [SerializeField] private float shakeTimeLeft;
    [SerializeField] private Vector3 shakeOffset;

    private Camera mainCamera;
    private Transform target;
    private Vector3 timedShake;
    private int lastTurnFrame = -1;

    /// <summary>
    /// The camera this rig carries.
    /// </summary>
    public Camera MainCamera
    {
        get { return mainCamera; }
    }

    /// <summary>
    /// The view's pitch (x, positive looking down) and yaw (y), each in 0..360.
    /// </summary>
    public Vector3 LocalEulerAngles
    {
        get { return new Vector3(Mathf.Repeat(pitch, 360f), Mathf.Repeat(yaw, 360f), 0f); }
    }

    private void Awake()
    {
        instance = this;
        mainCamera = GetComponentInChildren<Camera>(true);

        // Starts from the pose the scene gave the rig and its camera.
        yaw = transform.eulerAngles.y;
        pitch = Mathf.Clamp(Mathf.DeltaAngle(0f, mainCamera.transform.localEulerAngles.x), minPitch, maxPitch);

        CacheCamera();
    }

    private void OnEnable()
    {
        instance = this;
    }

    /// <summary>
    /// Called by the player every frame, and by the ship while the player is aboard. Look input and
    /// shake are taken once a frame; the follow is redone on each call, so a call made after the ship
    /// moved the player in the same frame catches up with it. While the rig is disabled (fly cam) or
    /// not working (photo mode) the camera is left alone and only the mirrors are refreshed.
    /// </summary>
    public void ManualUpdate()
    {
        if (enabled && isWorking)
        {
            if (lastTurnFrame != Time.frameCount)
            {
                lastTurnFrame = Time.frameCount;
                Turn();
                UpdateShake();
            }

            Follow();
        }

        CacheCamera();
    }

    /// <summary>
    /// Puts the rig at the given target position at once, as when the player is moved.
    /// </summary>
    public void MoveCameraNow(Vector3 targetPosition)
    {
        transform.position = targetPosition + Vector3.up * targetHeight;
        CacheCamera();
    }

    /// <summary>
    /// The look input is ignored for the given seconds (real time). A new lock replaces the time
    /// left.
    /// </summary>
    public void LockCamera(float lockTime)
    {
        lockTimeLeft = lockTime;
    }

    public void SetIsWorking(bool newState)
    {
        isWorking = newState;
    }

    public bool IsWorking()
    {
        return isWorking;
    }

    /// <summary>
    /// The camera follows the player again.
    /// </summary>
    public void SetTargetToDefault()
    {
        target = Player.instance.transform;
    }

    /// <summary>
    /// Shakes the camera by up to intensity degrees, fading out over duration seconds. A new shake
    /// replaces the one running.
    /// </summary>
    public void ShakeCamera(float intensity, float duration = 0.5f)
    {
        shakeIntensity = intensity;
        shakeDuration = duration;
        shakeTimeLeft = duration;
    }

    /// <summary>
    /// A turn (degrees about x, y, z) kept on the camera until it is set again; zero removes it.
    /// </summary>
    public void SetShakeOffset(Vector3 offset)
    {
        shakeOffset = offset;
    }

    /// <summary>
    /// Whether the point lies in front of the main camera's plane.
    /// </summary>
    public static bool IsFrontOfTheCamera(Vector3 point)
    {
        return main.WorldToViewportPoint(point).z > 0f;
    }

    private void Turn()
    {
        if (lockTimeLeft > 0f)
        {
            lockTimeLeft = Mathf.Max(0f, lockTimeLeft - Time.unscaledDeltaTime);
            return;
        }

        // Look already carries the device factor and the inverted axes. A mouse gives a distance per
        // frame; a stick gives a rate, so only it is scaled by the frame time.
        Vector2 _turn;
        if (InputListener.instance.inputMode.Equals(InputMode.KeyboardMouse))
        {
            _turn = InputListener.instance.Look * (SettingsManager.instance.gameSetting.cameraSensitivity * mouseLookSpeed);
        }
        else
        {
            _turn = InputListener.instance.Look * (SettingsManager.instance.gameSetting.cameraRotationSpeed * gamepadLookSpeed * Time.deltaTime);
        }

        yaw = Mathf.Repeat(yaw + _turn.x, 360f);
        pitch = Mathf.Clamp(pitch - _turn.y, minPitch, maxPitch);
    }

    private void UpdateShake()
    {
        if (shakeTimeLeft > 0f)
        {
            shakeTimeLeft = Mathf.Max(0f, shakeTimeLeft - Time.deltaTime);
            timedShake = Random.insideUnitSphere * shakeIntensity * (shakeTimeLeft / shakeDuration);
        }
        else
        {
            timedShake = Vector3.zero;
        }
    }

    private void Follow()
    {
        if (target == null)
        {
            SetTargetToDefault();
        }

        transform.position = target.position + Vector3.up * targetHeight;
        transform.rotation = Quaternion.Euler(0f, yaw, 0f);

        float _side = SettingsManager.instance.gameSetting.isCameraLeftSide ? -shoulderOffset : shoulderOffset;
        Quaternion _pitch = Quaternion.Euler(pitch, 0f, 0f);
        mainCamera.transform.localPosition = _pitch * new Vector3(_side, 0f, -distance);
        mainCamera.transform.localRotation = _pitch * Quaternion.Euler(shakeOffset + timedShake);
    }

    private void CacheCamera()
    {
        main = mainCamera;
        trans = mainCamera.transform;
        position = trans.position;
        forward = trans.forward;
        right = trans.right;
        up = trans.up;
    }
}
