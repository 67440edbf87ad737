/*
 * Controls cinematic overlays and camera switching: black and white fade screens, letterbox
 * borders, and the main versus the cinematic camera. Because it runs in edit mode as well,
 * OnEnable registers the static instance and resets everything to gameplay defaults there too. The
 * public setters are how other code changes these states.
 */
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent]
[ExecuteAlways]
public class TimelineAsistantReciver : MonoBehaviour
{
    public static TimelineAsistantReciver instance;

    [Header("Referances")]
    [SerializeField] CanvasGroup BlackScreenImage = null;
    [SerializeField] CanvasGroup WhiteScreenImage = null;
    [SerializeField] RectTransform CinematicBorderTop = null;
    [SerializeField] RectTransform CinematicBorderBottom = null;
    [SerializeField] CanvasGroup CinematicBorderTopCanvas = null;
    [SerializeField] CanvasGroup CinematicBorderBottomCanvas = null;
    [SerializeField] GameObject MainCamera = null;
    [SerializeField] GameObject CinematicCamera = null;

    [Header("Settings")]
    [SerializeField] float CinematicBordersHeight = 125;

    [Header("Debug")]
    [SerializeField] bool isDebuging = false;

    [SerializeField] [Range(0.000f, 1.000f)] float BlackScreenAlpha = 0;
    [SerializeField] [Range(0.000f, 1.000f)] float WhiteScreenAlpha = 0;
    [SerializeField] [Range(0, 100)] float CinematicBorderCoverage = 0;

    void OnEnable()
    {
        // The most recently enabled instance becomes the static reference.
        instance = this;

        SetBlackScreenAlpha(0);
        SetWhiteScreenAlpha(0);
        SetCinematicBorderCoverage(0);

        SetMainCameraActive(true);
        SetCinematicCameraActive(false);
    }
    public void SetBlackScreenAlpha(float newAlpha)
    {
        BlackScreenImage.alpha = newAlpha;
    }
    public void SetWhiteScreenAlpha(float newAlpha)
    {
        WhiteScreenImage.alpha = newAlpha;
    }
    /// <summary>
    /// coveragePerc runs from 0 to 100. The borders are invisible at 0 and move inward as it grows.
    /// Example: a height of 125 with coverage 40 puts the top border at y 75 and the bottom at y
    /// -75, and coverage 100 puts both at 0.
    /// </summary>
    public void SetCinematicBorderCoverage(float coveragePerc)
    {
        CinematicBorderTopCanvas.alpha = coveragePerc > 0 ? 1 : 0;
        CinematicBorderBottomCanvas.alpha = coveragePerc > 0 ? 1 : 0;
        CinematicBorderTop.anchoredPosition = new Vector2(0, GetValFromMax(CinematicBordersHeight, 100 - coveragePerc));
        CinematicBorderBottom.anchoredPosition = new Vector2(0, -GetValFromMax(CinematicBordersHeight, 100 - coveragePerc));
    }
    /// <summary>
    /// Returns input percent of max, so 60 percent of 125 gives 75.
    /// </summary>
    float GetValFromMax(float max, float input)
    {
        return (max * input) / 100;
    }
    public void SetMainCameraActive(bool newState)
    {
        MainCamera.SetActive(newState);

        // Only on activation, the camera returned by Camera.main has its local rotation reset to
        // identity.
        if (newState)
            Camera.main.transform.localRotation = Quaternion.identity;
    }
    public void SetCinematicCameraActive(bool newState)
    {
        CinematicCamera.SetActive(newState);
    }

    void OnDrawGizmos()
    {
        // In the editor, the preview sliders drive the overlays on every gizmo redraw, without
        // entering play mode.
        if (isDebuging)
        {
            SetBlackScreenAlpha(BlackScreenAlpha);
            SetWhiteScreenAlpha(WhiteScreenAlpha);
            SetCinematicBorderCoverage(CinematicBorderCoverage);
        }
    }
}
