/*
 * Keeps the on-screen panel for the player's tracked quest up to date and places navigation
 * markers toward the quest's unfinished objectives. Each frame UpdateQuestTracker compares the
 * tracked quest id, the current zone, the language and the quest-modified timestamp with the
 * values saved at the last refresh, and does nothing unless one of them moved. A change of quest,
 * zone or language reloads the quest and its objectives from Cache. That reload first destroys
 * existing quest markers and then adds a NavigationPoint for each open objective. Refreshes also
 * announce completion once per quest and run a one-time pass that adjusts quest state and
 * inventory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using Models;
using TMPro;
using UnityEngine;

public class ActiveQuestTracker : MonoBehaviour
{
    #region SINGLETON PATTERN
    /// <summary>
    /// Assigned in OnEnable, so the most recently enabled tracker is the one other code reaches.
    /// </summary>
    public static ActiveQuestTracker instance;

    #endregion

    #region Bools
    /// <summary>
    /// Change flags recomputed at the start of every UpdateQuestTracker call and read only within
    /// that same call.
    /// </summary>
    bool _isZoneChanged, _isQuestChanged, _isLanguageChanged;
    /// <summary>
    /// isCompletedPrev records that completion was already announced for the current quest, so the
    /// sound and auto-complete fire once; it is reset when the tracked quest changes.
    /// isCheckedForLastPatchQuest makes CheckForLastPatchQuest do its work only once per component
    /// instance.
    /// </summary>
    bool isCompleted, isCompletedPrev, isCheckedForLastPatchQuest;
    #endregion

    #region Referance
    [Header("Referances")]
    [SerializeField] private CanvasGroup canvas;
    [SerializeField] private Sprite killIconSprite, gatherIconSprite, talkIconSprite, goIconSprite;
    [SerializeField] private TextMeshProUGUI title;
    [SerializeField] private TextMeshProUGUI objectives;
    [SerializeField] private CanvasGrupHighlighter activeQuestHighlighter;
    #endregion

    #region Variables
    [Header("Debug")]
    [SerializeField] private bool debugReloadNow;
    /// <summary>
    /// Filled only by LoadQuest and reused by timestamp-only refreshes.
    /// </summary>
    private QuestItem cachedQuestItem;
    private List<QuestObjectiveItem> cachedObjectives;
    /// <summary>
    /// Starts at DateTime.MinValue, so any quest-modified time later than that triggers the first
    /// refresh.
    /// </summary>
    private DateTime lastCheckedTime;
    private QuestId lastCheckedQuest;
    private ZoneId lastCheckedZone;
    private Language lastCheckedLanguage;



    /// <summary>
    /// Scratch fields shared by the navigation methods and overwritten on each call;
    /// AddLocationNavPoint relies on _zoneManager having been set by StartNavigateForThatObjective.
    /// </summary>
    private NavigationPoint[] _navigationPoints;
    private ZoneManager _zoneManager;
    private IslandManager _islandManager;
    private ItemBase[] _itemBases;
    private ItemBase _targetItem;
    private NpcBehaviour _targetNpc;
    private NavigationPoint _navigationPoint;
    #endregion

    void OnEnable()
    {
        instance = this;   
        // Overwritten on the first refresh before anything reads it.
        isCompleted = true;     
    }

    void Update()
    {
        UpdateQuestTracker();
    }

    public void UpdateQuestTracker()
    {
        // Nothing is tracked until the game has loaded, or while the menu HUD is showing.
        if (GameManager.instance.isLoaded.Equals(false)) return;

        if (MenuHUD.instance.IsVisible()) return;

        if (debugReloadNow)
        {
            debugReloadNow = false;            
            PlayerData.instance.UpdateQuestModifiedTime();
        }


        // The zone is only sampled while the player is inside a zone area; outside it,
        // lastCheckedZone keeps the previous zone, so leaving an area does not count as a change.
        if (Player.instance.ActiveZoneManager.isPlayerInZoneArea)
        {
            _isZoneChanged = lastCheckedZone != Player.instance.ActiveZoneManager.zoneId;

            if (_isZoneChanged)
            {
                lastCheckedZone = Player.instance.ActiveZoneManager.zoneId;
            }
        }


        _isQuestChanged = lastCheckedQuest != PlayerData.instance.TrackingQuestId;

        if (_isQuestChanged)
        {
            lastCheckedQuest = PlayerData.instance.TrackingQuestId;
        }

        _isLanguageChanged = lastCheckedLanguage != SettingsManager.instance.gameSetting.language;

        if (_isLanguageChanged)
        {
            lastCheckedLanguage = SettingsManager.instance.gameSetting.language;
        }


        // Refresh gate: a newer quest-modified time or any of the three changes. On other frames
        // the text and markers stay exactly as they were.
        if (PlayerData.instance.QuestModifiedTime > lastCheckedTime || _isQuestChanged || _isZoneChanged || _isLanguageChanged)
        {
            // A tracking id of 0 or less means no quest is tracked, and the panel is hidden
            // through its alpha.
            if (PlayerData.instance.TrackingQuestId > 0)
            {
                if (canvas.alpha.Equals(0))
                {
                    canvas.alpha = 1;
                }

                // Only quest, zone or language changes, or an empty cache, reload; a
                // timestamp-only change reuses the cached objectives and just recomputes
                // completion and text. Reloading on a zone change also re-places the markers,
                // since objectives without a zone resolve against the player's active zone.
                if (_isQuestChanged || _isZoneChanged || _isLanguageChanged || cachedQuestItem == null)
                {
                    LoadQuest(PlayerData.instance.TrackingQuestId);

                    // Clearing this lets the newly tracked quest's completion be announced.
                    if (_isQuestChanged)
                    {
                        isCompletedPrev = false;
                    }
                }




                isCompleted = QuestManager.instance.IsAllCompleted(cachedObjectives);

                // Completion reactions need a timestamp advance, so switching to an already
                // finished quest shows it as complete but plays no sound and does not
                // auto-complete until the quest data changes again.
                if (PlayerData.instance.QuestModifiedTime > lastCheckedTime)
                {
                    if (isCompleted && isCompletedPrev.Equals(false))
                    {
                        isCompletedPrev = true;

                        // The cue is skipped if the musical player is busy, yet the completion
                        // still counts as announced.
                        if (SoundManager.instance.GameMusicalsAudioPlayer.IsPlaying().Equals(false))
                        {
                            SoundManager.instance.GameMusicalsAudioPlayer.Play(SoundType.QuestObjectesCompleted);
                        }

                        if (cachedQuestItem.IsAutoCompleteOnFinished)
                        {
                            // Auto-completion passes the quest id and the id of the NPC that gave
                            // the quest.
                            QuestDetailManager.instance.CompleteQuestOnBackground(this.cachedQuestItem.Id, this.cachedQuestItem.TakerNpc.Id, show: true);
                        }
                    }
                }

                // The highlight runs only for completed demo quests.
                activeQuestHighlighter.enabled = isCompleted && this.cachedQuestItem.IsDemoQuest;


                // Title and objectives are rebuilt on every refresh, so language and completion
                // changes show up.
                title.text = QuestManager.instance.GetString_Title(this.cachedQuestItem, isCompleted);
                objectives.text = QuestManager.instance.GetString_AllObjectives(this.cachedQuestItem, this.cachedObjectives, false, isCompleted);
            }
            else
            {
                if (canvas.alpha > 0)
                {
                    canvas.alpha = 0;
                }
            }

            // Called on every refresh, but it returns at once after the first.
            CheckForLastPatchQuest();

            // Stamped after all work, so later refreshes react only to modifications made after
            // this instant.
            lastCheckedTime = DateTime.UtcNow;
        }
    }

    /// <summary>
    /// Clears all quest markers before placing new ones, so reloads never stack markers; only
    /// objectives that are not yet completed get navigation.
    /// </summary>
    private void LoadQuest(QuestId questId)
    {
        ClearQuestNavigationPoints();

        lastCheckedQuest = questId;

        this.cachedQuestItem = Cache.GetQuest(questId);
        this.cachedObjectives = Cache.GetObjectives(questId);

        foreach (QuestObjectiveItem o in this.cachedObjectives)
        {
            if (!QuestManager.instance.IsCompleted(o))
            {
                StartNavigateForThatObjective(o);
            }
        }
    }

    /// <summary>
    /// Destroy is given the component, not its GameObject, which matches AddNavigationPoint adding
    /// markers as components to a zone manager's object. Unity defers the removal to the end of the
    /// frame.
    /// </summary>
    private void ClearQuestNavigationPoints()
    {
        _navigationPoints = FindObjectsOfType<NavigationPoint>();
        foreach (NavigationPoint navigationPoint in _navigationPoints)
        {
            if (navigationPoint.IsQuestPointer())
            {
                Destroy(navigationPoint);
            }
        }
        
    }

    /// <summary>
    /// Resolves the objective's zone, then places one marker on a matching item or NPC inside that
    /// zone's island and returns. If none is found, or the island is missing or ShowIcon is false,
    /// it falls back to zone and location markers.
    /// </summary>
    public void StartNavigateForThatObjective(QuestObjectiveItem o)
    {
        _zoneManager = null;
        _islandManager = null;

        if (o.ZoneId != ZoneId.None)
        {
            // Single throws if no zone manager, or more than one, has the objective's zone id;
            // ZoneId.None falls back to the player's active zone.
            _zoneManager = GameManager.instance.ZoneManagers.Where(x => x.zoneId == o.ZoneId).Single();
        }

        else
        {
            _zoneManager = Player.instance.ActiveZoneManager;
        }

        _islandManager = _zoneManager.islandManager;

        if (_islandManager != null && o.ShowIcon == true)
        {

            // An objective with an item id or item type only searches items; the NPC branch is not
            // tried even when no item matches.
            if (o.ItemId != ItemId.None || o.ItemTypeId > 0)
            {
                // Passing true includes inactive children, so items on disabled objects can still
                // be targeted.
                _itemBases = _islandManager.GetComponentsInChildren<ItemBase>(true);
                // An item matches on ItemId or AlternateItemId, or on an item type equal to
                // ItemTypeId; the first match in hierarchy order wins.
                _targetItem = _itemBases.Where(x => (x.itemId != ItemId.None && (x.itemId == o.ItemId || x.itemId == o.AlternateItemId)) || (x.item.ItemType > 0 && (int)x.item.ItemType == o.ItemTypeId)).FirstOrDefault();

                for (int i = 0; i < _itemBases.Length; i++)
                {
                    if (_itemBases[i].itemId == ItemId.Raft)
                    {
                        Debug.Log(_itemBases[i].transform.name);
                    }
                }

                if (_targetItem != null)
                {
                    AddNavigationPoint(_zoneManager, _targetItem.gameObject, o);
                    return;
                }
            }

            else if (o.NpcId > 0 || o.NpcTypeId > 0)
            {
                // NPCs match by id or by type id, whichever the objective sets; the first match
                // wins.
                _targetNpc = _islandManager.GetComponentsInChildren<NpcBehaviour>(true).Where(x => (o.NpcId > 0 && (int)x.NpcId == o.NpcId) || (o.NpcTypeId > 0 && (int)x.NpcItem.Type == o.NpcTypeId)).FirstOrDefault();

                if (_targetNpc != null)
                {
                    AddNavigationPoint(_zoneManager, _targetNpc.gameObject, o);
                    return;
                }
            }
        }


        // Reached only when no item or NPC marker was placed. Positive zone ids get a marker on
        // the zone manager's own object.
        if (o.ZoneId > 0)
        {
            AddNavigationPoint(_zoneManager, _zoneManager.gameObject, o);
        }

        // Location triggers are searched both on the active island and on the player's current
        // ship, so a location can be marked in either place.
        if (o.LocationId != 0)
        {
            if (Player.instance.ActiveZoneManager.islandManager != null)
            {
                AddLocationNavPoint(o, Player.instance.ActiveZoneManager.islandManager.GetComponentsInChildren<LocationAreaTrigger>());
            }

            if (PlayerShipsManager.instance.currentShipController != null)
            {
                AddLocationNavPoint(o, PlayerShipsManager.instance.currentShipController.GetComponentsInChildren<LocationAreaTrigger>());
            }
        }

    }

    /// <summary>
    /// Adds one marker for every trigger whose location equals the objective's LocationId, all hung
    /// on the zone resolved by the preceding StartNavigateForThatObjective call.
    /// </summary>
    private void AddLocationNavPoint(QuestObjectiveItem o, LocationAreaTrigger[] _areaTriggers)
    {
        if (_areaTriggers != null)
        {
            for (int a = 0; a < _areaTriggers.Length; a++)
            {
                if (_areaTriggers[a].location.Equals(o.LocationId))
                {
                    AddNavigationPoint(_zoneManager, _areaTriggers[a].gameObject, o);
                }
            }
        }
    }

    private void AddNavigationPoint(ZoneManager zoneManager, GameObject trackObj, QuestObjectiveItem objective)
    {

        // Hard and Impossible difficulties get no quest markers at all.
        if (GameMode.Difficulty.Equals(GameDifficulty.Hard) || GameMode.Difficulty.Equals(GameDifficulty.Impossible))
        {
            return;
        }

        // The marker component is added to the zone manager's object; the target is passed to
        // Setup only as a transform to track.
        _navigationPoint = zoneManager.gameObject.AddComponent<NavigationPoint>();

        // Icon choice: Kill and Catch use the kill icon, Talk and Rescue the talk icon, Go the go
        // icon, and Steal, Find and Bring the gather icon. For other types, or when ShowIcon is
        // false, the component is added but Setup is not called.
        switch (objective.ObjectiveType)
        {
            case QuestObjectiveType.Kill:
            case QuestObjectiveType.Catch:
                if (objective.ShowIcon)
                {
                    _navigationPoint.Setup(trackObj.transform, killIconSprite, objective);
                }
                break;
            case QuestObjectiveType.Talk:
            case QuestObjectiveType.Rescue:
                if (objective.ShowIcon)
                {
                    _navigationPoint.Setup(trackObj.transform, talkIconSprite, objective);
                }
                break;
            case QuestObjectiveType.Go:
                if (objective.ShowIcon)
                {
                    _navigationPoint.Setup(trackObj.transform, goIconSprite, objective);
                }
                break;
            case QuestObjectiveType.Steal:
            case QuestObjectiveType.Find:
            case QuestObjectiveType.Bring:
                if (objective.ShowIcon)
                {
                    _navigationPoint.Setup(trackObj.transform, gatherIconSprite, objective);
                }
                break;
            default:
                break;
        }




    }

    /// <summary>
    /// Runs once per instance and applies fixed corrections to quests and inventory according to
    /// the player's level and completed quests.
    /// </summary>
    private void CheckForLastPatchQuest()
    {
        if (isCheckedForLastPatchQuest) return;

        int totalAmount = Inventory.instance.GetTotalAmountOf(Common.ItemId.TheOldMansRing);
        // At exactly level 18 with no ring anywhere in the inventory, one ring is granted; an
        // AddItem result of 0 is taken as not stored, and the ring is dropped at the player
        // instead.
        if (PlayerData.instance.Level == 18 && totalAmount == 0)
        {
            if (Inventory.instance.AddItem(Common.ItemId.TheOldMansRing, 1) == 0)
            {
                Player.instance.DropItemNow(new Item(Common.ItemId.TheOldMansRing, 1));
            }
        }

        CheckLastPatchQuest(Common.QuestId.Quest25, Common.QuestId.Quest27);
        // Besides starting Quest31, this sets the light rune to exactly 1 and the rare item to 0.
        // Because the light-rune sweep below runs afterwards, a player at level 23 or above loses
        // that rune again in the same pass.
        CheckLastPatchQuest(Common.QuestId.Quest29, Common.QuestId.Quest31, new LastQuestAction[] { new LastQuestAction() { itemId = ItemId.RuneSymbolOfLight, desiredAmount = 1 }, new LastQuestAction() { itemId = ItemId.RareItem, desiredAmount = 0 } });


        int totalAmountForJailKey = Inventory.instance.GetTotalAmountOf(Common.ItemId.JailKey);
        // Jail keys are removed from level 9 up, dark runes at level 24 and below, and light runes
        // from level 23 up.
        if (PlayerData.instance.Level >= 9 && totalAmountForJailKey > 0)
        {
            Inventory.instance.RemoveItem(Common.ItemId.JailKey, totalAmountForJailKey);
        }

        int totalAmountForRuneSymbolOfDark = Inventory.instance.GetTotalAmountOf(Common.ItemId.RuneSymbolOfDark);
        if (PlayerData.instance.Level <= 24 && totalAmountForRuneSymbolOfDark > 0)
        {
            Inventory.instance.RemoveItem(Common.ItemId.RuneSymbolOfDark, totalAmountForRuneSymbolOfDark);
        }

        int totalAmountForRuneSymbolOfLight = Inventory.instance.GetTotalAmountOf(Common.ItemId.RuneSymbolOfLight);
        if (PlayerData.instance.Level >= 23 && totalAmountForRuneSymbolOfLight > 0)
        {
            Inventory.instance.RemoveItem(Common.ItemId.RuneSymbolOfLight, totalAmountForRuneSymbolOfLight);
        }

        CheckLastPatchQuest(Common.QuestId.Quest32, Common.QuestId.Quest33);
        CheckLastPatchQuest(Common.QuestId.Quest34, Common.QuestId.Quest35);

        isCheckedForLastPatchQuest = true;
    }

    /// <summary>
    /// When _lastQuest is completed and _nextQuest is neither completed nor active, accepts
    /// _nextQuest and brings each listed item to its exact desired amount, then saves. Nothing is
    /// saved if no quest was accepted.
    /// </summary>
    private void CheckLastPatchQuest(Common.QuestId _lastQuest, Common.QuestId _nextQuest, LastQuestAction[] actionList = null)
    {
        if (PlayerData.instance.CompletedQuestIds.Contains(_lastQuest) && !PlayerData.instance.CompletedQuestIds.Contains(_nextQuest) && !PlayerData.instance.ActiveQuestIds.Contains(_nextQuest))
        {
            QuestManager.instance.AcceptThisQuest(_nextQuest);

            if (actionList != null)
            {
                for (int i = 0; i < actionList.Length; i++)
                {
                    int _totalAmount = Inventory.instance.GetTotalAmountOf(actionList[i].itemId);

                    // Example: holding 3 with a desired amount of 1 removes 2; holding 0 with a
                    // desired amount of 1 adds 1, and drops it at the player when AddItem returns
                    // 0.
                    if (_totalAmount != actionList[i].desiredAmount)
                    {

                        if (_totalAmount < actionList[i].desiredAmount)
                        {
                            if (Inventory.instance.AddItem(actionList[i].itemId, actionList[i].desiredAmount - _totalAmount) is 0)
                            {
                                Player.instance.DropItemNow(new Item(actionList[i].itemId, actionList[i].desiredAmount - _totalAmount), null, false);
                            }
                        }
                        else
                        {
                            Inventory.instance.RemoveItem(actionList[i].itemId, Mathf.Abs(actionList[i].desiredAmount - _totalAmount));
                        }
                    }
                }
            }
            GameManager.instance.SaveAll();
        }
    }


}
