namespace Common
{
    /// <summary>
    /// The kinds of interaction an InteractionInfo can be set to.
    /// </summary>
    public enum InteractionInfoType
    {
        Disable,
        Pickup,
        Talk,
        TakeQuest,
        CompleteQuest,
        Loot,
        Surrender,
        Trade,
    }
}
