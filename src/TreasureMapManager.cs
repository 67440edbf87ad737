/*
 * Keeps the list of hidden treasure chests under this object and answers three questions about
 * them: a random chest whose map can be handed out, the chest for a given map id, and which chests
 * to restore from saved progress. Start appends the child chests to any already set in the
 * inspector, so lookups see the children only after Start has run.
 */
using System.Collections.Generic;
using UnityEngine;

public class TreasureMapManager : MonoBehaviour
{
    public static TreasureMapManager instance;
    [Header("Info")]
    [SerializeField] List<HiddenTreasureChest> hiddenTreasures;
    int i, _searchIndex;
    List<int> _randomIndexList;
    HiddenTreasureChest[] _treasureChestArray;

    private void Start()
    {
        _treasureChestArray = GetComponentsInChildren<HiddenTreasureChest>();
        hiddenTreasures.AddRange(_treasureChestArray);
    }

    private void OnEnable()
    {
        instance = this;
    }

    public bool IsAnyTreasureAvaible()
    {
        return GetNextNewMap() != null;
    }

    /// <summary>
    /// Tries chests in random order without checking any twice, since each rejected index is
    /// removed from the remaining list; a chest qualifies only if untouched, not manual, and in a
    /// visited zone, and null comes back when none does.
    /// </summary>
    public HiddenTreasureChest GetNextNewMap()
    {

        _randomIndexList = new List<int>();

        for (i = 0; i < hiddenTreasures.Count; i++)
            _randomIndexList.Add(i);

        while (_randomIndexList.Count > 0)
        {
            _searchIndex = Common.Helper.GetRandomInt(0, _randomIndexList.Count - 1);
            HiddenTreasureChest candidate = hiddenTreasures[_randomIndexList[_searchIndex]];
            if (candidate.state == Common.TreasureMapState.Untouched
                && candidate.isManuelTreasure == false
                && PlayerData.instance.VisitedZoneIds.Contains(candidate.zoneId))
                return candidate;

            _randomIndexList.RemoveAt(_searchIndex);
        }
        return null;
    }

    public HiddenTreasureChest GetMap(Common.TreasureMapId zoomMapId)
    {
        for (i = 0; i < hiddenTreasures.Count; i++)
            if (hiddenTreasures[i].treasureMapId == zoomMapId)
                return hiddenTreasures[i];

        Debug.LogError("Buraya Gelmemeli");
        return null;
    }

    public void Load()
    {
        for (i = 0; i < hiddenTreasures.Count; i++)
        {
            // Completed is checked first, so a map in both lists loads as Completed; a map in
            // neither keeps its current state.
            if (PlayerData.instance.CompletedTreasureMaps.Contains(hiddenTreasures[i].treasureMapId))
                hiddenTreasures[i].LoadState(Common.TreasureMapState.Completed);
            else if (PlayerData.instance.FoundTreasureMaps.Contains(hiddenTreasures[i].treasureMapId))
                hiddenTreasures[i].LoadState(Common.TreasureMapState.Founded);
        }
    }
}
