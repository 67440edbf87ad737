namespace Common
{
    /// <summary>
    /// The kind of step in an NPC's daily schedule.
    /// </summary>
    public enum BehaviourType
    {
        Idle,
        Moving,
        Rotating,
        Animating,
        Activation,
    }
}
