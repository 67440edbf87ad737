namespace Common
{
    /// <summary>
    /// Animations an NPC plays in its schedule. Each name is an animator parameter: names that
    /// start with "Is" are bools, the others triggers.
    /// </summary>
    public enum NPC_AnimationType
    {
        IsSleeping,
        IsSleepingOnChair,
        IsSleepingOnTable,
        IsPlayingGuitar,
        IsPlayingPiano,
        PutDown,
    }
}
