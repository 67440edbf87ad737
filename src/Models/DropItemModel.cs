using System;
using Common;

namespace Models
{
    /// <summary>
    /// What an item drops, from the ItemDrop table: a child item and the range of its amount,
    /// both ends included.
    /// </summary>
    [Serializable]
    public class DropItemModel
    {
        public ItemId ParentItemId;
        public ItemId ChildItemId;
        public int MinAmount;
        public int MaxAmount;
    }

}
