using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using Models;
using UnityEngine;

/// <summary>
/// The player's save: stats, inventory, ship, quests, progress counters and the tutorial flags.
/// SaveSystem.SavePlayer writes it with BinaryFormatter, so every field is a plain serializable
/// value and holds no engine object (positions and rotations use Vector3Data and QuaternionData).
/// The one in use is the static instance, made by Init for a new game or by Load from the save.
/// </summary>
[Serializable]
public class PlayerData
{
    public static PlayerData instance;

    #region Stats

    public int Level;
    public int Experience;

    /// <summary>
    /// Health, Hunger, Thirst and Alcohol run from 0 to 100. Change them through the setters, which
    /// keep them in range; Player.Dead writes Health directly on Easy.
    /// </summary>
    public float Health;
    public float Hunger;
    public float Thirst;
    public float Alcohol;

    public int Gold;
    public int Ammo;

    #endregion Stats

    #region Position & Time

    /// <summary>
    /// World position and rotation of the player at the last save. A new game (Experience 0)
    /// starts at GameManager's start transform instead.
    /// </summary>
    public Vector3Data Position;
    public QuaternionData Rotation;

    /// <summary>
    /// The zone the player was in at the last save. ZoneManager makes it the first active zone
    /// when the Base scene loads.
    /// </summary>
    public ZoneId LastZoneId;

    public List<ZoneId> VisitedZoneIds;

    /// <summary>
    /// TimeManager.HourOfDay at the last save.
    /// </summary>
    public float DayTime;

    #endregion Position & Time

    #region Inventory & Ship

    public List<ItemData> inventory;

    /// <summary>
    /// Slots 1..MainSlotCapacity are the hand slots; the rest up to TotalSlotCapacity form the sub
    /// inventory. The ship's inventory is padded to MaximumShipSlotCapacity.
    /// </summary>
    public int MainSlotCapacity;
    public int TotalSlotCapacity;
    public int MaximumShipSlotCapacity;

    /// <summary>
    /// One-based, as Player.selectedSlotIndex.
    /// </summary>
    public int SelectedSlot;

    public ShipMainData Ship;

    public List<ItemId> CraftedItemIds;

    #endregion Inventory & Ship

    #region Quests

    public List<QuestId> ActiveQuestIds;
    public List<QuestId> CompletedQuestIds;
    public List<QuestData> QuestObjectiveProgress;

    /// <summary>
    /// 0 when no quest is tracked.
    /// </summary>
    public QuestId TrackingQuestId;

    /// <summary>
    /// The trackers compare it with the time they last looked, so every quest change must call
    /// UpdateQuestModifiedTime.
    /// </summary>
    public DateTime QuestModifiedTime;

    public bool IsMapAvaible;

    public List<TreasureMapId> FoundTreasureMaps;
    public List<TreasureMapId> CompletedTreasureMaps;

    #endregion Quests

    #region Skills

    public List<SkillId> ActivetedSkills;
    public int AvaibleSkillTreePoints;
    public int UsedSkillTreePoints;

    #endregion Skills

    #region Wanted

    public int WantedTimeSecLeft;

    /// <summary>
    /// Wanted while WantedManager still has seconds left on the wanted timer.
    /// </summary>
    public bool IsWanted
    {
        get
        {
            return WantedTimeSecLeft > 0;
        }
    }

    #endregion Wanted

    #region Counters

    public int KillSharkNumber;
    public int KillSnakeNumber;
    public int KillFishNumber;
    public int KillHumanNumber;
    public int DestroyedShipNumber;
    public int CookedItemNumber;
    public int CraftBuildingNumber;
    public int StealedItemNumber;
    public int CutDownTreesNumber;
    public int FoundChestNumber;
    public int EarnGoldAmount;
    public int SurvivedDaysNumber;

    #endregion Counters

    #region Flags

    public bool IsCampOuted;
    public bool IsSailedShip;

