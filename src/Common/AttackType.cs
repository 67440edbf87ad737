namespace Common
{
    /// <summary>
    /// The combat move an NPC has chosen.
    /// </summary>
    public enum AttackType
    {
        None,
        Melee,
        Ranged,
        Defend,
    }
}
