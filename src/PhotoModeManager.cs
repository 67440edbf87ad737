/*
 * Runs a free-flying photo camera while the game is paused. ShowPanel stops game time, hides the
 * HUD and cursor, enables the Cinemachine camera and records the starting pose. Each frame
 * UpdateCamera then moves and turns the camera from input on unscaled time, keeping it within
 * maxFarDistance of the player. Pressing jump hides the photo GUI and requests a capture. On Steam
 * builds the saved file is also added to the Steam screenshot library. HidePanel restores game
 * time, the HUD and the recorded camera pose.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using System.IO;
using Cinemachine;
using UnityEngine.UI;
using Steamworks;

public class PhotoModeManager : MonoBehaviour
{
    #region SINGLETON PATTERN
    public static PhotoModeManager instance;

    #endregion

    [Header("Settings")]
    [SerializeField] private float cameraSensitivity = 90;
    [SerializeField] private float normalMoveSpeed = 10;
    [SerializeField] private float smoothSpeed = 1f;
    /// <summary>
    /// Radius around the player that the camera target may not leave.
    /// </summary>
    [SerializeField] private float maxFarDistance = 15f;

    [Header("Referances")]
    [SerializeField] private CanvasGroup canvas;
    [SerializeField] private GameObject gui;
    [SerializeField] private Transform camTrans;
    [SerializeField] private CinemachineVirtualCamera virtualCamera;
    [SerializeField] private CinemachineCollider virtualCameraCollider;
    [SerializeField] private TextMeshProUGUI mainInstructionText;
    [SerializeField] private Image mainInstructionBg;
    [SerializeField] private TextMeshProUGUI sideInstructionText;

    private string newPhotoFilePath;
    private bool takePhoto;
    /// <summary>
    /// One-frame flags consumed by Update: takePhoto triggers the capture, and showGui brings the
    /// GUI back on the following frame.
    /// </summary>
    private bool showGui;
    /// <summary>
    /// Accumulated yaw and pitch relative to startEuler; pitch is clamped to the range -90 to 90.
    /// </summary>
    private float rotationX;
    private float rotationY;
    private Vector3 startEuler;
    private Vector3 verticalMove;
    private Vector3 targetPos;
    private Vector3 nextTargetPos;
    private Quaternion targetRot;
    /// <summary>
    /// Read from the HUD rect once in OnEnable and reported to Steam as the screenshot's width and
    /// height.
    /// </summary>
    private Vector2 screenSize;
    RectTransform hud;
    private ScreenshotHandle m_ScreenshotHandle;
    /// <summary>
    /// Pose recorded on entry and put back by HidePanel.
    /// </summary>
    private Vector3 defaultPos;
    private Quaternion defaultRot;
    Vector3 _direction;

    void OnEnable()
    {
        instance = this;

        // Requires GameCanvasManager.instance to be assigned before this component is enabled.
        hud = GameCanvasManager.instance.GetComponent<RectTransform>();
        screenSize.x = hud.sizeDelta.x;
        screenSize.y = hud.sizeDelta.y;
    }

    void Update()
    {
        if (IsVisible())
        {
            UpdateCamera();

            if (showGui)
            {
                ShowGui();
            }

            if (takePhoto)
            {
                TakePhoto();
            }

        }
    }

    private void UpdateCamera()
    {
        Player.instance.LockMovement();

        // Interaction moves up and secondary moves down, at half the normal speed; interaction
        // wins if both are held.
        if (InputListener.instance.interactionButton.IsPressing)
        {
            verticalMove = Vector3.up * 0.5f;
        }
        else if (InputListener.instance.secondaryButton.IsPressing)
        {
            verticalMove = -Vector3.up * 0.5f;
        }
        else
        {
            verticalMove = Vector3.zero;
        }

        // The candidate is built from the previous target, not the smoothed camera position.
        // Unscaled time keeps movement working while game speed is 0.
        nextTargetPos = targetPos;
        nextTargetPos += camTrans.forward * normalMoveSpeed * InputListener.instance.Move.y * Time.unscaledDeltaTime;
        nextTargetPos += camTrans.right * normalMoveSpeed * InputListener.instance.Move.x * Time.unscaledDeltaTime;
        nextTargetPos += verticalMove * normalMoveSpeed * Time.unscaledDeltaTime;

        // A candidate at or beyond the limit is pulled back onto the sphere in the same direction;
        // with the player at the origin, a limit of 15 and a candidate at (20,0,0), the target
        // becomes (15,0,0).
        if (Common.Helper.GetDistance(nextTargetPos, Player.instance.position) < maxFarDistance)
        {
            targetPos = nextTargetPos;
        }
        else
        {
            _direction = (nextTargetPos - Player.instance.position).normalized;
            targetPos = Player.instance.position + _direction * maxFarDistance;
        }

        // With smoothSpeed 1 and a 0.016 s frame, the camera covers 1.6% of the remaining gap each
        // frame, which gives an easing approach.
        camTrans.position = Vector3.Lerp(camTrans.position, targetPos, smoothSpeed * Time.unscaledDeltaTime);

        rotationX += InputListener.instance.Look.x * cameraSensitivity * Time.unscaledDeltaTime;
        rotationY += InputListener.instance.Look.y * cameraSensitivity * Time.unscaledDeltaTime;
        rotationY = Mathf.Clamp(rotationY, -90f, 90f);

        // Yaw turns about world up and is applied to the starting orientation, and pitch then
        // turns about the local left axis, so looking around never rolls the view.
        targetRot = Quaternion.AngleAxis(rotationX, Vector3.up) * Quaternion.Euler(startEuler);
        targetRot *= Quaternion.AngleAxis(rotationY, Vector3.left);

        camTrans.rotation = Quaternion.Slerp(camTrans.rotation, targetRot, smoothSpeed * Time.unscaledDeltaTime);
        // Cancels any roll left over from the slerp, keeping the horizon level.
        camTrans.Rotate(0f, 0f, -camTrans.rotation.eulerAngles.z);

        if (InputListener.instance.jumpButton.IsPressedDown)
        {
            // This runs before Update checks takePhoto, so the capture is requested in the same
            // frame the GUI is hidden, and the GUI returns on the next frame.
            PrepareForPhoto();
        }

        if (InputListener.instance.menuButton.IsPressedDown)
        {
            HidePanel();
        }
    }

    private void TakePhoto()
    {
        takePhoto = false;
        SoundManager.instance.GameAudioPlayer.Play(Common.SoundType.TakePhoto);
        // Files go to persistentDataPath as PNGs named from the current UTC time.
        newPhotoFilePath = string.Format("{0}/{1}.png", Application.persistentDataPath, Common.Helper.ConvertDateTimeToString(System.DateTime.UtcNow));
        ScreenCapture.CaptureScreenshot(newPhotoFilePath);
        if (SettingsManager.instance.data.portType.Equals(Common.PortType.Steam) && SteamManager.Initialized)
        {
            StartCoroutine(AddScreenshotToLibrary());
        }
        showGui = true;
    }

    /// <summary>
    /// CaptureScreenshot writes the file later, so this polls once per frame until the file exists
    /// and only then registers it with Steam.
    /// </summary>
    private IEnumerator AddScreenshotToLibrary()
    {
        while (true)
        {
            if (File.Exists(newPhotoFilePath))
            {
                m_ScreenshotHandle = SteamScreenshots.AddScreenshotToLibrary(newPhotoFilePath, "", (int)screenSize.x, (int)screenSize.y);
                break;
            }
            yield return null;
        }
    }

    private void ShowGui()
    {
        showGui = false;
        gui.SetActive(true);
    }

    private void SetupStartPoint()
    {
        // Resets the accumulators and uses the current camera orientation as the base, applies one
        // frame of look input, then records the resulting pose for HidePanel to restore.
        rotationX = rotationY = 0;
        verticalMove = Vector3.zero;
        startEuler = camTrans.eulerAngles;
        targetPos = camTrans.position;
        targetRot = camTrans.rotation;

        rotationX += InputListener.instance.Look.x * cameraSensitivity * Time.unscaledDeltaTime;
        rotationY += InputListener.instance.Look.y * cameraSensitivity * Time.unscaledDeltaTime;
        rotationY = Mathf.Clamp(rotationY, -90f, 90f);

        camTrans.rotation = Quaternion.AngleAxis(rotationX, Vector3.up) * Quaternion.Euler(startEuler);
        camTrans.rotation *= Quaternion.AngleAxis(rotationY, Vector3.left);

        defaultPos = camTrans.position;
        defaultRot = camTrans.rotation;

        virtualCamera.LookAt = Player.instance.Head;
    }

    private void UpdateInstructions()
    {

        // The main line shows the take-photo and close actions; the side line lists move, rotate,
        // up and down.
        Common.Helper.SetTextMeshProUGUI(string.Format("{0}   {1}", Common.Helper.GetInteractionText(Common.Keyword.OnlyButtonAndAction, Common.Keyword.TakePhotoInteraction, Common.Buttons.Jump), Common.Helper.GetInteractionText(Common.Keyword.OnlyButtonAndAction, Common.Keyword.CloseInteraction, Common.Buttons.Menu)), ref mainInstructionBg, ref mainInstructionText);
        sideInstructionText.SetText(string.Format("{0}   {1}   {2}   {3}",
        Common.Helper.GetInteractionText(Common.Keyword.OnlyButtonAndAction, Common.Keyword.MoveInteraction, Common.Buttons.Move),
        Common.Helper.GetInteractionText(Common.Keyword.OnlyButtonAndAction, Common.Keyword.Rotate, Common.Buttons.Look),
        Common.Helper.GetInteractionText(Common.Keyword.OnlyButtonAndAction, Common.Keyword.UpInteraction, Common.Buttons.Interaction),
        Common.Helper.GetInteractionText(Common.Keyword.OnlyButtonAndAction, Common.Keyword.DownInteraction, Common.Buttons.SecondaryInteraction)
        ), true);
    }

    public void PrepareForPhoto()
    {
        gui.SetActive(false);
        takePhoto = true;
    }

    public bool IsVisible()
    {
        // Photo mode counts as active only at an alpha of exactly 1.
        return canvas.alpha == 1;
    }

    public void ShowPanel()
    {
        // Setting alpha first makes IsVisible true, so the next Update starts driving the camera.
        canvas.alpha = 1;
        TimeManager.instance.SetGameSpeed(0);
        CameraController.instance.SetIsWorking(false);
        GameCanvasManager.instance.SetVisible(false);
        CursorController.instance.SetVisible(false);
        virtualCamera.enabled = true;
        virtualCameraCollider.enabled = true;
        SetupStartPoint();
        UpdateInstructions();

        PlayerData.instance.HasBeenUsedPhotoMode = true;
    }

    public void HidePanel()
    {
        canvas.alpha = 0;
        CameraController.instance.SetIsWorking(true);
        // The HUD comes back only if the HUD setting is on.
        GameCanvasManager.instance.SetVisible(SettingsManager.instance.gameSetting.HUD);
        TimeManager.instance.SetGameSpeed(1);
        virtualCamera.enabled = false;
        virtualCameraCollider.enabled = false;
        camTrans.position = defaultPos;
        camTrans.rotation = defaultRot;
        CameraOptimizer.instance.OptimizeNow();
    }

}
