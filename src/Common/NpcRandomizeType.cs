namespace Common
{
    /// <summary>
    /// What the NPC randomizer steps through.
    /// </summary>
    public enum NpcRandomizeType
    {
        ModelForward,
        MaterialForward,
    }
}
