/*
 * Memoizes game data read from DataLayer in static dictionaries and lists, so each record is
 * fetched once per key. Keyed getters check their dictionary, ask DataLayer on a miss and store
 * whatever comes back, including null. ID-list getters fetch again whenever their list is empty.
 * Preload swaps in fresh dictionaries for most keyed caches, then walks the quest, NPC, zone,
 * item, item-type and level ID lists to fill them again. Each getter passes its lookup through a
 * shared static scratch field that it assigns first, so those fields hold only the last call's
 * value.
 */
using System.Collections.Generic;
using Common;
using Models;

public class Cache
{
  /// <summary>
  /// Items by ID; GetItem hands out clones of these entries, while SetItemCache replaces them
  /// outright.
  /// </summary>
  private static Dictionary<ItemId, Item> ItemDic = new Dictionary<ItemId, Item>();
  private static Dictionary<ItemId, List<DropItemModel>> DropItemsDic = new Dictionary<ItemId, List<DropItemModel>>();
  private static Dictionary<ItemId, List<ItemData>> RequiredItemsForDic = new Dictionary<ItemId, List<ItemData>>();
  private static Dictionary<ItemType, List<ItemId>> TypeOfItemIdsDic = new Dictionary<ItemType, List<ItemId>>();
  private static Dictionary<Keyword, string> TranslateDic = new Dictionary<Keyword, string>();
  /// <summary>
  /// Level lists keyed by level ID and filled only by GetLevel; Preload resets this dictionary but
  /// does not fill it.
  /// </summary>
  private static Dictionary<int, List<Level>> LevelsDic = new Dictionary<int, List<Level>>();
  /// <summary>
  /// Quest lists keyed by the NPC that offers them, unlike QuestItemDics, which maps one quest ID
  /// to one quest.
  /// </summary>
  private static Dictionary<NpcId, List<QuestItem>> QuestItemListDics = new Dictionary<NpcId, List<QuestItem>>();
  private static Dictionary<QuestId, List<QuestRewardItem>> QuestRewardItemDics = new Dictionary<QuestId, List<QuestRewardItem>>();
  private static Dictionary<NpcId, NpcItem> NpcItemDics = new Dictionary<NpcId, NpcItem>();
  private static Dictionary<ZoneId, ZoneItem> ZoneItemDics = new Dictionary<ZoneId, ZoneItem>();
  private static Dictionary<QuestId, List<QuestObjectiveItem>> QuestObjectiveItemDics = new Dictionary<QuestId, List<QuestObjectiveItem>>();
  private static Dictionary<QuestId, QuestItem> QuestItemDics = new Dictionary<QuestId, QuestItem>();
  private static Dictionary<SkillId, SkillItem> SkillItemDics = new Dictionary<SkillId, SkillItem>();
  private static Dictionary<SkillId, List<SkillItem>> SkillParentItemsDics = new Dictionary<SkillId, List<SkillItem>>();
  /// <summary>
  /// Craft lists keyed by level number; Preload fills one entry per level ID.
  /// </summary>
  private static Dictionary<int, List<CraftListModel>> CraftItemDics = new Dictionary<int, List<CraftListModel>>();
  /// <summary>
  /// Preload never resets this or the two ship caches below, so their entries last for the life of
  /// the process.
  /// </summary>
  private static Dictionary<ItemId, List<ShipUpgradeItem>> ShipUpgradeItemsDics = new Dictionary<ItemId, List<ShipUpgradeItem>>();
  /// <summary>
  /// Keyed by the packed integer built in GetShipUpgradeRequirements rather than by a single ID.
  /// </summary>
  private static Dictionary<int, List<ItemData>> ShipUpgradeRequirementListDic = new Dictionary<int, List<ItemData>>();
  private static Dictionary<ItemId, ItemId> ShipIdByLevelDic = new Dictionary<ItemId, ItemId>();
  /// <summary>
  /// These list caches are loaded when empty and are not reset by Preload or
  /// ClearLocalizationCaches.
  /// </summary>
  private static List<LanguageItem> LanguageItems = new List<LanguageItem>();
  private static List<QuestId> allQuestIdList = new List<QuestId>();
  private static List<QuestId> allStoryQuestIdList = new List<QuestId>();
  private static List<NpcId> allNpcIdList = new List<NpcId>();
  private static List<ZoneId> allZoneIdList = new List<ZoneId>();
  private static List<ItemId> allItemIdList = new List<ItemId>();
  private static List<int> allLevelIdList = new List<int>();
  private static List<ItemType> allItemTypeIdList = new List<ItemType>();
  private static List<LoadingTipItem> allLoadingTipItems = new List<LoadingTipItem>();
  /// <summary>
  /// Scratch fields: each getter assigns its field before reading it, so no value here carries
  /// meaning from one call to the next.
  /// </summary>
  private static List<int> _intList;
  private static List<ItemId> _itemIdList;
  private static List<DropItemModel> _dropItems;
  private static int _int;
  private static QuestItem _questItem;
  private static NpcItem _npcItem;
  private static List<Level> _levelList;
  private static SkillItem _skillItem;
  private static List<SkillItem> _skillItemList;
  private static ZoneItem _ZoneItem;
  private static List<QuestObjectiveItem> _QuestObjectiveItemList;
  private static List<QuestObjectiveItem> _QuestObjectiveItemList2;
  private static List<QuestRewardItem> _QuestRewardItemList;
  private static List<QuestItem> _QuestItemList;
  private static List<CraftListModel> _avaibleCraftItems;
  private static List<ShipUpgradeItem> _upgradeItemList;
  private static List<ItemData> _ShipUpgradeRequirementList;
  private static List<ItemData> _requiredItems;
  private static ItemId _itemId;
  private static Item _itemResult = null;
  private static string result = "";

