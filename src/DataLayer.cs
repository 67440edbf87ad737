/*
 * Static query helpers read game data tables from JsonDb.db and reshape their rows into model
 * objects keyed by typed ids such as ItemId, QuestId, NpcId and Keyword. Most methods filter one
 * table by an id and join related tables to pick up keyword ids. They then return one object
 * through FirstOrDefault or a fresh list through ToList. Several methods read the current language
 * from SettingsManager at call time, and Translate turns a Keyword back into text in that language
 * or in one given explicitly. Quest lookups call GetNpcItem once per quest row to embed the taker
 * NPC.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Common;
using JsonDTOs;
using Models;

public class DataLayer
{
    /// <summary>
    /// Every method stores its result in one of these static fields before returning it, and the
    /// next call of the same method replaces it. The fields therefore carry no state between calls.
    /// Lists returned earlier are not changed by later calls, because each ToList builds a new
    /// list.
    /// </summary>
    static int _int;
    static int _languageId;
    static string _string;

    static List<int> _intList;
    static IEnumerable<int> _intQuery;
    static IEnumerable<Level> _levelsQuery;
    static Item _item;
    static SkillItem _skillItem;
    static ZoneItem _zoneItem;
    static NpcItem _npcItem;
    static QuestItem _questItem;
    static ItemId _itemId;
    static List<QuestId> _questIdList;
    static List<NpcId> _npcIdList;
    static List<ZoneId> _zoneIdList;
    static List<ItemType> _itemTypeList;
    static List<ItemId> _itemIdList;
    static List<CraftListModel> _craftLists;
    static List<DropItemModel> _dropItems;
    static List<ItemData> _itemDataList;
    static List<Level> _levels;
    static List<LanguageItem> _languageItems;
    static List<LoadingTipItem> _loadingTipItemList;
    static List<ShipUpgradeItem> _shipUpgradeItems;
    static List<SkillItem> _skillItems;
    static List<QuestObjectiveItem> _QuestObjectiveItemList;
    static List<QuestRewardItem> _QuestRewardItemList;
    static List<QuestItem> _QuestItemList;

    public static List<QuestId> GetAllQuestIds()
    {
        // Ids come back in table order, one per quest row, with no filtering.
        _questIdList = JsonDb.db.Quest
            .Select(quest => (QuestId)quest.Id)
            .ToList();

        return _questIdList;

    }

    public static List<QuestId> GetAllStoryQuestIds()
    {
        // Only rows flagged IsStoryQuest are kept, so the result can be empty.
        _questIdList = JsonDb.db.Quest
            .Where(quest => quest.IsStoryQuest)
            .Select(quest => (QuestId)quest.Id)
            .ToList();

        return _questIdList;

    }

    public static QuestItem GetQuest(QuestId Id)
    {
        // Returns the default QuestItem when no quest has this id. TakerNpc comes from GetNpcItem,
        // which returns an empty NpcItem rather than null when the NPC is missing.
        _questItem = JsonDb.db.Quest
            .Where(quest => quest.Id == (int)Id)
            .Select(quest => new QuestItem
            {
                Id = (QuestId)quest.Id,
                TitleKeyword = (Keyword)quest.TitleKeywordId,
                DescriptionKeyword = (Keyword)quest.DescriptionKeywordId,
                GiverNpcId = (NpcId)quest.GiverNpcId,
                TakerNpc = GetNpcItem((NpcId)quest.TakerNpcId),
                RequiredLevel = quest.RequiredLevel,
                RequiredQuestId = (QuestId)Converter.ToInt32(quest.RequiredQuestId),
                IsStoryQuest = quest.IsStoryQuest,
                IsDemoQuest = quest.IsDemoQuest,
                IsAutoCompleteOnFinished = quest.IsAutoCompleteOnFinished,
            })
            .FirstOrDefault();

        return _questItem;
    }

    public static List<QuestItem> GetQuests(NpcId Id)
    {
        // A quest matches when the NPC either gives it or takes it. A quest that this NPC both
        // gives and takes still appears once, because each quest row is tested once. GetNpcItem
        // runs again for every matching row.
        _QuestItemList = JsonDb.db.Quest
            .Where(quest => quest.GiverNpcId == (int)Id || quest.TakerNpcId == (int)Id)
            .Select(quest => new QuestItem
            {
                Id = (QuestId)Convert.ToInt32(quest.Id),
                TitleKeyword = (Keyword)Convert.ToInt32(quest.TitleKeywordId),
                DescriptionKeyword = (Keyword)Convert.ToInt32(quest.DescriptionKeywordId),
                GiverNpcId = (NpcId)Convert.ToInt32(quest.GiverNpcId),
                TakerNpc = GetNpcItem((NpcId)Convert.ToInt32(quest.TakerNpcId)),
                RequiredLevel = Convert.ToInt32(quest.RequiredLevel),
                RequiredQuestId = (QuestId)Convert.ToInt32(quest.RequiredQuestId),
                IsStoryQuest = quest.IsStoryQuest,
                IsDemoQuest = quest.IsDemoQuest,
                IsAutoCompleteOnFinished = quest.IsAutoCompleteOnFinished,
            })
            .ToList();

        return _QuestItemList;
    }

    public static List<QuestRewardItem> GetQuestRewards(QuestId Id)
    {
        // Returns one entry per reward row of the quest, in table order. A quest without rewards
        // gives an empty list.
        _QuestRewardItemList = JsonDb.db.QuestReward
            .Where(qr => qr.QuestId == (int)Id)
            .Select(qr => new QuestRewardItem
            {
                Id = qr.Id,
                QuestId = (QuestId)qr.QuestId,
                ItemId = (ItemId)qr.ItemId,
                Amount = qr.Amount,
            }).ToList();

        return _QuestRewardItemList;
    }


    public static List<QuestObjectiveItem> GetObjectives(QuestId Id)
    {
        // The inner join drops any objective whose QuestObjectiveTypeId has no QuestObjectiveType
        // row. The survivors are sorted by OrderNr, so the list follows the order in which
        // objectives are meant to appear.
        _QuestObjectiveItemList = (from qo in JsonDb.db.QuestObjective
                                   join qot in JsonDb.db.QuestObjectiveType
                                      on qo.QuestObjectiveTypeId equals qot.Id
                                   where qo.QuestId == (int)Id
                                   orderby qo.OrderNr
                                   select new QuestObjectiveItem
                                   {
                                       Id = qo.Id,
                                       QuestId = (QuestId)qo.QuestId,
                                       ObjectiveType = (QuestObjectiveType)qo.QuestObjectiveTypeId,
                                       ObjectiveTypeKeywordId = (Keyword)qot.DescriptionKeywordId,
                                       Amount = qo.Amount,
                                       ItemId = (ItemId)Converter.ToInt32(qo.ItemId),
                                       ItemTypeId = Converter.ToInt32(qo.ItemTypeId),
                                       NpcId = Converter.ToInt32(qo.NpcId),
                                       NpcTypeId = Converter.ToInt32(qo.NpcTypeId),
                                       ZoneId = (ZoneId)Converter.ToInt32(qo.ZoneId),
                                       LocationId = (LocationId)Converter.ToInt32(qo.LocationId),
                                       AlternateItemId = (ItemId)Converter.ToInt32(qo.AlternateItemId),

                                       ShowIcon = qo.ShowIcon,
                                       IconVisibleMin = Converter.ToInt32(qo.IconVisibleMin),
                                       IconVisibleMax = Converter.ToInt32(qo.IconVisibleMax),
                                       ShowDistanceAlways = qo.ShowDistanceAlways,
                                   }).ToList();

        // A second pass fills the display keywords for each reference the objective actually uses.
        // For example, an objective with ItemTypeId 4 and NpcId 0 gets only ItemTypeKeywordId set,
        // and the NPC keyword stays at its default. Each referenced id must exist in its table,
        // because First throws InvalidOperationException when nothing matches.
        foreach (var o in _QuestObjectiveItemList)
        {
            // ItemId, ZoneId and LocationId are tested against zero, while the plain int ids are
            // tested with greater than zero, so a negative int id is skipped.
            if (o.ItemId != 0)
            {
                o.ItemKeywordId = (Keyword)JsonDb.db.Item.Where(x => x.Id == (int)o.ItemId).First().TitleKeywordId;
            }
            if (o.ItemTypeId > 0)
            {
                o.ItemTypeKeywordId = (Keyword)JsonDb.db.ItemType.Where(x => x.Id == o.ItemTypeId).First().TitleKeywordId;
            }
            if (o.NpcId > 0)
            {
                o.NpcKeywordId = (Keyword)JsonDb.db.Npc.Where(x => x.Id == o.NpcId).First().KeywordId;
            }
            if (o.NpcTypeId > 0)
            {
                o.NpcTypeKeywordId = (Keyword)JsonDb.db.NpcType.Where(x => x.Id == o.NpcTypeId).First().KeywordId;
            }
            if (o.ZoneId != 0)
            {
                o.ZoneKeywordId = (Keyword)JsonDb.db.Zone.Where(x => x.Id == (int)o.ZoneId).First().KeywordId;
            }
            if (o.LocationId != 0)
            {
                o.LocationKeywordId = (Keyword)JsonDb.db.Location.Where(x => x.Id == (int)o.LocationId).First().KeywordId;
            }
        }

        return _QuestObjectiveItemList;
    }

    public static string Translate(Keyword Id)
    {
        // The language is read again on every call, so a change to the game setting takes effect
        // on the next translation.
        _languageId = (int)SettingsManager.instance.gameSetting.language;

        // Matches on both the keyword and the language. When several rows match, the first one
        // wins.
        _string = JsonDb.db.Dictionary
            .Where(dictionary => dictionary.KeywordId == (int)Id && dictionary.LanguageId == _languageId)
            .Select(dictionary => dictionary.Value)
            .FirstOrDefault();

        // A missing translation yields the placeholder text instead of null, so callers can
        // display the result directly.
        return _string ?? "[NO DICTIONARY DATA]";

    }

    public static string Translate(Keyword keywordId, Language languageId)
    {
        // Works like the first overload, but takes the language from the caller instead of from
        // the game settings.
        _string = JsonDb.db.Dictionary
            .Where(dictionary => dictionary.KeywordId == (int)keywordId && dictionary.LanguageId == (int)languageId)
            .Select(dictionary => dictionary.Value)
            .FirstOrDefault();

        return _string ?? "[NO DICTIONARY DATA]";

    }

    public static List<LanguageItem> GetLanguages()
    {
        // Languages are ordered by Name with the default string ordering, not by id.
        _languageItems = JsonDb.db.Language
            .OrderBy(language => language.Name)
            .Select(language => new LanguageItem
            {
                Id = (Language)language.Id,
                Name = language.Name,
                Desc = language.Desc,
                SteamName = language.SteamName,
            }).ToList();

        return _languageItems;

    }

    /// <summary>
    /// This is used to get a list of items not an itemlist
    /// </summary>
    public static List<ItemId> GetAllItemIds()
    {
        // Returns every item id in table order.
        _itemIdList = JsonDb.db.Item.Select(item => (ItemId)item.Id).ToList();

        return _itemIdList;
    }


    /// <summary>
    /// This is used to get a list of itemtypes, not an itemtypelist
    /// </summary>
    public static List<ItemType> GetAllItemTypeIds()
    {
        // Converts each ItemType row id to the ItemType enum. An id with no named enum member is
        // still returned as a numeric value.
        _itemTypeList = JsonDb.db.ItemType.Select(itemType => (ItemType)itemType.Id).ToList();

        return _itemTypeList;
    }

    public static Item GetItem(ItemId Id)
    {
        // The query below compares each dictionary row against this static field, so the language
        // has to be stored before the query runs.
        _languageId = (int)SettingsManager.instance.gameSetting.language;

        // The Dictionary and ItemType joins are inner joins, so an item with no dictionary row for
        // its title in the current language or no ItemType row returns null. Structure is a left
        // join, so items without a structure still match.
        _item = (from i in JsonDb.db.Item
                 join dicTitle in JsonDb.db.Dictionary
                       on i.TitleKeywordId equals dicTitle.KeywordId
                 join iType in JsonDb.db.ItemType
                 on i.ItemTypeId equals iType.Id
                 join str in JsonDb.db.Structure
                 on i.Id equals str.ItemId
                 into structureGroup
                 from str in structureGroup.DefaultIfEmpty()
                 where i.Id == (int)Id && dicTitle.LanguageId == _languageId
                 select new Item
                 {
                     // Only the first joined row is kept. When several dictionary rows share the
                     // title keyword and language, the first one supplies Title. TotalLifeTime and
                     // CurrentLifeTime both start from LifeTime, so the item starts at full life.
                     Id = (ItemId)Converter.ToInt32(i.Id),
                     Title = dicTitle.Value,
                     TitleKeywordId = i.TitleKeywordId,
                     MaxPerSlot = Converter.ToInt32(i.MaxPerSlot),
                     TotalLifeTime = Converter.ToFloat(i.LifeTime),
                     CurrentLifeTime = Converter.ToFloat(i.LifeTime),
                     Damage = Converter.ToInt32(i.Damage),
                     RightHandPosition = i.RightHandPosition,
                     RightHandRotation = i.RightHandRotation,
                     LeftHandPosition = i.LeftHandPosition,
                     LeftHandRotation = i.LeftHandRotation,
                     ItemType = (ItemType)Converter.ToInt32(i.ItemTypeId),
                     ItemTypeKeywordId = (Keyword)Converter.ToInt32(iType.TitleKeywordId),
                     MaxAngle = Converter.ToInt32(str?.MaxAngle ?? 0),
                    IsCarriable = Converter.ToBoolean(i.IsCarriable),
                    IsDropLocked = Converter.ToBoolean(i.IsDropLocked),
                    ShowLifeBar = Converter.ToBoolean(i.ShowLifeBar),
                    IsOnWater = Converter.ToBoolean(str?.IsOnWater ?? 0),
                    WeaponType = (WeaponType)Converter.ToInt32(i.WeaponTypeId),
                    Price = Converter.ToInt32(i.Price.GetValueOrDefault()),
                    TradeMaxAmount = Converter.ToInt32(i.TradeMaxAmount.GetValueOrDefault()),


                 }).FirstOrDefault();

        return _item;
    }



    /// <summary>
    /// Called with a player level, and returns every crafting ingredient row whose recipe setting
    /// is unlocked at or below that level. For example, level 5 includes settings at levels 1 to 5.
    /// </summary>
    public static List<CraftListModel> GetAvaibleCraftItems(int level)
    {
        _languageId = (int)SettingsManager.instance.gameSetting.language;

        // Each Crafting row yields one entry, so a parent item made from three ingredients appears
        // three times, and each copy repeats the same CraftItemSetting values. The inner joins
        // drop rows whose parent has no CraftItemSetting or ItemType, or whose child item is
        // missing. A parent with several settings produces one row per setting.
        _craftLists = (from craft in JsonDb.db.Crafting
                       join parentItem in JsonDb.db.Item
                          on craft.ParentItemId equals parentItem.Id
                       join craftItem in JsonDb.db.CraftItemSetting
                          on parentItem.Id equals craftItem.ItemId
                       join childItem in JsonDb.db.Item
                          on craft.ChildItemId equals childItem.Id
                       join parentItemType in JsonDb.db.ItemType
                          on parentItem.ItemTypeId equals parentItemType.Id
                       where craftItem.Level <= level
                       orderby parentItem.ItemTypeId
                       select new CraftListModel
                       {
                           // The rows are ordered by parent item type. Within one parent,
                           // ChildItemId and InputAmount are the fields that change from one row
                           // to the next.
                           parentItemTypeId = (ItemType)Converter.ToInt32(parentItem.ItemTypeId),
                           ParentItemId = (ItemId)Converter.ToInt32(parentItem.Id),
                           Level = craftItem.Level,
                           ChildItemId = (ItemId)Converter.ToInt32(childItem.Id),
                           InputAmount = craft.InputAmount,
                           OutputAmount = craftItem.OutputAmount,
                           RequiredItemId = (ItemId)Converter.ToInt32(craftItem.RequiredItemId),
                           RequiredItemTypeId = Converter.ToInt32Nullable(craftItem.RequiredItemTypeId),
                           TimeSec = craftItem.TimeSec,
                           AnimationTypeId = (AnimationType)craftItem.AnimationTypeId,

                           RightHandItemId = (ItemId)Converter.ToInt32(craftItem.RightHandItemId),
                           LeftHandItemId = (ItemId)Converter.ToInt32(craftItem.LeftHandItemId),
                           IsVisibleInPanel = Converter.ToBoolean(craftItem.IsVisibleInPanel),

                       }).ToList();

        return _craftLists;
    }
    


    public static List<ItemData> GetRequiredItemsFor(ItemId Id)
    {
        _languageId = (int)SettingsManager.instance.gameSetting.language;

        // Returns the direct ingredients of one recipe: ChildItemId and the InputAmount needed per
        // craft. An item with no Crafting rows gives an empty list.
        _itemDataList = JsonDb.db.Crafting
            .Where(craft => craft.ParentItemId == (int)Id)
            .Select(craft => new ItemData
            {
                Id = (ItemId)craft.ChildItemId,
                Amount = craft.InputAmount
            }).ToList();

        return _itemDataList;
    }


    public static List<DropItemModel> GetDropItems(ItemId Id)
    {
        // MinAmount and MaxAmount are copied as stored. No amount is rolled here.
        _dropItems = JsonDb.db.ItemDrop
              .Where(itemDrop => itemDrop.ParentItemId == (int)Id)
              .Select(itemDrop => new DropItemModel
              {
                  ParentItemId = (ItemId)itemDrop.ParentItemId,
                  ChildItemId = (ItemId)itemDrop.ChildItemId,
                  MinAmount = itemDrop.MinAmount,
                  MaxAmount = itemDrop.MaxAmount,
              }).ToList();

        return _dropItems;
    }


    public static List<ItemId> GetTheseTypeOfItemIds(ItemType typeId)
    {
        // Returns every item whose ItemTypeId equals the given type, in table order.
        _itemIdList = JsonDb.db.Item
               .Where(item => item.ItemTypeId == (int)typeId)
               .Select(item => (ItemId)item.Id).ToList();

        return _itemIdList;
    }

    public static int GetItemId(string name)
    {
        // Names are compared exactly, using ordinal equality. When no item has this name,
        // FirstOrDefault yields 0, which the method returns.
        _int = JsonDb.db.Item
            .Where((item) => item.Name == name)
            .Select(item => item.Id)
            .FirstOrDefault();

        return Converter.ToInt32(_int);
    }

    public static SkillItem GetSkillItem(SkillId Id)
    {
        // Returns the default SkillItem when no skill has this id.
        _skillItem = (from skill in JsonDb.db.Skill
                      where skill.Id == (int)Id
                      select new SkillItem
                      {
                          Id = (SkillId)skill.Id,
                          TitleKeyword = (Keyword)skill.TitleKeywordId,
                          DescKeyword = (Keyword)skill.DescKeywordId,
                          RequiredPoint = skill.RequiredPoint,
                      }).FirstOrDefault();

        return _skillItem;
    }

    public static List<SkillItem> GetParentSkills(SkillId Id)
    {

        // Joins each skill to the SkillTree rows where it is the parent, then keeps rows whose
        // child is the given skill. The result is the direct prerequisites only, one level up. For
        // example, tree rows (3 to 7) and (4 to 7) make GetParentSkills(7) return skills 3 and 4.
        _skillItems = JsonDb.db.Skill
           .Join(JsonDb.db.SkillTree,
               skill => skill.Id,
               skillTree => skillTree.ParentSkillId,
               (skill, skillTree) => new { skill, skillTree })
           .Where(a => a.skillTree.ChildSkillId == (int)Id)
           .Select(a => new SkillItem
           {
               Id = (SkillId)a.skill.Id,
               TitleKeyword = (Keyword)a.skill.TitleKeywordId,
               DescKeyword = (Keyword)a.skill.DescKeywordId,
               RequiredPoint = a.skill.RequiredPoint,
           }).ToList();

        return _skillItems;
    }

    public static ZoneItem GetZone(ZoneId Id)
    {
        // Id 0 returns an empty ZoneItem without a lookup.
        if ((int)Id == 0)
        {
            return new ZoneItem();
        }

        _zoneItem = JsonDb.db.Zone
            .Where((z) => z.Id == (int)Id)
            .Select(z => new ZoneItem
            {
                Id = (ZoneId)z.Id,
                Name = z.Name,
                Description = (Keyword)z.KeywordId
            }).FirstOrDefault();

        // An unknown id also yields an empty ZoneItem, so GetZone never returns null.
        if (_zoneItem == null)
        {
            _zoneItem = new ZoneItem();
        }

        return _zoneItem;
    }


    public static List<ZoneId> GetAllZoneIds()
    {
        // Returns every zone id in table order.
        _zoneIdList = JsonDb.db.Zone
            .Select(z => (ZoneId)z.Id)
            .ToList();

        return _zoneIdList;
    }

    public static List<NpcId> GetAllNpcIds()
    {
        // Returns every NPC id in table order.
        _npcIdList = JsonDb.db.Npc
            .Select(npc => (NpcId)npc.Id)
            .ToList();

        return _npcIdList;
    }

    public static NpcItem GetNpcItem(NpcId Id)
    {
        // NpcType is an inner join, so an NPC whose type row is missing finds no match and ends up
        // as an empty NpcItem. Zone is a left join, so an NPC without a zone still matches and
        // takes the fallback values.
        _npcItem = (from npc in JsonDb.db.Npc
                    join npcType in JsonDb.db.NpcType
                        on npc.NpcTypeId equals npcType.Id
                    join z in JsonDb.db.Zone
                        on npc.ZoneId equals z.Id
                        into zoneGroup
                    from z in zoneGroup.DefaultIfEmpty()
                    where npc.Id == (int)Id
                    select new NpcItem
                    {
                        Id = (NpcId)npc.Id,
                        Name = npc.Name,
                        NameKeyword = (Keyword)npc.KeywordId,
                        Type = (NpcType)npcType.Id,
                        TypeKeyword = (Keyword)npcType.KeywordId,
                        Zone = (ZoneId)(z?.Id ?? 0), // Default to 0 if zone is null
                        ZoneKeyword = (Keyword)(z?.KeywordId ?? 982) // Default to 982 if zone is null
                    }).FirstOrDefault();

        // Callers such as GetQuest rely on this to get a non-null NpcItem even for unknown ids.
        if (_npcItem == null) { return new NpcItem(); }

        return _npcItem;
    }





    /// <summary>
    /// A LevelId of 0, the default, or any negative value returns every level. A positive value
    /// returns only that level, which is an empty list when it does not exist.
    /// </summary>
    public static List<Level> GetLevel(int LevelId = 0)
    {
        // The projection stays deferred until ToList, so the optional Where below runs on the
        // projected Level objects.
        _levelsQuery = JsonDb.db.Level
                   .Select(level => new Level
                   {
                       Id = level.Id,
                       RequiredExp = level.RequiredExp
                   });

        if (LevelId > 0)
        {
            _levelsQuery = _levelsQuery.Where(level => level.Id == LevelId);
        }

        _levels = _levelsQuery.ToList();

        return _levels;
    }

    public static List<int> GetAllLevelIds()
    {

        // Only the ids are projected, and ToList materializes them in table order.
        _intQuery = JsonDb.db.Level
               .Select(level => level.Id);

        _intList = _intQuery.ToList();

        return _intList;
    }


    public static List<ShipUpgradeItem> GetShipUpgrades(ItemId _shipItemId)
    {
        // Returns one entry per ShipUpgrade row of this ship, covering every upgrade type and
        // level. The title, description and benefit keywords come from the upgrade type. Rows
        // whose type has no ShipUpgradeType row are dropped by the inner join.
        _shipUpgradeItems = (from su in JsonDb.db.ShipUpgrade
                             join sut in JsonDb.db.ShipUpgradeType
                             on su.ShipUpgradeTypeId equals sut.Id
                             where su.ShipItemId == (int)_shipItemId
                             select new ShipUpgradeItem
                             {
                                 itemId = (ItemId)su.ShipItemId,
                                 typeId = (ShipUpgradeType)su.ShipUpgradeTypeId,
                                 titleKeywordId = (Keyword)sut.TitleKeywordId,
                                 descKeywordId = (Keyword)sut.DescKeywordId,
                                 level = su.UpgradeLevel,
                                 benefitKeywordId = (Keyword)sut.BenefitKeywordId,
                                 benefitValue = su.BenefitValue,
                             }).ToList();
        return _shipUpgradeItems;
    }


    public static List<ItemData> GetShipUpgradeRequirements(ItemId _shipItem, ShipUpgradeType _upgradeType, int _level)
    {
        // A requirement is selected only when its upgrade row matches the ship, the type and the
        // level all at once. If several upgrade rows match, their requirements are concatenated
        // into one list.
        _itemDataList = (from sut in JsonDb.db.ShipUpgradeRequirement
                         join su in JsonDb.db.ShipUpgrade
                         on sut.ShipUpgradeId equals su.Id
                         where su.ShipItemId == (int)_shipItem
                         && su.ShipUpgradeTypeId == (int)_upgradeType
                         && su.UpgradeLevel == _level
                         select new ItemData
                         {
                             Id = (ItemId)sut.ItemId,
                             Amount = sut.Amount,
                         }).ToList();
        return _itemDataList;
    }

    public static ItemId GetNextShipIdAvailable(ItemId _shipId)
    {
        // Finds the given ship's ShipLevel and returns the first item whose ShipLevel is one
        // higher. For example, a ship at level 2 leads to the first item at level 3. The inner
        // lookup sits inside the predicate, so it runs again for every item scanned.
        _itemId = JsonDb.db.Item
            .Where(item => item.ShipLevel == JsonDb.db.Item.FirstOrDefault(i => i.Id == (int)_shipId)?.ShipLevel + 1)
            .Select(item => (ItemId)item.Id)
            .FirstOrDefault();

        // When no item is found, FirstOrDefault yields 0, and that is mapped to ItemId.None.
        if ((int)_itemId == 0)
        {
            return ItemId.None;
        }

        return _itemId;
    }

    public static List<LoadingTipItem> GetAllLoadingTips()
    {

        // Returns every tip with its level range. The tips are not filtered by level here.
        _loadingTipItemList = JsonDb.db.LoadingTip
            .Select(loadingTip => new LoadingTipItem
            {
                keywordId = (Keyword)loadingTip.KeywordId,
                minLevel = loadingTip.MinLevel,
                maxLevel = loadingTip.MaxLevel,
            }).ToList();

        return _loadingTipItemList;
    }

}
