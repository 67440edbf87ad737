using System;
using System.Collections.Generic;

namespace Models
{
    /// <summary>
    /// A raft's bite points, which the sharks share out among themselves.
    /// </summary>
    [Serializable]
    public class SharkBiteManager
    {
        public List<SharkBitePoint> bitePoints = new List<SharkBitePoint>();

        /// <summary>
        /// The first point no shark has taken, if any.
        /// </summary>
        public bool TryGetUntakenBitePoint(out SharkBitePoint bitePoint)
        {
            foreach (var item in bitePoints)
            {
                if (item.point != null && item.isTaken == false)
                {
                    bitePoint = item;
                    return true;
                }
            }
            bitePoint = null;
            return false;
        }

        public bool IsRaftTaken()
        {
            return bitePoints.Exists(x => x.isTaken);
        }

        public bool IsAnyUnderAttack()
        {
            return bitePoints.Exists(x => x.isUnderAttack);
        }

        /// <summary>
        /// Sends every shark holding a point away; each shark frees its point as it leaves.
        /// </summary>
        public void Stop()
        {
            foreach (var item in bitePoints)
            {
                if (item.shark != null)
                {
                    item.shark.StopBitingRaft();
                }
            }
        }
    }

}
