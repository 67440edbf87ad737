using Common;

namespace Models
{
    /// <summary>
    /// One objective of a quest as DataLayer reads it from the QuestObjective table. The target ids
    /// are 0 when the row has none; the item type, NPC and NPC type stay plain table ids. The
    /// keyword fields are the targets' names, filled only for the targets that are set.
    /// </summary>
    public class QuestObjectiveItem
    {
        public int Id;
        public QuestId QuestId;
        public QuestObjectiveType ObjectiveType;
        public Keyword ObjectiveTypeKeywordId;
        public int Amount;

        public ItemId ItemId;
        public ItemId AlternateItemId;
        public int ItemTypeId;
        public int NpcId;
        public int NpcTypeId;
        public ZoneId ZoneId;
        public LocationId LocationId;

        public Keyword ItemKeywordId;
        public Keyword ItemTypeKeywordId;
        public Keyword NpcKeywordId;
        public Keyword NpcTypeKeywordId;
        public Keyword ZoneKeywordId;
        public Keyword LocationKeywordId;

        public bool ShowIcon;
        public int IconVisibleMin;
        public int IconVisibleMax;
        public bool ShowDistanceAlways;
    }

}
