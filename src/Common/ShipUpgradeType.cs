namespace Common
{
    /// <summary>
    /// Ship upgrade types: each value is the Id of a row in the ShipUpgradeType table
    /// (JsonData/ShipUpgradeType.json). None (0) is no upgrade; invalid marks a field not filled yet.
    /// </summary>
    public enum ShipUpgradeType
    {
        invalid = -1,
        None = 0,
        ShipDurability = 1,
        ShipSpeed = 2,
        ShipMaxStorage = 3,
        CannonDamage = 4,
        CannonRange = 5,
        CannonAmount = 6,
        CrewMeleePower = 7,
        CrewWeaponPower = 8,
        CrewMaxCapacity = 9,
        NextShip = 10,
    }
}
