// The Base scene's story: the cutscenes (a director and its timeline, whose tracks enable the cutscene's
// helpers and, at its end, its story beat), the jail of Fort Island where the curse falls and the old man's
// daughter's cell by it; south-east of the start, the temple's puzzle that opens the cursed dungeon's gate,
// the stone rune gate with the cursed gate's portal, and the cursed realm it alone leads to (high over the
// island), with the cursed fountain where the game ends; the player's side of the cutscenes and the bone
// form's timer on the HUD.
using System.Collections.Generic;
using Common;
using StandIn;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.UI;
using static SceneKit;

public static class BaseStory
{
    /// <summary>How long each cutscene lasts.</summary>
    const double Seconds = 6;

    public static void Build()
    {
        Receiver();
        var timer = UINode("BoneModeTimerManager", BaseScene.Hud).AddComponent<BoneModeTimerManager>();
        Hidden(timer, "canvas");
        Set(timer, "changerImage", UINode("Changer", timer.transform).AddComponent<Image>());
        timer.highlighter = timer.transform.Find("canvas").gameObject.AddComponent<CanvasGrupHighlighter>();

        Jail(BaseScene.SecondIsland);
        Temple(BaseScene.Island);
        // The cursed realm, where only the portal leads: a ground of its own 100 m over the island.
        var realm = Node("CursedRealm", BaseScene.Island);
        realm.transform.localPosition = new Vector3(55, 101, -50);
        var ground = Node("Ground", realm.transform);
        ground.tag = "Ground";
        ground.layer = LayerMask.NameToLayer("Ground");
        BaseScene.Ground(ground, Vector3.zero, new Vector3(30, 1, 30), 0);
        CursedGate(BaseScene.Island, realm.transform);
        Fountain(realm.transform);
    }

    /// <summary>The player's side of the cutscenes: the black and white screens and the borders over the
    /// screen, the main camera and the cinematic camera.</summary>
    static void Receiver()
    {
        var screens = UINode("Cinematic", BaseScene.Screen).transform;
        var receiver = BaseScene.Player.AddComponent<TimelineAsistantReciver>();
        Set(receiver, "BlackScreenImage", UINode("BlackScreen", screens).AddComponent<CanvasGroup>().Transparent());
        Set(receiver, "WhiteScreenImage", UINode("WhiteScreen", screens).AddComponent<CanvasGroup>().Transparent());
        foreach (var side in new[] { "Top", "Bottom" })
        {
            var border = UINode("CinematicBorder" + side, screens);
            Set(receiver, "CinematicBorder" + side, border.transform);
            Set(receiver, "CinematicBorder" + side + "Canvas", border.AddComponent<CanvasGroup>().Transparent());
        }
        Set(receiver, "MainCamera", BaseScene.Find<CameraController>().transform.Find("Main Camera").gameObject);
        var cinematic = Node("CinematicCamera", null, false);
        cinematic.tag = "MainCamera";
        cinematic.AddComponent<Camera>();
        Set(receiver, "CinematicCamera", cinematic);
    }