    public bool HasBeenArrested;
    public bool HasBeenAttacked;
    public bool HasBeenBlocked;
    public bool HasBeenChangedSlot;
    public bool HasBeenCrashEnemyShip;
    public bool HasBeenCursed;
    public bool HasBeenDockToShip;
    public bool HasBeenDrunkSlept;
    public bool HasBeenEatAnything;
    public bool HasBeenFireCannonManually;
    public bool HasBeenGotAnyTreasureMap;
    public bool HasBeenGotFirstShip;
    public bool HasBeenKickedShark;
    public bool HasBeenLookedTheQuestList;
    public bool HasBeenOpenedInventory;
    public bool HasBeenOpenedTheMap;
    public bool HasBeenRotatedTheRaft;
    public bool HasBeenSavedWithCampfire;
    public bool HasBeenSavedWithCampfireZone04;
    public bool HasBeenSawTheNavigationBarTip;
    public bool HasBeenSawTheWantedTip;
    public bool HasBeenUnlockedAnyChest;
    public bool HasBeenUsedDeathTrick;
    public bool HasBeenUsedManuelTransformation;
    public bool HasBeenUsedPhotoMode;
    public bool HasBeenUsedSubInventory;

    #endregion Flags

    /// <summary>
    /// The lists and the ship exist from the start, so a new PlayerData can be filled at once.
    /// </summary>
    public PlayerData()
    {
        VisitedZoneIds = new List<ZoneId>();
        inventory = new List<ItemData>();
        Ship = new ShipMainData();
        CraftedItemIds = new List<ItemId>();
        ActiveQuestIds = new List<QuestId>();
        CompletedQuestIds = new List<QuestId>();
        QuestObjectiveProgress = new List<QuestData>();
        FoundTreasureMaps = new List<TreasureMapId>();
        CompletedTreasureMaps = new List<TreasureMapId>();
        ActivetedSkills = new List<SkillId>();
    }

    #region Load & Init

    /// <summary>
    /// Makes the saved player the instance. A save that cannot be read starts a new game's data
    /// instead, so the callers always find an instance.
    /// </summary>
    public static void Load()
    {
        var _loaded = SaveSystem.LoadPlayer();

        if (_loaded == null)
        {
            Helper.LogWarning("PlayerData.Load() : the save could not be read, new game data is used.");
            Init(new PlayerData());
            return;
        }

        instance = _loaded;
    }

    /// <summary>
    /// Makes the given data the instance with a new game's start values: level 0 with no
    /// experience (GameManager then places the player at the start and gives Quest1), full health,
    /// hunger and thirst, 8 hand slots of 24, slot 1 selected, the morning of the first day in
    /// Zone01, no ship, quests or progress.
    /// </summary>
    public static void Init(PlayerData playerData)
    {
        instance = playerData;

        playerData.Level = 0;
        playerData.Experience = 0;
        playerData.Health = 100;
        playerData.Hunger = 100;
        playerData.Thirst = 100;
        playerData.Alcohol = 0;
        playerData.Gold = 0;
        playerData.Ammo = 0;

        playerData.Position = Converter.ToVector3Data(Vector3.zero);
        playerData.Rotation = Converter.ToQuaternionData(Quaternion.identity);
        playerData.LastZoneId = ZoneId.Zone01;
        playerData.VisitedZoneIds = new List<ZoneId>();
        playerData.DayTime = 9f;

        playerData.inventory = new List<ItemData>();
        playerData.MainSlotCapacity = 8;
        playerData.TotalSlotCapacity = 24;
        playerData.MaximumShipSlotCapacity = 40;
        playerData.SelectedSlot = 1;
        playerData.Ship = new ShipMainData();
        playerData.CraftedItemIds = new List<ItemId>();

        playerData.ActiveQuestIds = new List<QuestId>();
        playerData.CompletedQuestIds = new List<QuestId>();
        playerData.QuestObjectiveProgress = new List<QuestData>();
        playerData.TrackingQuestId = 0;
        playerData.QuestModifiedTime = DateTime.UtcNow;
        playerData.IsMapAvaible = false;
        playerData.FoundTreasureMaps = new List<TreasureMapId>();
        playerData.CompletedTreasureMaps = new List<TreasureMapId>();

        playerData.ActivetedSkills = new List<SkillId>();
        playerData.AvaibleSkillTreePoints = 0;
        playerData.UsedSkillTreePoints = 0;

        playerData.WantedTimeSecLeft = 0;
    }

