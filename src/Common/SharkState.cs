namespace Common
{
    /// <summary>
    /// What a shark is doing.
    /// </summary>
    public enum SharkState
    {
        Patroling,
        AttackingPlayer,
        AttackingRaft,
        AttackingTrap,
        Dead,
    }
}
