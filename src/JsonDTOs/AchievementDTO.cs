/*
 * Holds an achievement's id, name and title and description keyword ids as public serializable
 * fields.
 */
using System;

namespace JsonDTOs
{
    [Serializable]
    public class AchievementDTO
    {
        public int DescriptionKeywordId;
        public int Id;
        public string Name;
        public int TitleKeywordId;
    }

}
