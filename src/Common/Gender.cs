namespace Common
{
    /// <summary>
    /// An NPC model's gender.
    /// </summary>
    public enum Gender
    {
        Female,
    }
}
