using System;
using Common;

namespace Models
{
    /// <summary>
    /// How a storage panel shows a box: its kind, and for a paged box the page shown.
    /// </summary>
    [Serializable]
    public class StorageBoxSettings
    {
        public StorageBoxType type;
        public int PartIndex;
    }

}
