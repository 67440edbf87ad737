/*
 * Serializable parent-child link between two skill ids, with its own id.
 */
using System;

namespace JsonDTOs
{
    [Serializable]
    public class SkillTreeDTO
    {
        public int ChildSkillId;
        public int Id;
        public int ParentSkillId;
    }

}
