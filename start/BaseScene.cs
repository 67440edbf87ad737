// The Base scene, the world: the menu's services and the world's own (time, wind, music, the ocean),
// the main camera, GameManager with a ZoneManager for each zone, the islands (Zone01's at the origin, a
// second across the sea), the player, the HUD canvas with its frame (the survival bars, hints,
// subtitles, notices, the loading panel, the black screen) and the in-game menu. Each area of the game's
// jobs adds its part in a builder of its own (start/Base<Area>.cs), called at the end.
using Common;
using Crest;
using MelraTo.ThirdPersonSystem;
using MelraTo.ThirdPersonSystem.ClimbingSystem;
using RootMotion.FinalIK;
using StandIn;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using static SceneKit;

public static class BaseScene
{
    /// <summary>The HUD canvas (GameCanvasManager's), the screen-wide canvas above it, Zone01's island,
    /// the second island, and the player: where the areas' builders add their parts.</summary>
    public static Transform Hud, Screen, Island, SecondIsland;
    public static GameObject Player;

    /// <summary>Where the second island stands: east across the sea.</summary>
    public static readonly Vector3 SecondIslandPosition = new Vector3(700, 0, 0);

    public static void Build()
    {
        var uiAudio = MainMenuScene.Services();
        Camera();
        World();
        Cache();

        Node("KeyHandler").AddComponent<KeyHandler>();
        Canvas(uiAudio);
        // GameManager wakes after the HUD it shows and before the player and the areas, whose scripts
        // may ask it on waking (the player's quest helper starts its scan so).
        var game = Node("GameManager").AddComponent<GameManager>();
        Set(game, "playerStartPos", Point("PlayerStartPos", null, new Vector3(0, 1, 0)));
        Set(game, "playerRescueMePos", Point("PlayerRescueMePos", null, SecondIslandPosition + new Vector3(-60, 1, 0)));
        Set(game, "playerJailStartPos", Point("PlayerJailStartPos", null, SecondIslandPosition + new Vector3(16, 1, 20)));
        Set(game, "oldMansShipSpawnLoc", Point("OldMansShipSpawnLoc", null, new Vector3(0, 0, -120)));
        Zone(game.transform, ZoneId.Zone01, Vector3.zero);
        Zone(game.transform, ZoneId.Zone02, SecondIslandPosition);
        BaseProgress.MapZones(game.transform);
        Player = PlayerObject();
        // The islands come before the areas' builders, which put their things on them.
        Island = IslandRoot(ZoneId.Zone01, Vector3.zero);
        SecondIsland = IslandRoot(ZoneId.Zone02, SecondIslandPosition);

        BaseItems.Build();
        BasePeople.Build();
        BaseFights.Build();
        BaseProgress.Build();
        BaseSea.Build();
        BaseStory.Build();
    }

    /// <summary>The camera rig (CameraController, and the debug fly cam) with the main camera.</summary>
    static void Camera()
    {
        var rig = Node("CameraRig");
        rig.AddComponent<CameraController>();
        rig.AddComponent<FlyCam>();
        var camera = Node("Main Camera", rig.transform);
        camera.transform.localPosition = new Vector3(0.6f, 0, -4);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<AudioListener>();
        camera.AddComponent<FlareLayer>();
        camera.AddComponent<PostProcessLayer>();
        var volume = camera.AddComponent<PostProcessVolume>();
        volume.profile = Profile("Surface");
        camera.AddComponent<CameraOptimizer>();
        var effects = camera.AddComponent<CameraEffectHelper>();
        Set(effects, "postProcessVolume", volume);
        Set(effects, "surfaceProfile", volume.profile);
        Set(effects, "camFlareLayer", camera.GetComponent<FlareLayer>());
        Set(effects, "underwaterProfile", Profile("Underwater"));
        foreach (var control in new[] { "ControlPostProcessProfiles", "ControlOceanDust", "MoveOceanDust", "ControlCameraFlareLayer", "ControlGameAudioWhenUnderwater", "ControlDrunkEffect" })
            Set(effects, control, true);
    }

    static PostProcessProfile Profile(string name) =>
        new PostProcessProfile { name = name, settings = { new Vignette(), new LensDistortion() } };

