using System;
using Common;

namespace Models
{
    /// <summary>
    /// An NPC as DataLayer reads it from the Npc table, with its type and zone names. A new NpcItem
    /// (an unknown NPC) has NpcId.None.
    /// </summary>
    [Serializable]
    public class NpcItem
    {
        public NpcId Id;
        public string Name;
        public Keyword NameKeyword;
        public NpcType Type;
        public Keyword TypeKeyword;
        public ZoneId Zone;
        public Keyword ZoneKeyword;
    }

}
