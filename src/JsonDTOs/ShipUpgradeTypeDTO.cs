/*
 * Serializable ship upgrade type record with a name and title, description and benefit keyword
 * ids.
 */
using System;

namespace JsonDTOs
{
    [Serializable]
    public class ShipUpgradeTypeDTO
    {
        public int BenefitKeywordId;
        public int DescKeywordId;
        public int Id;
        public string Name;
        public int TitleKeywordId;
    }

}
