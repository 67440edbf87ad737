/*
 * Runs a hold-to-lift fishing minigame on a UI panel. While the panel's canvas alpha is exactly 1,
 * Update moves the catch icon up while the aim button is held and down otherwise. It eases the
 * target icon toward a random height that a coroutine rerolls at a fixed interval. It grows or
 * shrinks the result bar depending on whether the two icons are within catchIconActiveDistace of
 * each other. Once the bar reaches 95% of its maximum, isRightTimeToCatch turns on, the catch
 * prompt is shown, the gamepad vibrates and a ready sound plays. ShowPanel makes the panel visible
 * and resets it through Init; HidePanel hides it, stops the coroutine and silences the minigame
 * audio.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FishingGameManager : MonoBehaviour
{
    #region Variables

    // Public
    public static FishingGameManager instance;

    // SerializeField
    [Header("Referances")]
    [SerializeField] CanvasGroup canvas;
    [SerializeField] Image interactionBackground;
    [SerializeField] TextMeshProUGUI interactionText;
    [SerializeField] GameObject catchActionObj;
    [SerializeField] TextMeshProUGUI catchActionText;

    [Header("Catcher Variables")]
    [SerializeField] RectTransform catchIconTrans;
    [SerializeField] float catchIconMovementTopLimit;
    [SerializeField] float catchIconMovementBottomLimit;
    [SerializeField] float catchIconUpSpeed;
    [SerializeField] float catchIconDownSpeed;
    [SerializeField] Image catchIconImage;
    /// <summary>
    /// Alpha used for the catch icon while it is not within catchIconActiveDistace of the target;
    /// the icon is fully opaque when it is.
    /// </summary>
    [SerializeField, Range(0, 1)] float catchIconImageAlphaPassive;
    [SerializeField] float catchIconActiveDistace;

    [Header("Target Variables")]
    [SerializeField] RectTransform targetIconTrans;
    [SerializeField] float targetIconMovementTopLimit;
    [SerializeField] float targetIconMovementBottomLimit;
    [SerializeField] float targetIconUpdateIntervalSec;
    [SerializeField] float targetIconSmoothSpeed;

    [Header("Result Bar Variables")]
    [SerializeField] RectTransform resultBarTrans;
    [SerializeField] float resultBarMaxLimit;
    [SerializeField] float resultBarMinLimit;
    [SerializeField] float resultBarIncreaseSpeed;
    [SerializeField] float resultBarDecreaseSpeed;

    [Header("Info")]
    [SerializeField] bool isCaching;
    /// <summary>
    /// Public so it can be read outside this class; true only while the result bar is at or above
    /// 95% of resultBarMaxLimit, recomputed every visible frame.
    /// </summary>
    public bool isRightTimeToCatch;

    // Private
    Vector2 resultBarTransNewSize;
    Vector2 catchIconNewPosition;
    Vector2 targetIconNewPosition;
    /// <summary>
    /// Velocity that Vector2.SmoothDamp updates by reference; it has to persist between frames for
    /// the easing to stay continuous.
    /// </summary>
    Vector2 targetIconNewPositionVel;

    #endregion

    #region INITIALIZATION

    private void OnEnable()
    {
        instance = this;
        // Outside the editor, initialization happens only through ShowPanel.
        if (Application.isEditor)
            Init();
    }

    #endregion

    #region Specific Functions

    IEnumerator SetNewPositionForTargetAsync()
    {
        while (true)
        {
            // Only y is randomized, between the bottom and top limits; x keeps its current value,
            // and Update eases toward this point rather than jumping to it.
            targetIconNewPosition = new Vector2(targetIconTrans.anchoredPosition.x, UnityEngine.Random.Range(targetIconMovementBottomLimit, targetIconMovementTopLimit));
            yield return new WaitForSeconds(targetIconUpdateIntervalSec);
        }
    }
    #endregion

    #region LOOPS
    private void Update()
    {
        if (!IsVisible())
            return;

        #region Initializing Variables

        // Geting current values
        catchIconNewPosition = catchIconTrans.anchoredPosition;
        // Reads back the live values each frame so the changes below are applied on top of the
        // current UI state.
        resultBarTransNewSize = resultBarTrans.sizeDelta;

        #endregion
        if (InputListener.instance.aimButton.IsPressing)
        {
            // Example: with catchIconUpSpeed 200 and a 0.02 s frame, the icon rises 4 units, then
            // is clamped into the bottom-to-top range.
            catchIconNewPosition.y = Mathf.Clamp(catchIconNewPosition.y + catchIconUpSpeed * Time.deltaTime, catchIconMovementBottomLimit, catchIconMovementTopLimit);
        }
        else
        {
            catchIconNewPosition.y = Mathf.Clamp(catchIconNewPosition.y - catchIconDownSpeed * Time.deltaTime, catchIconMovementBottomLimit, catchIconMovementTopLimit);
        }
        catchIconTrans.anchoredPosition = catchIconNewPosition;


        // Holding plays the pull sound; released but still above the bottom plays the release
        // sound; resting at the bottom stops the minigame audio.
        if (InputListener.instance.aimButton.IsPressing)
            SoundManager.instance.GameAudioPlayer.Play(Common.SoundType.FishingGamePull);
        else if (catchIconNewPosition.y > catchIconMovementBottomLimit)
            SoundManager.instance.GameAudioPlayer.Play(Common.SoundType.FishingGameRelease);
        else
            SoundManager.instance.GameAudioPlayer.Stop();


        // targetIconSmoothSpeed is passed as SmoothDamp's smooth time, so a larger value makes the
        // target lag further behind its new position.
        targetIconTrans.anchoredPosition = Vector2.SmoothDamp(targetIconTrans.anchoredPosition, targetIconNewPosition, ref targetIconNewPositionVel, targetIconSmoothSpeed);

        // Example: target y 40, catch y 55, active distance 20 gives |40 - 55| = 15, which is
        // within 20, so the bar fills this frame.
        isCaching = Mathf.Abs(targetIconTrans.anchoredPosition.y - catchIconTrans.anchoredPosition.y) <= catchIconActiveDistace;
        catchIconImage.color = new Color(255, 255, 255, isCaching ? 1 : catchIconImageAlphaPassive);
        if (isCaching)
        {
            resultBarTransNewSize.y = Mathf.Clamp(resultBarTransNewSize.y + resultBarIncreaseSpeed * Time.deltaTime, resultBarMinLimit, resultBarMaxLimit);
        }
        else
        {
            resultBarTransNewSize.y = Mathf.Clamp(resultBarTransNewSize.y - resultBarDecreaseSpeed * Time.deltaTime, resultBarMinLimit, resultBarMaxLimit);
        }

        resultBarTrans.sizeDelta = resultBarTransNewSize;

        // Example: with resultBarMaxLimit 300 the catch window opens at a height of 285 or more.
        isRightTimeToCatch = resultBarTransNewSize.y >= resultBarMaxLimit * 0.95f;

        if (isRightTimeToCatch)
        {
            InputListener.instance.VibrateGamePad(0.75f, 0.1f);
            // catchActionObj still holds last frame's state here, so the ready sound plays only on
            // the frame the window opens; setting it active before this check would stop the sound
            // from playing.
            if (!catchActionObj.activeSelf)
                SoundManager.instance.EnvorimentAudioPlayer.Play(Common.SoundType.FishingGameFishIsReady);
        }

        catchActionObj.SetActive(isRightTimeToCatch);
    }
    #endregion

    #region Functions

    public void ShowPanel()
    {
        canvas.alpha = 1;
        Init();
    }

    public void HidePanel()
    {
        canvas.alpha = 0;
        StopAllCoroutines();
        SoundManager.instance.GameAudioPlayer.Stop();
    }

    /// <summary>
    /// Visibility means the alpha is exactly 1; the 0 set by HidePanel makes Update return at once.
    /// </summary>
    public bool IsVisible() { return canvas.alpha == 1; }

    void Init()
    {
        // Resets the result bar height to its minimum while keeping its width.
        resultBarTrans.sizeDelta = new Vector2(resultBarTrans.sizeDelta.x, resultBarMinLimit);
        // Stopping first keeps a single target coroutine running when Init is called again, such
        // as from both OnEnable and ShowPanel in the editor.
        StopAllCoroutines();
        StartCoroutine(SetNewPositionForTargetAsync());
        Common.Helper.SetTextMeshProUGUI(Common.Helper.GetInteractionText(Common.Keyword.UseButtonToAction, Common.Keyword.FocusInteraction, Common.Buttons.Aim), ref interactionBackground, ref interactionText);
        // The catch prompt pairs the attack button's binding icon with the translated catch text.
        catchActionText.SetText(InputListener.instance.GetBindingKeyIcon(Common.Buttons.Attack.ToString()) + " " + Common.Helper.Translate(Common.Keyword.CatchInteraction));
    }

    #endregion
}
