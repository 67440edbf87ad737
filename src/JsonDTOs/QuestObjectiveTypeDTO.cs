/*
 * Serializable quest objective type record of id, name and description keyword id.
 */
using System;

namespace JsonDTOs
{
    [Serializable]
    public class QuestObjectiveTypeDTO
    {
        public int DescriptionKeywordId;
        public int Id;
        public string Name;
    }

}
