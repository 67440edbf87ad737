// The Base scene's progress and pastimes: achievements, the skill tree, celebrations, fishing, the
// world map and treasures, photo mode and the player's look.
using System.Collections.Generic;
using Cinemachine;
using Common;
using FSG.MeshAnimator.Snapshot;
using Models;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

public static class BaseProgress
{
    public static void Build()
    {
        var hud = BaseScene.Hud;
        Node("AchievementManager").AddComponent<AchievementManager>();
        var points = UINode("SkillPointManager", hud).AddComponent<SkillPointManager>();
        Set(points, "lblAmount", Text("Amount", points.transform));
        SkillTree(hud);
        Celebrate(hud);
        Fishing(hud);
        WorldMap(hud);
        PhotoMode();
        Player();
        Look();
        Treasure();
    }

    /// <summary>The skill tree: a node for each skill of Skill.json (a button the cursor points at),
    /// and the popup that tells the hovered skill's cost.</summary>
    static void SkillTree(Transform hud)
    {
        var panel = UINode("SkillTreePanelManager", hud).AddComponent<SkillTreePanelManager>();
        Set(panel, "canvas", panel.gameObject.AddComponent<CanvasGroup>());
        Set(panel, "instructionText", Text("Instruction", panel.transform));
        var items = new List<SkillTreeItemManager>();
        foreach (SkillId id in System.Enum.GetValues(typeof(SkillId)))
        {
            if (id == SkillId.None) continue;
            var node = UINode(id.ToString(), panel.transform);
            node.AddComponent<Image>();
            node.AddComponent<Button>();
            var item = node.AddComponent<SkillTreeItemManager>();
            item.skillId = id;
            item.slot = node.GetComponent<Image>();
            item.icon = UINode("Icon", node.transform).AddComponent<Image>();
            item.activedIconSprite = new Sprite { name = "learnt" };
            item.deactivedIconSprite = new Sprite { name = "not learnt" };
            items.Add(item);
        }
        Set(panel, "items", items);
        var popup = UINode("Popup", panel.transform, false).AddComponent<SkillTreePopupManager>();
        popup.panelRectTransform = (RectTransform)popup.transform;
        foreach (var text in new[] { "nameText", "costText", "descText", "avaiblePointsText" })
            Set(popup, text, Text(text.Replace("Text", ""), popup.transform));
        Set(popup, "highlighter", popup.gameObject.AddComponent<CanvasGrupHighlighter>());
        Set(panel, "popupManager", popup);
    }

    /// <summary>The celebration banner: its title and text, and the animator its Start trigger plays.</summary>
    static void Celebrate(Transform hud)
    {
        var celebrate = UINode("CelebrateManager", hud).AddComponent<CelebrateManager>();
        celebrate.animator = celebrate.gameObject.AddComponent<Animator>();
        celebrate.txtTitle = Text("Title", celebrate.transform);
        celebrate.txtDesc = Text("Description", celebrate.transform);
    }

    /// <summary>The fishing play: the aim button raises the marker, which must stay by the fish while
    /// the result bar fills; then the catch prompt shows.</summary>
    static void Fishing(Transform hud)
    {
        var fishing = UINode("FishingGameManager", hud).AddComponent<FishingGameManager>();
        Hidden(fishing, "canvas");
        var game = fishing.transform.Find("canvas");
        Set(fishing, "interactionText", Text("Instruction", game));
        Set(fishing, "catchIconTrans", (RectTransform)UINode("Marker", game).transform);
        Set(fishing, "catchIconImage", game.Find("Marker").gameObject.AddComponent<Image>());
        Set(fishing, "targetIconTrans", (RectTransform)UINode("Fish", game).transform);
        Set(fishing, "resultBarTrans", (RectTransform)UINode("ResultBar", game).transform);
        var prompt = UINode("Catch", game, false);
        Set(fishing, "catchActionObj", prompt);
        Set(fishing, "catchActionText", prompt.AddComponent<TextMeshProUGUI>());
        Set(fishing, "catchIconMovementBottomLimit", 0f);
        Set(fishing, "catchIconMovementTopLimit", 200f);
        Set(fishing, "catchIconUpSpeed", 40f);
        Set(fishing, "catchIconDownSpeed", 40f);
        Set(fishing, "catchIconImageAlphaPassive", 0.5f);
        Set(fishing, "catchIconActiveDistace", 40f);
        Set(fishing, "targetIconMovementBottomLimit", 80f);
        Set(fishing, "targetIconMovementTopLimit", 120f);
        Set(fishing, "targetIconUpdateIntervalSec", 1f);
        Set(fishing, "targetIconSmoothSpeed", 0.5f);
        Set(fishing, "resultBarMinLimit", 0f);
        Set(fishing, "resultBarMaxLimit", 200f);
        Set(fishing, "resultBarIncreaseSpeed", 60f);
        Set(fishing, "resultBarDecreaseSpeed", 40f);
    }

