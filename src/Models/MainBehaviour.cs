using System;
using System.Collections.Generic;

namespace Models
{
    /// <summary>
    /// One part of an NPC's day: the steps it runs from startTime to endTime (hours of the day,
    /// end excluded). isActive marks the part the NPC is running.
    /// </summary>
    [Serializable]
    public class MainBehaviour
    {
        public bool isActive;
        public float startTime;
        public float endTime;
        public List<ActionBehaviour> behaviourActions = new List<ActionBehaviour>();
    }

}
