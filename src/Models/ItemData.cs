using System;
using System.Collections.Generic;
using Common;

namespace Models
{
    /// <summary>
    /// An amount of one item, as saves, recipes and storage lists hold it. A new ItemData with no
    /// arguments is an empty slot (ItemId.None, amount 0).
    /// </summary>
    [Serializable]
    public class ItemData
    {
        public ItemId Id;
        public int Amount;
        public float Life;

        public ItemData()
        {
        }

        public ItemData(ItemId id, int amount)
        {
            Id = id;
            Amount = amount;
        }

        public ItemData(ItemId id, int amount, float life)
        {
            Id = id;
            Amount = amount;
            Life = life;
        }

        /// <summary>
        /// A copy of the list with a copy of each entry, so the caller can change the amounts
        /// without touching the source.
        /// </summary>
        public static List<ItemData> ToList(List<ItemData> itemDatas)
        {
            var result = new List<ItemData>();
            foreach (var itemData in itemDatas)
            {
                result.Add(new ItemData(itemData.Id, itemData.Amount, itemData.Life));
            }
            return result;
        }

        /// <summary>
        /// The ingredients of recipe rows: one entry per row, its child item and input amount.
        /// </summary>
        public static List<ItemData> ToList(List<CraftListModel> craftLists)
        {
            var result = new List<ItemData>();
            foreach (var craftList in craftLists)
            {
                result.Add(new ItemData(craftList.ChildItemId, craftList.InputAmount));
            }
            return result;
        }
    }

}
