namespace Common
{
    /// <summary>
    /// What a DrawIf attribute does with a field whose comparison fails.
    /// </summary>
    public enum DisablingType
    {
        DontDraw,
    }
}
