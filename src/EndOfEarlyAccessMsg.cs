/*
 * Shows or hides an end-of-early-access panel, stopping the interaction pointer while it is open
 * and restarting it on close, with the same UI sound both ways.
 */
using TMPro;
using UnityEngine;

public class EndOfEarlyAccessMsg : MonoBehaviour
{
    public static EndOfEarlyAccessMsg instance;

    [SerializeField] private GameObject Panel;
    [SerializeField] private TextMeshProUGUI title;
    [SerializeField] private TextMeshProUGUI instruction;

    private void OnEnable()
    {
        instance = this;
    }

    public void ShowPanel()
    {
        InteractionPointer.instace?.StopPointer();
        
        Panel.SetActive(true);
        SoundManager.instance.UIAudioPlayer.Play(Common.SoundType.ViewBagOpen);

        // The translated text is used as a format string whose {0} becomes two line breaks.
        title.SetText(string.Format(Common.Helper.Translate(Common.Keyword.EndOfEarlyAccessMsg), "<br><br>"));
        // The instruction line pairs the Menu button with the close action.
        instruction.SetText(Common.Helper.GetInteractionText(Common.Keyword.OnlyButtonAndAction, Common.Keyword.CloseInteraction, Common.Buttons.Menu));
    }

    public void HidePanel()
    {
        InteractionPointer.instace?.StartPointer();

        Panel.SetActive(false);
        SoundManager.instance.UIAudioPlayer.Play(Common.SoundType.ViewBagOpen);
    }

    public bool IsVisible()
    {
        return Panel.activeSelf;
    }
}
