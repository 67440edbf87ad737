namespace Common
{
    /// <summary>
    /// Where a hint is shown on the screen.
    /// </summary>
    public enum HintType
    {
        Left,
        Center,
        Right,
    }
}
