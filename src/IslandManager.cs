using Common;
using UnityEngine;

/// <summary>
/// The root of a zone's island: everything on the island is under it, the player, rafts and ships
/// are parented to it while in the zone, and the zone's save holds the SaveDataObjects under it.
/// The island stays inactive until its ZoneManager (the one with the same zoneId) loads it.
/// </summary>
[DisallowMultipleComponent]
public class IslandManager : MonoBehaviour
{
    [Header("Settings")]
    public ZoneId zoneId;
}