    /// <summary>
    /// Copies what lives outside this record into it just before SaveSystem.SavePlayer: the
    /// player's world position and rotation, the selected slot, the inventory slots and the hour.
    /// The zone is the override when one is given (an arrest or rescue moved the player there),
    /// else the player's active zone. The ship is written by PlayerShipsManager.Save.
    /// </summary>
    public void PrepareDataForSaving(Player player, ZoneId lastZoneOverride)
    {
        Position = Converter.ToVector3Data(player.transform.position);
        Rotation = Converter.ToQuaternionData(player.transform.rotation);
        SelectedSlot = player.selectedSlotIndex;

        if (lastZoneOverride != ZoneId.None)
        {
            LastZoneId = lastZoneOverride;
        }
        else if (player.ActiveZoneManager != null)
        {
            LastZoneId = player.ActiveZoneManager.zoneId;
        }

        if (Inventory.instance != null)
        {
            inventory = Inventory.instance.GetItemDataList();
        }

        if (TimeManager.instance != null)
        {
            DayTime = TimeManager.instance.HourOfDay;
        }
    }

    #endregion Load & Init

    #region Stats

    public void SetHealth(float newValue)
    {
        Health = Mathf.Clamp(newValue, 0, 100);
    }

    public void SetHunger(float newValue)
    {
        Hunger = Mathf.Clamp(newValue, 0, 100);
    }

    public void SetThirst(float newValue)
    {
        Thirst = Mathf.Clamp(newValue, 0, 100);
    }

    public void SetAlcohol(float newValue)
    {
        Alcohol = Mathf.Clamp(newValue, 0, 100);
    }

    /// <summary>
    /// Adds the experience and raises the level through every following row of the Level table
    /// whose RequiredExp (the total needed) is reached. Levels are never lost, and amounts of 0 or
    /// less change nothing.
    /// </summary>
    public void IncreaseExperience(int amount)
    {
        if (amount <= 0)
        {
            return;
        }

        Experience += amount;

        var _levels = Cache.GetLevel().OrderBy(x => x.Id).ToList();
        for (int i = 0; i < _levels.Count; i++)
        {
            if (_levels[i].Id > Level && Experience >= _levels[i].RequiredExp)
            {
                Level = _levels[i].Id;
            }
        }
    }

    /// <summary>
    /// Skill points come from SkillPoint items; they wait in AvaibleSkillTreePoints until the skill
    /// tree spends them.
    /// </summary>
    public void AddSkillPoint(int amount)
    {
        AvaibleSkillTreePoints += amount;
    }

    /// <summary>
    /// Each crafted item id is listed once.
    /// </summary>
    public void AddItemToCraftingHistory(ItemId itemId)
    {
        if (!CraftedItemIds.Contains(itemId))
        {
            CraftedItemIds.Add(itemId);
        }
    }

    #endregion Stats

    #region Quests

    public void UpdateQuestModifiedTime()
    {
        QuestModifiedTime = DateTime.UtcNow;
    }

    /// <summary>
    /// 0 tracks nothing. The trackers see the change at once, because it counts as a quest change.
    /// </summary>
    public void SetTrackingQuest(QuestId questId)
    {
        TrackingQuestId = questId;
        UpdateQuestModifiedTime();
    }

    /// <summary>
    /// The first quest still being worked on, or 0 when there is none.
    /// </summary>
    public QuestId GetNextActiveQuestId()
    {
        if (ActiveQuestIds.Count > 0)
        {
            return ActiveQuestIds[0];
        }

        return 0;
    }

    #endregion Quests
}
