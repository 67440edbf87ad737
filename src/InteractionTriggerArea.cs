/*
 * Sets an InteractionInfo's disabled flag from Inspector-chosen values, depending on whether a
 * Player-tagged collider is inside this trigger and whether the player is moving.
 */
using UnityEngine;

public class InteractionTriggerArea : MonoBehaviour 
{
    [Header("Referances")]
    [SerializeField] private InteractionInfo interactionInfo;

    [Header("Settings")]
    [SerializeField] private bool disableStateOnEnable = true;
    [SerializeField] private bool disableStateWhenPlayerMoving = true;
    [SerializeField] private bool disableStateWhenPlayerNotMoving;
    [SerializeField] private bool disableStateWhenPlayerInside;

    private void OnEnable()
    {
        // Sets the starting state. With the default settings, interaction begins disabled.
        interactionInfo.isDisabled = disableStateOnEnable;
    }

    private void OnTriggerEnter(Collider collider)
    {
        if (collider.CompareTag("Player"))
        {
            // This value lasts only until the next OnTriggerStay, which overwrites it on every
            // physics step with the moving or not-moving setting.
            interactionInfo.isDisabled = disableStateWhenPlayerInside;
        }
    }

    private void OnTriggerStay(Collider collider)
    {
        if (collider.CompareTag("Player"))
        {
            if (Player.instance.isMoving)
                interactionInfo.isDisabled = disableStateWhenPlayerMoving;
            else
                interactionInfo.isDisabled = disableStateWhenPlayerNotMoving;
        }
    }

    private void OnTriggerExit(Collider collider)
    {
        if (collider.CompareTag("Player"))
        {
            // Exit applies the inverse of the inside setting. For example, when
            // disableStateWhenPlayerInside is false, leaving the trigger disables interaction.
            interactionInfo.isDisabled = !disableStateWhenPlayerInside;
        }
    }
}
