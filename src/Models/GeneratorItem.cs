/*
 * Serializable item entry whose amount range defaults to 1 through 999.
 */
using System;
using Common;

namespace Models
{
    [Serializable]
    public class GeneratorItem
    {
        public ItemId itemId = ItemId.invalid;
        public int minAmount = 1;
        public int maxAmount = 999;
    }

}
