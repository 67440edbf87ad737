/*
 * Shows a zone name in a banner whose mask widens and narrows. Show starts a visible period and
 * sets the English name, plus the translated name as a subtitle in other languages. Update also
 * runs in the editor; it grows the mask while time remains and shrinks it after. Unscaled time
 * keeps the banner moving when the game's time scale changes.
 */
using TMPro;
using UnityEngine;

[ExecuteAlways]
public class ZoneNotifyManager : MonoBehaviour
{
    public static ZoneNotifyManager instance;

    [Header("Referances")]
    [SerializeField] RectTransform maskTrans;
    [SerializeField] TextMeshProUGUI lblMainTitle;
    [SerializeField] TextMeshProUGUI lblSubTitle;
    [SerializeField] RectTransform lblMainRect;

    [Header("Settings")]
    [SerializeField] float maskMaxSize = 770;
    [SerializeField, Range(0.1f, 5)] float openSpeed = 1;
    [SerializeField, Range(0.1f, 5)] float closeSpeed = 3;
    [SerializeField] float visibleTime = 5;
    [SerializeField] float onlyMainTextHeight = 145;
    [SerializeField] float withSubTextHeight = 105;

    [Header("Info")]
    [SerializeField, Range(0, 1)] float maskPerc = 1;

    [Header("Debug")]
    [SerializeField] bool testShow;
    private float timeLeft;

    private void OnValidate()
    {
        // Ticking the debug box in the inspector replays the banner for visibleTime and clears the
        // box.
        if (testShow)
        {
            testShow = false;
            timeLeft = visibleTime;
        }
    }

    private void OnEnable()
    {
        instance = this;
    }

    private void Update()
    {
        if (timeLeft > 0f)
        {
            timeLeft -= Time.unscaledDeltaTime;

            if (maskPerc < 1f)
            {
                // Width is maskMaxSize times maskPerc, so 0.5 of 770 gives 385. At openSpeed 1 the
                // mask opens from 0 in about one second; at closeSpeed 3 it closes in about a
                // third of a second.
                maskPerc = Mathf.Clamp(maskPerc + (Time.unscaledDeltaTime * openSpeed), 0, 1);
                maskTrans.sizeDelta = new Vector2(maskMaxSize * maskPerc, maskTrans.sizeDelta.y);
            }
        }
        else
        {
            timeLeft = 0;
            if (maskPerc > 0f)
            {
                maskPerc = Mathf.Clamp(maskPerc - (Time.unscaledDeltaTime * closeSpeed), 0, 1);
                maskTrans.sizeDelta = new Vector2(maskMaxSize * maskPerc, maskTrans.sizeDelta.y);
            }
        }
    }

    public bool IsActive()
    {
        return timeLeft > 0;
    }

    /// <summary>
    /// Shows the name of the given zone
    /// </summary>
    public void Show(Common.ZoneId zoneId)
    {
        timeLeft = visibleTime;
        lblMainTitle.SetText(
        Common.Helper.TranslateNonCached(Cache.GetZoneItem(zoneId).Description, Common.Language.English), true);

        if (SettingsManager.instance.gameSetting.language != Common.Language.English)
        {
            lblSubTitle.SetText($"({Common.Helper.Translate(Cache.GetZoneItem(zoneId).Description)})", true);
            // A subtitle line shrinks the main label's height to leave room for it.
            lblMainRect.sizeDelta = new Vector2(lblMainRect.sizeDelta.x, withSubTextHeight);
        }
        else
        {
            lblSubTitle.SetText("", true);
            lblMainRect.sizeDelta = new Vector2(lblMainRect.sizeDelta.x, onlyMainTextHeight);
        }

        SoundManager.instance.GameMusicalsAudioPlayer.Play(Common.SoundType.BlackBorderShow, true, false, false, 0, 0, 25);
    }
}
