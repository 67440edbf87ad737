/*
 * Serializable link of a parent item id and a child item id with an input amount and its own id.
 */
using System;

namespace JsonDTOs
{
    [Serializable]
    public class CraftingDTO
    {
        public int ChildItemId;
        public int Id;
        public int InputAmount;
        public int ParentItemId;
    }

}
