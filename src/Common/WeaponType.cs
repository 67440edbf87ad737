namespace Common
{
    /// <summary>
    /// Weapon types: each value is the Id of a row in the WeaponType table (JsonData/WeaponType.json).
    /// An item with no WeaponTypeId gets 0 (no member).
    /// </summary>
    public enum WeaponType
    {
        Sword = 1,
        Spear = 2,
        Gun = 3,
    }
}
