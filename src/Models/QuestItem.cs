using Common;

namespace Models
{
    /// <summary>
    /// A quest as DataLayer reads it from the Quest table, with its taker NPC resolved. A
    /// RequiredQuestId of 0 means the quest needs no other quest first.
    /// </summary>
    public class QuestItem
    {
        public QuestId Id;
        public Keyword TitleKeyword;
        public Keyword DescriptionKeyword;
        public NpcId GiverNpcId;
        public NpcItem TakerNpc;
        public int RequiredLevel;
        public QuestId RequiredQuestId;
        public bool IsStoryQuest;
        public bool IsDemoQuest;
        public bool IsAutoCompleteOnFinished;
    }

}
