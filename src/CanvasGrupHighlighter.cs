using UnityEngine;

/// <summary>
/// Draws the eye to a HUD element while enabled: its CanvasGroup's alpha pulses between minAlpha
/// and full of the alpha it had when the highlight began, pulseSpeed times a second, on unscaled
/// time. Disabling puts that alpha back, so callers turn it off before they set the alpha.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class CanvasGrupHighlighter : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField, Range(0f, 1f)] private float minAlpha = 0.25f;
    [SerializeField] private float pulseSpeed = 1.5f;

    private CanvasGroup canvasGroup;
    private float baseAlpha;
    private float pulseTime;

    private void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
    }

    private void OnEnable()
    {
        baseAlpha = canvasGroup.alpha;
        pulseTime = 0f;
    }

    private void Update()
    {
        pulseTime += Time.unscaledDeltaTime;
        // PingPong runs 0..1..0 once a cycle; the pulse starts at full alpha.
        canvasGroup.alpha = baseAlpha * Mathf.Lerp(1f, minAlpha, Mathf.PingPong(pulseTime * pulseSpeed * 2f, 1f));
    }

    private void OnDisable()
    {
        canvasGroup.alpha = baseAlpha;
    }
}
