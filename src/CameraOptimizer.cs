using UnityEngine;

/// <summary>
/// Sits on the main camera and fits its view distance to the settings. With automatic optimization
/// on, the far clip plane follows the quality level (a shorter view at lower levels); with it off,
/// the camera keeps the view distance the scene gave it.
/// </summary>
[RequireComponent(typeof(Camera))]
public class CameraOptimizer : MonoBehaviour
{
    public static CameraOptimizer instance;

    /// <summary>
    /// The far clip plane for each quality level, from Fastest (0) to Fantastic (5).
    /// </summary>
    [Header("Settings")]
    [SerializeField] private float[] viewDistanceByQuality = { 300f, 500f, 800f, 1200f, 1600f, 2000f };

    [Header("Info")]
    [SerializeField] private float defaultViewDistance;

    private Camera cam;

    private void Awake()
    {
        instance = this;
        cam = GetComponent<Camera>();
        defaultViewDistance = cam.farClipPlane;
    }

    private void OnEnable()
    {
        instance = this;
    }

    private void Start()
    {
        OptimizeNow();
    }

    /// <summary>
    /// Applies the current settings to the camera. Called again whenever the settings may have
    /// changed (menu closed, quality changed, photo mode left).
    /// </summary>
    public void OptimizeNow()
    {
        if (SettingsManager.instance.gameSetting.autoOptimization)
        {
            int _level = Mathf.Clamp(QualitySettings.GetQualityLevel(), 0, viewDistanceByQuality.Length - 1);
            cam.farClipPlane = viewDistanceByQuality[_level];
        }
        else
        {
            cam.farClipPlane = defaultViewDistance;
        }
    }
}
