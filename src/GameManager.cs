/*
 * Runs the game session from startup to play: it loads or creates the saved player data, holds a
 * loading panel until the active island is ready, then each frame drives tutorial hints and
 * day-time caps. Update starts LoadGameDatas once while isLoading is false and polls
 * UpdateUntilGameLoaded, which flips isLoaded and places the player; later logic is gated on
 * isLoaded. UpdateForZones runs once a second to pick the nearest loaded island zone as
 * Player.ActiveZoneManager and to record visited zones. LoadLastSavedScene queues a penalty
 * handler and then a reload of the "Base" scene on the black screen's afterEvent. The penalty
 * handlers set lastZoneOverride, which SavePlayer passes into PlayerData.PrepareDataForSaving.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Common;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Singleton reference, assigned in both Awake and OnEnable so it points at this component
    /// before other code reads it.
    /// </summary>
    public static GameManager instance;

    /// <summary>
    /// Scene anchors: the start point is used for new games and for the Zone01 rescue, the rescue
    /// point for the Zone02 rescue, the jail point after arrest, and the ship location for the
    /// first sailboat at level 14.
    /// </summary>
    [Header("Referances")]
    [SerializeField] private Transform playerStartPos;
    [SerializeField] private Transform playerRescueMePos;
    [SerializeField] private Transform playerJailStartPos;
    [SerializeField] private Transform oldMansShipSpawnLoc;

    /// <summary>
    /// Level 5 combat-training progress. Both start false and are set only by UpdateForTutorials.
    /// </summary>
    [Header("Info")]
    [SerializeField] private bool isCombatTrainingStarted = false;
    [SerializeField] private bool isCombatTrainingCompleted = false;

    /// <summary>
    /// Ticking saveGameNow in the Inspector triggers one SaveAll on the next Update, using
    /// saveAsBinary. The flag is cleared first, so the save fires once.
    /// </summary>
    [Header("Debug")]
    [SerializeField] private bool saveAsBinary;
    [SerializeField] private bool saveGameNow;

    /// <summary>
    /// Seconds of fixed-step time after the player is cursed before the end-of-demo fade starts.
    /// </summary>
    [Header("Demo Settings")]
    [SerializeField] private float demoEndPanelDelay = 5f;

    
    /// <summary>
    /// The loading check in isAllNecessaryIslandsLoaded waits until this list is empty.
    /// </summary>
    public List<string> ActiveLoadingSceneList = new List<string>();
    /// <summary>
    /// Set true once, in UpdateUntilGameLoaded. It gates tutorial updates, zone switching and the
    /// demo check.
    /// </summary>
    [HideInInspector] public bool isLoaded = false;
    /// <summary>
    /// Guards Update so LoadGameDatas is started only once while loading.
    /// </summary>
    [HideInInspector] public bool isLoading = false;
    /// <summary>
    /// Set at the end of LoadGameDatas; one of the two conditions UpdateUntilGameLoaded waits for.
    /// </summary>
    [HideInInspector] public bool isGameDatasLoaded = false;
    /// <summary>
    /// Filled from child components in Awake. UpdateForZones scans this list every second.
    /// </summary>
    [HideInInspector] public List<ZoneManager> ZoneManagers;
    [HideInInspector] public List<WorldMapZoneManager> WorldMapZoneManagers;
    /// <summary>
    /// Cached by SetNatureWoman. The NPC search only runs while this is null.
    /// </summary>
    private NpcBehaviour natureWoman;
    /// <summary>
    /// Demo-end state: the fired flag makes the fade happen once, and the time accumulates in
    /// CheckForDemo.
    /// </summary>
    private bool isEndOfDemoMsgFired = false;
    private float demoEndPanelTime;
    /// <summary>
    /// Zone handed to PrepareDataForSaving. It stays None until the arrest or rescue handlers set
    /// Zone02 or Zone01.
    /// </summary>
    private ZoneId lastZoneOverride = ZoneId.None;
    /// <summary>
    /// Scratch results of the nearest-zone search in UpdateForZones, kept as fields rather than
    /// locals.
    /// </summary>
    private float _closestZoneManagerDist;
    private NpcBehaviour[] _npcBehaviourArray;
    /// <summary>
    /// Zone whose id matches the active zone when loading finishes; the player is parented under
    /// its island.
    /// </summary>
    private ZoneManager _savedZone;
    private ZoneManager _closestZoneManager;
    /// <summary>
    /// Last zone whose area the player was inside. Entry actions run only when the active zone
    /// differs from it. It starts at ZoneId's default value.
    /// </summary>
    private ZoneId previousZoneId;


    /// <summary>
    /// True only when the player has an active zone, that zone has an island manager, and no scene
    /// is listed as still loading. For example, if an active zone is set but its islandManager is
    /// still null, this stays false and the loading panel stays up.
    /// </summary>
    private bool isAllNecessaryIslandsLoaded
    {
        get
        {
            return Player.instance.ActiveZoneManager != null && Player.instance.ActiveZoneManager.islandManager != null && ActiveLoadingSceneList.Count == 0;
        }
    }

    /// <summary>
    /// Shows the loading panel right away, before any data exists. GetComponentsInChildren without
    /// includeInactive collects only managers on active child objects at this moment.
    /// </summary>
    private void Awake()
    {
        instance = this;
        SceneLoader.instance.ShowLoadingPanel(LoadingTextType.Loading);
        ZoneManagers = GetComponentsInChildren<ZoneManager>().ToList();
        WorldMapZoneManagers = GetComponentsInChildren<WorldMapZoneManager>().ToList();
    }

    /// <summary>
    /// CancelInvoke with no argument clears every pending Invoke on this component, so re-enabling
    /// it doesn't stack a second repeat. UpdateForZones then runs immediately and every second
    /// after that.
    /// </summary>
    private void OnEnable()
    {
        instance = this;
        GameCanvasManager.instance.SetVisible(SettingsManager.instance.gameSetting.HUD);
        CancelInvoke();
        InvokeRepeating(nameof(UpdateForZones), 0, 1f);
    }

    


    private void OnDisable()
    {
        // Stops zone polling while the component is disabled; OnEnable restarts it.
        CancelInvoke(nameof(UpdateForZones));
    }

    /// <summary>
    /// Before loading completes, each frame starts the data coroutine once and re-checks readiness.
    /// After that, each frame runs the tutorial logic. The debug save check runs in either state.
    /// </summary>
    private void Update()
    {
        if (isLoaded)
        {
            UpdateForTutorials();
        }
        else
        {
            if (isLoading == false)
            {
                isLoading = true;
                StartCoroutine(LoadGameDatas());
            }
            UpdateUntilGameLoaded();
        }

        if (saveGameNow)
        {
            saveGameNow = false;
            SaveAll(saveAsBinary);
        }
    }

    /// <summary>
    /// The demo timer lives in FixedUpdate so it can accumulate Time.fixedDeltaTime.
    /// </summary>
    private void FixedUpdate()
    {
        CheckForDemo();
    }

    /// <summary>
    /// Polled every frame until both the saved data and the needed island scenes are ready.
    /// Flipping isLoaded here stops Update from calling this again.
    /// </summary>
    private void UpdateUntilGameLoaded()
    {
        if (isGameDatasLoaded && isAllNecessaryIslandsLoaded)
        {
            isLoading = false;
            isLoaded = true;

            // First throws InvalidOperationException if no collected ZoneManager has the active
            // zone's id.
            _savedZone = ZoneManagers.Where(x => x.zoneId == Player.instance.ActiveZoneManager.zoneId).First();
            Player.instance.SetParent(_savedZone.islandManager.transform);
            // The zone-changed event is raised before the player is positioned.
            EventsManager.instance.OnZoneChangedEvent.Invoke();
            SetPlayerParentAndPosition();
            SceneLoader.instance.HideLoadingPanel(0);
        }
        else
        {
            // Called every frame while waiting, so the panel stays up even if something else hides
            // it.
            SceneLoader.instance.ShowLoadingPanel(LoadingTextType.Loading);
        }
    }

    /// <summary>
    /// Experience 0 is treated as a new game and uses the start anchor; any other value restores
    /// the saved position and rotation. On a new game this runs twice, once from LoadGameDatas and
    /// again once the islands are ready.
    /// </summary>
    private void SetPlayerParentAndPosition()
    {
        if (PlayerData.instance.Experience == 0)
        {
            Player.instance.SetPosition(playerStartPos.position, playerStartPos.rotation);
        }
        else
        {
            Player.instance.SetPosition(PlayerData.instance.Position.ToVector3(), PlayerData.instance.Rotation.ToQuaternion());
        }
    }

    /// <summary>
    /// StopAllCoroutines halts every coroutine started by this component before the save begins.
    /// Because SaveAllAsync yields only at its end, all of its work runs synchronously inside
    /// StartCoroutine.
    /// </summary>
    public void SaveAll(bool saveAsBinary = false)
    {
        Helper.Log("Saved All!");
        StopAllCoroutines();
        StartCoroutine(SaveAllAsync(saveAsBinary));
    }

    
    /// <summary>
    /// Saves ships first, then the player, then the active zone. The zone is saved only if its
    /// island is present.
    /// </summary>
    private IEnumerator SaveAllAsync(bool saveAsBinary = false)
    {
        PlayerShipsManager.instance.Save();
        SavePlayer(saveAsBinary);
        if (Player.instance.ActiveZoneManager != null && Player.instance.ActiveZoneManager.islandManager != null)
        {
            SaveZone(Player.instance.ActiveZoneManager);
        }
        yield return null;
    }

    /// <summary>
    /// PrepareDataForSaving receives lastZoneOverride, so a relocation from the arrest or rescue
    /// handlers can record a zone other than the current one.
    /// </summary>
    public void SavePlayer(bool saveAsBinary = false)
    {
        LoadingIcon.instance.Show(3f);
        PlayerData.instance.PrepareDataForSaving(Player.instance, lastZoneOverride);
        SaveSystem.SavePlayer(saveAsBinary);
    }

    /// <summary>
    /// Writes only when the zone is dirty or the caller forces it. The dirty flag is cleared before
    /// writing. The SaveDataObject components are gathered from the island's active children.
    /// </summary>
    public void SaveZone(ZoneManager zoneManager, bool isDirtyForced = false)
    {
        if (zoneManager.isDirty | isDirtyForced)
        {
            zoneManager.isDirty = false;
            SaveSystem.SaveEnvironment(zoneManager.zoneId, zoneManager.islandManager.GetComponentsInChildren<SaveDataObject>(), false);
            Helper.Log("Zone Saved!");
        }
    }

    /// <summary>
    /// Replaces afterEvent with a fresh UnityEvent, which drops any earlier listeners. It adds the
    /// penalty-specific handler and then, last, the reload of "Base". Because UnityEvent listeners
    /// run in the order they were added, the penalty data is prepared and saved before the scene
    /// reload. RescueMe never shows the destiny message. The default case adds no handler and only
    /// reloads.
    /// </summary>
    public void LoadLastSavedScene(PenaltyType penaltyType, float loadDelay = 3f, float fadeInTime = 2f, bool showDestinyMsg = true)
    {
        InputListener.instance.ResetHaptics();
        BlackScreenManager.instance.afterEvent = new UnityEngine.Events.UnityEvent();
        switch (penaltyType)
        {
            case PenaltyType.Dead:
                BlackScreenManager.instance.afterEvent.AddListener(() =>
                {
                    PrepareForDeathPenalty();
                });
                if (showDestinyMsg) HintManager.instance.Show(HintType.Center, Helper.Translate(Keyword.BrokenDestinyMessage), 10);
                break;

            case PenaltyType.Arrasted:
                BlackScreenManager.instance.afterEvent.AddListener(() =>
                {
                    PrepareForArrestedPenalty();
                });
                if (showDestinyMsg) HintManager.instance.Show(HintType.Center, Helper.Translate(Keyword.BrokenDestinyMessage), 10);
                break;

            case PenaltyType.RescueMe:
                BlackScreenManager.instance.afterEvent.AddListener(() =>
                {
                    PrepareForRescueMe();
                });
                break;

            default:
                if (showDestinyMsg) HintManager.instance.Show(HintType.Center, Helper.Translate(Keyword.BrokenDestinyMessage), 10);
                break;
        }

        BlackScreenManager.instance.afterEvent.AddListener(() =>
        {
            SceneLoader.instance.LoadNormalScene("Base");
        });
        BlackScreenManager.instance.Show(loadDelay, fadeInTime);
    }
    

    /// <summary>
    /// Recomputes objectives from the inventory, so it must run after LoadInventoryData, as
    /// LoadGameDatas orders it.
    /// </summary>
    private void LoadQuestData()
    {
        QuestManager.instance.RecalculateInventoryObjectives();
    }

    /// <summary>
    /// Creates empty slots, then copies saved entries whose index is below TotalSlotCapacity,
    /// exists in the saved list and isn't null. For example, with capacity 20 and a saved list of
    /// 12 where entry 3 is null, slots 0–11 except 3 are filled and slots 12–19 stay empty. Saved
    /// entries past the capacity are ignored.
    /// </summary>
    private void LoadInventoryData()
    {
        Inventory.instance.CreateStartUpEmptySlots();

        for (int i = 0; i < PlayerData.instance.TotalSlotCapacity; i++)
        {
            if (PlayerData.instance.inventory.Count > i)
            {
                if (PlayerData.instance.inventory[i] != null)
                {
                    Inventory.instance.SetSlot(i, PlayerData.instance.inventory[i]);
                }
            }
        }
    }

    /// <summary>
    /// PlayerData.Load comes first because the calls after it read PlayerData.instance, such as
    /// SelectedSlot and DayTime.
    /// </summary>
    private void LoadPlayerData()
    {
        PlayerData.Load();
        PlayerShipsManager.instance.Load();
        TreasureMapManager.instance.Load();
        Player.instance.ChangeSlot(PlayerData.instance.SelectedSlot);
        Player.instance.RefreshCustomizer();
        TimeManager.instance.HourOfDay = PlayerData.instance.DayTime;
    }
    
    /// <summary>
    /// Runs entirely in its first step. isGameDatasLoaded is set before the only yield, so the
    /// result is visible on the same frame. With no save file, a fresh PlayerData is created. Ship
    /// inventory slots are created in both cases.
    /// </summary>
    private IEnumerator LoadGameDatas()
    {
        if (SaveSystem.IsSaveFileExists())
        {
            LoadPlayerData();
        }
        else
        { 
            PlayerData.Init(new PlayerData());
        }
        PlayerData.instance.Ship.CreateInventorySlots();


        // A new game gets the start position, empty slots, the first quest and the opening
        // achievement. Otherwise the saved inventory is restored and then quests are recalculated
        // from it.
        if (PlayerData.instance.Experience == 0)
        {
            SetPlayerParentAndPosition();
            Inventory.instance.CreateStartUpEmptySlots();
            QuestManager.instance.AcceptThisQuest(QuestId.Quest1);
            AchievementManager.instance.UnlockAchievement(AchievementId.TheJourneyBegins);
        }
        else
        {
            LoadInventoryData();
            LoadQuestData();
        }

        // Runs after the new-game or saved-game setup above, in both cases.
        Cache.Preload();
        GoldPanelManager.instance.Load();

        isGameDatasLoaded = true;
        yield return null;
    }


    /// <summary>
    /// Returns early when there is no active island. Otherwise it searches only that island's NPCs
    /// for the first NatureWoman. If none is found the field stays null and the search repeats on
    /// the next call.
    /// </summary>
    private void SetNatureWoman()
    {
        if (Player.instance?.ActiveZoneManager?.islandManager==null) return;
        if (natureWoman == null)
        {
            _npcBehaviourArray = Player.instance.ActiveZoneManager.islandManager.GetComponentsInChildren<NpcBehaviour>();
            for (int i = 0; i < _npcBehaviourArray.Length; i++)
            {
                if (_npcBehaviourArray[i].NpcId == NpcId.NatureWoman)
                {
                    natureWoman = _npcBehaviourArray[i];
                    break;
                }
            }
        }
    }


    /// <summary>
    /// Runs every frame after loading. It first lets time run, then for levels up to 8 stops it
    /// once HourOfDay passes a per-level cap. For example, at level 3 with HourOfDay 15.2 time is
    /// frozen; at 14.9 it keeps running. The level 1–8 branches exclude each other, while the level
    /// 14, campfire and general-hint blocks are checked independently. Most hints pass 1 as their
    /// last argument and are issued again every frame while their condition holds.
    /// </summary>
    private void UpdateForTutorials()
    {
        TimeManager.instance.SetUpdateTime(true);
        // Level 0 also falls into this branch because of the less-or-equal test.
        if (PlayerData.instance.Level <= 1)
        {
            if (TimeManager.instance.HourOfDay > 14)
            {
                TimeManager.instance.SetUpdateTime(false);
            }

            if (PlayerData.instance.HasBeenSawTheNavigationBarTip.Equals(false))
            {
                // The flag is set before the hint is shown, so the navigation tip appears once.
                PlayerData.instance.HasBeenSawTheNavigationBarTip = true;
                HintManager.instance.Show(HintType.Right, $"<b>{Helper.Translate(Keyword.NavigationBar)}</b><br><br>{Helper.Translate(Keyword.TipForNavigationBar)}", 8);
            }
        }
        else if (PlayerData.instance.Level.Equals(2))
        {
            if (TimeManager.instance.HourOfDay > 14)
            {
                TimeManager.instance.SetUpdateTime(false);
            }
        }
        else if (PlayerData.instance.Level.Equals(3))
        {
            if (TimeManager.instance.HourOfDay > 15)
            {
                TimeManager.instance.SetUpdateTime(false);
            }

            if (PlayerData.instance.TrackingQuestId.Equals(QuestId.Quest4) && PlayerData.instance.CraftedItemIds.Count == 0)
            {
                HintManager.instance.Show(HintType.Right, $"<b>{Helper.Translate(Keyword.PanelTabCrafting)}</b><br><br>{Helper.Translate(Keyword.TipForCrafting)}<br><br>{Helper.GetInteractionText(Keyword.PressButtonToAction, Keyword.CraftInteraction, Buttons.Panels)}", 1);
            }
        }
        else if (PlayerData.instance.Level.Equals(4))
        {
            if (TimeManager.instance.HourOfDay > 16)
            {
                TimeManager.instance.SetUpdateTime(false);
            }

            // Thirst is checked before hunger. In each case the first hint asks the player to
            // craft the coconut. If it is already crafted but its inventory index lies past the
            // main slots (for example index 6 or higher with MainSlotCapacity 6), a second hint
            // asks the player to move it.
            if (PlayerData.instance.Thirst < PlayerForGame.instance.ThirstLimit)
            {
                if (PlayerData.instance.CraftedItemIds.Contains(ItemId.DrinkableCoconut).Equals(false))
                {
                    HintManager.instance.Show(HintType.Right, $"<b>{Helper.Translate(Keyword.Thirst)}</b><br><br>{Helper.Translate(Keyword.TipForThirst)}<br><br>{string.Format(Helper.GetInteractionText(Keyword.PressButtonToAction, Keyword.CraftInteraction, Buttons.Panels), Helper.Translate(Keyword.PanelTabCrafting))}", 1);
                }
                else if (Inventory.instance.GetItemIndexById(ItemId.DrinkableCoconut) > PlayerData.instance.MainSlotCapacity - 1)
                {
                    HintManager.instance.Show(HintType.Right, $"<b>{Helper.Translate(Keyword.Inventory)}</b><br><br>{string.Format(Helper.Translate(Keyword.TipForYourItemInYourInventory), Helper.Translate(Keyword.DrinkableCoconut))}<br><br>{Helper.GetInteractionText(Keyword.PressButtonToAction, Keyword.Inventory, Buttons.Inventory)}", 1);
                }
            }
            else if (PlayerData.instance.Hunger < PlayerForGame.instance.HungerLimit)
            {
                if (PlayerData.instance.CraftedItemIds.Contains(ItemId.EatableCoconut).Equals(false))
                {
                    HintManager.instance.Show(HintType.Right, $"<b>{Helper.Translate(Keyword.Hunger)}</b><br><br>{Helper.Translate(Keyword.TipForHunger)}<br><br>{string.Format(Helper.GetInteractionText(Keyword.PressButtonToAction, Keyword.CraftInteraction, Buttons.Panels), Helper.Translate(Keyword.PanelTabCrafting))}", 1);
                }
                else if (Inventory.instance.GetItemIndexById(ItemId.EatableCoconut) > PlayerData.instance.MainSlotCapacity - 1)
                {
                    HintManager.instance.Show(HintType.Right, $"<b>{Helper.Translate(Keyword.Inventory)}</b><br><br>{string.Format(Helper.Translate(Keyword.TipForYourItemInYourInventory), Helper.Translate(Keyword.EatableCoconut))}<br><br>{Helper.GetInteractionText(Keyword.PressButtonToAction, Keyword.Inventory, Buttons.Inventory)}", 1);
                }
            }
        }
        else if (PlayerData.instance.Level.Equals(5))
        {
            if (TimeManager.instance.HourOfDay > 17)
            {
                TimeManager.instance.SetUpdateTime(false);
            }
            if (TimeManager.instance.HourOfDay > 17)
            {
                TimeManager.instance.SetUpdateTime(false);
            }

            // Training steps: the first frame marks it started and switches the NPC's AI to
            // Natural. Later frames complete it when Health drops below half of TotalLifeTime;
            // with TotalLifeTime 200, that happens below 100. On completion the NPC's health and
            // passive AI are restored and interaction is re-enabled. Until then, interaction stays
            // disabled and the hints guide sword selection, focus and attacking in that order.
            if (PlayerData.instance.ActiveQuestIds.Contains(QuestId.Quest9))
            {
                SetNatureWoman();
                if (isCombatTrainingStarted.Equals(false))
                {
                    Helper.Log("Combat Training Just Started");
                    isCombatTrainingStarted = true;
                    natureWoman.referances.combatAI.aiType = CombatAIType.Natural;
                }
                else if (isCombatTrainingCompleted.Equals(false))
                {
                    if (natureWoman.Health < natureWoman.referances.itemBase.item.TotalLifeTime * 0.50f)
                    {
                        Helper.Log("Combat Training Now Completed");
                        QuestManager.instance.Attacked(NpcId.NatureWoman);
                        natureWoman.referances.combatAI.aiType = CombatAIType.Passive;
                        natureWoman.Health = natureWoman.TotalHealth;
                        natureWoman.referances.interactionInfo.isDisabled = false;
                        natureWoman.referances.combatAI.SetIsAttacked(false);
                        natureWoman.referances.combatAI.ResetTargetSpot();
                        isCombatTrainingCompleted = true;
                    }
                    else
                    {
                        natureWoman.referances.interactionInfo.isDisabled = true;
                        
                        if (Player.instance.selectedItem.Id != ItemId.WoodenSword )
                        {
                            HintManager.instance.Show(HintType.Right, $"<b>{Helper.Translate(Keyword.WoodenSword)}</b><br><br>{Helper.Translate(Keyword.TipForFirstWeapon)}", 1);
                        }
                        else if (Player.instance.isSwordFocusAvaible.Equals(true) && Player.instance.isPressingFocusForSword.Equals(false))
                        {
                            HintManager.instance.Show(HintType.Right, $"<b>{Helper.Translate(Keyword.Combating)}</b><br><br>{Helper.Translate(Keyword.TipForCombating)}<br><br>{Helper.GetInteractionText(Keyword.HoldButtonToAction, Keyword.FocusInteraction, Buttons.Aim)}", 1);
                        }
                        else if (Player.instance.isSwordFocusAvaible.Equals(true) && Player.instance.isPressingFocusForSword && PlayerData.instance.HasBeenAttacked.Equals(false))
                        {
                            HintManager.instance.Show(HintType.Right, $"<b>{Helper.Translate(Keyword.Attacking)}</b><br><br>{Helper.Translate(Keyword.TipForAttacking)}<br><br>{Helper.GetInteractionText(Keyword.PressButtonToAction, Keyword.AttackInteraction, Buttons.Attack)}", 1);
                        }
                    }
                }
                // Wanted status is cleared every frame while Quest9 is active, whatever the
                // training state.
                WantedManager.instance.ResetWanted();
            }

        }
        else if (PlayerData.instance.Level.Equals(6))
        {
            if (TimeManager.instance.HourOfDay > 17)
            {
                TimeManager.instance.SetUpdateTime(false);
            }
            // The fishing-rod hint has priority. The cooking hint is considered only after a
            // campfire has been crafted and until a cooked fish has been.
            if (PlayerData.instance.KillFishNumber == 0 && Player.instance.selectedItem.Id != ItemId.FishingRod)
            {
                HintManager.instance.Show(HintType.Right, $"<b>{Helper.Translate(Keyword.FishingRod)}</b><br><br>{Helper.Translate(Keyword.TipForFishingRod)}", 1);
            }
            else if (PlayerData.instance.CraftedItemIds.Contains(ItemId.CampFire).Equals(true))
            {
                if (PlayerData.instance.CraftedItemIds.Contains(ItemId.CookedFish).Equals(false))
                {
                    HintManager.instance.Show(HintType.Right, $"<b>{Helper.Translate(Keyword.CookingFish)}</b><br><br>{Helper.Translate(Keyword.TipForCookingFish)}<br><br>{Helper.GetInteractionText(Keyword.PressButtonToAction, Keyword.CraftInteraction, Buttons.Panels)}", 1);
                }
            }
        }
        else if (PlayerData.instance.Level.Equals(7))
        {
            if (TimeManager.instance.HourOfDay > 17)
            {
                TimeManager.instance.SetUpdateTime(false);
            }

        }
        else if (PlayerData.instance.Level.Equals(8))
        {
            // Level 8's cap depends on progress: hour 17 before the raft, 18 before visiting
            // Zone02, 18.5 until cursed, and no cap afterwards.
            if (PlayerData.instance.CraftedItemIds.Contains(ItemId.Raft).Equals(false))
            {
                if (TimeManager.instance.HourOfDay > 17)
                {
                    TimeManager.instance.SetUpdateTime(false);
                }
            }
            else
            {
                if (PlayerData.instance.VisitedZoneIds.Contains(ZoneId.Zone02).Equals(false))
                {
                    if (TimeManager.instance.HourOfDay > 18)
                    {
                        TimeManager.instance.SetUpdateTime(false);
                    }
                }
                else
                {
                    if (PlayerData.instance.HasBeenCursed.Equals(false))
                    {
                        if (TimeManager.instance.HourOfDay > 18.5f)
                        {
                            TimeManager.instance.SetUpdateTime(false);
                        }
                    }
                }
            }
        }

        // The flag makes the old man's ship spawn once, at level 14.
        if (PlayerData.instance.Level.Equals(14))
        {
            if (PlayerData.instance.HasBeenGotFirstShip.Equals(false))
            {
                PlayerData.instance.HasBeenGotFirstShip = true;
                PlayerShipsManager.instance.SetShipActive(ItemId.SmallSailboat, oldMansShipSpawnLoc.position, oldMansShipSpawnLoc.rotation);
            }
        }

        // The campfire-save hint shows only on foot. Since && binds tighter than ||, it appears in
        // Zone01 without the Zone01 campfire save or in Zone04 without the Zone04 one.
        if (PlayerData.instance.Level >= 7 && Player.instance.isInOurShip.Equals(false) && Player.instance.isInOurRaft.Equals(false) && Player.instance.isSwimming.Equals(false))
        {
            if (PlayerData.instance.HasBeenSavedWithCampfire.Equals(false) && Player.instance.ActiveZoneManager.zoneId.Equals(ZoneId.Zone01) || PlayerData.instance.HasBeenSavedWithCampfireZone04.Equals(false) && Player.instance.ActiveZoneManager.zoneId.Equals(ZoneId.Zone04))
            {
                HintManager.instance.Show(HintType.Right, $"<b>{Helper.Translate(Keyword.SavingTheGame)}</b><br><br>{Helper.Translate(Keyword.TipForCampfireSave)}", 1);
            }
        }

        // General hints run only while no right-side hint is visible. Each branch that shows one
        // returns, so at most one hint is issued per frame.
        if (HintManager.instance.IsVisible(HintType.Right).Equals(false))
        {
            if (PlayerData.instance.HasBeenChangedSlot.Equals(false))
            {
                // The double Equals reads as "some item is selected".
                if (Player.instance.selectedItem.Id.Equals(ItemId.None).Equals(false))
                {
                    HintManager.instance.Show(HintType.Right, $"<b>{Helper.Translate(Keyword.Inventory)}</b><br><br>{Helper.Translate(Keyword.TipForChangeSlot)}<br><br>{Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.ChangeSlotInteraction, Buttons.HorizontalScroll)}", 1);
                    return;
                }
            }
            if (PlayerData.instance.HasBeenLookedTheQuestList.Equals(false) && PlayerData.instance.ActiveQuestIds.Count > 1)
            {
                HintManager.instance.Show(HintType.Right, $"<b>{Helper.Translate(Keyword.PanelTabQuestList)}</b><br><br>{Helper.Translate(Keyword.TipForTrackingList)}<br><br>{Helper.GetInteractionText(Keyword.PressButtonToAction, Keyword.ChangeSlotInteraction, Buttons.Panels)}", 1);
                return;
            }
            if (PlayerData.instance.HasBeenOpenedInventory.Equals(false) && Inventory.instance.HasAnyItemInSubInventory())
            {
                HintManager.instance.Show(HintType.Right, $"<b>{Helper.Translate(Keyword.Inventory)}</b><br><br>{Helper.Translate(Keyword.TipForInventory)}<br><br>{Helper.GetInteractionText(Keyword.PressButtonToAction, Keyword.Inventory, Buttons.Inventory)}", 1);
                return;
            }
            if (PlayerData.instance.HasBeenEatAnything.Equals(false) && Player.instance.selectedItem.ItemType.Equals(ItemType.Food))
            {
                HintManager.instance.Show(HintType.Right, $"<b>{Helper.Translate(Keyword.RegainHealth)}</b><br><br>{Helper.Translate(Keyword.TipForHealthRegain)}<br><br>{Helper.GetInteractionText(Keyword.PressButtonToAction, Keyword.EatInteraction, Buttons.Attack)}", 5);
                return;
            }
            if (PlayerData.instance.KillSnakeNumber == 0 && Player.instance.isSpearAiming && PlayerData.instance.TrackingQuestId.Equals(QuestId.Quest20))
            {
                HintManager.instance.Show(HintType.Right, $"<b>{Helper.Translate(Keyword.Snake)}</b><br><br>{Helper.Translate(Keyword.TipForKillSnakes)}", 1);
                return;
            }
            if (PlayerData.instance.HasBeenArrested && Player.instance.isInTheJail)
            {
                if (UnlockingManager.instance.IsVisible().Equals(false))
                {
                    HintManager.instance.Show(HintType.Right, $"<b>{Helper.Translate(Keyword.Jail)}</b><br><br>{Helper.Translate(Keyword.TipForInTheJail)}", 1);
                    return;
                }
            }
            if (Player.instance.isSurrendingAvaible && PlayerData.instance.HasBeenArrested.Equals(false) && PlayerData.instance.Health <= PlayerForGame.instance.HealthDyingLimit)
            {
                HintManager.instance.Show(HintType.Right, $"<b>{Helper.Translate(Keyword.SurrenderInteraction)}</b><br><br>{Helper.Translate(Keyword.TipForSurrender)}<br><br>{Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.SurrenderInteraction, Buttons.SecondaryInteraction)}", 1);
                return;
            }
            // The else branch runs when the player isn't wanted or has already seen the wanted
            // tip.
            if (PlayerData.instance.IsWanted && PlayerData.instance.HasBeenSawTheWantedTip.Equals(false))
            {
                if (HintManager.instance.IsVisible(HintType.Right).Equals(false))
                {
                    PlayerData.instance.HasBeenSawTheWantedTip = true;
                    HintManager.instance.Show(HintType.Right, $"<b>{Helper.Translate(Keyword.Wanted)}</b><br><br>{Helper.Translate(Keyword.TipForWanted)}", 7);
                }
            }
            else
            {
                if (PlayerData.instance.HasBeenOpenedTheMap.Equals(false) && PlayerData.instance.Level > 11)
                {
                    HintManager.instance.Show(HintType.Right, $"<b>{Helper.Translate(Keyword.Map)}</b><br><br>{Helper.Translate(Keyword.TipForMap)}<br><br>{Helper.GetInteractionText(Keyword.PressButtonToAction, Keyword.ViewMapInteraction, Buttons.Map)}", 1);
                    return;
                }
                if (PlayerData.instance.HasBeenUsedSubInventory.Equals(false) && SubInventoryManager.instance.IsVisible())
                {
                    HintManager.instance.Show(HintType.Right, $"<b>{Helper.Translate(Keyword.SubInventoryTitle)}</b><br><br>{Helper.Translate(Keyword.TipForSubInventory)}", 1);
                    return;
                }
                if (PlayerData.instance.HasBeenDrunkSlept.Equals(false) && Player.instance.isBoneModeActive && Player.instance.selectedItem.Id.Equals(ItemId.BottleOfDrink) && Inventory.instance.GetTotalAmountOf(ItemId.BottleOfDrink) > 3)
                {
                    HintManager.instance.Show(HintType.Right, $"<b>{Helper.Translate(Keyword.BottleOfDrink)}</b><br><br>{Helper.Translate(Keyword.LoadingScreenTip06)}", 1);
                    return;
                }
                if (Player.instance.isShipAiming && PlayerData.instance.Ship.Stats.CannonAmount > 0)
                {
                    if (PlayerData.instance.Ship.IsExistsThisInInventory(ItemId.CannonBall).Equals(false))
                    {
                        HintManager.instance.Show(HintType.Right, $"<b>{Helper.Translate(Keyword.ShipInventoryTitle)}</b><br><br>{Helper.Translate(Keyword.TipForShipInventoryCannonBalls)}", 1);
                        return;
                    }
                }
                if (PlayerData.instance.HasBeenCrashEnemyShip.Equals(false) && PlayerData.instance.TrackingQuestId.Equals(QuestId.Quest26) && Player.instance.drivingVehicleType.Equals(VehicleType.Cannon) && PlayerData.instance.Ship.Data.CrewNumber.Equals(0))
                {
                    HintManager.instance.Show(HintType.Right, $"<b>{Helper.Translate(Keyword.CatchingTradeShipsTitle)}</b><br><br>{Helper.Translate(Keyword.TipForCatchingTradeShips)}", 1);
                    return;
                }
                if (Player.instance.isSwordFocusAvaible.Equals(true) && Player.instance.isPressingFocusForSword && PlayerData.instance.HasBeenBlocked.Equals(false))
                {
                    HintManager.instance.Show(HintType.Right, $"<b>{Helper.Translate(Keyword.BlockInteraction)}</b><br><br>{Helper.Translate(Keyword.TipForBlocking)}<br><br>{Helper.GetInteractionText(Keyword.PressButtonToAction, Keyword.BlockInteraction, Buttons.Jump)}", 1);
                    return;
                }
                // Evaluates as (no points used and some available) or more than 3 available. For
                // example, with 2 used and 4 available it hints; with 2 used and 3 available it
                // doesn't.
                if (PlayerData.instance.UsedSkillTreePoints == 0 && PlayerData.instance.AvaibleSkillTreePoints > 0 || PlayerData.instance.AvaibleSkillTreePoints > 3)
                {
                    if (PanelsManager.instance.IsVisible().Equals(false))
                    {
                        HintManager.instance.Show(HintType.Right, $"<b>{Helper.Translate(Keyword.PanelTabSkillTree)}</b><br><br>{Helper.Translate(Keyword.TipForSkillTree)}<br><br>{Helper.GetInteractionText(Keyword.PressButtonToAction, Keyword.PanelTabSkillTree, Buttons.Panels)}", 1);
                        return;
                    }
                }
                if (PlayerData.instance.HasBeenUsedManuelTransformation.Equals(false) && SkillTreePanelManager.instance.IsSkillActive(SkillId.FullTransformationControl))
                {
                    HintManager.instance.Show(HintType.Right, $"<b>{Helper.Translate(Keyword.InputMapSkeletonMode)}</b><br><br>{Helper.Translate(Keyword.TipForSkeletonMode)}<br><br>{Helper.GetInteractionText(Keyword.PressButtonToAction, Keyword.InputMapSkeletonMode, Buttons.SkeletonMode)}", 1);
                    return;
                }
                if (Player.instance.isBoneModeActive && PlayerData.instance.HasBeenUsedDeathTrick.Equals(false) && SkillTreePanelManager.instance.IsSkillActive(SkillId.DeathTrick))
                {
                    HintManager.instance.Show(HintType.Right, $"<b>{Helper.Translate(Keyword.InputMapDeathTrick)}</b><br><br>{Helper.Translate(Keyword.TipForDeathTrick)}<br><br>{Helper.GetInteractionText(Keyword.PressButtonToAction, Keyword.InputMapDeathTrick, Buttons.DeathTrick)}", 1);
                }
            }
        }
    }

    /// <summary>
    /// Reloads the saved PlayerData, dropping unsaved progress, then raises health, hunger and
    /// thirst to at least 35 and saves. For example, a saved Hunger of 20 becomes 35, while a
    /// Health of 80 is left unchanged.
    /// </summary>
    private void PrepareForDeathPenalty()
    {
        PlayerData.Load();
        if (PlayerData.instance.Health < 35f)
        {
            PlayerData.instance.SetHealth(35f);
        }
        if (PlayerData.instance.Hunger < 35f)
        {
            PlayerData.instance.SetHunger(35f);
        }
        if (PlayerData.instance.Thirst < 35f)
        {
            PlayerData.instance.SetThirst(35f);
        }
        
        SaveSystem.SavePlayer();
    }

    /// <summary>
    /// Keeps the current data without reloading and sets the stats to exactly 35. It then detaches
    /// the player, hides any driven vehicle, records Zone02, parks the ship and moves the player to
    /// the jail. SaveAll stores this state before the "Base" reload that afterEvent runs next.
    /// </summary>
    private void PrepareForArrestedPenalty()
    {
        PlayerData.instance.SetHealth(35f);
        PlayerData.instance.SetHunger(35f);
        PlayerData.instance.SetThirst(35f);
        PlayerData.instance.HasBeenArrested = true;
        Player.instance.ChangeSlot(1);
        WantedManager.instance.ResetWanted();
        Player.instance.transform.SetParent(null);
        if (Player.instance.drivingVehicleTrans != null)
        {
            Player.instance.drivingVehicleTrans.gameObject.SetActive(false);
        }

        lastZoneOverride = ZoneId.Zone02;
        PlayerShipsManager.instance.ParkShipToDock();
        Player.instance.transform.SetPositionAndRotation(playerJailStartPos.position, playerJailStartPos.rotation);
        SaveAll();
        AchievementManager.instance.UnlockAchievement(AchievementId.Arrested);
    }

    /// <summary>
    /// If the player has visited Zone02, they respawn at the rescue point there and the ship is
    /// parked. Otherwise they return to the start point in Zone01. Stats are left untouched, unlike
    /// the other penalties.
    /// </summary>
    private void PrepareForRescueMe()
    {
        Player.instance.ChangeSlot(1);
        Player.instance.transform.SetParent(null);
        if (Player.instance.drivingVehicleTrans != null)
        {
            Player.instance.drivingVehicleTrans.gameObject.SetActive(false);
        }
        if (PlayerData.instance.VisitedZoneIds.Contains(ZoneId.Zone02))
        {
            lastZoneOverride = ZoneId.Zone02;
            Player.instance.transform.SetPositionAndRotation(playerRescueMePos.position, playerRescueMePos.rotation);
            PlayerShipsManager.instance.ParkShipToDock();
        }
        else
        {
            lastZoneOverride = ZoneId.Zone01;
            Player.instance.transform.SetPositionAndRotation(playerStartPos.position, playerStartPos.rotation);
        }
        SaveAll();
    }

    /// <summary>
    /// Called once a second. Every zone's ManuelUpdate runs before distances are compared, even
    /// before any active zone exists.
    /// </summary>
    private void UpdateForZones()
    {
        for (int i = 0; i < ZoneManagers.Count; i++)
        {
            ZoneManagers[i].ManuelUpdate();
        }
        if (Player.instance.ActiveZoneManager == null)
        {
            return;
        }
       
        // The search uses a strict less-than, so on equal distances the earlier zone in the list
        // wins. If every distance equals float.MaxValue, the previous nearest zone is kept.
        _closestZoneManagerDist = float.MaxValue;
        for (int i = 0; i < ZoneManagers.Count; i++)
        {
            if (ZoneManagers[i].distanceToPlayer < _closestZoneManagerDist)
            {
                _closestZoneManager = ZoneManagers[i];
                _closestZoneManagerDist = ZoneManagers[i].distanceToPlayer;
            }
        }

        // The zone switches only after loading, and only to a loaded island zone. For example,
        // with Zone01 active and a loaded island Zone02 nearest, Zone01 becomes the previous zone,
        // Zone02 becomes active, LastZoneId is recorded and the event fires.
        if (isLoaded && _closestZoneManager.isLoaded && _closestZoneManager.isIslandZone && _closestZoneManager.zoneId != Player.instance.ActiveZoneManager.zoneId)
        {
            Player.instance.PreviousZoneManager = Player.instance.ActiveZoneManager;
            Player.instance.ActiveZoneManager = _closestZoneManager;
            PlayerData.instance.LastZoneId = Player.instance.ActiveZoneManager.zoneId;
            EventsManager.instance.OnZoneChangedEvent.Invoke();
        }
        // Entry actions run on the first tick inside a zone's area after its id changes. A new
        // island is added to the visited list and announced, and the quest system is told about
        // it. Being outside the active zone's area counts as being on the ocean.
        if (Player.instance.ActiveZoneManager.isPlayerInZoneArea)
        {
            if (previousZoneId != Player.instance.ActiveZoneManager.zoneId)
            {
                previousZoneId = Player.instance.ActiveZoneManager.zoneId;
                if (Player.instance.ActiveZoneManager.isIslandZone && PlayerData.instance.VisitedZoneIds.Contains(Player.instance.ActiveZoneManager.zoneId).Equals(false))
                {
                    PlayerData.instance.VisitedZoneIds.Add(Player.instance.ActiveZoneManager.zoneId);
                    ZoneNotifyManager.instance.Show(Player.instance.ActiveZoneManager.zoneId);
                }
                QuestManager.instance.Go(Player.instance.ActiveZoneManager.zoneId);
            }
            Player.instance.isOnOcean = false;
        }
        else
        {
            Player.instance.isOnOcean = true;
        }

        NavigationManager.instance.SetLocationText(Player.instance.isOnOcean ? Keyword.Ocean : Cache.GetZoneItem(Player.instance.ActiveZoneManager.zoneId).Description);
    }

    /// <summary>
    /// Acts only in demo or prologue builds after loading. Once the player is cursed, fixed-step
    /// time accumulates; with a 5-second delay and a 0.02 s step, that is roughly 250 steps. The
    /// fade then fires once, with the end panel queued as the only afterEvent listener.
    /// </summary>
    private void CheckForDemo()
    {
        if (SettingsManager.instance.IsDemoOrPrologue().Equals(false)) return;
        if (isLoaded.Equals(false)) return;
        if (PlayerData.instance.HasBeenCursed)
        {
            demoEndPanelTime += Time.fixedDeltaTime;
            if (demoEndPanelTime > demoEndPanelDelay && isEndOfDemoMsgFired.Equals(false))
            {
                isEndOfDemoMsgFired = true;
                BlackScreenManager.instance.afterEvent = new UnityEngine.Events.UnityEvent();
                BlackScreenManager.instance.afterEvent.AddListener(() => EndOfDemoMsg.instance.ShowPanel());
                // The arguments follow the order used by LoadLastSavedScene: no delay, then a
                // 3-second fade.
                BlackScreenManager.instance.Show(0, 3);
            }
        }
    }
}
