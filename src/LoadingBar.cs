/*
 * Draws a progress bar whose Value is clamped between 0 and Total and sets the inner bar's width
 * in proportion. It can also write the progress as a count over the total.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingBar : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField]
    private RectTransform innerBar;
    [SerializeField]
    private RectTransform backgroundBar;
    [SerializeField]
    private CanvasGroup canvas;
    [Header("Display")]
    [SerializeField]
    private bool hasDisplayText;
    [SerializeField, DrawIf("hasDisplayText", true)]
    private TextMeshProUGUI displayText;
    /// <summary>
    /// Nothing here sets it, so it must be set before Value is assigned; the clamp and the width
    /// division both use it.
    /// </summary>
    [HideInInspector]
    public float Total;

    public float Value
    {
        get { return _value; }
        set
        {
            // Clamps to the range 0 to Total before redrawing.
            if (value < 0)
            {
                _value = 0;
            }
            else if (value > Total)
            {
                _value = Total;
            }
            else
            {
                _value = value;
            }

            UpdateUI();
        }
    }
    private float _value;
    private float barTotalWidth;
    private float width;
    private void OnEnable()
    {
        // The inner bar's full width is the background width minus 16, measured each time the
        // object is enabled.
        barTotalWidth = (backgroundBar.rect.width - 16);
    }
    private void UpdateUI()
    {
        // Width grows in proportion: with a full width of 184 and Value 50 of 100, the inner bar
        // is 92 wide.
        width = barTotalWidth * Value / Total;
        innerBar.sizeDelta = new Vector2(width, innerBar.sizeDelta.y);

        if (hasDisplayText)
        {
            // Value is truncated to a whole number, so 49.9 of 100 shows as "49/100".
            displayText.text = string.Format("{0}/{1}", (int)Value, Total);
        }
    }
    public void SetVisible(bool newState)
    {
        canvas.alpha = newState ? 1 : 0;
    }
    public bool IsVisible()
    {
        // True only when the canvas alpha is exactly 1.
        return canvas.alpha.Equals(1);
    }
}
