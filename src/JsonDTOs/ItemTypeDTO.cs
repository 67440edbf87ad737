/*
 * Serializable item type record of id, name and title keyword id.
 */
using System;

namespace JsonDTOs
{
    [Serializable]
    public class ItemTypeDTO
    {
        public int Id;
        public string Name;
        public int TitleKeywordId;
    }

}
