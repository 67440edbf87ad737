/*
 * Shows or hides a panel by setting its canvas group alpha to 1 or 0, sets an image fill from a
 * caller's fraction, and exposes the latest enabled instance through a static field.
 */
using Common;
using UnityEngine;
using UnityEngine.UI;

[ExecuteAlways]
public class BoneModeTimerManager : MonoBehaviour
{
    public static BoneModeTimerManager instance;

    [Header("Referances")]
    [SerializeField] private CanvasGroup canvas;
    [SerializeField] private Image changerImage;

    public CanvasGrupHighlighter highlighter;

    void OnEnable()
    {
        instance = this;
    }

    public void SetPercentage(float _percentage)
    {
        changerImage.fillAmount = _percentage;
    }

    public void ShowPanel()
    {
        highlighter.enabled = false;
        canvas.alpha = 1f;
    }

    public void Hidepanel()
    {
        highlighter.enabled = false;
        canvas.alpha = 0f;
    }

    public bool IsVisible()
    {
        // Only an exact alpha of 1 counts as shown, and both show and hide switch the highlighter
        // off.
        return canvas.alpha == 1;
    }

}