  /// <summary>
  /// Rebuilds most keyed caches and fills them by walking every known ID. Skill and level-list
  /// caches are emptied but left unfilled, while the ship caches and all ID lists keep their old
  /// contents.
  /// </summary>
  public static void Preload()
  {
    Helper.Log("Preload");
    Cache.ItemDic = new Dictionary<ItemId, Item>();
    Cache.DropItemsDic = new Dictionary<ItemId, List<DropItemModel>>();
    Cache.RequiredItemsForDic = new Dictionary<ItemId, List<ItemData>>();
    Cache.TypeOfItemIdsDic = new Dictionary<ItemType, List<ItemId>>();
    Cache.TranslateDic = new Dictionary<Keyword, string>();
    Cache.LevelsDic = new Dictionary<int, List<Level>>();
    Cache.QuestItemListDics = new Dictionary<NpcId, List<QuestItem>>();
    Cache.QuestRewardItemDics = new Dictionary<QuestId, List<QuestRewardItem>>();
    Cache.NpcItemDics = new Dictionary<NpcId, NpcItem>();
    Cache.ZoneItemDics = new Dictionary<ZoneId, ZoneItem>();
    Cache.QuestObjectiveItemDics = new Dictionary<QuestId, List<QuestObjectiveItem>>();
    Cache.QuestItemDics = new Dictionary<QuestId, QuestItem>();
    Cache.SkillItemDics = new Dictionary<SkillId, SkillItem>();
    Cache.SkillParentItemsDics = new Dictionary<SkillId, List<SkillItem>>();
    Cache.SkillParentItemsDics = new Dictionary<SkillId, List<SkillItem>>();
    Cache.CraftItemDics = new Dictionary<int, List<CraftListModel>>();
    // GetAllQuestIds loads the quest ID list on its first call, so this loop fills that list too;
    // the getters' return values are thrown away, since only their side effect of caching matters.
    foreach (QuestId allQuestId in Cache.GetAllQuestIds())
    {
      Cache.GetQuest(allQuestId);
      Cache.GetObjectives(allQuestId);
      Cache.GetQuestRewards(allQuestId);
    }
    foreach (NpcId allNpcId in Cache.GetAllNpcIds())
    {
      Cache.GetQuests(allNpcId);
      Cache.GetNpcItem(allNpcId);
    }
    foreach (ZoneId allZoneId in Cache.GetAllZoneIds())
      Cache.GetZoneItem(allZoneId);
    // Each item ID fills three caches; the clone that GetItem builds is discarded.
    foreach (ItemId allItemId in Cache.GetAllItemIds())
    {
      Cache.GetItem(allItemId);
      Cache.GetRequiredItemsFor(allItemId);
      Cache.GetDropItems(allItemId);
    }
    foreach (ItemType allItemTypeId in Cache.GetAllItemTypeIds())
      Cache.GetAllItemIdsByType(allItemTypeId);
    // Level IDs serve as the craft-list key, matching the int level argument of
    // GetAvaibleCraftItems.
    foreach (int allLevelId in Cache.GetAllLevelIds())
      Cache.GetAvaibleCraftItems(allLevelId);
  }

