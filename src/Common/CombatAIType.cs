namespace Common
{
    /// <summary>
    /// How an NPC reacts to the player: never fights, fights when provoked, or attacks on sight.
    /// </summary>
    public enum CombatAIType
    {
        Passive,
        Natural,
        Aggressive,
    }
}