    /// <summary>The world map: the panel and the camera high over the world that it shows (the map
    /// icons, the player's mark among them, are on the Map layer).</summary>
    static void WorldMap(Transform hud)
    {
        var map = UINode("WorldMapManager", hud).AddComponent<WorldMapManager>();
        Set(map, "canvas", map.gameObject.AddComponent<CanvasGroup>());
        Set(map, "instructionText", Text("Instruction", map.transform));
        var camera = Node("WorldMapCamera");
        camera.transform.position = new Vector3(0, 500, 0);
        camera.transform.rotation = Quaternion.Euler(90, 0, 0);
        var lens = camera.AddComponent<Camera>();
        lens.orthographic = true;
        Set(map, "mapCamera", lens);
    }

    /// <summary>The world map's zones under GameManager, which gathers them: one for each zone of the
    /// data, where it lies (Zone04, which has no island here, far to the north).</summary>
    public static void MapZones(Transform game)
    {
        var zones = Node("WorldMapZones", game);
        foreach (var (id, centre) in new[] { (ZoneId.Zone01, Vector3.zero), (ZoneId.Zone02, BaseScene.SecondIslandPosition), (ZoneId.Zone04, new Vector3(0, 0, 1400)) })
        {
            var zone = Node(id.ToString(), zones.transform);
            zone.transform.position = centre;
            zone.layer = LayerMask.NameToLayer("Map");
            zone.AddComponent<WorldMapZoneManager>().zoneId = id;
        }
    }

    /// <summary>Photo mode: its own virtual camera on the camera rig, where the main camera is, and the
    /// instructions, which the photo leaves out.</summary>
    static void PhotoMode()
    {
        var photo = UINode("PhotoModeManager", BaseScene.Screen).AddComponent<PhotoModeManager>();
        Hidden(photo, "canvas");
        var gui = photo.transform.Find("canvas").gameObject;
        Set(photo, "gui", gui);
        Set(photo, "mainInstructionText", Text("Instruction", gui.transform));
        Set(photo, "sideInstructionText", Text("Controls", gui.transform));
        var camera = Node("PhotoModeCamera", BaseScene.Find<CameraController>().transform);
        camera.transform.localPosition = new Vector3(0.6f, 0, -4);
        Set(photo, "camTrans", camera.transform);
        Set(photo, "virtualCamera", camera.AddComponent<CinemachineVirtualCamera>());
        Set(photo, "virtualCameraCollider", camera.AddComponent<CinemachineCollider>());
        camera.GetComponent<CinemachineVirtualCamera>().enabled = false;
        camera.GetComponent<CinemachineCollider>().enabled = false;
    }

    /// <summary>A character's look under its model: the male and the female body (hidden), and the
    /// texture modifier's colour parts, each in a cell of the texture. Returns the modifier.</summary>
    public static PlayerTextureModifier Bodies(Transform model, PlayerTextureModifier modifier)
    {
        Node("MaleBody", model);
        Node("FemaleBody", model, false);
        var parts = new List<PlayerColorData>();
        foreach (ColorPartName part in System.Enum.GetValues(typeof(ColorPartName)))
            if (part != ColorPartName.HairColor)
                parts.Add(new PlayerColorData { colorPartName = part, rowNumber = parts.Count / 8 + 1, columnNumber = parts.Count % 8 + 1, color = Color.white });
        Set(modifier, "colorData", parts);
        return modifier;
    }

    /// <summary>The player's look: CCManager's panel holds the look's panel; the appearance NPC (the
    /// people's barber) opens it.</summary>
    static void Look()
    {
        var cc = BaseScene.Find<CCManager>();
        var panel = cc.transform.Find("panel");
        LookPanel(panel, BaseScene.Player.transform.Find("Model"), BaseScene.Player.GetComponent<PlayerTextureModifier>());
        Button("Close", panel, Keyword.CloseInteraction, cc.HidePanel);
    }

