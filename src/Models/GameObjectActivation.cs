using System;
using UnityEngine;

namespace Models
{
    /// <summary>
    /// An object an NPC schedule step turns on or off.
    /// </summary>
    [Serializable]
    public class GameObjectActivation
    {
        public GameObject gameObject;
        public bool activationState;
    }

}
