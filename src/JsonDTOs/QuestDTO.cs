/*
 * Serializable quest record with giver and taker NPC ids, a level requirement and bool flags;
 * RequiredQuestId is nullable, so a quest may require no earlier quest.
 */
using System;

namespace JsonDTOs
{
    [Serializable]
    public class QuestDTO
    {
        public int DescriptionKeywordId;
        public int GiverNpcId;
        public int Id;
        public bool IsDemoQuest;
        public bool IsStoryQuest;
        public bool IsAutoCompleteOnFinished;
        public int RequiredLevel;
        public int? RequiredQuestId;
        public int TakerNpcId;
        public int TitleKeywordId;
    }

}
