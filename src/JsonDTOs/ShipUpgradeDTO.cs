/*
 * Serializable ship upgrade record of ship item id, upgrade type id, level and benefit value.
 */
using System;

namespace JsonDTOs
{
    [Serializable]
    public class ShipUpgradeDTO
    {
        public int BenefitValue;
        public int Id;
        public int ShipItemId;
        public int ShipUpgradeTypeId;
        public int UpgradeLevel;
    }

}
