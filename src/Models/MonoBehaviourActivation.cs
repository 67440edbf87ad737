using System;
using UnityEngine;

namespace Models
{
    /// <summary>
    /// A component an NPC schedule step enables or disables.
    /// </summary>
    [Serializable]
    public class MonoBehaviourActivation
    {
        public MonoBehaviour component;
        public bool activationState;
    }

}
