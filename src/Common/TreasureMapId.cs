namespace Common
{
    /// <summary>
    /// Treasure map ids: each HiddenTreasureChest in a scene carries one, and PlayerData saves the
    /// found and completed ones. None (0) is no particular map.
    /// </summary>
    public enum TreasureMapId
    {
        None = 0,
        Zone01Beach = 1,
    }
}
