/*
 * Serializable per-level set of the same nine ship, cannon and crew int fields that ShipStats
 * declares.
 */
using System;

namespace Models
{
    [Serializable]
    public class ShipUpgradeLevel
    {
        public int ShipDurability;
        public int ShipSpeed;
        public int ShipMaxStorage;

        public int CannonDamage;
        public int CannonRange;
        public int CannonAmount;

        public int CrewMeleePower;
        public int CrewWeaponPower;

        public int CrewMaxCapacity;
    }

}
