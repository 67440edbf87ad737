/*
 * Each LateUpdate once the game is loaded, copies the player's health, hunger and thirst into
 * three bars, each with a whole-number label, an image fill and a warning highlighter.
 */
using Common;
using UnityEngine;
using UnityEngine.UI;

public class HealthBar : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] private Image HealthImage;
    [SerializeField] private TMPro.TextMeshProUGUI HealthText;
    [SerializeField] private CanvasGrupHighlighter HealthHighlighter;

    [SerializeField] private Image HungerImage;
    [SerializeField] private TMPro.TextMeshProUGUI HungerText;
    [SerializeField] private CanvasGrupHighlighter HungerHighlighter;

    [SerializeField] private Image ThirstImage;
    [SerializeField] private TMPro.TextMeshProUGUI ThirstText;
    [SerializeField] private CanvasGrupHighlighter ThirstHighlighter;

    void LateUpdate()
    {
        if (GameManager.instance.isLoaded)
        {
            UpdateHealth();
            UpdateHunger();
            UpdateThirst();

        }
    }

    /// <summary>
    /// Updates Health UI
    /// </summary>
    void UpdateHealth()
    {
        HealthText.SetText(System.Convert.ToInt32(PlayerData.instance.Health).ToString());
        // Values are read on a 0 to 100 scale: 75 gives a fill of 0.75, and Unity clamps
        // fillAmount to 0..1.
        HealthImage.fillAmount = PlayerData.instance.Health / 100f;
        // The highlighter runs only while the value is strictly below its limit; hunger and thirst
        // follow the same rule with their own limits.
        HealthHighlighter.enabled = PlayerData.instance.Health < PlayerForGame.instance.HealthDyingLimit;
    }

    /// <summary>
    /// Updates Hunger UI
    /// </summary>
    void UpdateHunger()
    {
        HungerText.SetText(System.Convert.ToInt32(PlayerData.instance.Hunger).ToString());
        HungerImage.fillAmount = PlayerData.instance.Hunger / 100f;
        HungerHighlighter.enabled = PlayerData.instance.Hunger < PlayerForGame.instance.HungerLimit;
    }

    /// <summary>
    /// Updates Thirst UI
    /// </summary>
    void UpdateThirst()
    {
        ThirstText.SetText(System.Convert.ToInt32(PlayerData.instance.Thirst).ToString());
        ThirstImage.fillAmount = PlayerData.instance.Thirst / 100f;
        ThirstHighlighter.enabled = PlayerData.instance.Thirst < PlayerForGame.instance.ThirstLimit;
    }
}
