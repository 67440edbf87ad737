using System;
using UnityEngine;

namespace Models
{
    /// <summary>
    /// What the player is picking up: the object, its item, and whether taking it is theft.
    /// </summary>
    [Serializable]
    public class PickupPackage
    {
        public GameObject obj;
        public ItemBase itemBase;
        public bool isStolen;
    }

}
