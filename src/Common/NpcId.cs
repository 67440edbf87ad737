namespace Common
{
    /// <summary>
    /// NPC ids: each value is the Id of a row in the Npc table (JsonData/Npc.json). None (0) is no
    /// NPC, which is also what an unknown NPC gets.
    /// </summary>
    public enum NpcId
    {
        None = 0,
        NatureWoman = 1,
        OldMan = 2,
        OldMansDaughter = 3,
        Jack = 4,
        Pirate = 5,
        PirateShip = 6,
        NavyShip = 7,
        TradeShip = 8,
        SmugglerShip = 9,
        WeaponMerchant = 10,
        Soldier = 11,
        Barber = 12,
        Crew = 13,
        ShipMerchant = 14,
    }
}
