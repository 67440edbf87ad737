using System;
using UnityEngine;

namespace Models
{
    /// <summary>
    /// A place on a raft where a shark bites: taken by the shark that heads for it, under attack
    /// while that shark bites.
    /// </summary>
    [Serializable]
    public class SharkBitePoint
    {
        public Transform point;
        public bool isTaken;
        public bool isUnderAttack;
        public SharkBehaviour shark;
    }

}
