using Common;
using UnityEngine;

/// <summary>
/// A cooking grill structure, on an island or aboard the player's ship. Once built it can be
/// pointed at, which is what lets the crafting recipes that need a grill be made near it; while
/// food cooks on it its fire and smoke are shown.
/// </summary>
public class CookingGrill : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] private ItemBase itemBase;
    [SerializeField] private InteractionInfo info;
    [SerializeField] private GameObject cookingEffects;

    [Header("Info")]
    [SerializeField] private bool isCooking;

    /// <summary>
    /// Called by the structure's builder when building completes, and by PlayerShipsManager for a
    /// grill already built on the ship.
    /// </summary>
    public void AfterBuildActions()
    {
        // Player.GetNearObjectByIds only counts a built grill.
        itemBase.isBuilded = true;

        info.Set(Keyword.PressButtonToAction, Keyword.CraftInteraction, Buttons.Interaction);
        info.isDisabled = false;

        SetCookState(false);
    }

    /// <summary>
    /// True while the player's cooking loop runs at this grill (ActionAbility pairs true and
    /// false).
    /// </summary>
    public void SetCookState(bool newState)
    {
        isCooking = newState;
        cookingEffects.SetActive(newState);
    }
}
