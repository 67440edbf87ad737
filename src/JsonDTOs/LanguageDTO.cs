/*
 * Serializable language record with descriptive strings, a Steam name and an order number.
 */
using System;

namespace JsonDTOs
{
    [Serializable]
    public class LanguageDTO
    {
        public string Desc;
        public int Id;
        public string Name;
        public string SteamName;
        public int SteamOrderNrEng;
    }

}
