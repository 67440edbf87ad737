/*
 * Lets a Timeline drive player, HUD and camera state by animating the serialized fields. Every
 * LateUpdate pushes the current values to Player, GameCanvasManager and TimelineAsistantReciver,
 * in edit mode as well, so previews apply. Cameras are switched only when isCinematicCameraActive
 * differs from isCinematicCameraActivePrev. Enabling forces the cinematic camera on, and disabling
 * returns control to the main camera.
 */
using UnityEngine;

[ExecuteAlways]
public class TimelineAsistantSignal : MonoBehaviour
{
    #region  Variables
    [Header("Player Settings")]
    [SerializeField] bool isPlayerHidden;
    [SerializeField] bool isPlayerDisabled;
    [SerializeField] bool isPlayerMovementLocked;
    [SerializeField] bool isPlayerSlotLocked;

    [Header("HUD Settings")]
    [SerializeField] bool isHUDHidden;
    [SerializeField, Range(0, 1)] float BlackScreenAlpha;
    [SerializeField, Range(0, 1)] float WhiteScreenAlpha;
    [SerializeField, Range(0, 100)] float CinematicBorderCoverage;

    [Header("Camera Settings")]
    [SerializeField] bool isCinematicCameraActive;
    bool isCinematicCameraActivePrev;
    #endregion

    #region MonoBehaviour & Unity Events
    void LateUpdate()
    {
        #region Player   
        if (Player.instance != null)
        {
            if (isPlayerMovementLocked)
            {
                // Each lock lasts 0.25 seconds and is renewed every frame, so it lapses shortly
                // after the flag is cleared or this component stops updating.
                Player.instance?.LockMovement(0.25f);
            }

            if (isPlayerSlotLocked)
            {
                Player.instance?.LockSlot(0.25f);
            }

            Player.instance.SetVisible(!isPlayerHidden);
            Player.instance.gameObject.SetActive(!isPlayerDisabled);
        }
        #endregion

        #region HUD
        GameCanvasManager.instance.SetVisible(!isHUDHidden);

        TimelineAsistantReciver.instance.SetBlackScreenAlpha(BlackScreenAlpha);
        TimelineAsistantReciver.instance.SetWhiteScreenAlpha(WhiteScreenAlpha);
        TimelineAsistantReciver.instance.SetCinematicBorderCoverage(CinematicBorderCoverage);
        #endregion

        #region Camera
        if (isCinematicCameraActive != isCinematicCameraActivePrev)
        {
            UpdateCameras();
        }

        // Music is muted only in play mode, with the call repeated each frame while the cinematic
        // camera is active.
        if (isCinematicCameraActive && Application.isPlaying)
        {
            MusicManager.instance.MuteMusic(0.5f);
        }
        #endregion
    }

    void UpdateCameras()
    {
        // Recording the value first stops LateUpdate from repeating the same switch on the next
        // frame.
        isCinematicCameraActivePrev = isCinematicCameraActive;

        if (isCinematicCameraActive)
        {
            TimelineAsistantReciver.instance.SetMainCameraActive(false);
            TimelineAsistantReciver.instance.SetCinematicCameraActive(true);
        }
        else
        {
            TimelineAsistantReciver.instance.SetCinematicCameraActive(false);
            TimelineAsistantReciver.instance.SetMainCameraActive(true);
        }
    }

    void OnEnable()
    {
        isCinematicCameraActive = true;
        UpdateCameras();
    }

    void OnDisable()
    {
        isCinematicCameraActive = false;
        UpdateCameras();
    }
    #endregion
}
