using System;
using Common;

namespace Models
{
    /// <summary>
    /// A skill as DataLayer reads it from the Skill table: its texts and the points it costs.
    /// </summary>
    [Serializable]
    public class SkillItem
    {
        public SkillId Id;
        public Keyword TitleKeyword;
        public Keyword DescKeyword;
        public int RequiredPoint;
    }

}
