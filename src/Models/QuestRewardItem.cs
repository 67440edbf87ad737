using System;
using Common;

namespace Models
{
    /// <summary>
    /// An item and amount a quest gives, as DataLayer reads it from the QuestReward table.
    /// </summary>
    [Serializable]
    public class QuestRewardItem
    {
        public int Id;
        public QuestId QuestId;
        public ItemId ItemId;
        public int Amount;
    }

}
