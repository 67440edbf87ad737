/*
 * Serializable NPC record; ZoneId is nullable, so an NPC may have no zone.
 */
using System;

namespace JsonDTOs
{
    [Serializable]
    public class NpcDTO
    {
        public int Id;
        public int KeywordId;
        public string Name;
        public int NpcTypeId;
        public int? ZoneId;
    }

}
