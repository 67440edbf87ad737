/*
 * Drives three timed hint areas, left, centre and right, each a canvas group that fades in while
 * its countdown is positive and fades out after. Show sets a countdown and replaces the text only
 * when it differs from that area's last message; Update counts down and fades each frame. A short
 * lock from LockWorking makes left and right requests clear those timers instead of showing.
 */
using UnityEngine;
using UnityEngine.UI;
using Common;

public class HintManager : MonoBehaviour
{
    public static HintManager instance;

    [Header("Left Hint")]
    [SerializeField] private CanvasGroup leftCanvas;
    [SerializeField] private TMPro.TextMeshProUGUI leftSmallText;

    [Header("Center Hint")]
    [SerializeField] private CanvasGroup centerCanvas;
    [SerializeField] private Image centerBackground;
    [SerializeField] private TMPro.TextMeshProUGUI centerText;

    [Header("Right Big Hint")]
    [SerializeField] private CanvasGroup rightCanvas;
    [SerializeField] private Image rightBackground;
    [SerializeField] private TMPro.TextMeshProUGUI rightText;

    [Header("Settings")]
    [SerializeField, Range(1, 5)] private float alphaSpeed = 2f;

    private float leftTimeLeft;
    private float rightTimeLeft;
    private float lockWorkingTimeLeft;
    private float centerTimeLeft;

    private string _defaultText;

    /// <summary>
    /// The last text sent to each area, used to skip setting identical text again on repeated
    /// calls.
    /// </summary>
    private string previousLeftMessege;
    private string previousCenterMessege;
    private string previousRightMessege;

    void OnEnable()
    {
        instance = this;
    }

    void Update()
    {
        UpdateTimeLeftAndAlpha(ref leftTimeLeft, ref leftCanvas);
        UpdateTimeLeftAndAlpha(ref centerTimeLeft, ref centerCanvas);
        UpdateTimeLeftAndAlpha(ref rightTimeLeft, ref rightCanvas);

        if (lockWorkingTimeLeft > 0f)
        {
            lockWorkingTimeLeft -= Time.deltaTime;
        }
    }

    /// <summary>
    /// The fade rate is alphaSpeed per second: at 2, a hint goes from hidden to full in 0.5 s and
    /// back in the same time.
    /// </summary>
    private void UpdateTimeLeftAndAlpha(ref float _timeLeft, ref CanvasGroup _canvas)
    {
        if (_timeLeft > 0f)
        {
            _timeLeft -= Time.deltaTime;
            _canvas.alpha = Mathf.Clamp(_canvas.alpha + Time.deltaTime * alphaSpeed, 0f, 1f);
        }
        else
        {
            // After the countdown ends, alpha falls until it reaches 0 and the timer is held at
            // zero meanwhile.
            if (_canvas.alpha != 0f)
            {
                _timeLeft = 0f;
                _canvas.alpha = Mathf.Clamp(_canvas.alpha - Time.deltaTime * alphaSpeed, 0f, 1f);
            }
        }
    }

    /// <summary>
    /// Builds the text from keyword, action and button through Helper; the dontShowIfHintInUse flag
    /// stays false here.
    /// </summary>
    public void Show(HintType type, Keyword mainText, Keyword action, Buttons button, float visibleTime = 1)
    {
        Show(type, Helper.GetInteractionText(mainText, action, button), visibleTime);
    }

    public void Show(HintType type, string message, float visibleTime = 1f, bool dontShowIfHintInUse = false)
    {
        // While the lock runs, a left or right request hides both those areas and shows nothing;
        // centre hints ignore the lock.
        if (!(type == HintType.Center) && lockWorkingTimeLeft > 0)
        {
            leftTimeLeft = rightTimeLeft = 0f;
            return;
        }

        // With the flag set, a hint that still has time left keeps its current text.
        if (dontShowIfHintInUse)
        {
            if (IsVisible(type))
            {
                return;
            }
        }

        switch (type)
        {
            case HintType.Left:
                // Each call restarts the countdown, so with visibleTime 1 the hint stays up one
                // second after the last call, then fades.
                leftTimeLeft = visibleTime;

                if (previousLeftMessege != message)
                {
                    previousLeftMessege = message;
                    leftSmallText.SetText(message);
                }
                break;
            case HintType.Center:
                centerTimeLeft = visibleTime;

                if (previousCenterMessege != message)
                {
                    previousCenterMessege = message;
                    message.SetTextMeshProUGUI(ref centerBackground, ref centerText);
                }
                break;
            case HintType.Right:
                rightTimeLeft = visibleTime;

                if (previousRightMessege != message)
                {
                    previousRightMessege = message;
                    rightText.SetText(message);
                }
                break;
            default:
                break;
        }
    }

    public void LockWorking()
    {
        // Blocks left and right requests for a quarter second, counted down in Update with scaled
        // time.
        lockWorkingTimeLeft = .25f;
    }

    /// <summary>
    /// Hint'i kapatır.
    /// </summary>
    /// <param name="_hintType">Hint Türü</param>
    public void HideHint(HintType _hintType)
    {
        switch (_hintType)
        {
            case HintType.Left:
                // Zeroing the timer starts the fade-out on the next Update rather than hiding at
                // once.
                leftTimeLeft = 0;
                break;

            case HintType.Center:
                centerTimeLeft = 0;
                break;

            case HintType.Right:
                rightTimeLeft = 0;
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Hint Açık Mı?
    /// </summary>
    /// <param name="_hintType">Hint Kontrol</param>
    public bool IsVisible(HintType _hintType)
    {
        switch (_hintType)
        {
            case HintType.Left:
                // Visibility follows the timer, not alpha, so a hint still fading out counts as
                // not visible.
                return leftTimeLeft > 0;
            case HintType.Center:
                return centerTimeLeft > 0;
            case HintType.Right:
                return rightTimeLeft > 0;

            default:
                return false;
        }
    }

    /// <summary>
    /// Lefe Default metni atar.
    /// </summary>
    public void ShowDefault()
    {
        // The panels prompt always shows; the inventory prompt is added, three spaces apart, once
        // the player has opened the inventory.
        _defaultText = Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.PanelsInteraction, Buttons.Panels);

        if (PlayerData.instance.HasBeenOpenedInventory)
        {
            _defaultText += "   " + Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.Inventory, Buttons.Inventory);
        }

        this.Show(HintType.Left, _defaultText);
    }
}