  /// <summary>
  /// Replacing the dictionary makes the next Translate call for any keyword ask DataLayer again;
  /// LanguageItems is left as it is.
  /// </summary>
  public static void ClearLocalizationCaches()
  {
    Cache.TranslateDic = new Dictionary<Keyword, string>();
  }

  /// <summary>
  /// Casts the number straight to Keyword and defers to the Keyword overload, so a number with no
  /// named Keyword member is looked up and cached as is.
  /// </summary>
  public static string Translate(int keywordId)
  {
    return Cache.Translate((Keyword) keywordId);
  }

  public static string Translate(Keyword keyword)
  {
    Cache.result = "";
    // On a hit TryGetValue writes the cached text into result; on a miss the DataLayer text is
    // stored, so later calls for this keyword skip DataLayer.
    if (!Cache.TranslateDic.TryGetValue(keyword, out Cache.result))
    {
      Cache.result = DataLayer.Translate(keyword);
      Cache.TranslateDic.Add(keyword, Cache.result);
    }
    return Cache.result;
  }

  public static List<LanguageItem> GetLanguages()
  {
    // Count == 0 doubles as the not-yet-loaded test here and in the other list getters, so an
    // empty list from DataLayer is requested again on every call.
    if (Cache.LanguageItems.Count == 0)
      Cache.LanguageItems = DataLayer.GetLanguages();
    return Cache.LanguageItems;
  }

  public static List<ItemId> GetAllItemIds()
  {
    if (Cache.allItemIdList.Count == 0)
      Cache.allItemIdList = DataLayer.GetAllItemIds();
    return Cache.allItemIdList;
  }

  public static List<ItemType> GetAllItemTypeIds()
  {
    if (Cache.allItemTypeIdList.Count == 0)
      Cache.allItemTypeIdList = DataLayer.GetAllItemTypeIds();
    return Cache.allItemTypeIdList;
  }

  public static Item GetItem(ItemId id)
  {
    Cache._itemResult = null;
    if (!Cache.ItemDic.TryGetValue(id, out Cache._itemResult))
    {
      Cache._itemResult = DataLayer.GetItem(id);
      Cache.ItemDic.Add(id, Cache._itemResult);
    }
    // Returns the result of Clone() rather than the cached reference itself.
    return Cache._itemResult.Clone();
  }

  /// <summary>
  /// Stores the caller's object for id as given, without cloning it. On a miss, the entry is first
  /// loaded from DataLayer and then overwritten at once.
  /// </summary>
  public static void SetItemCache(ItemId id, Item newCacheData)
  {
    Cache._itemResult = null;
    if (!Cache.ItemDic.TryGetValue(id, out Cache._itemResult))
    {
      Cache._itemResult = DataLayer.GetItem(id);
      Cache.ItemDic.Add(id, Cache._itemResult);
    }
    Cache._itemResult = newCacheData;
    Cache.ItemDic[id] = newCacheData;
  }

  public static List<ItemData> GetRequiredItemsFor(ItemId itemId)
  {
    Cache._requiredItems = null;
    if (!Cache.RequiredItemsForDic.TryGetValue(itemId, out Cache._requiredItems))
    {
      Cache._requiredItems = DataLayer.GetRequiredItemsFor(itemId);
      Cache.RequiredItemsForDic.Add(itemId, Cache._requiredItems);
    }
    // Returns the result of ItemData.ToList on the cached list rather than that list itself.
    return ItemData.ToList(Cache._requiredItems);
  }

  public static List<DropItemModel> GetDropItems(ItemId itemId)
  {
    Cache._dropItems = null;
    if (!Cache.DropItemsDic.TryGetValue(itemId, out Cache._dropItems))
    {
      Cache._dropItems = DataLayer.GetDropItems(itemId);
      Cache.DropItemsDic.Add(itemId, Cache._dropItems);
    }
    // Unlike GetItem and GetRequiredItemsFor, this and the list getters below return the cached
    // list itself, so a change a caller makes to it shows up in later calls.
    return Cache._dropItems;
  }

  public static List<ItemId> GetAllItemIdsByType(ItemType itemTypeId)
  {
    Cache._itemIdList = null;
    if (!Cache.TypeOfItemIdsDic.TryGetValue(itemTypeId, out Cache._itemIdList))
    {
      Cache._itemIdList = DataLayer.GetTheseTypeOfItemIds(itemTypeId);
      Cache.TypeOfItemIdsDic.Add(itemTypeId, Cache._itemIdList);
    }
    return Cache._itemIdList;
  }

