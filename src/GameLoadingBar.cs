/*
 * Shows a horizontal progress bar for timed actions. Value is clamped to the range 0 to Total, and
 * each assignment resizes the inner bar as a fraction of the background's width.
 */
using UnityEngine;

public class GameLoadingBar : MonoBehaviour
{
    /// <summary>
    /// Set in OnEnable, which also resets the bar to 0 of 100.
    /// </summary>
    public static GameLoadingBar instance;

    [Header("Referances")]
    [SerializeField]
    private CanvasGroup canvas;
    [SerializeField]
    private RectTransform backgroundBar, innerBar;
    [HideInInspector]
    public float Total;

    public float Value
    {
        get { return _value; }
        set
        {
            // Clamps to 0 to Total. With Total 100, setting 130 stores 100 and setting -5 stores
            // 0.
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
        instance = this;
        barTotalWidth = backgroundBar.rect.width;
        Total = 100;
        Value = 0;
    }
    private void UpdateUI()
    {
        // Scales by the fraction filled: a 200-wide background with Value 25 of 100 gives an inner
        // width of 50.
        width = barTotalWidth * Value / Total;
        innerBar.sizeDelta = new Vector2(width, innerBar.sizeDelta.y);
    }
    public void SetVisible(bool newState)
    {
        canvas.alpha = newState ? 1 : 0;
    }
    public void SetVisible(bool newState, float total, float value)
    {
        SetVisible(newState);
        // Total is set before Value, so the clamp uses the new range.
        Total = total;
        Value = value;
    }
    public bool IsVisible()
    {
        // Only a fully opaque canvas counts as visible.
        return canvas.alpha.Equals(1);
    }
}
