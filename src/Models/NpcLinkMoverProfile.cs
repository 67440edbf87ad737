using System;
using System.Collections.Generic;

namespace Models
{
    /// <summary>
    /// The curves an NPC uses to cross off-mesh links, one entry per traverse animation.
    /// </summary>
    [Serializable]
    public class NpcLinkMoverProfile
    {
        public List<TraverseSettings> settings = new List<TraverseSettings>();
    }

}
