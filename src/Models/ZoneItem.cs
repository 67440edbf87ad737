using System;
using Common;

namespace Models
{
    /// <summary>
    /// A zone as DataLayer reads it from the Zone table. Description is the keyword of the zone's
    /// shown name. A new ZoneItem stands for no zone.
    /// </summary>
    [Serializable]
    public class ZoneItem
    {
        public ZoneId Id;
        public string Name;
        public Keyword Description;
    }

}
