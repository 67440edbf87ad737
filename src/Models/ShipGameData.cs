/*
 * Serializable ship snapshot of health, crew count, inventory, position, rotation and a grill
 * flag.
 */
using System;
using System.Collections.Generic;
using Common;

namespace Models
{
    [Serializable]
    public class ShipGameData
    {
        public float Health;
        public int CrewNumber;
        /// <summary>
        /// Inventory starts null, so readers must handle a missing list.
        /// </summary>
        public List<ItemData> Inventory = null;
        public Vector3Data Position;
        public QuaternionData Rotation;
        public bool IsCookingGrillBuilded = false;
    }

} //end namespace
