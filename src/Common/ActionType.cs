namespace Common
{
    /// <summary>
    /// The player's context action, run by the action ability while it is not None.
    /// </summary>
    public enum ActionType
    {
        None,
        Walk,
        PickUp,
        Damaged,
        Death,
        DeathTrickFall,
        DeathTrickGetUp,
        DrunkAndSleepFall,
        DrunkAndSleepGetUp,
        ChopTree,
        Digging,
        HitSharkFromRaft,
        CraftGround,
        CraftStandUp,
        HammeringLow,
        UnlockingCrouch,
        UnlockingStandUp,
        CookingStandUpLoop,
        CookWithStick,
        FireWithStick,
        Fishing,
        Rafting,
        Sailing,
        HoldingCannon,
    }
}
