namespace Common
{
    /// <summary>
    /// NPC types: each value is the Id of a row in the NpcType table (JsonData/NpcType.json), which
    /// Npc.NpcTypeId refers to. invalid marks a field not filled yet.
    /// </summary>
    public enum NpcType
    {
        invalid = -1,
        Villager = 1,
        Soldier = 2,
        Pirate = 3,
        Crew = 4,
        Ship = 5,
        Shark = 6,
        Object = 7,
    }
}
