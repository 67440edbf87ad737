namespace Common
{
    /// <summary>
    /// Item types: each value is the Id of a row in the ItemType table (JsonData/ItemType.json),
    /// which Item.ItemTypeId refers to. 0 (no member) is no type.
    /// </summary>
    public enum ItemType
    {
        Resource = 1,
        Tool = 2,
        Weapon = 3,
        Food = 4,
        Water = 5,
        Structure = 6,
        Animal = 7,
        NPC = 8,
        Object = 9,
        Gold = 10,
        Experience = 11,
        SkillPoint = 12,
        Ammunition = 13,
        TreasureMap = 14,
    }
}
