/*
 * Game data tables loaded from JSON text assets. The first read of JsonDb.db builds the single
 * instance and fills every table at once through Init. Each table is a list deserialized with
 * Newtonsoft.Json from Resources/JsonData, using the field's own name as the asset name. Callers
 * then read the public lists directly.
 */
using System.Collections.Generic;
using JsonDTOs;
using Newtonsoft.Json;
using UnityEngine;

public class JsonDb
{
    /// <summary>
    /// Each list holds the rows of one table. Its field name must match a JSON asset name, because
    /// Init loads by nameof.
    /// </summary>
    public List<AchievementDTO>             Achievement;
    public List<AnimationTypeDTO>           AnimationType;
    public List<CraftItemSettingDTO>        CraftItemSetting;
    public List<CraftingDTO>                Crafting;
    public List<DictionaryDTO>              Dictionary;
    public List<ItemDTO>                    Item;
    public List<ItemDropDTO>                ItemDrop;
    public List<ItemTypeDTO>                ItemType;
    public List<KeywordDTO>                 Keyword;
    public List<LanguageDTO>                Language;
    public List<LevelDTO>                   Level;
    public List<LoadingTipDTO>              LoadingTip;
    public List<LocationDTO>                Location;
    public List<NpcDTO>                     Npc;
    public List<NpcTypeDTO>                 NpcType;
    public List<QuestDTO>                   Quest;
    public List<QuestObjectiveDTO>          QuestObjective;
    public List<QuestObjectiveTypeDTO>      QuestObjectiveType;
    public List<QuestRewardDTO>             QuestReward;
    public List<ShipUpgradeDTO>             ShipUpgrade;
    public List<ShipUpgradeRequirementDTO>  ShipUpgradeRequirement;
    public List<ShipUpgradeTypeDTO>         ShipUpgradeType;
    public List<SkillDTO>                   Skill;
    public List<SkillTreeDTO>               SkillTree;
    public List<StructureDTO>               Structure;
    public List<WeaponTypeDTO>              WeaponType;
    public List<ZoneDTO>                    Zone;
    
    /// <summary>
    /// Cached instance; the private constructor means db is the only way to get one.
    /// </summary>
    private static JsonDb _db;
    private JsonDb() { }

    public static JsonDb db
    {
        get
        {
            // Lazy creation: the first caller pays the cost of loading every table, and there is
            // no locking.
            if (_db == null)
            {
                _db = new JsonDb();
                _db.Init();
            }
            return _db;
        }
    }

    /// <summary>
    /// Init is public, so calling it again reloads every table from the assets and replaces the
    /// lists.
    /// </summary>
    public void Init()
    {
        Achievement             = LoadData<List<AchievementDTO>>(nameof(Achievement));
        AnimationType           = LoadData<List<AnimationTypeDTO>>(nameof(AnimationType));
        CraftItemSetting        = LoadData<List<CraftItemSettingDTO>>(nameof(CraftItemSetting));
        Crafting                = LoadData<List<CraftingDTO>>(nameof(Crafting));
        Dictionary              = LoadData<List<DictionaryDTO>>(nameof(Dictionary));
        Item                    = LoadData<List<ItemDTO>>(nameof(Item));
        ItemDrop                = LoadData<List<ItemDropDTO>>(nameof(ItemDrop));
        ItemType                = LoadData<List<ItemTypeDTO>>(nameof(ItemType));
        Keyword                 = LoadData<List<KeywordDTO>>(nameof(Keyword));
        Language                = LoadData<List<LanguageDTO>>(nameof(Language));
        Level                   = LoadData<List<LevelDTO>>(nameof(Level));
        LoadingTip              = LoadData<List<LoadingTipDTO>>(nameof(LoadingTip));
        Location                = LoadData<List<LocationDTO>>(nameof(Location));
        Npc                     = LoadData<List<NpcDTO>>(nameof(Npc));
        NpcType                 = LoadData<List<NpcTypeDTO>>(nameof(NpcType));
        Quest                   = LoadData<List<QuestDTO>>(nameof(Quest));
        QuestObjective          = LoadData<List<QuestObjectiveDTO>>(nameof(QuestObjective));
        QuestObjectiveType      = LoadData<List<QuestObjectiveTypeDTO>>(nameof(QuestObjectiveType));
        QuestReward             = LoadData<List<QuestRewardDTO>>(nameof(QuestReward));
        ShipUpgrade             = LoadData<List<ShipUpgradeDTO>>(nameof(ShipUpgrade));
        ShipUpgradeRequirement  = LoadData<List<ShipUpgradeRequirementDTO>>(nameof(ShipUpgradeRequirement));
        ShipUpgradeType         = LoadData<List<ShipUpgradeTypeDTO>>(nameof(ShipUpgradeType));
        Skill                   = LoadData<List<SkillDTO>>(nameof(Skill));
        SkillTree               = LoadData<List<SkillTreeDTO>>(nameof(SkillTree));
        Structure               = LoadData<List<StructureDTO>>(nameof(Structure));
        WeaponType              = LoadData<List<WeaponTypeDTO>>(nameof(WeaponType));
        Zone                    = LoadData<List<ZoneDTO>>(nameof(Zone));
    }

    T LoadData<T>(string fileName)
    {
        // For Zone, this loads the TextAsset at the Resources path JsonData/Zone. If the asset is
        // missing, Resources.Load returns null and reading text throws, which stops Init partway
        // with the earlier tables already filled.
        return JsonConvert.DeserializeObject<T>(Resources.Load<TextAsset>("JsonData/" + fileName).text);
    }

    public static void SaveData<T>(T data, string fileName)
    {
    }
}
