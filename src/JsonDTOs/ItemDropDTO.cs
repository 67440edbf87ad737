/*
 * Serializable parent-to-child item record with an amount range; nothing here keeps MinAmount at
 * or below MaxAmount.
 */
using System;

namespace JsonDTOs
{
    [Serializable]
    public class ItemDropDTO
    {
        public int ChildItemId;
        public int Id;
        public int MaxAmount;
        public int MinAmount;
        public int ParentItemId;
    }

}
