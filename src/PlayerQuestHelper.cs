/*
 * Every refreshSec, when the game is loaded, a missing quest is active and the difficulty is Easy
 * or Normal, scans a box the size of this transform. It compares the scan with the previous one,
 * keyed by collider instance ID, to find colliders that entered or left. An entering item that is
 * a missing tracked quest item gets a pooled highlighter. Leaving, destroyed or no-longer-needed
 * items release theirs. A highlighter's name holds the ID it tracks; trackList and trackListId are
 * parallel lists, oldest first.
 */
using Common;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerQuestHelper : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] List<GameObject> highlighters;

    [Header("Debug")]
    [SerializeField] bool drawGizmos;
    [SerializeField] bool drawAlways;


    [Header("Settings")]
    [SerializeField] float refreshSec = 1;

    List<ItemBase> trackList = new List<ItemBase>();
    List<string> trackListId = new List<string>();

    /// <summary>
    /// Current scan. After the loop, outsideList, a copy of the previous scan, has every collider
    /// still present removed, leaving only the exits.
    /// </summary>
    Dictionary<string, Collider> insideList = new Dictionary<string, Collider>();
    Dictionary<string, Collider> insideListPrev = new Dictionary<string, Collider>();
    Dictionary<string, Collider> outsideList = new Dictionary<string, Collider>();

    ItemBase _itemBase;
    GameObject _highlighter;

    Collider[] foundColliders;
    string _instanceId;
    Collider _foundKey;
    /// <summary>
    /// Starts at DateTime.MinValue, so any set QuestModifiedTime forces a reset on the first
    /// qualifying pass.
    /// </summary>
    System.DateTime lastCheckedTime;

    private void OnEnable()
    {
        StartCoroutine(Refresh(refreshSec));
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    IEnumerator Refresh(float waitBeforeLoopSec)
    {
        while (true)
        {
            if (GameManager.instance.isLoaded)
            {
                if (QuestManager.instance.IsThereAnyMissingQuestActive())
                {
                    if (GameMode.Difficulty.Equals(GameDifficulty.Easy) || GameMode.Difficulty.Equals(GameDifficulty.Normal))
                    {
                        // When quest data has changed, all highlights and scan history are
                        // dropped, so every collider in the box counts as entering and is checked
                        // against the current quests.
                        if (PlayerData.instance.QuestModifiedTime > lastCheckedTime)
                        {
                            lastCheckedTime = System.DateTime.UtcNow;
                            ResetAll();
                        }
                        // The copies must be taken before insideList is cleared.
                        insideListPrev = new Dictionary<string, Collider>(insideList);
                        outsideList = new Dictionary<string, Collider>(insideList);
                        insideList.Clear();

                        // Half-extents come from localScale, so the box is a unit cube scaled by
                        // this transform.
                        foundColliders = Physics.OverlapBox(transform.position, transform.localScale / 2, transform.rotation);

                        if (foundColliders?.Length > 0)
                        {
                            for (int i = 0; i < foundColliders.Length; i++)
                            {
                                // The same ID string becomes the highlighter's name.
                                _instanceId = foundColliders[i].GetInstanceID().ToString();
                                if (!insideList.ContainsKey(_instanceId))
                                {
                                    insideList.Add(_instanceId, foundColliders[i]);
                                    if (!insideListPrev.ContainsKey(_instanceId))
                                    {
                                        OnEnterEvent(foundColliders[i]);
                                    }
                                    else
                                    {
                                        // Still inside, so it is not an exit.
                                        outsideList.Remove(_instanceId);
                                    }
                                }
                                else
                                {
                                    // A repeated ID within one scan is only logged.
                                    insideList.TryGetValue(_instanceId, out _foundKey);
                                    Common.Helper.Log(foundColliders[i].name + " has same id with " + _foundKey.name);
                                }
                            }
                        }

                        foreach (var item in outsideList)
                        {
                            OnExitEvent(item.Value);
                        }

                        outsideList.Clear();

                        // Catches tracked items that are still inside the box but were destroyed
                        // or are no longer needed.
                        UpdateHighlighters();
                    }
                }
            }
            yield return new WaitForSeconds(waitBeforeLoopSec);
        }
    }

    void ResetAll()
    {
        // Runs backwards because DeactivateHighlighter removes entries from trackListId.
        for (int i = trackListId.Count - 1; i >= 0; i--)
        {
            DeactivateHighlighter(trackListId[i]);
        }
        insideList.Clear();
        insideListPrev.Clear();
        outsideList.Clear();
    }

    void OnEnterEvent(Collider collider)
    {
        _itemBase = collider.GetComponent<ItemBase>();
        if (_itemBase != null)
        {
            if (!_itemBase.itemId.Equals(ItemId.None) && QuestManager.instance.IsMissingTrackingQuestItem(_itemBase.itemId))
            {
                if (GetHighlighter(out _highlighter))
                {
                    ActivateHighlighter(_highlighter, collider.GetInstanceID().ToString(), collider.transform.position, _itemBase);
                }
            }
        }
    }

    void OnExitEvent(Collider collider)
    {
        DeactivateHighlighter(collider.GetInstanceID().ToString());
    }

    /// <summary>
    /// Releases a highlight when its ItemBase is destroyed, which compares equal to null in Unity,
    /// or when its item ID is no longer a missing tracked quest item.
    /// </summary>
    void UpdateHighlighters()
    {
        for (int i = 0; i < trackList.Count; i++)
        {
            if (trackList[i] == null)
            {
                DeactivateHighlighter(trackListId[i]);
            }
            else
            {
                if (!QuestManager.instance.IsMissingTrackingQuestItem(trackList[i].itemId))
                {
                    DeactivateHighlighter(trackListId[i]);
                }
            }
        }
    }

    /// <summary>
    /// Prefers an inactive highlighter. If all are in use, it takes the one tracking the oldest
    /// item, index 0, and drops that entry. For example, with three highlighters tracking A, B and
    /// C, A's is reused, the lists become B, C, and the caller appends the new item.
    /// </summary>
    bool GetHighlighter(out GameObject result)
    {
        for (int i = 0; i < highlighters.Count; i++)
        {
            if (!highlighters[i].activeSelf)
            {
                result = highlighters[i];
                return true;
            }
        }

        for (int i = 0; i < highlighters.Count; i++)
        {
            if (highlighters[i].name.Equals(trackListId[0]))
            {
                trackList.RemoveAt(0);
                trackListId.RemoveAt(0);
                result = highlighters[i];
                return true;
            }
        }

        result = null;
        return false;
    }

    void ActivateHighlighter(GameObject highlighter, string id, Vector3 pos, ItemBase itemBase)
    {
        highlighter.name = id;
        highlighter.transform.position = pos;

        highlighter.SetActive(true);

        trackList.Add(itemBase);
        trackListId.Add(id);
    }

    /// <summary>
    /// Matches by name; renaming to "Passive" stops it matching any ID. Only the first matching
    /// list entry is removed.
    /// </summary>
    void DeactivateHighlighter(string id)
    {
        for (int i = 0; i < highlighters.Count; i++)
        {
            if (highlighters[i].name.Equals(id))
            {
                highlighters[i].name = "Passive";
                highlighters[i].SetActive(false);
                break;
            }
        }

        for (int i = 0; i < trackListId.Count; i++)
        {
            if (trackListId[i].Equals(id))
            {
                trackList.RemoveAt(i);
                trackListId.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// drawAlways switches between drawing only while selected and drawing all the time; the lines
    /// go to the colliders from the last scan.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        if (drawGizmos && !drawAlways)
            DrawGizmos();
    }

    private void OnDrawGizmos()
    {
        if (drawGizmos && drawAlways)
            DrawGizmos();
    }

    void DrawGizmos()
    {
        foreach (var item in insideList)
        {
            Debug.DrawLine(transform.position, item.Value.transform.position);
        }
    }
}
