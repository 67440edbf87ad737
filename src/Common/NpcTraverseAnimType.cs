namespace Common
{
    /// <summary>
    /// How an NPC crosses an off-mesh link.
    /// </summary>
    public enum NpcTraverseAnimType
    {
        TraverseHardLanding,
    }
}