  public static List<CraftListModel> GetAvaibleCraftItems(int level)
  {
    Cache._avaibleCraftItems = null;
    if (!Cache.CraftItemDics.TryGetValue(level, out Cache._avaibleCraftItems))
    {
      Cache._avaibleCraftItems = DataLayer.GetAvaibleCraftItems(level);
      Cache.CraftItemDics.Add(level, Cache._avaibleCraftItems);
    }
    return Cache._avaibleCraftItems;
  }

  public static List<QuestId> GetAllQuestIds()
  {
    if (Cache.allQuestIdList.Count == 0)
      Cache.allQuestIdList = DataLayer.GetAllQuestIds();
    return Cache.allQuestIdList;
  }

  public static List<QuestId> GetAllStoryQuestIds()
  {
    if (Cache.allStoryQuestIdList.Count == 0)
      Cache.allStoryQuestIdList = DataLayer.GetAllStoryQuestIds();
    return Cache.allStoryQuestIdList;
  }

  public static QuestItem GetQuest(QuestId Id)
  {
    Cache._questItem = null;
    // A null from DataLayer is stored like any value, so TryGetValue then succeeds and DataLayer
    // is not asked again for that quest.
    if (!Cache.QuestItemDics.TryGetValue(Id, out Cache._questItem))
    {
      Cache._questItem = DataLayer.GetQuest(Id);
      Cache.QuestItemDics.Add(Id, Cache._questItem);
    }
    return Cache._questItem;
  }

  public static List<QuestItem> GetQuests(NpcId Id)
  {
    Cache._QuestItemList = null;
    if (!Cache.QuestItemListDics.TryGetValue(Id, out Cache._QuestItemList))
    {
      Cache._QuestItemList = DataLayer.GetQuests(Id);
      Cache.QuestItemListDics.Add(Id, Cache._QuestItemList);
    }
    return Cache._QuestItemList;
  }

  public static List<QuestRewardItem> GetQuestRewards(QuestId Id)
  {
    Cache._QuestRewardItemList = null;
    if (!Cache.QuestRewardItemDics.TryGetValue(Id, out Cache._QuestRewardItemList))
    {
      Cache._QuestRewardItemList = DataLayer.GetQuestRewards(Id);
      Cache.QuestRewardItemDics.Add(Id, Cache._QuestRewardItemList);
    }
    return Cache._QuestRewardItemList;
  }

  public static List<QuestObjectiveItem> GetObjectives(QuestId Id)
  {
    Cache._QuestObjectiveItemList = null;
    if (!Cache.QuestObjectiveItemDics.TryGetValue(Id, out Cache._QuestObjectiveItemList))
    {
      Cache._QuestObjectiveItemList = DataLayer.GetObjectives(Id);
      Cache.QuestObjectiveItemDics.Add(Id, Cache._QuestObjectiveItemList);
    }
    return Cache._QuestObjectiveItemList;
  }

  /// <summary>
  /// Builds a new combined list on every call from the per-quest cached lists. A quest ID given
  /// twice adds its objectives twice, and an empty Ids gives an empty list.
  /// </summary>
  public static List<QuestObjectiveItem> GetObjectives(List<QuestId> Ids)
  {
    Cache._QuestObjectiveItemList2 = new List<QuestObjectiveItem>();
    foreach (QuestId Id in Ids)
      Cache._QuestObjectiveItemList2.AddRange(Cache.GetObjectives(Id));
    return Cache._QuestObjectiveItemList2;
  }

  public static SkillItem GetSkillItem(SkillId Id)
  {
    Cache._skillItem = null;
    if (!Cache.SkillItemDics.TryGetValue(Id, out Cache._skillItem))
    {
      Cache._skillItem = DataLayer.GetSkillItem(Id);
      Cache.SkillItemDics.Add(Id, Cache._skillItem);
    }
    return Cache._skillItem;
  }

  /// <summary>
  /// Parent skills cached per skill ID; Preload empties this cache but does not fill it.
  /// </summary>
  public static List<SkillItem> GetParentSkills(SkillId Id)
  {
    Cache._skillItemList = null;
    if (!Cache.SkillParentItemsDics.TryGetValue(Id, out Cache._skillItemList))
    {
      Cache._skillItemList = DataLayer.GetParentSkills(Id);
      Cache.SkillParentItemsDics.Add(Id, Cache._skillItemList);
    }
    return Cache._skillItemList;
  }

  public static ZoneItem GetZoneItem(ZoneId Id)
  {
    Cache._ZoneItem = null;
    if (!Cache.ZoneItemDics.TryGetValue(Id, out Cache._ZoneItem))
    {
      Cache._ZoneItem = DataLayer.GetZone(Id);
      Cache.ZoneItemDics.Add(Id, Cache._ZoneItem);
    }
    return Cache._ZoneItem;
  }

