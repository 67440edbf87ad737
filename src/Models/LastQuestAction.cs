/*
 * Serializable pair of an item id and a desired amount starting at zero.
 */
using System;
using Common;

namespace Models
{
    [Serializable]
    public class LastQuestAction
    {
        public ItemId itemId;
        public int desiredAmount = 0;
    }

}
