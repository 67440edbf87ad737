/*
 * Shows one subtitle line at a time on a canvas and fades it out. Show either takes a keyword,
 * optionally plays a matching voice clip through the female or male speech player, translates it
 * and forwards the text, or takes a ready string directly. Each Show first runs
 * ValidationsAndSettings, which refuses while the scene loader is visible or subtitles are
 * switched off and otherwise applies the background and font size settings. The string overload
 * stores a countdown. Update lowers it each frame, keeping the canvas fully opaque until the last
 * second and then fading the alpha to 0. A separate static GUIText string is drawn with
 * immediate-mode GUI whenever it is not empty.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SubTitleManager : MonoBehaviour
{
    #region Variables

    // Public
    public static SubTitleManager instance;
    /// <summary>
    /// Drawn by OnGUI whenever it holds a non-empty string; being static, it can be set without
    /// going through instance, and it does not fade with the canvas.
    /// </summary>
    public static string GUIText = "";

    // SerializeField
    [Header("Referances")]
    [SerializeField] CanvasGroup canvas;
    [SerializeField] TextMeshProUGUI textObj;
    [SerializeField] Image background;

    /// <summary>
    /// Seconds a message stays up when Show is given a showing time of 0.
    /// </summary>
    float defaultShowingTime = 5;
    /// <summary>
    /// Remaining display time in seconds; UpdateTimeLeftAndAlpha does nothing while it is 0 or
    /// below.
    /// </summary>
    float timeLeft;
    /// <summary>
    /// Holds the last translated keyword text; it is static, so it is shared by every
    /// SubTitleManager.
    /// </summary>
    static string msg;

    #endregion

    #region INITIALIZATION

    private void OnEnable()
    {
        // The most recently enabled instance becomes the one reached through instance.
        instance = this;
    }

    #endregion

    #region LOOPS

    /// <summary>
    /// Runs every frame even when no message is up; the countdown work is skipped while timeLeft is
    /// 0.
    /// </summary>
    void Update()
    {
        UpdateTimeLeftAndAlpha();
    }

    void UpdateTimeLeftAndAlpha()
    {
        // Once timeLeft reaches 0 this block stops running, so the alpha stays at the 0 set on the
        // final frame until the next Show.
        if (timeLeft > 0)
        {
            timeLeft -= Time.deltaTime;
            // Clamping to 0 keeps the alpha from being set to a negative value on the last frame.
            if (timeLeft < 0)
                timeLeft = 0;
            // Example: with 0.4 s left the alpha is 0.4, and with 3 s left it is 1, so a message
            // shown for under a second starts partly transparent.
            if (timeLeft < 1) canvas.alpha = timeLeft;
            else canvas.alpha = 1;
        }
    }
    #endregion

    #region SHOW MESSAGE
    /// <summary>
    /// Plays the spoken version of keyword when WithVoice is true and then shows its translated
    /// text; specialShowingTime is passed on to the string overload, where 0 selects the default
    /// time.
    /// </summary>
    public void Show(Common.Keyword keyword, bool WithVoice = true, float specialShowingTime = 0)
    {
        // The check comes before the voice lines, so when subtitles are off or the loader is
        // visible neither the clip nor the text is played.
        if (!ValidationsAndSettings())
            return;

        if (WithVoice)
        {
            // The setting picks the speech player; both switches map the same keywords to the same
            // sound types, so a new spoken keyword has to be added to both.
            if (SettingsManager.instance.gameSetting.IsFemale)
            {
                switch (keyword)
                {
                    // Every case passes closeDistanceFallOff: true to the speech player.
                    case Common.Keyword.INeedKnife:
                        SoundManager.instance.PlayerSpeechFemalePlayer.Play(Common.SoundType.PlayerINeedKnife, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.INeedHammer:
                        SoundManager.instance.PlayerSpeechFemalePlayer.Play(Common.SoundType.PlayerINeedHammer, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.INeedCampfire:
                        SoundManager.instance.PlayerSpeechFemalePlayer.Play(Common.SoundType.PlayerINeedCampfire, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.INeedCookingGrill:
                        SoundManager.instance.PlayerSpeechFemalePlayer.Play(Common.SoundType.PlayerINeedCookingGrill, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.INeedAxe:
                        SoundManager.instance.PlayerSpeechFemalePlayer.Play(Common.SoundType.PlayerINeedAxe, closeDistanceFallOff: true);
                        break;
                    // Here the sound type name differs from the keyword, as it also does for the
                    // key, build, requirements and curse cases, so the mapping cannot be derived
                    // from the names alone.
                    case Common.Keyword.INeedFireStick:
                        SoundManager.instance.PlayerSpeechFemalePlayer.Play(Common.SoundType.PlayerINeedAFireStick, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.INeedKey:
                        SoundManager.instance.PlayerSpeechFemalePlayer.Play(Common.SoundType.PlayerINeedTheKey, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.ICantBuildHere:
                        SoundManager.instance.PlayerSpeechFemalePlayer.Play(Common.SoundType.PlayerICantBuildThisHere, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.IDontNeedThisNow:
                        SoundManager.instance.PlayerSpeechFemalePlayer.Play(Common.SoundType.PlayerIDontNeedThisRightNow, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.ICantDoThatRightNow:
                        SoundManager.instance.PlayerSpeechFemalePlayer.Play(Common.SoundType.PlayerICantDoThatRightNow, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.ICantDoThat:
                        SoundManager.instance.PlayerSpeechFemalePlayer.Play(Common.SoundType.PlayerICantDoThat, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.IDontHaveAllRequirements:
                        SoundManager.instance.PlayerSpeechFemalePlayer.Play(Common.SoundType.PlayerIDontHaveAllRequiredItems, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.INeedFreeSpaceInTheInventory:
                        SoundManager.instance.PlayerSpeechFemalePlayer.Play(Common.SoundType.PlayerINeedFreeSpaceInTheInventory, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.ThereIsNoSpaceInFrontOfMe:
                        SoundManager.instance.PlayerSpeechFemalePlayer.Play(Common.SoundType.PlayerThereIsNoSpaceInFrontOfMe, closeDistanceFallOff: true);
                        break;
                    // CurseLimitWarning is voiced with the curse line rather than a clip named
                    // after the keyword.
                    case Common.Keyword.CurseLimitWarning:
                        SoundManager.instance.PlayerSpeechFemalePlayer.Play(Common.SoundType.PlayerICantBecauseTheEffectOfTheCurse, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.ThisMerchantDoesNotBuySuchProducts:
                        SoundManager.instance.PlayerSpeechFemalePlayer.Play(Common.SoundType.PlayerThisMerchantDoesNotBuySuchProducts, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.ThisMerchantDoesNotWantMore:
                        SoundManager.instance.PlayerSpeechFemalePlayer.Play(Common.SoundType.PlayerThisMerchantDoesNotWantMore, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.ThereIsNotFreeSpaceStorage:
                        SoundManager.instance.PlayerSpeechFemalePlayer.Play(Common.SoundType.PlayerThereIsNotFreeSpaceStorage, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.CantCarryAnyMore:
                        SoundManager.instance.PlayerSpeechFemalePlayer.Play(Common.SoundType.PlayerCantCarryAnyMore, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.IDontHaveEnoughGold:
                        SoundManager.instance.PlayerSpeechFemalePlayer.Play(Common.SoundType.PlayerIDontHaveEnoughGold, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.INeedAmmoToDoThat:
                        SoundManager.instance.PlayerSpeechFemalePlayer.Play(Common.SoundType.PlayerINeedAmmoToDoThat, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.IDontHaveEnoughCapacity:
                        SoundManager.instance.PlayerSpeechFemalePlayer.Play(Common.SoundType.PlayerIDontHaveEnoughCapacity, closeDistanceFallOff: true);
                        break;
                    // The captain's order keywords go through the same player speech voice as the
                    // other lines.
                    case Common.Keyword.CaptainsOrderAttack:
                        SoundManager.instance.PlayerSpeechFemalePlayer.Play(Common.SoundType.PlayerCaptainsOrderAttack, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.CaptainsOrderSailUp:
                        SoundManager.instance.PlayerSpeechFemalePlayer.Play(Common.SoundType.PlayerCaptainsOrderSailUp, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.CaptainsOrderSailDown:
                        SoundManager.instance.PlayerSpeechFemalePlayer.Play(Common.SoundType.PlayerCaptainsOrderSailDown, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.CaptainsOrderDockTheShip:
                        SoundManager.instance.PlayerSpeechFemalePlayer.Play(Common.SoundType.PlayerCaptainsOrderDockTheShip, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.CaptainsOrderFire:
                        SoundManager.instance.PlayerSpeechFemalePlayer.Play(Common.SoundType.PlayerCaptainsOrderFire, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.CaptainsOrderAnchorsAweigh:
                        SoundManager.instance.PlayerSpeechFemalePlayer.Play(Common.SoundType.PlayerCaptainsOrderAnchorsAweigh, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.CaptainsOrderDropAnchor:
                        SoundManager.instance.PlayerSpeechFemalePlayer.Play(Common.SoundType.PlayerCaptainsOrderDropAnchor, closeDistanceFallOff: true);
                        break;
                    // A keyword with no case here gets no voice, but its text is still shown
                    // below.
                    default:
                        break;
                }
            }
            else
            {
                // Mirror of the female switch above, using PlayerSpeechMalePlayer for each case.
                switch (keyword)
                {
                    case Common.Keyword.INeedKnife:
                        SoundManager.instance.PlayerSpeechMalePlayer.Play(Common.SoundType.PlayerINeedKnife, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.INeedHammer:
                        SoundManager.instance.PlayerSpeechMalePlayer.Play(Common.SoundType.PlayerINeedHammer, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.INeedCampfire:
                        SoundManager.instance.PlayerSpeechMalePlayer.Play(Common.SoundType.PlayerINeedCampfire, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.INeedCookingGrill:
                        SoundManager.instance.PlayerSpeechMalePlayer.Play(Common.SoundType.PlayerINeedCookingGrill, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.INeedAxe:
                        SoundManager.instance.PlayerSpeechMalePlayer.Play(Common.SoundType.PlayerINeedAxe, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.INeedFireStick:
                        SoundManager.instance.PlayerSpeechMalePlayer.Play(Common.SoundType.PlayerINeedAFireStick, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.INeedKey:
                        SoundManager.instance.PlayerSpeechMalePlayer.Play(Common.SoundType.PlayerINeedTheKey, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.ICantBuildHere:
                        SoundManager.instance.PlayerSpeechMalePlayer.Play(Common.SoundType.PlayerICantBuildThisHere, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.IDontNeedThisNow:
                        SoundManager.instance.PlayerSpeechMalePlayer.Play(Common.SoundType.PlayerIDontNeedThisRightNow, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.ICantDoThatRightNow:
                        SoundManager.instance.PlayerSpeechMalePlayer.Play(Common.SoundType.PlayerICantDoThatRightNow, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.ICantDoThat:
                        SoundManager.instance.PlayerSpeechMalePlayer.Play(Common.SoundType.PlayerICantDoThat, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.IDontHaveAllRequirements:
                        SoundManager.instance.PlayerSpeechMalePlayer.Play(Common.SoundType.PlayerIDontHaveAllRequiredItems, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.INeedFreeSpaceInTheInventory:
                        SoundManager.instance.PlayerSpeechMalePlayer.Play(Common.SoundType.PlayerINeedFreeSpaceInTheInventory, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.ThereIsNoSpaceInFrontOfMe:
                        SoundManager.instance.PlayerSpeechMalePlayer.Play(Common.SoundType.PlayerThereIsNoSpaceInFrontOfMe, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.CurseLimitWarning:
                        SoundManager.instance.PlayerSpeechMalePlayer.Play(Common.SoundType.PlayerICantBecauseTheEffectOfTheCurse, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.ThisMerchantDoesNotBuySuchProducts:
                        SoundManager.instance.PlayerSpeechMalePlayer.Play(Common.SoundType.PlayerThisMerchantDoesNotBuySuchProducts, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.ThisMerchantDoesNotWantMore:
                        SoundManager.instance.PlayerSpeechMalePlayer.Play(Common.SoundType.PlayerThisMerchantDoesNotWantMore, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.ThereIsNotFreeSpaceStorage:
                        SoundManager.instance.PlayerSpeechMalePlayer.Play(Common.SoundType.PlayerThereIsNotFreeSpaceStorage, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.CantCarryAnyMore:
                        SoundManager.instance.PlayerSpeechMalePlayer.Play(Common.SoundType.PlayerCantCarryAnyMore, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.IDontHaveEnoughGold:
                        SoundManager.instance.PlayerSpeechMalePlayer.Play(Common.SoundType.PlayerIDontHaveEnoughGold, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.INeedAmmoToDoThat:
                        SoundManager.instance.PlayerSpeechMalePlayer.Play(Common.SoundType.PlayerINeedAmmoToDoThat, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.IDontHaveEnoughCapacity:
                        SoundManager.instance.PlayerSpeechMalePlayer.Play(Common.SoundType.PlayerIDontHaveEnoughCapacity, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.CaptainsOrderAttack:
                        SoundManager.instance.PlayerSpeechMalePlayer.Play(Common.SoundType.PlayerCaptainsOrderAttack, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.CaptainsOrderSailUp:
                        SoundManager.instance.PlayerSpeechMalePlayer.Play(Common.SoundType.PlayerCaptainsOrderSailUp, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.CaptainsOrderSailDown:
                        SoundManager.instance.PlayerSpeechMalePlayer.Play(Common.SoundType.PlayerCaptainsOrderSailDown, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.CaptainsOrderDockTheShip:
                        SoundManager.instance.PlayerSpeechMalePlayer.Play(Common.SoundType.PlayerCaptainsOrderDockTheShip, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.CaptainsOrderFire:
                        SoundManager.instance.PlayerSpeechMalePlayer.Play(Common.SoundType.PlayerCaptainsOrderFire, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.CaptainsOrderAnchorsAweigh:
                        SoundManager.instance.PlayerSpeechMalePlayer.Play(Common.SoundType.PlayerCaptainsOrderAnchorsAweigh, closeDistanceFallOff: true);
                        break;
                    case Common.Keyword.CaptainsOrderDropAnchor:
                        SoundManager.instance.PlayerSpeechMalePlayer.Play(Common.SoundType.PlayerCaptainsOrderDropAnchor, closeDistanceFallOff: true);
                        break;
                    default:
                        break;
                }
            }
        }

        // Translation happens after any voice line has started; msg then goes to the string
        // overload, which runs ValidationsAndSettings a second time.
        msg = Cache.Translate(keyword);
        Show(msg, specialShowingTime);
    }

    /// <summary>
    /// Returns false without touching the UI when the scene loader is showing or subtitles are Off;
    /// otherwise it reapplies the background and text size settings, so a changed setting takes
    /// effect on the next message.
    /// </summary>
    bool ValidationsAndSettings()
    {
        if (SceneLoader.instance.IsVisible())
            return false;

        // Only Off hides subtitles; any other OnOffNull value lets the message through.
        if (SettingsManager.instance.gameSetting.subtitleVisibility.Equals(Common.OnOffNull.Off))
            return false;

        // The background is shown only when the setting is exactly On.
        background.enabled = SettingsManager.instance.gameSetting.subtitleBackground.Equals(Common.OnOffNull.On);

        // Example: Medium gives a 28 point font, while a value not listed keeps whatever size the
        // text already has.
        switch (SettingsManager.instance.gameSetting.subtitleTextSize)
        {
            case Common.SubtitleTextSize.Small: textObj.fontSize = 18; break;
            case Common.SubtitleTextSize.Medium: textObj.fontSize = 28; break;
            case Common.SubtitleTextSize.Large: textObj.fontSize = 38; break;
            default: break;
        }

        return true;
    }

    /// <summary>
    /// Replaces any line currently shown and restarts its countdown.
    /// </summary>
    public void Show(string message, float specialShowingTime = 0)
    {
        if (!ValidationsAndSettings())
            return;

        // Text and background are updated through the shared helper, which takes both by
        // reference.
        Common.Helper.SetTextMeshProUGUI(message, ref background, ref textObj);
        // Example: 0 gives 5 seconds and 2.5 gives 2.5 seconds; a negative value leaves timeLeft
        // below 0, so Update never changes the alpha for this message.
        timeLeft = specialShowingTime == 0 ? defaultShowingTime : specialShowingTime;
        // Every message that passes validation is also logged.
        Common.Helper.Log(message);
    }

    void OnGUI()
    {
        // OnGUI can run more than once per frame; the label starts at x 20, y 130 and is sized to
        // the whole screen, independent of the canvas alpha.
        if (GUIText != "")
            GUI.Label(new Rect(20, 130, Screen.width, Screen.height), GUIText);
    }
    #endregion
}
