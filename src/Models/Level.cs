using System;

namespace Models
{
    /// <summary>
    /// A player level and the experience it takes, from the Level table.
    /// </summary>
    [Serializable]
    public class Level
    {
        public int Id;
        public int RequiredExp;
    }

}
