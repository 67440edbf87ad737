/*
 * Runs a lock-picking minigame shown through a canvas group. StartTheGame binds the
 * InteractionInfo, resets to level 0 and shows the canvas; Update then drives the game each frame
 * while alpha is 1. Two locks bounce between 0 and 1 while a main bar fills. Attempt succeeds when
 * the locks lie within winDistanceBetweenLocks, while a failed attempt or a full bar drops one
 * level or, at level 0, loses. Each outcome pauses play and runs the next step through Invoke
 * after invokeDelaySec. Clearing level 2 calls Won, which hides the canvas and fires the bound
 * info's SpecialEvent.
 */
using Common;
using Models;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UnlockingManager : MonoBehaviour
{
    public static UnlockingManager instance;

    [Header("Referances")]
    [SerializeField] private bool showReferances;
    [SerializeField] [DrawIf("showReferances", true, ComparisonType.Equals, DisablingType.DontDraw)] private CanvasGroup canvas;
    [SerializeField] [DrawIf("showReferances", true, ComparisonType.Equals, DisablingType.DontDraw)] private Image levelBar01;
    [SerializeField] [DrawIf("showReferances", true, ComparisonType.Equals, DisablingType.DontDraw)] private Image levelBar02;
    [SerializeField] [DrawIf("showReferances", true, ComparisonType.Equals, DisablingType.DontDraw)] private Image levelBar03;
    [SerializeField] [DrawIf("showReferances", true, ComparisonType.Equals, DisablingType.DontDraw)] private RectTransform topLockRectTrans;
    [SerializeField] [DrawIf("showReferances", true, ComparisonType.Equals, DisablingType.DontDraw)] private RectTransform bottomLockRectTrans;
    [SerializeField] [DrawIf("showReferances", true, ComparisonType.Equals, DisablingType.DontDraw)] private RectTransform mainBarValueRectTrans;
    [SerializeField] [DrawIf("showReferances", true, ComparisonType.Equals, DisablingType.DontDraw)] private Image InstructionsBgImage;
    [SerializeField] [DrawIf("showReferances", true, ComparisonType.Equals, DisablingType.DontDraw)] private TextMeshProUGUI InstructionsText;

    [Header("Settings")]
    [SerializeField] private float minPosXForLocks = -300;
    [SerializeField] private float maxPosXForLocks = 300;
    /// <summary>
    /// This is the largest gap between the two lock percentages that still counts as a success:
    /// with 0.25, locks at 0.4 and 0.6 win, while 0.3 and 0.6 do not.
    /// </summary>
    [SerializeField] private float winDistanceBetweenLocks = 0.25f;
    [SerializeField] private float invokeDelaySec = 1;
    [SerializeField] private float minRightPaddingForMainBar = 5;
    [SerializeField] private float maxRightPaddingForMainBar = 595;
    /// <summary>
    /// Speeds are in fractions per second and indexed by currentLevel, so each list needs entries
    /// for levels 0 to 2.
    /// </summary>
    [SerializeField] private List<float> TopLockSpeedsForLevels;
    [SerializeField] private List<float> BottomLockSpeedsForLevels;
    [SerializeField] private List<float> MainBarSpeedsForLevels;
    [SerializeField] private Color activeBarColor;
    [SerializeField] private Color passiveBarColor;

    [Header("Info")]
    [SerializeField] private bool showInfos;
    [SerializeField] [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] private int currentLevel;
    [SerializeField] [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] private InteractionInfo bindedInfo;
    [SerializeField] [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] [Range(0, 1)] private float topLockPerc;
    [SerializeField] [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] [Range(0, 1)] private float bottomLockPerc;
    [SerializeField] [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] [Range(0, 1)] private float mainBarValuePerc;
    [SerializeField] [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] private bool isPlaying;
    [SerializeField] [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] private float timeLeftForAttempt;
    [SerializeField] [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] private DirectionWay topLockCurrentDirection;
    [SerializeField] [DrawIf("showInfos", true, ComparisonType.Equals, DisablingType.DontDraw)] private DirectionWay bottomLockCurrentDirection;

    /// <summary>
    /// StartTheGame sets this flag and LateUpdate clears it, so an Attempt in the same frame as the
    /// start is ignored.
    /// </summary>
    private bool interactionLockForOneFrame;
    private float _newValue;

    private void OnEnable()
    {
        instance = this;
    }

    private void Update()
    {
        // While paused, this still redraws the bars and locks, but RunGame no longer moves any
        // values.
        if (IsVisible())
        {
            RunGame();
            RefreshMainBarValue();
            RefreshLockPositions();
            RefreshLevelBarColors();
            CheckPlayerMovement();
            ShowHintIfNeeded();
        }
    }

    private void LateUpdate()
    {
        interactionLockForOneFrame = false;
    }

    public bool IsVisible()
    {
        // SetVisibility writes alpha as exactly 1 or 0, so an exact comparison is used.
        return canvas.alpha == 1;
    }

    private void SetVisibility(bool newState)
    {
        canvas.alpha = newState ? 1 : 0;
        // Showing also starts play, and hiding stops it.
        isPlaying = newState;

        SoundManager.instance.UIAudioPlayer.Play(SoundType.ViewBagOpen);

        if (newState)
        {
            Helper.SetTextMeshProUGUI($"{Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.UnlockInteraction, Buttons.UIMainAction)}   {Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.CloseInteraction, Buttons.UIBack)}", ref InstructionsBgImage, ref InstructionsText);

            // Empty hands for protecting from offset falling
            Player.instance.EmptyHand(true, true, true);

            if (bindedInfo != null)
            {
                // The bound interaction is disabled while the game is open and re-enabled on
                // close.
                bindedInfo.isDisabled = true;
            }
        }
        else
        {
            Player.instance.GetLastSelectedSlot();

            if (bindedInfo != null)
            {
                bindedInfo.isDisabled = false;
            }
        }
    }

    private void RefreshLevelBarColors()
    {
        // The number of active bars equals currentLevel, so level 2 colours bars one and two
        // active and bar three passive. Values outside 0 to 3 change nothing.
        switch (currentLevel)
        {
            case 0:
                levelBar02.color = levelBar03.color = levelBar01.color = passiveBarColor;
                break;
            case 1:
                levelBar01.color = activeBarColor;
                levelBar02.color = levelBar03.color = passiveBarColor;
                break;
            case 2:
                levelBar01.color = levelBar02.color = activeBarColor;
                levelBar03.color = passiveBarColor;
                break;
            case 3:
                levelBar01.color = levelBar02.color = levelBar03.color = activeBarColor;
                break;
            default:
                break;
        }
    }

    private void RefreshLockPositions()
    {
        // 1- Upper lock
        _newValue = minPosXForLocks + (maxPosXForLocks - minPosXForLocks) * topLockPerc;

        topLockRectTrans.anchoredPosition = new Vector2(_newValue, topLockRectTrans.anchoredPosition.y);

        // 2- Lower lock
        _newValue = minPosXForLocks + (maxPosXForLocks - minPosXForLocks) * bottomLockPerc;

        bottomLockRectTrans.anchoredPosition = new Vector2(_newValue, bottomLockRectTrans.anchoredPosition.y);
    }

    private void RefreshMainBarValue()
    {
        // The right padding shrinks as the bar fills: with 5 and 595, a value of 0 gives 595, 0.5
        // gives 300 and 1 gives 5.
        _newValue = minRightPaddingForMainBar + (maxRightPaddingForMainBar - minRightPaddingForMainBar) * (1 - mainBarValuePerc);

        // offsetMax.x is negated so the padding pulls the bar's right edge in from its anchor.
        mainBarValueRectTrans.offsetMax = new Vector2(-_newValue, mainBarValueRectTrans.offsetMax.y);
    }

    public void StartTheGame(InteractionInfo _info, ActionType _actionType)
    {
        Helper.Log("Unlock Game - Start The Game");

        interactionLockForOneFrame = true;

        // The player is turned to face the object being unlocked.
        Player.instance.LookAt(_info.transform.position);

        bindedInfo = _info;
        Player.instance.SetActionType(_actionType);

        // Prepare first level
        PrepareValues(0);

        // Making things visible
        SetVisibility(true);
    }

    private void RunGame()
    {
        if (isPlaying)
        {
            // The bar works as a timer; at speed 0.2 it fills in 5 seconds. Clamping lets the
            // check for exactly 1 succeed once the value overflows.
            mainBarValuePerc = Mathf.Clamp(mainBarValuePerc + (Time.deltaTime * MainBarSpeedsForLevels[currentLevel]), 0, 1);

            if (mainBarValuePerc == 1)
            {
                // While paused, RunGame and Attempt do nothing until the invoked step resumes play
                // or ends the game.
                Pause();

                // Level down and play again
                if (currentLevel > 0)
                {
                    Invoke("PreviousLevel", invokeDelaySec);

                    SoundManager.instance.GameAudioPlayer.Play(SoundType.UnlockAttemptFailed);
                }
                else
                {
                    Invoke("Lose", invokeDelaySec);
                }
            }

            // The locks still move this frame even when the bar has just run out.
            ChangeLockPerc(ref topLockCurrentDirection, ref topLockPerc, TopLockSpeedsForLevels[currentLevel]);
            ChangeLockPerc(ref bottomLockCurrentDirection, ref bottomLockPerc, BottomLockSpeedsForLevels[currentLevel]);
        }
    }

    /// <summary>
    /// Bounces the value between 0 and 1, clamping at either end so a large deltaTime never leaves
    /// the 0..1 range. Left and Right, and the LeftRandom and RightRandom that later levels start
    /// with, move the lock; any other direction leaves it where it is.
    /// </summary>
    private void ChangeLockPerc(ref DirectionWay _lockDirection, ref float _lockPerc, float _lockSpeed)
    {
        if (_lockDirection == DirectionWay.Right || _lockDirection == DirectionWay.RightRandom)
        {
            _lockPerc += Time.deltaTime * _lockSpeed;
            if (_lockPerc > 1)
            {
                _lockPerc = 1;

                _lockDirection = DirectionWay.Left;
            }
        }
        else if (_lockDirection == DirectionWay.Left || _lockDirection == DirectionWay.LeftRandom)
        {
            _lockPerc -= Time.deltaTime * _lockSpeed;
            if (_lockPerc < 0)
            {
                _lockPerc = 0;

                _lockDirection = DirectionWay.Right;
            }
        }
    }

    public void Attempt()
    {
        if (isPlaying && !interactionLockForOneFrame)
        {
            Pause();

            // Levels start with a gap of 0.33, which is wider than the default 0.25. At level 0
            // the locks first move apart, so the player waits for them to bounce back toward each
            // other.
            if (Mathf.Abs(topLockPerc - bottomLockPerc) <= winDistanceBetweenLocks)
            {
                SoundManager.instance.GameAudioPlayer.Play(SoundType.UnlockAttemptSuccessed);

                // Won
                if (currentLevel < 2)
                {
                    Invoke("NextLevel", invokeDelaySec);
                }
                else
                {
                    Invoke("Won", invokeDelaySec);
                }
            }
            else
            {
                // A miss follows the same path as the bar running out.
                if (currentLevel > 0)
                {
                    Invoke("PreviousLevel", invokeDelaySec);

                    SoundManager.instance.GameAudioPlayer.Play(SoundType.UnlockAttemptFailed);
                }
                else
                {
                    // At level 0, Lose plays the fail sound itself, so none is played here.
                    Invoke("Lose", invokeDelaySec);
                }
            }
        }
    }

    private void PrepareValues(int newLevel)
    {
        currentLevel = newLevel;
        mainBarValuePerc = 0;
        // Each level restarts the locks at 0.33 and 0.66 and empties the bar.
        topLockPerc = 0.33f;
        bottomLockPerc = 0.66f;

        if (newLevel == 0)
        {
            topLockCurrentDirection = DirectionWay.Left;
            bottomLockCurrentDirection = DirectionWay.Right;
        }
        else
        {
            // Later levels keep each lock's direction as a Random variant: Left becomes LeftRandom
            // and any other value becomes RightRandom. ChangeLockPerc moves these like plain
            // directions until the first bounce.
            topLockCurrentDirection = topLockCurrentDirection == DirectionWay.Left ? DirectionWay.LeftRandom : DirectionWay.RightRandom;
            bottomLockCurrentDirection = bottomLockCurrentDirection == DirectionWay.Left ? DirectionWay.LeftRandom : DirectionWay.RightRandom;
        }
    }

    private void Pause()
    {
        isPlaying = false;
    }

    private void NextLevel()
    {
        // Invoke runs this after invokeDelaySec; it resumes play one level higher.
        isPlaying = true;

        PrepareValues(currentLevel + 1);
    }

    private void PreviousLevel()
    {
        isPlaying = true;

        PrepareValues(currentLevel - 1);
    }

    private void Won()
    {
        SetVisibility(false);

        // This relies on bindedInfo, which StartTheGame sets, and fires its SpecialEvent as the
        // success outcome.
        bindedInfo.SpecialEvent.Invoke();
        Player.instance.SetActionType(ActionType.None);
    }

    public void Lose()
    {
        SetVisibility(false);

        SoundManager.instance.GameAudioPlayer.Play(SoundType.UnlockAttemptFailed);
        Player.instance.SetActionType(ActionType.None);
        Player.instance.StopRotating();
    }

    private void CheckPlayerMovement()
    {
        // Moving during the game loses it at once. Lose hides the canvas, so Update stops calling
        // this afterwards.
        if (Application.isPlaying && Player.instance.isMoving)
        {
            Lose();
        }
    }

    private void ShowHintIfNeeded()
    {
        // The hint is shown again every frame while the game is visible, until the player data
        // records a chest unlock.
        if (!PlayerData.instance.HasBeenUnlockedAnyChest)
        {
            HintManager.instance.Show(HintType.Right, $"<b>{Helper.Translate(Keyword.Unlocking)}</b><br><br>{Helper.Translate(Keyword.TipForUnlocking)}<br><br>{Helper.GetInteractionText(Keyword.PressButtonToAction, Keyword.UnlockInteraction, Buttons.UIMainAction)}");
        }
    }
}
