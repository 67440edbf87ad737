/*
 * Serializable entry joining a keyword id and a language id to a string value, with an int
 * validation flag.
 */
using System;

namespace JsonDTOs
{
    [Serializable]
    public class DictionaryDTO
    {
        public int Id;
        public int IsValidated;
        public int KeywordId;
        public int LanguageId;
        public string Value;
    }

}
