namespace Common
{
    /// <summary>
    /// What the player is driving.
    /// </summary>
    public enum VehicleType
    {
        None,
        Raft,
        Ship,
        Cannon,
    }
}
