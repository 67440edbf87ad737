namespace Common
{
    /// <summary>
    /// Why the last save is reloaded.
    /// </summary>
    public enum PenaltyType
    {
        None,
        Dead,
        Arrasted,
        RescueMe,
    }
}