  public static List<ZoneId> GetAllZoneIds()
  {
    if (Cache.allZoneIdList.Count == 0)
      Cache.allZoneIdList = DataLayer.GetAllZoneIds();
    return Cache.allZoneIdList;
  }

  public static NpcItem GetNpcItem(NpcId Id)
  {
    Cache._npcItem = null;
    if (!Cache.NpcItemDics.TryGetValue(Id, out Cache._npcItem))
    {
      Cache._npcItem = DataLayer.GetNpcItem(Id);
      Cache.NpcItemDics.Add(Id, Cache._npcItem);
    }
    return Cache._npcItem;
  }

  public static List<NpcId> GetAllNpcIds()
  {
    if (Cache.allNpcIdList.Count == 0)
      Cache.allNpcIdList = DataLayer.GetAllNpcIds();
    return Cache.allNpcIdList;
  }

  public static List<int> GetAllLevelIds()
  {
    if (Cache.allLevelIdList.Count == 0)
      Cache.allLevelIdList = DataLayer.GetAllLevelIds();
    return Cache.allLevelIdList;
  }

  /// <summary>
  /// LevelId defaults to 0, so a call with no argument reads and caches the entry under key 0.
  /// </summary>
  public static List<Level> GetLevel(int LevelId = 0)
  {
    Cache._levelList = null;
    if (!Cache.LevelsDic.TryGetValue(LevelId, out Cache._levelList))
    {
      Cache._levelList = DataLayer.GetLevel(LevelId);
      Cache.LevelsDic.Add(LevelId, Cache._levelList);
    }
    return Cache._levelList;
  }

  public static List<ShipUpgradeItem> GetShipUpgradeItems(ItemId _shipItemId)
  {
    Cache._upgradeItemList = null;
    if (!Cache.ShipUpgradeItemsDics.TryGetValue(_shipItemId, out Cache._upgradeItemList))
    {
      Cache._upgradeItemList = DataLayer.GetShipUpgrades(_shipItemId);
      Cache.ShipUpgradeItemsDics.Add(_shipItemId, Cache._upgradeItemList);
    }
    return Cache._upgradeItemList;
  }

  public static List<ItemData> GetShipUpgradeRequirements(
    ItemId _shipItem,
    ShipUpgradeType _type,
    int _level)
  {
    // Packs the three arguments into one int key: the ship ID padded to at least three digits, the
    // type to two and the level to two, then joined and converted. For ship 12, type 3, level 5
    // the string is 0120305 and the key is 120305. GetHashCode on an int returns the int itself,
    // so it leaves each value unchanged.
    Cache._int = Converter.ToInt32(((int) _shipItem).GetHashCode().ToString("000") + ((int) _type).GetHashCode().ToString("00") + _level.ToString("00"));
    Cache._ShipUpgradeRequirementList = null;
    if (!Cache.ShipUpgradeRequirementListDic.TryGetValue(Cache._int, out Cache._ShipUpgradeRequirementList))
    {
      // DataLayer still receives the three separate arguments; the packed key is used only for
      // this dictionary.
      Cache._ShipUpgradeRequirementList = DataLayer.GetShipUpgradeRequirements(_shipItem, _type, _level);
      Cache.ShipUpgradeRequirementListDic.Add(Cache._int, Cache._ShipUpgradeRequirementList);
    }
    return Cache._ShipUpgradeRequirementList;
  }

  /// <summary>
  /// Caches, per ship ID, whatever ID DataLayer returns as the next ship available, so later calls
  /// for that ship never ask DataLayer again.
  /// </summary>
  public static ItemId GetNextShipIdAvailable(ItemId _shipId)
  {
    Cache._itemId = ItemId.None;
    if (!Cache.ShipIdByLevelDic.TryGetValue(_shipId, out Cache._itemId))
    {
      Cache._itemId = DataLayer.GetNextShipIdAvailable(_shipId);
      Cache.ShipIdByLevelDic.Add(_shipId, Cache._itemId);
    }
    return Cache._itemId;
  }

  /// <summary>
  /// Loading tips are fetched as one list and reused until the list is found empty.
  /// </summary>
  public static List<LoadingTipItem> GetAllLoadingTips()
  {
    if (Cache.allLoadingTipItems.Count == 0)
      Cache.allLoadingTipItems = DataLayer.GetAllLoadingTips();
    return Cache.allLoadingTipItems;
  }
}