    /// <summary>The day, the wind, the music and the sea at height 0.</summary>
    static void World()
    {
        // The day is from 6 to 18; the sun shines from its rise to its setting, the wind turns with the
        // hour.
        var sun = Node("Sun");
        var sunLight = sun.AddComponent<Light>();
        sun.AddComponent<Sun>().intensityCurve = Curve(0, 0, 1, 1, 2, 0);
        var time = Find<TimeManager>();
        Set(time, "sun", sun);
        Set(time, "sunLight", sunLight);
        Set(time, "flareLayer", Find<FlareLayer>());
        Set(time, "dayTimeHours", new MinMax { Min = 6, Max = 18 });
        Set(time, "timeManagerData", new TimeColorProfile { SunIntensity = Curve(0, 0, 6, 0, 12, 1, 18, 0, 24, 0) });
        Node("Moon").AddComponent<Moon>();
        Set(Node("WindManager").AddComponent<WindManager>(), "rotationCurve", Curve(0, 60, 9, 0, 15, 90, 24, 60));
        Node("WindFlag").AddComponent<WindRotator>();

        var music = Node("MusicManager");
        Set(music.AddComponent<MusicManager>(), "audioSource", music.AddComponent<AudioSource>());
        var playlist = new System.Collections.Generic.List<Models.MusicClip>();
        foreach (GameMusicType type in System.Enum.GetValues(typeof(GameMusicType)))
            playlist.Add(new Models.MusicClip { name = type.ToString(), musicType = type, clip = new AudioClip { name = type.ToString() }, loop = true });
        Set(music.GetComponent<MusicManager>(), "playlist", playlist);

        var ocean = Node("Ocean");
        Set(Find<CameraEffectHelper>(), "ocean", ocean.AddComponent<OceanRenderer>());
        ocean.AddComponent<ShapeFFT>();
        ocean.AddComponent<MyOceanManager>();
    }

    /// <summary>The item models the game instantiates (prefab assets: the item's collider, a kinematic
    /// Rigidbody, its ItemBase, and the InteractionInfo that picks it up), the navigation icon, the
    /// fire stick's particles and the sand pile.</summary>
    static void Cache()
    {
        var cache = Node("CacheManager").AddComponent<CacheManager>();
        var navIcon = Host.Prefab("NavIcon", true);
        navIcon.AddComponent<NavIconHolder>();
        cache.NavIcon = navIcon;
        cache.FireStickParticles = Node("FireStickParticles", cache.transform, false).AddComponent<ParticleSystem>();
        Set(cache, "sandPilePrefab", Host.Prefab("SandPile"));
        var models = new System.Collections.Generic.List<CacheManager.ItemModel>();
        foreach (ItemId id in System.Enum.GetValues(typeof(ItemId)))
            if (id > ItemId.None) models.Add(new CacheManager.ItemModel { itemId = id, model = ItemModel(id) });
        Set(cache, "itemModels", models);
    }

    static GameObject ItemModel(ItemId id)
    {
        var model = Host.Prefab(id.ToString());
        model.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
        model.AddComponent<Rigidbody>().isKinematic = true;
        var itemBase = model.AddComponent<ItemBase>();
        itemBase.itemId = id;
        var info = model.AddComponent<InteractionInfo>();
        info.Messege = Keyword.PressButtonToAction;
        info.Action = Keyword.PickUpInteraction;
        info.Button = Buttons.Interaction;
        info.Event.AddListener(itemBase.Interaction);
        return model;
    }

    /// <summary>A zone of the data, a child of GameManager at the zone's centre.</summary>
    static void Zone(Transform game, ZoneId id, Vector3 centre)
    {
        var zone = Node(id.ToString(), game).AddComponent<ZoneManager>();
        zone.transform.position = centre;
        zone.zoneId = id;
    }

