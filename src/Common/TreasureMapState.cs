namespace Common
{
    /// <summary>
    /// Progress of a hidden treasure: not yet in play, its map not found, found, and dug up.
    /// </summary>
    public enum TreasureMapState
    {
        None,
        Untouched,
        Founded,
        Completed,
    }
}
