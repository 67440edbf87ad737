/*
 * Serializable ship upgrade requirement record of item id, amount, order number and upgrade id.
 */
using System;

namespace JsonDTOs
{
    [Serializable]
    public class ShipUpgradeRequirementDTO
    {
        public int Amount;
        public int Id;
        public int ItemId;
        public int OrderNr;
        public int ShipUpgradeId;
    }

}
