namespace Common
{
    /// <summary>
    /// The moving platform a parent trigger area belongs to.
    /// </summary>
    public enum ParentAreaType
    {
        Raft,
        PlayerShip,
    }
}
