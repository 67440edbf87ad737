/*
 * Keeps quest objective progress and player activity statistics in step with game events, and
 * builds the rich-text lines that describe quests and their objectives. Each event method takes
 * the cached objectives of the active quests, keeps those of one objective type that match the
 * given item, NPC, zone or location, and passes each to UpdateAmountOfObjective, which adds to or
 * overwrites an entry in PlayerData.QuestObjectiveProgress. Most event methods then stamp the
 * quest modified time and raise a counter that unlocks tiered achievements. Bring and Gather
 * progress is recomputed from inventory totals instead of being counted. Completion checks compare
 * each objective's required Amount with its stored progress, and many scratch fields, _string
 * among them, are shared by several methods.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Common;
using Models;

public class QuestManager : MonoBehaviour
{
    /// <summary>
    /// Static access point, reassigned by whichever instance most recently ran Awake or OnEnable.
    /// </summary>
    public static QuestManager instance;
    /// <summary>
    /// Scratch fields reused across methods; their values only mean something during the call that
    /// last wrote them.
    /// </summary>
    bool _bool;
    int _int32;
    string _string;

    IEnumerable<QuestObjectiveItem> _objectives;
    QuestObjectiveItem _questObjectiveItem;
    int _amount, _questAmount;
    bool _isCompleted;
    ItemType _itemType;
    IEnumerable<QuestObjectiveItem> _objectiveItemsIEnum;

    NpcType _npcType;
    List<QuestObjectiveItem> _objectiveItems;
    List<QuestItem> _questItems, _reciveQuestsOfMine;

    IEnumerable<QuestObjectiveItem> _questObjectiveItemsIEnum;

    /// <summary>
    /// Progress entry found by the most recent lookup in UpdateAmountOfObjective or
    /// GetCompletedAmount.
    /// </summary>
    QuestData _questData;


    private void Awake()
    {
        instance = this;
    }


    private void OnEnable()
    {
        // Assigned again here so that a component that is disabled and re-enabled takes back the
        // static reference.
        instance = this;
    }


    /// <summary>
    /// Sets the progress of every active Bring or Gather objective to the current inventory total
    /// of its item, so progress also drops when items leave the inventory. For example, an
    /// objective needing 5 of an item with 3 held gets progress 3.
    /// </summary>
    public void RecalculateInventoryObjectives()
    {
        // Objectives whose ItemId casts to 0 are excluded, since there is no item whose inventory
        // total could be counted.
        _objectives = Cache.GetObjectives(PlayerData.instance.ActiveQuestIds).Where(x => x.ObjectiveType == QuestObjectiveType.Bring || x.ObjectiveType == QuestObjectiveType.Gather).Where(x => (int)x.ItemId != 0);
        foreach (var objective in _objectives)
        {
            _amount = Inventory.instance.GetTotalAmountOf(objective.ItemId);
            // Overwrite mode, so repeated recalculations never add up: calling this twice with 3
            // held still stores 3.
            UpdateAmountOfObjective(objective.Id, _amount, true);
        }

        PlayerData.instance.UpdateQuestModifiedTime();
    }


    /// <summary>
    /// Counts one kill toward every active Kill objective that names this item or its item type,
    /// then updates the per-creature statistics.
    /// </summary>
    public void Death(ItemId itemId)
    {
        _itemType = Cache.GetItem(itemId).ItemType;

        // The query is lazy and its lambda reads the _itemType field, so it must be enumerated
        // right away, before another call overwrites that field.
        _objectiveItemsIEnum = GetActiveObjectivesFor(QuestObjectiveType.Kill).Where(x => x.ItemId == itemId || x.ItemTypeId == (int)_itemType);
        foreach (var _objective in _objectiveItemsIEnum)
        {
            UpdateAmountOfObjective(_objective.Id, 1);
        }

        PlayerData.instance.UpdateQuestModifiedTime();

        // Only the highest tier reached is unlocked on each call. For example, at a count of 10
        // only IntermediateSharkHunter is requested, and from 100 onward only ExpertSharkHunter.
        switch (itemId)
        {
            case ItemId.Shark:
                PlayerData.instance.KillSharkNumber += 1;

                if (PlayerData.instance.KillSharkNumber >= 100)
                {
                    AchievementManager.instance.UnlockAchievement(AchievementId.ExpertSharkHunter);
                    break;
                }
                else if (PlayerData.instance.KillSharkNumber >= 10)
                {
                    AchievementManager.instance.UnlockAchievement(AchievementId.IntermediateSharkHunter);
                    break;
                }
                else if (PlayerData.instance.KillSharkNumber >= 1)
                {
                    AchievementManager.instance.UnlockAchievement(AchievementId.BeginnerSharkHunter);
                    break;
                }

                break;
            // Snake kills only raise their counter and unlock no achievement.
            case ItemId.Snake:
                PlayerData.instance.KillSnakeNumber += 1;
                break;
        }
    }


    /// <summary>
    /// Same pattern as Death for Catch objectives. Fish catches also feed a counter with tiers at
    /// 10, 100 and 1000, so the first nine catches unlock nothing and the tenth requests
    /// BeginnerFishHunter.
    /// </summary>
    public void Catch(ItemId itemId)
    {
        _itemType = Cache.GetItem(itemId).ItemType;

        _objectiveItemsIEnum = GetActiveObjectivesFor(QuestObjectiveType.Catch).Where(x => x.ItemId == itemId || x.ItemTypeId == (int)_itemType);
        foreach (var _objective in _objectiveItemsIEnum)
        {
            UpdateAmountOfObjective(_objective.Id, 1);
        }

        PlayerData.instance.UpdateQuestModifiedTime();

        if (itemId == ItemId.Fish)
        {
            PlayerData.instance.KillFishNumber += 1;

            if (PlayerData.instance.KillFishNumber >= 1000)
            {
                AchievementManager.instance.UnlockAchievement(AchievementId.ExpertFishHunter);
            }
            else if (PlayerData.instance.KillFishNumber >= 100)
            {
                AchievementManager.instance.UnlockAchievement(AchievementId.IntermediateFishHunter);
            }
            else if (PlayerData.instance.KillFishNumber >= 10)
            {
                AchievementManager.instance.UnlockAchievement(AchievementId.BeginnerFishHunter);
            }
        }
    }


    /// <summary>
    /// True when any active quest has a Bring, Gather, Steal or Find objective whose ItemId equals
    /// this item exactly. Item types and alternate items are not considered here.
    /// </summary>
    public bool IsQuestItem(ItemId itemId)
    {
        return Cache.GetObjectives(PlayerData.instance.ActiveQuestIds)
                .Where(x => x.ObjectiveType == QuestObjectiveType.Bring || x.ObjectiveType == QuestObjectiveType.Gather || x.ObjectiveType == QuestObjectiveType.Steal || x.ObjectiveType == QuestObjectiveType.Find)
                .Any(x => x.ItemId == itemId);
    }


    /// <summary>
    /// Looks only at the tracked quest's Bring and Gather objectives. It takes the first one whose
    /// item or alternate item matches, and reports whether the inventory still holds fewer than
    /// required. The inventory count is taken for the objective's primary ItemId even when the
    /// match came through AlternateItemId. For example, with 4 required and 2 held it returns true.
    /// </summary>
    public bool IsMissingTrackingQuestItem(ItemId itemId)
    {
        _questObjectiveItemsIEnum = GetMissingObjectives(PlayerData.instance.TrackingQuestId);

        if (_questObjectiveItemsIEnum.Any(x => x.ItemId == itemId || x.AlternateItemId == itemId))
        {
            // Runs the lazy query a second time; because Any succeeded just before, this finds a
            // non-null objective.
            _questObjectiveItem = _questObjectiveItemsIEnum.Where(x => x.ItemId == itemId || x.AlternateItemId == itemId).FirstOrDefault();

            _amount = Inventory.instance.GetTotalAmountOf(_questObjectiveItem.ItemId);
            _questAmount = _questObjectiveItem.Amount;

            return _amount < _questAmount;
        }

        return false;
    }


    /// <summary>
    /// Returns true whenever the tracked quest has at least one Bring or Gather objective, whatever
    /// the inventory or stored progress holds.
    /// </summary>
    public bool IsThereAnyMissingQuestActive()
    {
        return Cache.GetObjectives(PlayerData.instance.TrackingQuestId)
                .Where(x => x.ObjectiveType == QuestObjectiveType.Bring || x.ObjectiveType == QuestObjectiveType.Gather)
                .ToList().Count > 0;
    }


    /// <summary>
    /// Kill objectives here match the exact NPC id or its NPC type. KillHumanNumber rises for every
    /// NPC death handled by this overload, whether or not an objective matched.
    /// </summary>
    public void Death(Common.NpcId npcId)
    {
        _npcType = Cache.GetNpcItem(npcId).Type;

        _objectiveItemsIEnum = GetActiveObjectivesFor(QuestObjectiveType.Kill).Where(x => x.NpcId == (int)npcId || x.NpcTypeId == (int)_npcType);
        foreach (var _objective in _objectiveItemsIEnum)
        {
            UpdateAmountOfObjective(_objective.Id, 1);
        }

        PlayerData.instance.UpdateQuestModifiedTime();

        PlayerData.instance.KillHumanNumber += 1;
    }


    /// <summary>
    /// Matches only the exact NPC id, with no NPC-type match, and counts every sunk ship in
    /// DestroyedShipNumber.
    /// </summary>
    public void SinkShip(Common.NpcId npcId)
    {
        _objectiveItemsIEnum = GetActiveObjectivesFor(QuestObjectiveType.SinkShip).Where(x => x.NpcId == (int)npcId);
        foreach (var _objective in _objectiveItemsIEnum)
        {
            UpdateAmountOfObjective(_objective.Id, 1);
        }

        PlayerData.instance.UpdateQuestModifiedTime();

        PlayerData.instance.DestroyedShipNumber += 1;
    }


    /// <summary>
    /// Same matching as the NPC Death overload, for Attack objectives, and no statistic counter is
    /// raised.
    /// </summary>
    public void Attacked(Common.NpcId npcId)
    {
        _npcType = Cache.GetNpcItem(npcId).Type;

        _objectiveItemsIEnum = GetActiveObjectivesFor(QuestObjectiveType.Attack).Where(x => x.NpcId == (int)npcId || x.NpcTypeId == (int)_npcType);
        foreach (var _objective in _objectiveItemsIEnum)
        {
            UpdateAmountOfObjective(_objective.Id, 1);
        }

        PlayerData.instance.UpdateQuestModifiedTime();
    }


    /// <summary>
    /// Overwrites progress with the objective's full Amount, so a single conversation completes it.
    /// The list is materialized so that Count can decide whether the modified time is stamped at
    /// all.
    /// </summary>
    public void Talk(Common.NpcId npcId)
    {
        _objectiveItems = GetActiveObjectivesFor(QuestObjectiveType.Talk).Where(x => x.NpcId == (int)npcId).ToList();
        if (_objectiveItems.Count > 0)
        {
            foreach (var objective in _objectiveItems)
            {
                UpdateAmountOfObjective(objective.Id, objective.Amount, true);
            }

            PlayerData.instance.UpdateQuestModifiedTime();
        }
    }


    /// <summary>
    /// Same one-step completion as Talk, for Rescue objectives that name this NPC.
    /// </summary>
    public void Rescue(Common.NpcId npcId)
    {
        _objectiveItems = GetActiveObjectivesFor(QuestObjectiveType.Rescue).Where(x => x.NpcId == (int)npcId).ToList();
        if (_objectiveItems.Count > 0)
        {
            foreach (var objective in _objectiveItems)
            {
                UpdateAmountOfObjective(objective.Id, objective.Amount, true);
            }

            PlayerData.instance.UpdateQuestModifiedTime();
        }
    }


    /// <summary>
    /// Adds the crafted amount to each matching Craft objective. Food items also raise the cooked
    /// counter by that amount; for example, crafting 3 food with the counter at 8 brings it to 11
    /// and requests IntermediateChef.
    /// </summary>
    public void Craft(ItemId itemId, int amount = 1)
    {
        _itemType = Cache.GetItem(itemId).ItemType;

        _objectiveItemsIEnum = GetActiveObjectivesFor(QuestObjectiveType.Craft).Where(x => x.ItemId == itemId || x.ItemTypeId == (int)_itemType);
        foreach (var _objective in _objectiveItemsIEnum)
        {
            UpdateAmountOfObjective(_objective.Id, amount);
        }

        PlayerData.instance.UpdateQuestModifiedTime();

        if (_itemType == ItemType.Food)
        {
            PlayerData.instance.CookedItemNumber += amount;
            if (PlayerData.instance.CookedItemNumber >= 100)
            {
                AchievementManager.instance.UnlockAchievement(AchievementId.ExpertChef);
            }
            else if (PlayerData.instance.CookedItemNumber >= 10)
            {
                AchievementManager.instance.UnlockAchievement(AchievementId.IntermediateChef);
            }
            else if (PlayerData.instance.CookedItemNumber >= 1)
            {
                AchievementManager.instance.UnlockAchievement(AchievementId.BeginnerChef);
            }
        }
    }


    /// <summary>
    /// Every build raises CraftBuildingNumber by one whether or not an objective matched, with
    /// achievement tiers at 1, 50 and 100.
    /// </summary>
    public void Build(ItemId itemId)
    {
        _itemType = Cache.GetItem(itemId).ItemType;

        _objectiveItemsIEnum = GetActiveObjectivesFor(QuestObjectiveType.Build).Where(x => x.ItemId == itemId || x.ItemTypeId == (int)_itemType);
        foreach (var _objective in _objectiveItemsIEnum)
        {
            UpdateAmountOfObjective(_objective.Id, 1);
        }

        PlayerData.instance.UpdateQuestModifiedTime();

        PlayerData.instance.CraftBuildingNumber++;

        if (PlayerData.instance.CraftBuildingNumber >= 100)
        {
            AchievementManager.instance.UnlockAchievement(AchievementId.ExpertBuilder);
        }
        else if (PlayerData.instance.CraftBuildingNumber >= 50)
        {
            AchievementManager.instance.UnlockAchievement(AchievementId.IntermediateBuilder);
        }
        else if (PlayerData.instance.CraftBuildingNumber >= 1)
        {
            AchievementManager.instance.UnlockAchievement(AchievementId.BeginnerBuilder);
        }
    }


    /// <summary>
    /// Counts one use toward Use objectives that match the item or its type, with no statistic
    /// counter.
    /// </summary>
    public void Use(Common.ItemId itemId)
    {
        _itemType = Cache.GetItem(itemId).ItemType;

        _objectiveItemsIEnum = GetActiveObjectivesFor(QuestObjectiveType.Use).Where(x => x.ItemId == itemId || x.ItemTypeId == (int)_itemType);
        foreach (var _objective in _objectiveItemsIEnum)
        {
            UpdateAmountOfObjective(_objective.Id, 1);
        }

        PlayerData.instance.UpdateQuestModifiedTime();
    }


    /// <summary>
    /// Adds the quest only if it is neither active nor completed, but it always makes the quest the
    /// tracked one and recalculates inventory objectives. Because of the recalculation, items
    /// already held count toward Bring and Gather objectives at once.
    /// </summary>
    public void AcceptThisQuest(Common.QuestId newQuestId)
    {
        if (!PlayerData.instance.ActiveQuestIds.Contains(newQuestId) && !PlayerData.instance.CompletedQuestIds.Contains(newQuestId))
        {
            PlayerData.instance.ActiveQuestIds.Add(newQuestId);
        }

        PlayerData.instance.UpdateQuestModifiedTime();
        PlayerData.instance.SetTrackingQuest(newQuestId);

        RecalculateInventoryObjectives();
    }


    /// <summary>
    /// Overwrites progress with 1, so repeated visits to the zone keep it at 1. Such an objective
    /// is complete only when its Amount is 1 or less.
    /// </summary>
    public void Go(ZoneId zoneId)
    {
        _objectiveItemsIEnum = GetActiveObjectivesFor(QuestObjectiveType.Go).Where(x => x.ZoneId == zoneId);
        foreach (var _objective in _objectiveItemsIEnum)
        {
            UpdateAmountOfObjective(_objective.Id, 1, true);
        }

        PlayerData.instance.UpdateQuestModifiedTime();
    }


    /// <summary>
    /// Same as the zone overload, matching objectives by LocationId.
    /// </summary>
    public void Go(LocationId locationId)
    {
        _objectiveItemsIEnum = GetActiveObjectivesFor(QuestObjectiveType.Go).Where(x => x.LocationId == locationId);
        foreach (var _objective in _objectiveItemsIEnum)
        {
            UpdateAmountOfObjective(_objective.Id, 1, true);
        }

        PlayerData.instance.UpdateQuestModifiedTime();
    }


    /// <summary>
    /// Counts one theft toward matching Steal objectives. StealedItemNumber rises every time, with
    /// achievement tiers at 1, 10 and 100.
    /// </summary>
    public void Steal(Common.ItemId itemId)
    {
        _itemType = Cache.GetItem(itemId).ItemType;

        _objectiveItemsIEnum = GetActiveObjectivesFor(QuestObjectiveType.Steal).Where(x => x.ItemId == itemId || x.ItemTypeId == (int)_itemType);
        foreach (var _objective in _objectiveItemsIEnum)
        {
            UpdateAmountOfObjective(_objective.Id, 1);
        }

        PlayerData.instance.UpdateQuestModifiedTime();

        PlayerData.instance.StealedItemNumber += 1;

        if (PlayerData.instance.StealedItemNumber >= 100)
        {
            AchievementManager.instance.UnlockAchievement(AchievementId.ExpertThief);
        }
        else if (PlayerData.instance.StealedItemNumber >= 10)
        {
            AchievementManager.instance.UnlockAchievement(AchievementId.IntermediateThief);
        }
        else if (PlayerData.instance.StealedItemNumber >= 1)
        {
            AchievementManager.instance.UnlockAchievement(AchievementId.BeginnerThief);
        }
    }


    /// <summary>
    /// Refreshes the inventory-based objectives first, then adds the found amount to each active
    /// Find objective that matches the item or its type. The modified time is stamped only inside
    /// that refresh, before the Find progress changes.
    /// </summary>
    public void Find(ItemId itemId, int amount)
    {
        RecalculateInventoryObjectives();

        _itemType = Cache.GetItem(itemId).ItemType;

        _objectiveItemsIEnum = Cache.GetObjectives(PlayerData.instance.ActiveQuestIds)
                                .Where(x => x.ObjectiveType == QuestObjectiveType.Find)
                                .Where(x => x.ItemId == itemId || x.ItemTypeId == (int)_itemType);

        foreach (var _objective in _objectiveItemsIEnum)
        {
            UpdateAmountOfObjective(_objective.Id, amount);
        }

        // Finding the map item also switches on the map flag in PlayerData.
        if(itemId == ItemId.Map)
        {
            PlayerData.instance.IsMapAvaible = true;
        }
    }


    /// <summary>
    /// Buy objectives match the exact ItemId only.
    /// </summary>
    public void Buy(ItemId itemId)
    {
        _objectiveItemsIEnum = GetActiveObjectivesFor(QuestObjectiveType.Buy).Where(x => x.ItemId == itemId);
        foreach (var _objective in _objectiveItemsIEnum)
        {
            UpdateAmountOfObjective(_objective.Id, 1);
        }

        PlayerData.instance.UpdateQuestModifiedTime();
    }


    /// <summary>
    /// Upgrade objectives match the exact ItemId only.
    /// </summary>
    public void Upgrade(ItemId itemId)
    {
        _objectiveItemsIEnum = GetActiveObjectivesFor(QuestObjectiveType.Upgrade).Where(x => x.ItemId == itemId);
        foreach (var _objective in _objectiveItemsIEnum)
        {
            UpdateAmountOfObjective(_objective.Id, 1);
        }

        PlayerData.instance.UpdateQuestModifiedTime();
    }


    /// <summary>
    /// Central progress writer. SingleOrDefault throws when two entries share an Id, so the
    /// progress list must hold at most one entry per objective. A missing entry is created with the
    /// given amount in either mode. An existing entry is either replaced or increased: with
    /// progress at 2, adding 1 gives 3, while overwriting with 5 gives 5.
    /// </summary>
    void UpdateAmountOfObjective(int objectiveId, int amount, bool isOverwrite = false)
    {
        _questData = PlayerData.instance.QuestObjectiveProgress.SingleOrDefault(x => x.Id == objectiveId);
        if (_questData == null)
        {
            PlayerData.instance.QuestObjectiveProgress.Add(new QuestData()
            {
                Id = objectiveId,
                Amount = amount
            });
        }
        else if (isOverwrite)
        {
            _questData.Amount = amount;
        }
        else
        {
            _questData.Amount += amount;
        }
    }


    /// <summary>
    /// Lazy query over the cached objectives of all active quests, evaluated again each time it is
    /// enumerated.
    /// </summary>
    IEnumerable<QuestObjectiveItem> GetActiveObjectivesFor(QuestObjectiveType objectiveType)
    {
        return Cache.GetObjectives(PlayerData.instance.ActiveQuestIds)
                        .Where(x => x.ObjectiveType == objectiveType);
    }


    IEnumerable<QuestObjectiveItem> GetObjectivesFor(QuestId questId, QuestObjectiveType objectiveType)
    {
        return Cache.GetObjectives(questId)
                        .Where(x => x.ObjectiveType == objectiveType);
    }


    /// <summary>
    /// Returns every Bring and Gather objective of the quest, whether or not it is already
    /// satisfied.
    /// </summary>
    IEnumerable<QuestObjectiveItem> GetMissingObjectives(QuestId questId)
    {
        return Cache.GetObjectives(questId)
                        .Where(x => x.ObjectiveType == QuestObjectiveType.Bring || x.ObjectiveType == QuestObjectiveType.Gather);
    }


    /// <summary>
    /// Keeps the NPC's quests that the player's level allows, whose prerequisite is completed or
    /// absent (id 0), and that are not completed themselves. Quests this NPC takes back are
    /// preferred over quests it gives, and null is returned when nothing is left. Active quests are
    /// not excluded.
    /// </summary>
    public QuestItem GetNextAvaibleQuest(NpcId NpcId)
    {
        _questItems = Cache.GetQuests(NpcId);

        // For example, at level 5 a quest with RequiredLevel 3 and RequiredQuestId 0 passes unless
        // it is already completed.
        _questItems = _questItems.Where(x =>
        (x.RequiredLevel <= PlayerData.instance.Level) &&
        ((int)x.RequiredQuestId == 0 ||
        PlayerData.instance.CompletedQuestIds.Contains(x.RequiredQuestId)) &&
        !PlayerData.instance.CompletedQuestIds.Contains(x.Id)).ToList();

        // Quests without a TakerNpc are skipped here, so they can only be returned through the
        // giver check below.
        _reciveQuestsOfMine = _questItems.Where(x => x.TakerNpc != null && x.TakerNpc.Id == NpcId).ToList();
        if (_reciveQuestsOfMine.Count > 0)
        {
            return _reciveQuestsOfMine.FirstOrDefault();
        }

        return _questItems.Where(x => x.GiverNpcId == NpcId).FirstOrDefault();
    }


    public bool IsQuestInWorkingOnList(QuestId _questId)
    {
        return PlayerData.instance.ActiveQuestIds.Contains(_questId);
    }


    /// <summary>
    /// Moves the quest without checking whether it was active. Its progress entries and the tracked
    /// quest are left unchanged.
    /// </summary>
    public void MoveQuestToCompleteList(QuestId _quest)
    {
        PlayerData.instance.ActiveQuestIds.Remove(_quest);
        PlayerData.instance.CompletedQuestIds.Add(_quest);

        PlayerData.instance.UpdateQuestModifiedTime();
    }


    /// <summary>
    /// The modified time is stamped only when the quest was actually active.
    /// </summary>
    public void RemoveQuestFromAcceptedQueue(QuestId _quest)
    {
        if (PlayerData.instance.ActiveQuestIds.Contains(_quest))
        {
            PlayerData.instance.ActiveQuestIds.Remove(_quest);

            PlayerData.instance.UpdateQuestModifiedTime();
        }
    }


    /// <summary>
    /// Completed titles get a status sprite tag with a hex color in front and a translated
    /// "[Completed]" suffix. Open titles show the translated name only.
    /// </summary>
    public string GetString_Title(QuestItem questItem, bool isCompleted)
    {
        return string.Format("{0}{1}{2}",
            isCompleted ? string.Format("<sprite={0} color=#{1}>", "0", "FFDC00") : "",
            Helper.Translate(questItem.TitleKeyword),
            isCompleted ? string.Format(" [{0}]", Helper.Translate(Keyword.Completed)) : ""
            );
    }


    /// <summary>
    /// Builds one rich-text line per objective. The detail panel lists every objective, while other
    /// views list only incomplete ones. When the quest is all done outside the detail panel, a
    /// single line points to the NPC who takes the quest back, and that path assumes TakerNpc is
    /// set.
    /// </summary>
    public string GetString_AllObjectives(QuestItem questItem, List<QuestObjectiveItem> objectives, bool isDetailPanelText, bool isAllDone)
    {
        _string = "";

        if (isAllDone && !isDetailPanelText)
        {
            _string += string.Format("{0}<indent=3%>{1} : {2}{3}</indent><br>",
            GetString_IsCompleted(false, isDetailPanelText),
            Helper.Translate(Keyword.ObjectiveTypeTalk),
            Helper.Translate(questItem.TakerNpc.NameKeyword),
            GetString_Zone(questItem.TakerNpc.Zone, Helper.Translate(questItem.TakerNpc.ZoneKeyword), QuestObjectiveType.Talk)
            );
        }
        else
        {
            foreach (var o in objectives)
            {
                _amount = GetCompletedAmount(o);
                // An objective is complete once its stored progress reaches the required amount;
                // for example, 3 of 3 counts as done.
                _isCompleted = o.Amount <= _amount;

                if (isDetailPanelText || !_isCompleted)
                {
                    // The compound assignment reads _string before the helper calls below reset
                    // it, which keeps the lines already built.
                    _string += string.Format("{0}<indent=3%>{1} : {2}{3}{4}{5}{6}</indent><br>",
                        GetString_IsCompleted(_isCompleted, isDetailPanelText),
                        Helper.Translate(o.ObjectiveTypeKeywordId),
                        GetString_Subject(o),
                        GetString_Amount(o.Amount, _amount),
                        GetString_Zone(o.ZoneId, Helper.Translate(o.ZoneKeywordId), o.ObjectiveType),
                        GetString_Location(o.LocationId, Helper.Translate(o.LocationKeywordId), o.ObjectiveType),
                        GetString_NavigationIcon(o)
                        );
                }
            }
        }

        return _string;
    }

    /// <summary>
    /// Completed and open objectives differ only in sprite index. The detail panel tints the
    /// sprite, and other views color it with a fixed hex value.
    /// </summary>
    string GetString_IsCompleted(bool isCompleted, bool isDetailPanelText)
    {
        if (isCompleted)
        {
            return string.Format("<sprite={0} {1}>", "0", isDetailPanelText ? "tint=1" : string.Format("color=#{0}", "FFDC00"));
        }

        return string.Format("<sprite={0} {1}>",  "1", isDetailPanelText ? "tint=1" : string.Format("color=#{0}", "FFDC00"));
    }


    /// <summary>
    /// Counts are hidden for objectives needing one or fewer; otherwise progress of 2 out of 5
    /// shows as " (2/5) ".
    /// </summary>
    string GetString_Amount(int objectiveAmount, int completedAmount)
    {
        if (objectiveAmount <= 1)
        {
            return "";
        }

        return string.Format(" ({0}/{1}) ", completedAmount, objectiveAmount);
    }


    /// <summary>
    /// Picks the subject by precedence: specific item, item type, specific NPC, then NPC type. It
    /// returns empty when none is set.
    /// </summary>
    string GetString_Subject(QuestObjectiveItem o)
    {
        if ((int)o.ItemId != 0)
        {
            return Helper.Translate(o.ItemKeywordId);
        }
        else if (o.ItemTypeId > 0)
        {
            return Helper.Translate(o.ItemTypeKeywordId);
        }
        else if (o.NpcId > 0)
        {
            return Helper.Translate(o.NpcKeywordId);
        }
        else if (o.NpcTypeId > 0)
        {
            return Helper.Translate(o.NpcTypeKeywordId);
        }

        return "";
    }


    /// <summary>
    /// The zone is shown only when it is set and differs from the player's current zone, which
    /// requires Player.instance.ActiveZoneManager to exist. Go objectives get the plain name, and
    /// other types get it bold in parentheses.
    /// </summary>
    string GetString_Zone(ZoneId zoneId, string zoneName, QuestObjectiveType objectiveType)
    {
        _string = "";

        if ((int)zoneId != 0 && zoneId != Player.instance.ActiveZoneManager.zoneId)
        {
            if (objectiveType == QuestObjectiveType.Go)
            {
                _string = " " + zoneName;
            }
            else
            {
                _string = " (<b>" + zoneName + "</b>)";
            }
        }

        return _string;
    }


    /// <summary>
    /// Unlike the zone, a set location is shown even when the player is already there.
    /// </summary>
    string GetString_Location(LocationId locationId, string locationName, QuestObjectiveType objectiveType)
    {
        _string = "";

        if ((int)locationId != 0)
        {
            if (objectiveType == QuestObjectiveType.Go)
            {
                _string = " " + locationName;
            }
            else
            {
                _string = " (<b>" + locationName + "</b>)";
            }
        }

        return _string;
    }


    /// <summary>
    /// Hard and Impossible difficulty show no navigation icons. Otherwise objectives flagged
    /// ShowIcon get a sprite chosen by objective group. Types not listed, such as Craft, Build,
    /// Use, Buy, Upgrade and Attack, get none.
    /// </summary>
    string GetString_NavigationIcon(QuestObjectiveItem o)
    {
        if (GameMode.Difficulty.Equals(GameDifficulty.Hard) || GameMode.Difficulty.Equals(GameDifficulty.Impossible))
        {
            return "";
        }

        _string = "";

        switch (o.ObjectiveType)
        {
            case QuestObjectiveType.Kill:
            case QuestObjectiveType.SinkShip:
            case QuestObjectiveType.Catch:

                if(o.ShowIcon)
                {
                    _string = " <sprite=2>";
                }
                
                break;

            case QuestObjectiveType.Talk:
            case QuestObjectiveType.Rescue:

                if (o.ShowIcon)
                {
                    _string = " <sprite=4>";
                }

                break;

            case QuestObjectiveType.Go:

                if (o.ShowIcon)
                {
                    _string = " <sprite=5>";
                }

                break;

            case QuestObjectiveType.Gather:
            case QuestObjectiveType.Steal:
            case QuestObjectiveType.Find:
            case QuestObjectiveType.Bring:

                if (o.ShowIcon)
                {
                    _string = " <sprite=3>";
                }

                break;
        }

        return _string;
    }


    /// <summary>
    /// Removes the quest from the active list and removes each objective's progress entry by
    /// passing a new QuestData with the objective's Id and required Amount, so what gets matched
    /// follows QuestData's equality. If the quest was being tracked, tracking moves to the next
    /// active quest.
    /// </summary>
    public void ClearAllData(QuestId questId, List<QuestObjectiveItem> objectives)
    {
        PlayerData.instance.ActiveQuestIds.Remove(questId);

        foreach (var objective in objectives)
        {
            PlayerData.instance.QuestObjectiveProgress.Remove(new QuestData() { Id = objective.Id, Amount = objective.Amount });
        }

        if (PlayerData.instance.TrackingQuestId.Equals(questId))
        {
            PlayerData.instance.SetTrackingQuest(PlayerData.instance.GetNextActiveQuestId());
        }

        PlayerData.instance.UpdateQuestModifiedTime();
    }


    public bool IsAllCompleted(QuestId questId)
    {
        _bool = IsAllCompleted(Cache.GetObjectives(questId));

        return _bool;
    }


    /// <summary>
    /// Stops at the first incomplete objective; an empty list counts as all completed.
    /// </summary>
    public bool IsAllCompleted(List<QuestObjectiveItem> objectives)
    {
        foreach (var o in objectives)
        {
            _bool = IsCompleted(o);
            if (!_bool)
            {
                return false;
            }
        }

        return true;
    }


    /// <summary>
    /// An objective whose Amount is 0 or less counts as complete even when no progress entry
    /// exists.
    /// </summary>
    public bool IsCompleted(QuestObjectiveItem o)
    {
        _bool = o.Amount <= GetCompletedAmount(o);

        return _bool;
    }


    /// <summary>
    /// Returns 0 when the objective has no progress entry yet. As in UpdateAmountOfObjective,
    /// duplicate entries for one Id make SingleOrDefault throw.
    /// </summary>
    public int GetCompletedAmount(QuestObjectiveItem o)
    {
        _int32 = 0;

        _questData = PlayerData.instance.QuestObjectiveProgress.SingleOrDefault(x => x.Id == o.Id);
        if (_questData != null)
        {
            _int32 = _questData.Amount;
        }

        return _int32;
    }


    /// <summary>
    /// Lazy query over the quest's Bring objectives that name an item; Gather objectives are not
    /// included.
    /// </summary>
    public IEnumerable<QuestObjectiveItem> GetQuestBringItems(QuestId questId)
    {
        return Cache.GetObjectives(questId)
                .Where(x => x.ObjectiveType == QuestObjectiveType.Bring)
                .Where(x => (int)x.ItemId != 0);
    }
}
