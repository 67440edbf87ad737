/*
 * Serializable loading tip record with a text, a keyword id and a minimum and maximum level.
 */
using System;

namespace JsonDTOs
{
    [Serializable]
    public class LoadingTipDTO
    {
        public string Description;
        public int Id;
        public int KeywordId;
        public int MaxLevel;
        public int MinLevel;
    }

}