    /// <summary>The look's panel over a character's bodies (Bodies): the character panel (the body type)
    /// and a row for each colour part, each stepping through its palette. The barber's panel in Base,
    /// the character panel of a new game in the menu.</summary>
    public static void LookPanel(Transform panel, Transform model, PlayerTextureModifier modifier)
    {
        var character = panel.gameObject.AddComponent<PlayerCustomizationPanel>();
        Set(character, "lblBodyType", Text("BodyType", panel));
        Button("ChangeBodyType", panel, Keyword.MenuCharacterGender, character.onChangeBodyType);
        Set(character, "maleMeshes", new List<GameObject> { model.Find("MaleBody").gameObject });
        Set(character, "femaleMeshes", new List<GameObject> { model.Find("FemaleBody").gameObject });
        foreach (var (part, palette) in new[] { (ColorPartName.MaleHair, new[] { "#5E4937", "#1E1E1E", "#C8A52C" }), (ColorPartName.MaleShirt, new[] { "#E0DFD2", "#608990", "#B24A47" }), (ColorPartName.FemaleHair, new[] { "#594230", "#1E1E1E", "#C8A52C" }) })
        {
            var row = UINode(part.ToString(), panel).AddComponent<PlayerCustomizationPanelRow>();
            Set(row, "textureModifier", modifier);
            Set(row, "colorPartName", part);
            Set(row, "colors", new List<Color>(System.Array.ConvertAll(palette, Colour)));
            Set(row, "lblValue", Text("Value", row.transform));
            Set(row, "imgPreview", UINode("Preview", row.transform).AddComponent<Image>());
            Button("Left", row.transform, Keyword.Left, () => row.OnClicked(true));
            Button("Right", row.transform, Keyword.Right, () => row.OnClicked(false));
        }
    }

    static Color Colour(string html)
    {
        ColorUtility.TryParseHtmlString(html, out var colour);
        return colour;
    }

