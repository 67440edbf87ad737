namespace Common
{
    /// <summary>
    /// The kinds of NPC model the randomizer picks from.
    /// </summary>
    public enum CharacterType
    {
    }
}
