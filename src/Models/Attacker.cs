/*
 * Serializable attacker entry; a new one starts with instance id 0, type invalid and no transform.
 */
using System;
using Common;
using UnityEngine;

namespace Models
{
    [Serializable]
    public class Attacker
    {
        public int instanceId = 0;
        public NpcType type = NpcType.invalid;
        public Transform transform = null;
    }

}