    /// <summary>An island, inactive until its zone loads it: a flat ground 200 m across, its top 1 m
    /// above the sea.</summary>
    static Transform IslandRoot(ZoneId id, Vector3 centre)
    {
        var island = Node("Island_" + id, null, false);
        island.transform.position = centre;
        island.AddComponent<IslandManager>().zoneId = id;
        var ground = Node("Ground", island.transform);
        ground.tag = "Ground";
        ground.layer = LayerMask.NameToLayer("Ground");
        // The flat top, then the shore: rings 1.5 m wide, each 0.4 m lower, down to the deep sea; a ring
        // is four strips around the one inside it.
        Ground(ground, Vector3.zero, new Vector3(200, 4, 200), 1);
        for (int i = 1; i < 6; i++)
        {
            float inner = 98.5f + 1.5f * i, middle = inner + 0.75f, top = 1 - 0.4f * i;
            Ground(ground, new Vector3(0, 0, middle), new Vector3(2 * inner + 3, 4, 1.5f), top);
            Ground(ground, new Vector3(0, 0, -middle), new Vector3(2 * inner + 3, 4, 1.5f), top);
            Ground(ground, new Vector3(middle, 0, 0), new Vector3(1.5f, 4, 2 * inner), top);
            Ground(ground, new Vector3(-middle, 0, 0), new Vector3(1.5f, 4, 2 * inner), top);
        }
        if (id == ZoneId.Zone02)
        {
            // The soldiers' camp, a place the quests can send the player to.
            var camp = Node("SmallSoldierCamp", island.transform);
            camp.transform.localPosition = new Vector3(0, 1, 0);
            var area = camp.AddComponent<BoxCollider>();
            area.isTrigger = true;
            area.size = new Vector3(30, 6, 30);
            camp.AddComponent<LocationAreaTrigger>().location = (LocationId)4;
        }
        if (id == ZoneId.Zone01)
        {
            // A flag that the wind blows, east of the start point.
            var flag = Node("Flag", island.transform);
            flag.transform.localPosition = new Vector3(4, 3, 0);
            var wind = flag.AddComponent<ClothWindApplier>();
            Set(wind, "cloth", flag.AddComponent<Cloth>());
            Set(wind, "forceFactor", new Vector3(5, 0, 5));

            // A step 0.55 m high, south-west of the start point.
            Wall(island.transform, new Vector3(-9, 1, -9), new Vector3(4, 0.55f, 3), "Step").gameObject.layer = ground.layer;
        }
        return island.transform;
    }

    /// <summary>A box of the ground, its top at the height given.</summary>
    public static void Ground(GameObject ground, Vector3 centre, Vector3 size, float top)
    {
        var box = ground.AddComponent<BoxCollider>();
        box.center = centre + Vector3.up * (top - size.y / 2);
        box.size = size;
    }

    /// <summary>The player: the character with its controller and the game's abilities, its model,
    /// hands and effects.</summary>
    static GameObject PlayerObject()
    {
        var player = Node("Player");
        player.tag = "Player";
        player.layer = LayerMask.NameToLayer("Player");
        player.AddComponent<Rigidbody>();
        var capsule = player.AddComponent<CapsuleCollider>();
        capsule.height = 1.8f;
        capsule.radius = 0.3f;
        capsule.center = new Vector3(0, 0.9f, 0);
        var animator = player.AddComponent<Animator>();
        // Locomotion's own state, which it enters when an action ends.
        Animations.SetDefaultState(animator, 0, "Locomotion");
        player.AddComponent<Player>();
        player.AddComponent<PlayerForGame>();
        player.AddComponent<ItemBase>().itemId = ItemId.Player;
        player.AddComponent<ThirdPersonSystem>();
        player.AddComponent<ActionAbility>();
        // Swimming starts with the sea 1.1 m above the feet, where the swimmer floats; the head (1.5 m)
        // under the surface is under water.
        var swim = player.AddComponent<SwimAbility>();
        Set(swim, "startUnderwaterDepth", 1.5f);
        Set(swim, "groundLayers", (LayerMask)LayerMask.GetMask("Ground"));
        var sword = player.AddComponent<SwordAbility>();
        Set(sword, "target", null);
        Set(sword, "meleeWeapon", null);
        player.AddComponent<GunAbility>();
        player.AddComponent<SpearAbility>();
        EditorReset(player.AddComponent<StepUpAbility>());
        player.AddComponent<JumpProjectile>();
        player.AddComponent<ClimbingAbility>();
        player.AddComponent<Locomotion>();
        player.AddComponent<FullBodyBipedIK>();
        player.AddComponent<AimIK>();
        Hidden(player.AddComponent<PlayerFx>(), "hurtImageCanvas");
        Set(player.AddComponent<PlayerIKManager>(), "anim", animator);
        Set(player.AddComponent<RagdollHelper>(), "anim", animator);
        var ragdoll = player.AddComponent<RagdollManager>();
        Set(ragdoll, "NormalAnimator", animator);
        Set(ragdoll, "NormalRigidbody", player.GetComponent<Rigidbody>());
        Set(ragdoll, "NormalCollider", capsule);
        Set(ragdoll, "behaviour", null);
        Set(ragdoll, "NormalNavMeshAgent", null);
        player.AddComponent<PlayerTextureModifier>();
        player.AddComponent<PlayerCustomizer>();
        player.AddComponent<PlayerBoneModeManager>();

        var model = Node("Model", player.transform);
        model.AddComponent<BlendShapesManager>();
        model.AddComponent<BlendShapeController>();
        Set(player.GetComponent<Player>(), "ModelsArray", new[] { model });
        // The bones the code reads by name (the hands, head, chest and feet).
        var hips = Node("Hips", model.transform).transform;
        var main = player.GetComponent<Player>();
        Set(main, "RightHand", Node("RightHand", hips).transform);
        Set(main, "LeftHand", Node("LeftHand", hips).transform);
        Set(main, "Head", Node("Head", hips).transform);
        Set(main, "Chest", Node("Chest", hips).transform);
        Node("LeftFoot", hips);
        Node("RightFoot", hips);
        return player;
    }

