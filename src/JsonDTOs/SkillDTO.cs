/*
 * Serializable skill record with a name, required points and title and description keyword ids.
 */
using System;

namespace JsonDTOs
{
    [Serializable]
    public class SkillDTO
    {
        public int DescKeywordId;
        public int Id;
        public string Name;
        public int RequiredPoint;
        public int TitleKeywordId;
    }

}
