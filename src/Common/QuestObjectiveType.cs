namespace Common
{
    /// <summary>
    /// Objective types: each value is the Id of a row in the QuestObjectiveType table
    /// (JsonData/QuestObjectiveType.json), which QuestObjective.QuestObjectiveTypeId refers to.
    /// </summary>
    public enum QuestObjectiveType
    {
        Kill = 1,
        Gather = 2,
        Talk = 3,
        Craft = 4,
        Build = 5,
        Go = 6,
        Steal = 7,
        Bring = 8,
        Buy = 9,
        Rescue = 10,
        Find = 11,
        Attack = 12,
        Upgrade = 13,
        SinkShip = 14,
        Catch = 15,
        Use = 16,
    }
}