    /// <summary>The screen's canvas: the HUD (GameCanvasManager) with its frame, the loading panel, the
    /// black screen and borders, the demo's and early access's panels and the in-game menu.</summary>
    static void Canvas(RandomAudioPlayer uiAudio)
    {
        Screen = UINode("Canvas", null).transform;
        var hud = UINode("HUD", Screen);
        Hud = hud.transform;
        Set(hud.AddComponent<GameCanvasManager>(), "canvas", hud.AddComponent<CanvasGroup>());
        Set(hud.GetComponent<GameCanvasManager>(), "stats", UINode("Stats", Hud, false));

        UINode("HealthBar", Hud).AddComponent<HealthBar>();
        var breath = UINode("BreathBar", Hud);
        var breathBar = breath.AddComponent<LoadingBar>();
        Set(breathBar, "hasDisplayText", true);
        breathBar.Total = 100;
        breath.AddComponent<BreathBar>();
        UINode("HintManager", Hud).AddComponent<HintManager>();
        UINode("SubTitleManager", Hud).AddComponent<SubTitleManager>();
        UINode("PopupTextManager", Hud).AddComponent<PopupTextManager>();
        UINode("SideInfoBox", Hud).AddComponent<SideInfoBox>();
        UINode("ZoneNotifyManager", Hud).AddComponent<ZoneNotifyManager>();
        UINode("NavigationManager", Hud).AddComponent<NavigationManager>();

        var loading = UINode("LoadingPanel", Screen);
        Set(Find<SceneLoader>(), "canvas", loading.AddComponent<CanvasGroup>());
        Set(Find<SceneLoader>(), "subMessage", Text("Tip", loading.transform));
        Hidden(UINode("GameLoadingBar", loading.transform).AddComponent<GameLoadingBar>(), "canvas");
        UINode("BlackBorder", Screen).AddComponent<BlackBorderManager>();
        var black = UINode("BlackScreen", Screen);
        Set(black.AddComponent<BlackScreenManager>(), "canvas", black.AddComponent<CanvasGroup>().Transparent());

        var demo = UINode("EndOfDemoMsg", Screen);
        Set(demo.AddComponent<EndOfDemoMsg>(), "MainPanel", UINode("MainPanel", demo.transform, false));
        Label("Title", demo.transform.Find("MainPanel"), Keyword.SteamFullGameWishlistTitle);
        Button("Wishlist", demo.transform.Find("MainPanel"), Keyword.AddWishlist, demo.GetComponent<EndOfDemoMsg>().GoToSteamPage);
        Button("Close", demo.transform.Find("MainPanel"), Keyword.MainMenuBack, demo.GetComponent<EndOfDemoMsg>().ClosePanel);
        var earlyAccess = UINode("EndOfEarlyAccessMsg", Screen);
        Hidden(earlyAccess.AddComponent<EndOfEarlyAccessMsg>(), "Panel");

        MainMenuScene.Menu(Screen, false, uiAudio);
        var cursor = Find<CursorController>();
        Set(cursor, "hudScreenRect", (RectTransform)Screen);
        Set(cursor, "canvas", UINode("Cursor", Screen).AddComponent<CanvasGroup>().Transparent());
        var itemInfo = UINode("ItemInfoPopup", Screen);
        Set(cursor, "infoPopupTrans", itemInfo.transform);
        Set(cursor, "infoPopupBackground", UINode("Background", itemInfo.transform).AddComponent<Image>());
        Set(cursor, "infoPopupContentText", Text("Content", itemInfo.transform));
    }

    /// <summary>The scene's object of that type, made so far.</summary>
    public static T Find<T>() where T : Object => Object.FindObjectsOfType<T>(true)[0];
}
