/*
 * Serializable NPC type record of id, keyword id and name.
 */
using System;

namespace JsonDTOs
{
    [Serializable]
    public class NpcTypeDTO
    {
        public int Id;
        public int KeywordId;
        public string Name;
    }

}
