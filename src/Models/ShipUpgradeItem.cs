/*
 * Serializable ship upgrade entry: item, upgrade type and title, description and benefit keywords
 * all start invalid, and level and benefit value start at zero.
 */
using System;
using Common;

namespace Models
{
    [Serializable]
    public class ShipUpgradeItem
    {
        public ItemId itemId = ItemId.invalid;
        public ShipUpgradeType typeId = ShipUpgradeType.invalid;
        public Keyword titleKeywordId = Keyword.invalid;
        public Keyword descKeywordId = Keyword.invalid;
        public Keyword benefitKeywordId = Keyword.invalid;
        /// <summary>
        /// Curent upgrade level.
        /// </summary>
        public int level = 0;
        public int benefitValue = 0;
    }

} //end namespace
