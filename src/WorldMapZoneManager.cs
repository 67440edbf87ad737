using Common;
using UnityEngine;

/// <summary>
/// A zone as the world map shows it. GameManager gathers the ones under it in WorldMapZoneManagers.
/// </summary>
public class WorldMapZoneManager : MonoBehaviour
{
    [Header("Settings")]
    public ZoneId zoneId;
}
