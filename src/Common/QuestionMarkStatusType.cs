namespace Common
{
    /// <summary>
    /// The mark over a quest giver: a quest to take, one in progress, one to hand in.
    /// </summary>
    public enum QuestionMarkStatusType
    {
        Avaible,
        InCompleted,
        Completed,
    }
}
