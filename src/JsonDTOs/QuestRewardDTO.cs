/*
 * Serializable quest reward record of quest id, item id and amount.
 */
using System;

namespace JsonDTOs
{
    [Serializable]
    public class QuestRewardDTO
    {
        public int Amount;
        public int Id;
        public int ItemId;
        public int QuestId;
    }

}