    /// <summary>The hidden treasure (its map icon, the signal the shovel finds, the chest it raises,
    /// which holds the treasure chest's loot); on the island the treasure map, the shovel, the map and
    /// the fishing rod; and fish in the sea by the north shore.</summary>
    static void Treasure()
    {
        var manager = Node("TreasureMapManager").AddComponent<TreasureMapManager>();
        var treasure = Node("HiddenTreasure_Zone01", manager.transform);
        treasure.transform.position = new Vector3(-44, 0.5f, 14);
        var chest = treasure.AddComponent<HiddenTreasureChest>();
        chest.zoneId = ZoneId.Zone01;
        chest.treasureMapId = TreasureMapId.Zone01Beach;
        chest.state = TreasureMapState.Untouched;
        var icon = Host.Prefab("TreasureMapIcon");
        icon.layer = LayerMask.NameToLayer("Map");
        icon.AddComponent<MeshRenderer>();
        Set(chest, "MapIcon", icon);
        var signal = Host.Prefab("TreasureSignal");
        signal.tag = "HiddenTreasure";
        var area = signal.AddComponent<BoxCollider>();
        area.isTrigger = true;
        area.size = new Vector3(2, 2, 2);
        Set(chest, "SignalCollider", signal);
        var box = Host.Prefab("TreasureChest");
        box.AddComponent<BoxCollider>().size = new Vector3(1, 0.8f, 0.6f);
        var loot = box.AddComponent<ItemBase>();
        loot.itemId = ItemId.TreasureChest;
        var info = box.AddComponent<InteractionInfo>();
        info.Set(Keyword.PressButtonToAction, Keyword.LootIInteraction, Buttons.Interaction);
        info.Event.AddListener(loot.Interaction);
        Set(box.AddComponent<StorageBoxRenewer>(), "itemBase", loot);
        Set(chest, "TreasureChest", box);

        var cache = BaseScene.Find<CacheManager>();
        foreach (var (id, at) in new[] { (ItemId.TreasureMap, new Vector3(-40, 1.25f, 4.5f)), (ItemId.Shovel, new Vector3(-44, 1.25f, 4.5f)), (ItemId.Map, new Vector3(-36, 1.25f, 14)), (ItemId.FishingRod, new Vector3(-28, 1.25f, 14)) })
        {
            var item = Object.Instantiate(cache.GetItemModel(id), BaseScene.Island);
            item.name = id.ToString();
            item.transform.localPosition = at;
        }

        var sea = Node("FishShoal", BaseScene.Island);
        sea.transform.localPosition = new Vector3(-40, -1.5f, 117);
        var patrol = new Transform[4];
        for (int i = 0; i < patrol.Length; i++)
        {
            patrol[i] = Node("PatrolPoint" + i, sea.transform).transform;
            patrol[i].localPosition = Quaternion.Euler(0, 90 * i, 0) * new Vector3(0, 0, 5);
        }
        for (int i = 0; i < 2; i++)
        {
            var fish = Node("Fish", sea.transform);
            fish.transform.localPosition = new Vector3(i * 2 - 1, 0, 0);
            fish.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.5f);
            var itemBase = fish.AddComponent<ItemBase>();
            itemBase.itemId = ItemId.Fish;
            var swimmer = fish.AddComponent<FishController>();
            Set(swimmer, "itemBase", itemBase);
            Set(swimmer, "PatrolPoints", patrol);
            Set(swimmer, "animator", fish.AddComponent<SnapshotMeshAnimator>());
        }
    }

    /// <summary>On the player: the body types the look shows, the bone form's model and effect,
    /// digging's ground mask, and the clips of fishing and digging with the events they send.</summary>
    static void Player()
    {
        var player = BaseScene.Player;
        var model = player.transform.Find("Model");
        var customizer = player.GetComponent<PlayerCustomizer>();
        Set(customizer, "textureModifier", Bodies(model, player.GetComponent<PlayerTextureModifier>()));
        Set(customizer, "maleMeshes", new List<GameObject> { model.Find("MaleBody").gameObject });
        Set(customizer, "femaleMeshes", new List<GameObject> { model.Find("FemaleBody").gameObject });
        var bones = player.GetComponent<PlayerBoneModeManager>();
        Set(bones, "NormalModeModelObj", model.gameObject);
        Set(bones, "BoneModeModelObj", Node("BoneModel", player.transform, false));
        Set(bones, "transformationEffect", Node("TransformationEffect", player.transform).AddComponent<ParticleSystem>());
        Set(bones, "transformationAudioSource", player.transform.Find("TransformationEffect").gameObject.AddComponent<AudioSource>());
        var mark = Node("MapMark", player.transform);
        mark.layer = LayerMask.NameToLayer("Map");
        mark.AddComponent<MeshRenderer>();

        var fx = player.GetComponent<PlayerForGame>();
        Set(fx, "diggingMask", (LayerMask)LayerMask.GetMask("Ground"));
        Set(fx, "digPointOffset", new Vector3(0, 0, 0.8f));

        var animator = player.GetComponent<Animator>();
        Animations.SetClip(animator, "Action.FishingStart", 2f);
        Animations.AddEvent(animator, "Action.FishingStart", 0.5f, "Animator_FishingRodThrow");
        Animations.AddEvent(animator, "Action.FishingStart", 1.2f, "Animator_AddFishingFloat");
        Animations.AddEvent(animator, "Action.FishingStart", 1.3f, "Animator_WaterSplash");
        Animations.SetClip(animator, "Action.FishingIdle", 2f, true);
        Animations.SetClip(animator, "Action.FishingGoodEnd", 2f);
        Animations.AddEvent(animator, "Action.FishingGoodEnd", 0.2f, "Animator_FishingRod_Pulling");
        Animations.AddEvent(animator, "Action.FishingGoodEnd", 0.8f, "Animator_DestroyFishingFloat");
        Animations.AddEvent(animator, "Action.FishingGoodEnd", 0.9f, "Animator_CatchFish");
        Animations.AddEvent(animator, "Action.FishingGoodEnd", 1.6f, "Animator_TakeFish");
        Animations.SetClip(animator, "Action.FishingBadEnd", 1f);
        Animations.AddEvent(animator, "Action.FishingBadEnd", 0.5f, "Animator_DestroyFishingFloat");
        Animations.SetClip(animator, "Action.Dig", 2f);
        Animations.AddEvent(animator, "Action.Dig", 0.6f, "ShovelFirstTouchEvent");
        Animations.AddEvent(animator, "Action.Dig", 1.2f, "DiggingResultEvent");
    }
}
