namespace Common
{
    /// <summary>
    /// What an NPC's animator is playing, as its AnimationType integer parameter holds it.
    /// </summary>
    public enum NpcAnimationType
    {
        Idle = 0,
        Attack = 1,
        Damage = 2,
    }
}
