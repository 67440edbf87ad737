using UnityEngine;

/// <summary>
/// The small busy icon shown while saving or loading. Show keeps it visible for the given seconds,
/// so a caller that shows it every frame keeps it up until it stops.
/// </summary>
public class LoadingIcon : MonoBehaviour
{
    public static LoadingIcon instance;

    [Header("Referances")]
    [SerializeField] private CanvasGroup canvas;

    [Header("Info")]
    [SerializeField] private float visibleTimeLeft;

    private void Awake()
    {
        instance = this;
        canvas.alpha = 0;
    }

    private void OnEnable()
    {
        instance = this;
    }

    /// <summary>
    /// Shows the icon for visibleTime seconds from now. A later call replaces the time left.
    /// </summary>
    public void Show(float visibleTime)
    {
        visibleTimeLeft = visibleTime;
        canvas.alpha = 1;
    }

    /// <summary>
    /// Counts down on unscaled time, since saving and loading also happen while the game is paused.
    /// </summary>
    private void Update()
    {
        if (visibleTimeLeft > 0f)
        {
            visibleTimeLeft -= Time.unscaledDeltaTime;

            if (visibleTimeLeft <= 0f)
            {
                visibleTimeLeft = 0f;
                canvas.alpha = 0;
            }
        }
    }
}
