/*
 * Serializable zone record of id, keyword id and name.
 */
using System;

namespace JsonDTOs
{
    [Serializable]
    public class ZoneDTO
    {
        public int Id;
        public int KeywordId;
        public string Name;
    }

}
