/*
 * Shows a navigation icon for a tracked transform and removes itself when it should stop. Setup
 * creates the icon under NavigationManager.Icons. For a quest objective, Setup copies the visible
 * distance range and showDistanceAlways from it and records the tracked quest and the setup time.
 * Each LateUpdate first checks whether the target is gone or the quest state has moved on, and
 * otherwise passes the icon to ShowIconOnScreen. Destroying this component also destroys its icon.
 */
using Common;
using UnityEngine;
using UnityEngine.UI;

public class NavigationPoint : MonoBehaviour
{
    [Header("Info")]
    [SerializeField] private Transform trackingObj;
    [SerializeField] private int minDist;
    [SerializeField] private int maxDist;
    [SerializeField] private Models.QuestObjectiveItem questObjective;
    [SerializeField] private System.DateTime lastCheckedForQuests;
    [SerializeField] private QuestId lastCheckedTrackingQuestId;
    [SerializeField] private bool showDistanceAlways;
    [SerializeField] private NavIconHolder navIconHolder;

    private GameObject navIcon;
    private ZoneId zoneId;

    public void Setup(Transform _trackObj, Sprite _icon, Models.QuestObjectiveItem objectiveItem)
    {
        trackingObj = _trackObj;

        navIcon = Instantiate(CacheManager.instance.NavIcon, NavigationManager.instance.Icons);
        navIconHolder = navIcon.GetComponent<NavIconHolder>();
        navIconHolder.iconImage.sprite = _icon;
        questObjective = objectiveItem;
        lastCheckedForQuests = System.DateTime.UtcNow;
        lastCheckedTrackingQuestId = PlayerData.instance.TrackingQuestId;
        // Without an objective, minDist, maxDist and showDistanceAlways keep their serialized
        // values.
        if (objectiveItem != null)
        {
            minDist = objectiveItem.IconVisibleMin;
            maxDist = objectiveItem.IconVisibleMax;

            showDistanceAlways = objectiveItem.ShowDistanceAlways;
        }
    }

    public bool IsQuestPointer()
    {
        return questObjective != null;
    }

    private void OnDestroy()
    {
        Destroy(navIcon);
    }

    private void LateUpdate()
    {
        // The tracked object is gone. If the same quest is still tracked and the objective is
        // unfinished, ActiveQuestTracker is asked for a new pointer before this one is removed.
        if (trackingObj == null)
        {
            if (questObjective != null && PlayerData.instance.TrackingQuestId.Equals(lastCheckedTrackingQuestId) && !QuestManager.instance.IsCompleted(questObjective))
            {
                ActiveQuestTracker.instance.StartNavigateForThatObjective(questObjective);
            }

            Destroy(this);
            return;
        }

        if (questObjective != null)
        {
            // Completion is checked only after quest data changed since the last check. The
            // tracked-quest comparison runs only on frames without such a change.
            if (PlayerData.instance.QuestModifiedTime > lastCheckedForQuests)
            {
                lastCheckedForQuests = System.DateTime.UtcNow;
                if (QuestManager.instance.IsCompleted(questObjective))
                {
                    Destroy(this);
                    return;
                }
            }
            else if (!PlayerData.instance.TrackingQuestId.Equals(lastCheckedTrackingQuestId))
            {
                Destroy(this);
                return;
            }
        }

        // Threshold 0 shows the close icon at any distance above zero, and vertical offset 0 puts
        // far icons at local y 0 of their parent.
        NavigationManager.instance.ShowIconOnScreen(navIconHolder, trackingObj != null ? trackingObj : transform, maxDist, minDist, 0, trackingObj != null ? trackingObj.name : transform.name, 0, true, showDistanceAlways);
    }
}
