/*
 * Drives the on-screen interaction prompt for the object passed in through Set. Each frame, Update
 * does one of two things. Normally it puts a marker over that object, fills the side box and info
 * panel from its InteractionInfo, and fires that info's Event when the matching button is pressed
 * or held. While an urgent message is set, it hides the marker and shows the message in the info
 * panel until its timer runs out. The fields info and lastActiveGameObject carry state between
 * frames, so the InteractionInfo lookup happens only when the target changes.
 */
using Common;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class InteractionPointer : MonoBehaviour
{
    /// <summary>
    /// Points at the most recently enabled component.
    /// </summary>
    public static InteractionPointer instace;

    [Header("Referances")]
    [SerializeField] private CanvasGroup pointerPanel;
    [SerializeField] private Image pointerImage;
    [SerializeField] private CanvasGroup infoPanel;
    [SerializeField] private Image infoPanelBackground;
    [SerializeField] private TextMeshProUGUI infoPanelText;

    [Header("Info")]
    [SerializeField] private bool isPaused;
    /// <summary>
    /// InteractionInfo found on the current target, cached until the target changes.
    /// </summary>
    private InteractionInfo info;
    /// <summary>
    /// Seconds the urgent message keeps showing; the urgentInteraction setter resets it to 1.5.
    /// </summary>
    private float urgentInteractionTimeLeft;
    private GameObject activeGameObject;
    /// <summary>
    /// Target as it was at the end of the previous Update; SetInteractionInfo compares against it
    /// to decide whether info must be looked up again.
    /// </summary>
    private GameObject lastActiveGameObject;
    private string _urgentInteraction;

    private void OnEnable()
    {
        instace = this;
    }

    /// <summary>
    /// Setting any value, even an empty string, restarts the 1.5 second timer; Update shows the
    /// urgent message whenever this differs from string.Empty.
    /// </summary>
    public string urgentInteraction { get { return _urgentInteraction; } set { _urgentInteraction = value; urgentInteractionTimeLeft = 1.5f; } }

    void Update()
    {
        if (isPaused) { return; }
        // Nothing is shown or hidden while the menu is open, so the panels keep whatever alpha
        // they had.
        if (MenuHUD.instance.IsVisible()) { return; }

        if (Player.instance.isClimbing)
        {
            HideAll();
            return;
        }

        if (_urgentInteraction == string.Empty)
        {
            if (activeGameObject != null)
            {
                ShowAll();
                GetButtons();
            }
            else
            {
                HideAll();
            }

            // Covers a target that has no InteractionInfo; when there is no target at all, HideAll
            // has already hidden the panel.
            if (info == null)
            {
                HideInfo();
            }
        }
        else
        {
            HidePointer();
            ShowUrgentMessege();
        }

        // Must run last so the next frame's SetInteractionInfo can tell whether the target
        // changed.
        lastActiveGameObject = activeGameObject;
    }
    private void ShowPointer()
    {
        if (pointerImage != null && pointerPanel != null)
        {
            // Recomputed every frame, so the marker follows a moving target on screen.
            pointerImage.transform.position = CameraController.main.WorldToScreenPoint(activeGameObject.transform.position);
            pointerPanel.alpha = 1;
        }
    }

    public bool CheckInfoButton(InputAction input, bool checkVisibility = true)
    {
        // By default a hidden marker (alpha 0) means no button counts; pass checkVisibility false
        // to test regardless. The match compares the enum name of info.Button with the input
        // action's name.
        if (checkVisibility && pointerPanel.alpha == 0) { return false; }
        if (info == null) { return false; }
        return info.Button.ToString().Equals(input.name);
    }
    private void ShowAll()
    {
        ShowPointer();
        ShowSideBoxInfo();
        SetInteractionInfo();
    }
    private void HidePointer()
    {
        if (pointerPanel != null)
        {
            pointerPanel.alpha = 0;
        }
    }
    public void HideInfo()
    {
        if (infoPanel != null)
        {
            infoPanel.alpha = 0;
        }
    }

    #region Side Info Box

    private void ShowSideBoxInfo()
    {
        if (SideInfoBox.instance != null)
        {
            SideInfoBox.instance.Set(activeGameObject, 1.1f);
        }
    }

    #endregion

    #region Interaction Info
    private void SetInteractionInfo()
    {
        // GetComponent runs only on the frame the target differs from the previous one; otherwise
        // the cached info is reused.
        if (lastActiveGameObject != activeGameObject)
        {
            info = Helper.GetComponent<InteractionInfo>(activeGameObject.transform);
        }

        // A disabled InteractionInfo hides the panel but stays cached.
        if (info != null && !info.isDisabled)
        {
            ShowInteractionInfo();
        }
        else
        {
            HideInfo();
        }
    }
    private void ShowInteractionInfo()
    {
        SetImageAndText(info, ref infoPanelBackground, ref infoPanelText);
        if (infoPanel != null)
        {
            infoPanel.alpha = 1;
        }
    }
    #endregion 

    #region Urgent Messege
    private void ShowUrgentMessege()
    {
        // Counts down by frame time, and the message text is written into the info panel again on
        // every frame while time remains.
        if (urgentInteractionTimeLeft > 0)
        {
            urgentInteractionTimeLeft -= Time.deltaTime;

            Helper.SetTextMeshProUGUI(urgentInteraction, ref infoPanelBackground, ref infoPanelText);
            infoPanelBackground.enabled = true;
            infoPanel.alpha = 1;
        }
        else
        {
            // Clearing through the property also resets the timer, and dropping the target means
            // the next Update hides everything unless Set is called again.
            urgentInteraction = string.Empty;
            Set(null);
        }
    }

    #endregion

    /// <summary>
    /// Polls InputListener each frame, only while an Event exists and the info is not disabled.
    /// Press-type messages fire the Event on a frame where pressedButton matches the button name.
    /// The hold-type message fires it on every frame where pressingButton matches.
    /// </summary>
    private void GetButtons()
    {
        if (info != null)
        {
            if (info.Event != null && info.isDisabled.Equals(false))
            {
                if (info.Messege.Equals(Keyword.PressButtonToAction)
                    || (info.Messege.Equals(Keyword.OnlyButtonAndAction)))
                {
                    if (InputListener.instance.pressedButton != ""
                        && InputListener.instance.pressedButton.Equals(info.Button.ToString()))
                    {
                        info.Event.Invoke();
                        return;
                    }
                }
                else if (info.Messege.Equals(Keyword.HoldButtonToAction))
                {
                    if (InputListener.instance.pressingButton != ""
                        && InputListener.instance.pressingButton.Equals(info.Button.ToString()))
                    {
                        info.Event.Invoke();
                    }
                }
            }
        }
    }
    public void StopPointer()
    {
        HideAll();
        isPaused = true;
    }
    /// <summary>
    /// Clears the target before unpausing, so the next Update hides both panels instead of showing
    /// an old object.
    /// </summary>
    public void StartPointer()
    {
        Set(null);
        isPaused = false;
    }
    public bool IsInfoVisible()
    {
        return infoPanel != null && infoPanel.alpha == 1;
    }

    public bool IsPointerVisible()
    {
        return pointerPanel != null && pointerPanel.alpha == 1;
    }


    /// <summary>
    /// Static so other UI can render an InteractionInfo's message into its own image and text; a
    /// null info leaves them untouched.
    /// </summary>
    public static void SetImageAndText(InteractionInfo info, ref Image backgroundImage, ref TextMeshProUGUI text)
    {
        if (info == null) { return; }
        var message = InteractionInfo.GetMessage(info);
        Helper.SetTextMeshProUGUI(message, ref backgroundImage, ref text);
    }
    public void Set(GameObject go)
    {
        activeGameObject = go;
    }

    public void HideAll()
    {
        HidePointer();
        HideInfo();
    }

    /// <summary>
    /// Returns null while the marker is hidden even if a target is set, for example during an
    /// urgent message or while climbing.
    /// </summary>
    public GameObject GetActiveGameObject()
    {
        if (IsPointerVisible())
        {
            return activeGameObject;
        }
        else
        {
            return null;
        }
    }


    public InteractionInfo GetInfo()
    {
        return info;
    }
}
