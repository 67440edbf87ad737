using UnityEngine;
using TMPro;

public class SkipIntroManager : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] private TextMeshProUGUI skipText;
    [SerializeField] private CanvasGroup canvas;

    [Header("Settings")]
    [SerializeField] private Color normalColor;
    [SerializeField] private Color holdColor;
    [SerializeField] private float skipTextSeenTime = 8;
    [SerializeField] private float skipTextMaxAlpha = 0.85f;
    [SerializeField] private float secondsToSkip = 3;

    [Header("Info")]
    [SerializeField] private float pressingTime;
    [SerializeField] private float playTime;

    private void OnEnable()
    {
        // Disables itself without an InputListener. The text and alpha setup below still run.
        if (InputListener.instance == null)
            this.enabled = false;

        skipText.SetText(Common.Helper.GetInteractionText(Common.Keyword.HoldButtonToAction, Common.Keyword.SkipInteraction, Common.Buttons.SecondaryInteraction));

        canvas.alpha = 0;
    }

    private void Update()
    {
        if (InputListener.instance.secondaryButton.IsPressing)
        {
            pressingTime += Time.deltaTime;

            // Holding longer than secondsToSkip loads Base. Releasing resets the count to 0.
            if (pressingTime > secondsToSkip)
            {
                canvas.alpha = 0;
                SceneLoader.instance.LoadNormalScene("Base");
            }

            skipText.color = holdColor;
        }
        else
        {
            pressingTime = 0;
            skipText.color = normalColor;
        }

        playTime += Time.deltaTime;

        // Fades in from 3 seconds until skipTextSeenTime at 0.5 alpha per second, capped at
        // skipTextMaxAlpha. 0.85 is reached at about 4.7 seconds.
        if (playTime < skipTextSeenTime && playTime > 3)
            canvas.alpha = Mathf.Clamp(canvas.alpha + Time.deltaTime * 0.5f, 0, skipTextMaxAlpha);
    }
}
