using Common;

/// <summary>
/// The Eat and Drink clips' animation events (PlayerForGame.Eat and Drink play the clips): from the
/// clip's start the player is eating or drinking the selected item, and at its end the item is
/// consumed.
/// </summary>
public partial class Player
{
    public void Animator_StartConsuming()
    {
        isEating = selectedItem.ItemType == ItemType.Food;
        isDrinking = selectedItem.ItemType == ItemType.Water;
    }

    /// <summary>
    /// Food raises hunger and a drink thirst by the item's life (its value; a coconut's 25 from 40
    /// gives 65, capped at 100), and one unit of the selected slot is used up.
    /// </summary>
    public void Animator_Consume()
    {
        if (isEating)
        {
            PlayerData.instance.SetHunger(PlayerData.instance.Hunger + selectedItem.TotalLifeTime);
            PlayerData.instance.HasBeenEatAnything = true;
        }
        else if (isDrinking)
        {
            PlayerData.instance.SetThirst(PlayerData.instance.Thirst + selectedItem.TotalLifeTime);
        }
        else
        {
            return;
        }

        isEating = false;
        isDrinking = false;
        Inventory.instance.UseSlot(selectedSlotIndex - 1);
    }
}