    /// <summary>A cutscene's objects (under a node of its name), which its timeline's tracks enable: the
    /// signal that hides the HUD, locks the player and shows the borders and the cinematic camera (and, a
    /// moment before the end, the one that gives them back), the subtitle, the voice, the camera's shake and
    /// the pad's vibration, the actor in the player's form and the dissolving box.</summary>
    static TimelineAsset Cutscene(string name, Transform parent, Keyword subtitle, float shake, float vibration, out Transform at)
    {
        var timeline = new TimelineAsset { name = name, duration = Seconds };
        at = Node(name, parent).transform;
        var signal = Track<TimelineAsistantSignal>("Signal", timeline, at, 0, Seconds - 1);
        foreach (var flag in new[] { "isHUDHidden", "isPlayerMovementLocked", "isPlayerSlotLocked" }) Set(signal, flag, true);
        Set(signal, "CinematicBorderCoverage", 40f);
        Track<TimelineAsistantSignal>("SignalEnd", timeline, at, Seconds - 1, Seconds - 0.5);
        Set(Track<TimelineSubTitle>("SubTitle", timeline, at, 0.5, Seconds - 1), "keyword", subtitle);
        var voice = Track<TimelineSoundPlayer>("Voice", timeline, at, 0.5, Seconds - 1);
        Set(voice, "audioSource", voice.gameObject.AddComponent<AudioSource>());
        Set(voice, "maleAudioClip", new AudioClip { name = name + "Male" });
        Set(voice, "femaleAudioClip", new AudioClip { name = name + "Female" });
        Set(Track<TimelineCameraShaker>("CameraShake", timeline, at, 1, 3), "shakePower", shake);
        Set(Track<TimelineVibration>("Vibration", timeline, at, 1, 3), "power", vibration);
        Actor(timeline, at);
        var box = Track<MyBoxDissolveMask>("DissolveBox", timeline, at, 1, Seconds - 1);
        box.gameObject.AddComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, Vector3.one) };
        box.materials = new[] { new Material() };
        return timeline;
    }

    /// <summary>The cutscene's story beat, enabled at its end.</summary>
    static T Beat<T>(TimelineAsset timeline, Transform at) where T : Component => Track<T>(typeof(T).Name, timeline, at, Seconds - 0.5, Seconds);

    static PlayableDirector Director(Transform at)
    {
        var director = at.gameObject.AddComponent<PlayableDirector>();
        director.playOnAwake = false;
        return director;
    }

    /// <summary>An object of the cutscene that its timeline's activation track enables from start to end.</summary>
    static T Track<T>(string name, TimelineAsset timeline, Transform parent, double start, double end) where T : Component
    {
        var track = Node(name, parent, false);
        Timelines.AddActivation(timeline, track, start, end);
        return track.AddComponent<T>();
    }

    /// <summary>The player's stand-in in a cutscene: its normal or bone model as the player's form is, its
    /// hand held to a goal by IK, its head turned to a point.</summary>
    static void Actor(TimelineAsset timeline, Transform parent)
    {
        var actor = Track<Animator>("Actor", timeline, parent, 0, Seconds - 1);
        var look = Node("LookAt", parent);
        look.transform.localPosition = new Vector3(0, 1.6f, 2);
        var modes = actor.gameObject.AddComponent<MyCinematicActorModeManager>();
        Set(modes, "NormalModeModelObj", Node("Model", actor.transform));
        Set(modes, "BoneModeModelObj", Node("BoneModel", actor.transform, false));
        var ik = actor.gameObject.AddComponent<MyCinematicIkManager>();
        Set(ik, "animator", actor);
        Set(ik, "targetIkManager", null);
        ik.isRightHandIKActive = true;
        ik.rightHandIKGoal = look;
        ik.rightHandPositionWeight = 1;
        var head = actor.gameObject.AddComponent<HeadLookTarget>();
        Set(head, "animator", actor);
        Set(head, "targetObj", look);
        Set(head, "weight", 1f);
    }

    /// <summary>A thing of the story the player points at and uses with E.</summary>
    static InteractionInfo Thing(string name, Transform parent, Vector3 at, ItemId id, Keyword action, UnityAction use = null)
    {
        var thing = Node(name, parent);
        thing.transform.localPosition = at;
        thing.AddComponent<BoxCollider>().isTrigger = true;
        thing.AddComponent<ItemBase>().itemId = id;
        var info = thing.AddComponent<InteractionInfo>();
        info.Messege = Keyword.PressButtonToAction;
        info.Button = Buttons.Interaction;
        info.Action = action;
        info.Event = new UnityEvent();
        if (use != null) info.Event.AddListener(use);
        return info;
    }

    /// <summary>A thing that plays its cutscene when used while the player holds its key item (None: no key
    /// needed), then is used no more.</summary>
    static TimelineItemInteraction Gate(InteractionInfo info, ItemId key, TimelineAsset timeline, PlayableDirector director)
    {
        var gate = info.gameObject.AddComponent<TimelineItemInteraction>();
        Set(gate, "director", director);
        Set(gate, "timelineAsset", timeline);
        Set(gate, "disableWhenUnderAttacked", true);
        Set(gate, "RequiredKeyItemId", key);
        Set(gate, "disableInfoListAfterExecuted", new List<InteractionInfo> { info });
        info.Event.AddListener(gate.Execute);
        return gate;
    }

    /// <summary>Switches the InteractionInfo on while the condition the setup gives holds.</summary>
    static void Activator(string name, Transform parent, InteractionInfo target, System.Action<SS_CondintionalActivator> condition)
    {
        var activator = Node(name, parent).AddComponent<SS_CondintionalActivator>();
        Set(activator, "waitGameManagerLoad", true);
        Set(activator, "targetType", SS_CondintionalActivator.TargetType.InteractionInfo);
        Set(activator, "targetInteractionInfo", target);
        Set(activator, "targetMonoBehaviour", null);
        Set(activator, "targetGameObject", null);
        Set(activator, "targetItemBase", null);
        condition(activator);
    }

    /// <summary>Fort Island's jail (its cells the people's builder's): Jack locked in the middle cell, whose
    /// lock the jail key opens (the curse falls on the player), the key by the prisoners' cell; the old man's
    /// daughter's cell, east, opened once the player is cursed (the player is then taken to the ship).</summary>
    static void Jail(Transform island)
    {
        var jail = island.Find("Jail");
        var jack = Node("JackSkeleton", jail);
        jack.transform.localPosition = new Vector3(1, 0, 1);
        jack.AddComponent<CapsuleCollider>();
        var skeleton = jack.AddComponent<ItemBase>();
        skeleton.itemId = ItemId.NPC;
        skeleton.hidenForPointer = true;
        var door = Wall(jail, new Vector3(0, 0, -3), new Vector3(1.4f, 3, 0.2f), "JailDoor").gameObject;
        var doorItem = door.AddComponent<ItemBase>();
        doorItem.hidenForPointer = true;

        var timeline = Cutscene("JailCurseTimeline", jail, Keyword.CurseLimitWarning, 2, 0.8f, out var at);
        var curse = Beat<TimelineStory_JailCurseEnd>(timeline, at);
        var lockInfo = Thing("JailDoorLock", jail, new Vector3(0.6f, 0.5f, -3.2f), ItemId.Lock, Keyword.UnlockInteraction);
        Gate(lockInfo, ItemId.JailKey, timeline, Director(at));
        Set(curse, "JackSkeletionItemBase", skeleton);
        Set(curse, "JailDoorItemBase", doorItem);
        Set(curse, "JailDoorLockItemBase", lockInfo.GetComponent<ItemBase>());
        BaseItems.Item(ItemId.JailKey, new Vector3(-4, 0.25f, -5), parent: jail).isUniqueMovingItem = true;

        timeline = Cutscene("DaughterRescueTimeline", jail, Keyword.NpcOldMansDaughter, 0, 0, out at);
        var rescue = Beat<TimeLineStory_OldMansDaughterRescued>(timeline, at);
        Wall(jail, new Vector3(4, 0, -3), new Vector3(1.4f, 3, 0.2f), "DaughtersDoor");
        var cell = Thing("DaughtersCellDoor", jail, new Vector3(4, 0.5f, -3.2f), ItemId.Lock, Keyword.UnlockInteraction);
        Gate(cell, ItemId.None, timeline, Director(at));
        // The daughter (of the people's builder) is held in her cell, on the island of her zone.
        var daughter = System.Array.Find(Object.FindObjectsOfType<NpcBehaviour>(true), n => n.NpcId == NpcId.OldMansDaughter);
        daughter.transform.SetParent(jail, false);
        daughter.transform.localPosition = new Vector3(4, 0, -1);
        Set(rescue, "OldmansDaughterItemBase", daughter.referances.itemBase);
        Activator("DaughtersCellActivator", jail, cell, a =>
        {
            Set(a, "conditionType", SS_CondintionalActivator.ConditionType.PlayerHasBeenCursed);
            Set(a, "isCursed", true);
        });
    }

    /// <summary>The temple, 40 m south-east of the start: its four symbols on the floor and four nails on its
    /// wall, to hang them on in the order of the lion, the runner, the warrior and the monster, and the lever
    /// that tries them; the right order plays the cutscene that opens the cursed dungeon's gate, a wrong one
    /// the cutscene of the symbols falling.</summary>
    static void Temple(Transform island)
    {
        var temple = Node("Temple", island).transform;
        temple.localPosition = new Vector3(30, 1, -40);
        var symbols = new[] { ItemId.TempleSymbolLion, ItemId.TempleSymbolRunner, ItemId.TempleSymbolWorrior, ItemId.TempleSymbolMonster };
        var puzzle = Node("TemplePuzzle", temple).AddComponent<StoryTemplePuzzleManager>();
        var nails = new List<Transform>();
        for (int i = 0; i < symbols.Length; i++)
        {
            int index = i;
            BaseItems.Item(symbols[(i + 3) % 4], new Vector3(-3 + 2 * i, 0.25f, -1), parent: temple);
            var nail = Thing("WallNail" + i, temple, new Vector3(-3 + 2 * i, 0.5f, -5), ItemId.None, Keyword.UseItemInteraction, () => puzzle.UsePuzzleItem(index));
            nail.gameObject.AddComponent<MeshRenderer>();
            Set(Node("NavIcon", nail.transform).AddComponent<CustomNavIcon>(), "trackingObj", nail.transform);
            nails.Add(nail.transform);
        }
        Set(puzzle, "wallNailTransforms", nails);
        Set(puzzle, "validItemIds", new List<ItemId>(symbols));
        Set(puzzle, "placedObjects", new List<GameObject> { null, null, null, null });

        var lever = Thing("Lever", temple, new Vector3(5, 0.5f, -5), ItemId.None, Keyword.GateHandle, puzzle.PullTheTrigger);
        Set(puzzle, "infoLever", lever);
        var leverIcon = Node("NavIcon", lever.transform).AddComponent<CustomNavIcon>();
        Set(leverIcon, "trackingObj", lever.transform);
        leverIcon.enabled = false;
        Set(puzzle, "navIconLever", leverIcon);

        var gate = Node("CursedDungeonGate", temple);
        gate.transform.localPosition = new Vector3(0, 0, -8);
        gate.AddComponent<BoxCollider>();
        gate.AddComponent<ItemBase>().hidenForPointer = true;
        var succeed = Cutscene("TempleSucceedTimeline", temple, Keyword.LocationAncientTemple, 3, 1, out var at);
        var opened = Beat<TimeLineStory_CursedDungeonGateOpened>(succeed, at);
        Set(opened, "itemBase", gate.GetComponent<ItemBase>());
        Set(opened, "doorLever", lever.GetComponent<ItemBase>());
        // One director plays both timelines, the failing one's objects beside the succeeding one's.
        Set(puzzle, "director", Director(temple));
        Set(puzzle, "timelineSucceed", succeed);
        Set(puzzle, "timelineFailed", Cutscene("TempleFailedTimeline", temple, Keyword.ICantDoThat, 1, 0.5f, out _));
    }

    /// <summary>The stone rune gate, 60 m south-east of the start: the rune symbol of dark opens it (its
    /// cutscene), and its opening shows the cursed gate's portal, which takes the player to the cursed realm
    /// in the dark.</summary>
    static void CursedGate(Transform island, Transform realm)
    {
        var portal = Node("CursedGatePortal", island, false).transform;
        portal.localPosition = new Vector3(50, 1, -33);
        var timeline = Cutscene("StoneRuneGateTimeline", island, Keyword.CursedGate, 2, 0.6f, out var at);
        var beat = Beat<TimeLineStory_StoneRuneGate>(timeline, at);
        var info = Thing("StoneRuneGate", island, new Vector3(50, 1.5f, -30), ItemId.CursedGate, Keyword.UseItemInteraction);
        var gate = Gate(info, ItemId.RuneSymbolOfDark, timeline, Director(at));
        Set(gate, "unlockEvent", Event(() => portal.gameObject.SetActive(true)));
        Set(beat, "itemBase", info.GetComponent<ItemBase>());
        Set(beat, "useItemAfterEnabled", ItemId.RuneSymbolOfDark);

        var traveler = portal.gameObject.AddComponent<PlayerPortalTraveler>();
        var use = Thing("Portal", portal, new Vector3(0, 0.5f, 0), ItemId.CursedGate, Keyword.UseThePortalInteraction, traveler.Interaction);
        Set(traveler, "targetTrans", realm);
        Set(traveler, "audioSource", use.gameObject.AddComponent<AudioSource>());
        Set(traveler, "modiftDayLight", OnOffNull.Off);
        Set(traveler, "blackScreenWaitSec", 1f);
    }

    /// <summary>The cursed realm's fountain: with the cursed medallion in hand (which lies by it) the player
    /// returns it there, and the cutscene ends with the game's end (a signal to TimeLineStory_EndGame).</summary>
    static void Fountain(Transform realm)
    {
        BaseItems.Item(ItemId.CursedMedallion, new Vector3(2, 0.25f, -2), parent: realm).isUniqueMovingItem = true;
        var timeline = Cutscene("EndGameTimeline", realm, Keyword.ReturnCursedMedallion, 1, 1, out var at);
        var info = Thing("CursedFountain", realm, new Vector3(0, 0.5f, -6), ItemId.None, Keyword.ReturnCursedMedallion);
        Gate(info, ItemId.CursedMedallion, timeline, Director(at));
        var game = info.gameObject.AddComponent<TimeLineStory_EndGame>();
        Set(game, "itemBase", info.GetComponent<ItemBase>());
        Set(game, "info", info);
        var receiver = info.gameObject.AddComponent<SignalReceiver>();
        var signal = new SignalAsset { name = "CompleteTheGame" };
        receiver.AddReaction(signal, Event(game.CompleteTheGame));
        Timelines.AddSignal(timeline, Seconds - 0.5, signal, receiver);
        Activator("CursedFountainActivator", realm, info, a =>
        {
            Set(a, "conditionType", SS_CondintionalActivator.ConditionType.PlayerHasThatItem);
            Set(a, "comparisonType", SS_CondintionalActivator.ComparisonType.IsGreaterAndEqualThan);
            Set(a, "itemId", ItemId.CursedMedallion);
        });
    }
}
