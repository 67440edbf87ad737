/*
 * Holds a table of fast-travel targets built in the inspector, where each slot pairs a
 * FastTravelLocation with a Transform and its ZoneManager, plus one location picked in the Debug
 * section. The nested enum lists the selectable targets, with None as the default and BackToShip
 * as a separate choice.
 */
using Cinemachine;
using Crest;
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class DEBUG_FastTravelPoints : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] private List<FastTravelSlot> fastTravelSlots = null;
    [Header("Debug")]
    [SerializeField] private FastTravelLocation fastTravelLocation = FastTravelLocation.None;

    bool isWorking = false;
    bool isWorkingForShip = false;
    FastTravelSlot activeSlot = null;

    /// <summary>
    /// Serializable lets Unity show and store each slot of the list in the inspector.
    /// </summary>
    [Serializable]
    public class FastTravelSlot
    {
        public FastTravelLocation fastTravelLocation;
        public Transform locationTrans;
        public ZoneManager parentZone;
    }

    [Serializable]
    public enum FastTravelLocation
    {
        None,
        Zone01_GreenIsland,
        Zone02_LostCity,
        Zone03_IsleOfSubmergedReef,
        Zone04_IsleOfADeadGiant_Dock,
        Zone04_IsleOfADeadGiant_Castle,
        Zone04_IsleOfADeadGiant_Bazaar,
        Zone04_IsleOfADeadGiant_BrokenBridge,
        Zone04_IsleOfADeadGiant_BrokenBridge2,
        Zone04_IsleOfADeadGiant_StoneGate,
        Zone05_SaltyIsles,
        Zone06_SunkenCursedVillage_CityCenter,
        Zone06_SunkenCursedVillage_PuzzleTemple,
        Zone07_WhisperingIsland,
        Zone08_ShroudedOasisCove,
        BackToShip
    }
}
