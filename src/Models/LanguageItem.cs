using System;
using Common;

namespace Models
{
    /// <summary>
    /// A language the game offers, from the Language table. Desc is the name shown in the menu.
    /// </summary>
    [Serializable]
    public class LanguageItem
    {
        public Language Id;
        public string Name;
        public string Desc;
        public string SteamName;
    }

}
