namespace Common
{
    /// <summary>
    /// When a trigger acts: on entering, on leaving, or while staying.
    /// </summary>
    public enum TriggerType
    {
        OnEnter,
        OnExit,
        OnStay,
    }
}
