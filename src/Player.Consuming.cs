using Common;

/// <summary>
/// The Eat and Drink clips' animation events (PlayerForGame.Eat and Drink play the clips): from the
/// clip's start the player is eating or drinking the selected item, and at its end the item is
/// consumed.
/// </summary>
public partial class Player
{
    /// <summary>
    /// The alcohol a bottle of rum adds: the fourth bottle fills it to 100 (the bone form's tip is
    /// shown with more than three bottles).
    /// </summary>
    const float RumAlcohol = 30;

    /// <summary>The hour the drunk sleep lasts until.</summary>
    const float Morning = 6;

    public void Animator_StartConsuming()
    {
        isEating = selectedItem.ItemType == ItemType.Food;
        isDrinking = selectedItem.ItemType == ItemType.Water;
    }

    /// <summary>
    /// Food raises hunger and a drink thirst by the item's life (its value; a coconut's 25 from 40
    /// gives 65, capped at 100), rum alcohol too, and one unit of the selected slot is used up.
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
            if (selectedItem.Id == ItemId.BottleOfDrink)
            {
                DrinkRum();
            }
        }
        else
        {
            return;
        }

        isEating = false;
        isDrinking = false;
        Inventory.instance.UseSlot(selectedSlotIndex - 1);
    }

    /// <summary>
    /// Rum raises alcohol. In the bone form, drunk to the full, the player falls asleep until
    /// morning; PlayerForGame.WakeUp gets him up.
    /// </summary>
    void DrinkRum()
    {
        PlayerData.instance.SetAlcohol(PlayerData.instance.Alcohol + RumAlcohol);
        if (isBoneModeActive && PlayerData.instance.Alcohol >= 100)
        {
            PlayerData.instance.HasBeenDrunkSlept = true;
            SetActionType(ActionType.DrunkAndSleepFall);
            PlayerForGame.instance.Sleep(1, 24 + Morning - TimeManager.instance.HourOfDay);
        }
    }
}
