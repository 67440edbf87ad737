/*
 * Serializable location record of id, keyword id and name.
 */
using System;

namespace JsonDTOs
{
    [Serializable]
    public class LocationDTO
    {
        public int Id;
        public int KeywordId;
        public string Name;
    }

}
