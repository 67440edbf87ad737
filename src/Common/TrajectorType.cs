namespace Common
{
    /// <summary>
    /// What a trajectory line is drawn for.
    /// </summary>
    public enum TrajectorType
    {
        Spear,
        Cannon,
    }
}
