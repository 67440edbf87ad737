namespace Common
{
    /// <summary>
    /// Game modes, from the easiest to the hardest.
    /// </summary>
    public enum GameDifficulty
    {
        Easy,
        Normal,
        Hard,
        Impossible,
    }
}
