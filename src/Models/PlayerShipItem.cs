/*
 * Serializable holder of a player ship's objects: ship object, dock spawn point, cannons, crew,
 * length and grill; the two lists have no initializer, so they stay null unless assigned.
 */
using System;
using Common;
using System.Collections.Generic;
using UnityEngine;

namespace Models
{
    [Serializable]
    public class PlayerShipItem
    {
        public ItemId shipId = ItemId.invalid;
        public GameObject shipObj = null;
        public Transform dockSpawnLocation = null;
        public List<CannonItem> cannons;
        public List<NpcCombatAI> crewMembers;
        public int shipLength = 0;
        public GameObject cookingGrill = null;
    } //end class

} //end namespace
