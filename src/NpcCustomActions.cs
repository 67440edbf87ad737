/*
 * Event hooks for an NPC. One opens the in-game character customization panel. The other enables
 * this NPC's interaction prompt with change-appearance wording and routes its Event to the
 * SpecialEvent handler.
 */
using UnityEngine;

public class NpcCustomActions : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] private NpcBehaviour behaviour;

    public void ShowCharacterCustomizationPanel()
    {
        CCManager.instance.ShowInGamePanel();
    }

    public void SetInfoForCC()
    {
        behaviour.referances.interactionInfo.isDisabled = false;
        behaviour.referances.interactionInfo.Set(Common.Keyword.PressButtonToAction, Common.Keyword.ChangeAppearanceInteraction, Common.Buttons.Interaction);
        behaviour.referances.interactionInfo.Event = behaviour.referances.interactionInfo.SpecialEvent;
    }
}
