using UnityEngine;

/// <summary>
/// Debug free camera. While active it keeps breath, health, hunger and thirst full. Holding the
/// right mouse button flies the camera.
/// </summary>
public class FlyCam : MonoBehaviour
{
    public static FlyCam instance;

    [Header("Settings")]
    [SerializeField] private bool isActive = false;
    [SerializeField] private float cameraSensitivity = 90;
    [SerializeField] private float normalMoveSpeed = 10;
    [SerializeField] private float slowMoveFactor = 0.25f;
    [SerializeField] private float fastMoveFactor = 3;
    [SerializeField] private float smoothSpeed = 1f;

    private float rotationX;
    private float rotationY;

    private Vector3 startEuler;
    private Vector3 verticalMove;

    private Quaternion targetRot;
    private Vector3 targetPos;
    private Vector3 posVelocity;

    private void Awake() => instance = this;
    private void OnEnable() => instance = this;

    private void Update()
    {
        if (isActive)
        {
            // Called every frame while active, so the 0.25 lock is renewed continuously.
            Player.instance.LockSlot(0.25f);

            if (Input.GetMouseButton(1))
            {
                Player.instance.LockMovement(0.25f);

                // Resets Camera.main's local rotation so only this transform steers the view while
                // flying.
                Camera.main.transform.transform.localRotation = Quaternion.identity;

                if (Input.GetKey(KeyCode.Q))
                    verticalMove = transform.up * 0.5f;
                else if (Input.GetKey(KeyCode.E))
                    verticalMove = -transform.up * 0.5f;
                else
                    verticalMove = Vector3.zero;

                // Shift multiplies speed by fastMoveFactor and Control by slowMoveFactor. Shift
                // wins if both are held. With the defaults, full input gives 30, 2.5 or 10 units
                // per second.
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    targetPos += (transform.forward * (normalMoveSpeed * fastMoveFactor) * InputListener.instance.Move.y) * Time.deltaTime;
                    targetPos += (transform.right * (normalMoveSpeed * fastMoveFactor) * InputListener.instance.Move.x) * Time.deltaTime;
                    targetPos += (verticalMove * (normalMoveSpeed * fastMoveFactor)) * Time.deltaTime;
                }
                else if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
                {
                    targetPos += (transform.forward * (normalMoveSpeed * slowMoveFactor) * InputListener.instance.Move.y) * Time.deltaTime;
                    targetPos += (transform.right * (normalMoveSpeed * slowMoveFactor) * InputListener.instance.Move.x) * Time.deltaTime;
                    targetPos += (verticalMove * (normalMoveSpeed * slowMoveFactor)) * Time.deltaTime;
                }
                else
                {
                    targetPos += (transform.forward * normalMoveSpeed * InputListener.instance.Move.y) * Time.deltaTime;
                    targetPos += (transform.right * normalMoveSpeed * InputListener.instance.Move.x) * Time.deltaTime;
                    targetPos += (verticalMove * normalMoveSpeed) * Time.deltaTime;
                }

                // targetPos accumulates input, and the transform eases toward it over roughly
                // smoothSpeed seconds.
                transform.position = Vector3.SmoothDamp(transform.position, targetPos, ref posVelocity, smoothSpeed);

                rotationX += InputListener.instance.Look.x * cameraSensitivity * Time.deltaTime;
                rotationY += InputListener.instance.Look.y * cameraSensitivity * Time.deltaTime;
                // Pitch is limited to straight up or down so the view cannot flip over.
                rotationY = Mathf.Clamp(rotationY, -90, 90);

                // Applied in order: yaw around world up, then the orientation captured at
                // activation, then pitch about local left.
                targetRot = Quaternion.AngleAxis(rotationX, Vector3.up);
                targetRot *= Quaternion.Euler(startEuler);
                targetRot *= Quaternion.AngleAxis(rotationY, Vector3.left);

                // smoothSpeed * deltaTime is a per-frame fraction, so turning eases in rather than
                // snapping.
                transform.localRotation = Quaternion.Slerp(transform.localRotation, targetRot, smoothSpeed * Time.deltaTime);
            }
            else
            {
                // When not flying, the camera turns 10% per call toward the player's head. While
                // driving, FixedUpdate does this instead.
                if (Player.instance.drivingVehicleType == Common.VehicleType.None)
                    Camera.main.transform.rotation = Quaternion.Slerp(Camera.main.transform.rotation, Quaternion.LookRotation(Player.instance.Head.position - Camera.main.transform.position, Vector3.up), 0.1f);
            }

            BreathBar.instance.loadingBar.Value = 100;
            BreathBar.instance.loadingBar.SetVisible(false);
            PlayerData.instance.SetHealth(100);
            PlayerData.instance.SetHunger(100);
            PlayerData.instance.SetThirst(100);
        }
    }

    private void FixedUpdate()
    {
        if (isActive && !Input.GetMouseButton(1) && Player.instance.drivingVehicleType != Common.VehicleType.None)
            Camera.main.transform.rotation = Quaternion.Slerp(Camera.main.transform.rotation, Quaternion.LookRotation(Player.instance.Head.position - Camera.main.transform.position, Vector3.up), 0.1f);
    }

    /// <summary>
    /// Starts from the current pose so enabling the fly camera does not jump. Look input at that
    /// moment is folded in as well.
    /// </summary>
    private void SetupStartPoint()
    {
        startEuler = transform.localEulerAngles;
        targetPos = transform.position;

        // Euler angeları tekrar yerleştirme
        rotationX = InputListener.instance.Look.x * cameraSensitivity * Time.deltaTime;
        rotationY = InputListener.instance.Look.y * cameraSensitivity * Time.deltaTime;
        rotationY = Mathf.Clamp(rotationY, -90, 90);

        transform.localRotation = Quaternion.AngleAxis(rotationX, Vector3.up);
        transform.localRotation *= Quaternion.Euler(startEuler);
        transform.localRotation *= Quaternion.AngleAxis(rotationY, Vector3.left);
    }

    public void SetState(bool newState)
    {
        isActive = newState;

        if (newState == true)
            SetupStartPoint();
        else
            Camera.main.transform.localRotation = Quaternion.identity;
    }

    public bool IsActive()
    {
        return isActive;
    }
}
