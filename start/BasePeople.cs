// The Base scene's people: the quests and their HUD, trading and gold, the wanted level and the
// restricted areas, the NPCs on the island (the quest givers, a trader, a guard, a barber) and the jail.
using System.Collections.Generic;
using Common;
using Models;
using StandIn;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using static SceneKit;

public static class BasePeople
{
    public static void Build()
    {
        var hud = BaseScene.Hud;
        Node("QuestManager").AddComponent<QuestManager>();
        QuestHud(hud);
        Trade(hud);
        Wanted(hud);
        Hidden(UINode("CCManager", hud).AddComponent<CCManager>(), "panel");

        // Thefts alarm the people within 20 m.
        Set(BaseScene.Player.GetComponent<Player>(), "alertRadius", 20f);
        QuestHelper(BaseScene.Player.transform);

        People(BaseScene.Island);
        Jail(BaseScene.SecondIsland);
    }

    /// <summary>Fort Island's jail: three cells side by side, 4 m wide and 6 m deep, walled 3 m high, each
    /// with a door in its south wall: the prisoners' cell (west), where the arrested player is put, its
    /// door's lock to be picked; Jack's (middle) and the old man's daughter's (east), whose doors and
    /// people the story's builder gives.</summary>
    static void Jail(Transform island)
    {
        var jail = Node("Jail", island).transform;
        jail.localPosition = new Vector3(20, 1, 20);
        Wall(jail, new Vector3(0, 0, 3), new Vector3(12.2f, 3, 0.2f));
        foreach (var x in new[] { -6f, -2f, 2f, 6f }) Wall(jail, new Vector3(x, 0, 0), new Vector3(0.2f, 3, 6));
        // The front walls either side of each door's 1.4 m opening.
        foreach (var x in new[] { -5.35f, -2.65f, -1.35f, 1.35f, 2.65f, 5.35f }) Wall(jail, new Vector3(x, 0, -3), new Vector3(1.3f, 3, 0.2f));

        var cell = Node("PrisonersCell", jail);
        cell.transform.localPosition = new Vector3(-4, 0, 0);
        Trigger(cell, new Vector3(3.8f, 3, 5.8f)).gameObject.AddComponent<JailAreaTrigger>();
        // Its door swings open on its hinge (west) once the lock is picked.
        var door = Node("CellDoor", jail);
        door.transform.localPosition = new Vector3(-4.7f, 0, -3);
        var panel = door.AddComponent<BoxCollider>();
        panel.center = new Vector3(0.7f, 1.5f, 0);
        panel.size = new Vector3(1.4f, 3, 0.2f);
        door.AddComponent<ItemBase>().itemId = ItemId.Lock;
        var info = door.AddComponent<InteractionInfo>();
        info.Set(Keyword.PressButtonToAction, Keyword.UnlockInteraction, Buttons.Interaction);
        var unlock = door.AddComponent<UnlockSystemForItems>();
        Set(unlock, "info", info);
        Set(unlock, "mainCollider", panel);
        Set(unlock, "activeAfterOpened", null);
        Set(unlock, "passiveAfterOpened", null);
        Set(unlock, "mainRotatingPart", door.transform);
        Set(unlock, "rotationAxis", Vector3.up);
        Set(unlock, "animationType", UnlockSystemForItems.UnlockingAnimType.StandUp);
        Set(unlock, "openingSpeed", 10f);
        Set(unlock, "maxOpeningAngle", 90f);
        info.Event.AddListener(unlock.TryToUnlock);
        info.SpecialEvent.AddListener(unlock.Open);
    }

    /// <summary>The quest dialog, the quest list (a panel of the Tab panels), the tracker and the compass.</summary>
    static void QuestHud(Transform hud)
    {
        var detail = UINode("QuestDetailManager", hud).AddComponent<QuestDetailManager>();
        Set(detail, "canvas", detail.gameObject.AddComponent<CanvasGroup>());
        Texts(detail, "titleText", "descriptionText", "objectivesText", "rewardsText", "instructionText");
        Set(detail, "acceptButton", Button("Accept", detail.transform, Keyword.AcceptInteraction, detail.AcceptButton_onClick).gameObject);
        Set(detail, "completeButton", Button("Complete", detail.transform, Keyword.CompleteInteraction, detail.CompleteButton_onClick).gameObject);
        Button("Close", detail.transform, Keyword.CloseInteraction, detail.HidePanel);

        var list = UINode("QuestListManager", hud).AddComponent<QuestListManager>();
        Set(list, "canvas", list.gameObject.AddComponent<CanvasGroup>());
        Texts(list, "titleText", "descriptionText", "objectivesText", "instructionText");
        Set(list, "ListContentObj", UINode("List", list.transform));
        var row = Host.Prefab("QuestRow", true);
        row.AddComponent<Image>();
        row.AddComponent<Button>();
        Text("Title", row.transform);
        Set(list, "questItemPrefabObj", row);

        var tracker = UINode("ActiveQuestTracker", hud).AddComponent<ActiveQuestTracker>();
        Set(tracker, "canvas", tracker.gameObject.AddComponent<CanvasGroup>().Transparent());
        Texts(tracker, "title", "objectives");
        Set(tracker, "activeQuestHighlighter", UINode("Highlighter", tracker.transform).AddComponent<CanvasGrupHighlighter>());
        foreach (var icon in new[] { "killIconSprite", "gatherIconSprite", "talkIconSprite", "goIconSprite" })
            Set(tracker, icon, new Sprite { name = icon });

        var compass = UINode("Compass", hud);
        Set(compass.AddComponent<CompasManager>(), "rawImageData", compass.AddComponent<RawImage>());
    }

    /// <summary>The trade panel with its trader's and player's rows, and the gold panel.</summary>
    static void Trade(Transform hud)
    {
        var trade = UINode("TradeManager", hud).AddComponent<TradeManager>();
        Hidden(trade, "panel");
        var panel = trade.transform.Find("panel");
        Set(trade, "TraderNameTitle", Text("TraderName", panel));
        Set(trade, "InstructionMesege", Text("Instructions", panel));
        Set(trade, "TraderItems", BaseItems.Slots("Item", UINode("TraderItems", panel).transform, 6, TradeItemType.Trader));
        Set(trade, "PlayerItems", BaseItems.Slots("Item", UINode("PlayerItems", panel).transform, 24, TradeItemType.Player));

        var gold = UINode("GoldPanelManager", hud).AddComponent<GoldPanelManager>();
        Set(gold, "txtAmount", Text("Amount", gold.transform));
        Set(gold, "audioSource", gold.gameObject.AddComponent<AudioSource>());
    }

    /// <summary>The wanted level's dots and the restricted area's warning.</summary>
    static void Wanted(Transform hud)
    {
        var wanted = UINode("WantedManager", hud).AddComponent<WantedManager>();
        Set(wanted, "canvas", wanted.gameObject.AddComponent<CanvasGroup>().Transparent());
        var dots = new List<Image>();
        for (int i = 0; i < 6; i++)
        {
            var dot = UINode("Dot" + i, wanted.transform, false).AddComponent<Image>();
            dot.type = Image.Type.Filled;
            dots.Add(dot);
        }
        Set(wanted, "dots", dots);

        var restricted = UINode("RestrictedAreaManager", hud).AddComponent<RestrictedAreaManager>();
        var mask = UINode("Mask", restricted.transform);
        ((RectTransform)mask.transform).sizeDelta = Vector2.zero;
        Label("Text", mask.transform, Keyword.RestrictedArea);
        Set(restricted, "maskTrans", mask.transform);
        Set(restricted, "maskPerc", 0f);
    }

    /// <summary>The player's quest item finder: a 20 m box around the player, and the highlighters it puts
    /// over the items the tracked quest misses.</summary>
    static void QuestHelper(Transform player)
    {
        var helper = Node("QuestHelper", player);
        helper.transform.localScale = new Vector3(20, 4, 20);
        var pool = Node("QuestHighlighters").transform;
        var highlighters = new List<GameObject>();
        for (int i = 0; i < 3; i++) highlighters.Add(Node("Passive", pool, false));
        Set(helper.AddComponent<PlayerQuestHelper>(), "highlighters", highlighters);
    }

    /// <summary>The island's people, each at their own bearing from the start point: the quest giver on
    /// the shore north-east, her hut behind a fence; the trader at the stall east with his basket, the
    /// guard south of it watching the market and the soldiers' camp; the barber with the pastimes 40 m
    /// west; the people the later quests name, north-west.</summary>
    static void People(Transform island)
    {
        var woman = Person("NatureWoman", NpcId.NatureWoman, island, new Vector3(9, 1, 9), true);
        QuestGiver(woman);
        // Her morning at home until 9:30; her day out on the shore, over the fence by its link, until
        // 20:00; her night back home over the fence, in bed, asleep until 6:00.
        var hut = Point("Hut", island, new Vector3(14, 1, 16));
        var shore = Point("Shore", island, new Vector3(9, 1, 9));
        var bed = Point("Bed", island, new Vector3(14, 1, 17));
        woman.mainBehaviours = new[]
        {
            Day(6, 9.5f, Wake(), Walk(hut), Stay(NPC_AnimationType.IsPlayingPiano)),
            Day(9.5f, 20, Walk(shore), Stay(NPC_AnimationType.IsPlayingGuitar)),
            Day(20, 24, Walk(hut), Sleep(bed), Stay(NPC_AnimationType.IsSleeping)),
            Day(0, 6, Walk(hut), Sleep(bed), Stay(NPC_AnimationType.IsSleeping)),
        };
        Fence(island, new Vector3(11.5f, 1, 12.5f), new Vector3(12, 1, 13.2f));

        var trader = Person("WeaponMerchant", NpcId.WeaponMerchant, island, new Vector3(6, 1, 1.5f), false);
        trader.transform.rotation = Quaternion.Euler(0, 180, 0);
        var stock = trader.gameObject.AddComponent<NpcTradeManager>();
        Set(stock, "npcBehaviour", trader);
        Set(stock, "tradeItems", new List<NpcTradeManager.NpcTradeItemData>
        {
            new NpcTradeManager.NpcTradeItemData { itemId = ItemId.Wood, amount = 20, itemPriceFactor = 0.5f },
            new NpcTradeManager.NpcTradeItemData { itemId = ItemId.BasicStoneKnife, amount = 2, itemPriceFactor = 0.2f },
            new NpcTradeManager.NpcTradeItemData { itemId = ItemId.WoodenSword, amount = 1, itemPriceFactor = 0.2f },
            new NpcTradeManager.NpcTradeItemData { itemId = ItemId.FishingRod, amount = 1, itemPriceFactor = 0.2f },
            new NpcTradeManager.NpcTradeItemData { itemId = ItemId.Ammunition, amount = 20, itemPriceFactor = 0.2f },
        });
        Interaction(trader, Keyword.TradeInteraction, stock.Interaction);
        var sign = trader.gameObject.AddComponent<CustomNavIcon>();
        Set(sign, "trackingObj", trader.transform);
        Set(sign, "iconName", "Merchant");
        // His basket by the stall: taking from it is stealing.
        var basket = Object.Instantiate(BaseScene.Find<CacheManager>().GetItemModel(ItemId.EatableCoconut), island);
        basket.name = "TradersCoconut";
        basket.transform.localPosition = new Vector3(7.5f, 1.25f, 2);
        basket.GetComponent<ItemBase>().isStealingWhenPickup = true;

        var guard = Person("Soldier", NpcId.Soldier, island, new Vector3(10, 1, -4), false);
        var ai = guard.referances.combatAI;
        // His sword and fighting are the fights' (BaseFights.Swordsman).
        ai.aiType = CombatAIType.Natural;
        var camp = Node("SoldierCamp", island);
        camp.transform.localPosition = new Vector3(14, 1, 4);
        var look = guard.referances.animator.gameObject.AddComponent<HeadLookTarget>();
        Set(look, "animator", guard.referances.animator);
        Set(look, "targetObj", camp);
        Set(look, "weight", 0.5f);
        Trigger(camp, new Vector3(6, 4, 6)).gameObject.AddComponent<RestrictedAreaTrigger>();

        var barber = Person("Barber", NpcId.Barber, island, new Vector3(-40, 1, -5), false);
        var custom = barber.gameObject.AddComponent<NpcCustomActions>();
        Set(custom, "behaviour", barber);
        barber.referances.interactionInfo.SpecialEvent.AddListener(custom.ShowCharacterCustomizationPanel);
        custom.SetInfoForCC();

        QuestGiver(Person("OldMan", NpcId.OldMan, island, new Vector3(-12, 1, 10), false));
        QuestGiver(Person("Jack", NpcId.Jack, island, new Vector3(-14, 1, 12), false));
        QuestGiver(Person("OldMansDaughter", NpcId.OldMansDaughter, island, new Vector3(-10, 1, 12), true));

        var navigation = Node("NavMesh", island);
        navigation.AddComponent<NavMeshSurface>();
        Set(navigation.AddComponent<NavMeshUpdater>(), "navMeshSurface", navigation.GetComponent<NavMeshSurface>());
    }

    /// <summary>A person: the body (its collider on the Npc layer, agent, item, interaction, sounds, combat
    /// and respawn), the model with its animator and hands, and the sphere caster ahead of it.</summary>
    public static NpcBehaviour Person(string name, NpcId id, Transform island, Vector3 at, bool female)
    {
        var body = Node(name, island);
        body.layer = LayerMask.NameToLayer("Npc");
        body.transform.localPosition = at;
        var collider = body.AddComponent<CapsuleCollider>();
        collider.height = 1.8f;
        collider.radius = 0.3f;
        collider.center = new Vector3(0, 0.9f, 0);
        var agent = body.AddComponent<NavMeshAgent>();
        agent.speed = 1.5f;
        body.AddComponent<AudioSource>();
        var audio = body.AddComponent<RandomAudioPlayer>();
        var itemBase = body.AddComponent<ItemBase>();
        itemBase.itemId = ItemId.NPC;
        var info = body.AddComponent<InteractionInfo>();
        info.Messege = Keyword.PressButtonToAction;
        info.Button = Buttons.Interaction;
        info.isDisabled = true;
        // A dead person's E opens its drops.
        info.ItemBaseEvent.AddListener(itemBase.Interaction);

        var model = Node("Model", body.transform);
        var animator = model.AddComponent<Animator>();
        Animations.SetDefaultState(animator, 0, "IdleSM.IdleDefault");
        Animations.SetClip(animator, "TraverseHardLanding", 1.2f, tag: "TraverseClip");
        Animations.AddTransition(animator, null, "TraverseHardLanding", "TraverseHardLanding");
        Animations.AddTransition(animator, "TraverseHardLanding", "IdleSM.IdleDefault");
        var hips = Node("Hips", model.transform);
        var npc = body.AddComponent<NpcBehaviour>();
        npc.NpcId = id;
        npc.isFemale = female;
        Set(npc, "linkMoverProfile", new NpcLinkMoverProfile { settings = { new TraverseSettings
        {
            heightCurve = Curve(0, 0, 0.5f, 0.4f, 1, 0),
            positionCurve = Curve(0, 0, 0.2f, 0.01f, 1, 1),
        } } });
        var ai = body.AddComponent<NpcCombatAI>();
        ai.behaviour = npc;
        var ragdoll = body.AddComponent<RagdollManager>();
        Set(ragdoll, "behaviour", npc);
        ragdoll.NormalAnimator = animator;
        Set(ragdoll, "NormalNavMeshAgent", agent);
        Set(ragdoll, "NormalCollider", collider);
        Set(ragdoll, "NormalRigidbody", null);
        // Five minutes after a death, away from the player, the person is back.
        var respawn = body.AddComponent<RespawnChecker>();
        Set(respawn, "restoreEvent", Event(npc.Restore));
        // Someone ahead on the way: the person steps aside by the waypoint's width.
        var caster = Node("SphareCaster", body.transform).AddComponent<SphareCaster>();
        Set(caster, "npcBehaviour", npc);
        Set(caster, "layers", (LayerMask)LayerMask.GetMask("Npc", "Player"));
        Set(caster, "positiveEvent", Event(() => npc.LocalAvoidanceListener(true)));
        Set(caster, "negativeEvent", Event(() => npc.LocalAvoidanceListener(false)));
        var events = model.AddComponent<AnimationEventHandler>();
        Set(events, "npcBehaviour", npc);
        Set(events, "npcCombatAI", ai);
        Set(events, "audioPlayer", audio);
        Set(events, "animator", animator);

        npc.referances = new NpcBehaviour.Referances
        {
            animator = animator, audioPlayer = audio, itemBase = itemBase, ragdollManager = ragdoll,
            RightHand = Node("RightHand", hips.transform), LeftHand = Node("LeftHand", hips.transform), Hips = hips,
            agent = agent, mainCollider = collider, sphareCaster = caster, interactionInfo = info,
            combatAI = ai, respawnChecker = respawn,
        };
        return npc;
    }

    /// <summary>A quest giver and taker: the marks over the head, and E to talk.</summary>
    static void QuestGiver(NpcBehaviour npc)
    {
        var mark = Node("QuestMark", npc.transform);
        mark.transform.localPosition = new Vector3(0, 2.2f, 0);
        var marks = mark.AddComponent<QuestionMarkManager>();
        Set(marks, "avaibleMark", Node("Available", mark.transform, false));
        Set(marks, "inCompletedMark", Node("InProgress", mark.transform, false));
        Set(marks, "completedMark", Node("Done", mark.transform, false));
        var quests = mark.AddComponent<NpcQuestManager>();
        Set(quests, "npcBehaviour", npc);
        Set(quests, "QMM", marks);
        Set(quests, "info", npc.referances.interactionInfo);
        npc.referances.interactionInfo.TalkEvent.AddListener(quests.Interaction);
    }

    /// <summary>A person's interaction: E calls the handler.</summary>
    public static void Interaction(NpcBehaviour npc, Keyword action, UnityEngine.Events.UnityAction handler)
    {
        var info = npc.referances.interactionInfo;
        info.Action = action;
        info.isDisabled = false;
        info.Event.AddListener(handler);
    }

    static MainBehaviour Day(float start, float end, params ActionBehaviour[] actions) =>
        new MainBehaviour { startTime = start, endTime = end, behaviourActions = new List<ActionBehaviour>(actions) };

    static ActionBehaviour Walk(params Waypoint[] waypoints) =>
        new ActionBehaviour { actionType = BehaviourType.Moving, waypoints = new List<Waypoint>(waypoints) };

    static ActionBehaviour Stay(NPC_AnimationType animation) =>
        new ActionBehaviour { actionType = BehaviourType.Animating, animationType = animation };

    /// <summary>Lying down in bed: asleep, the agent and the sphere caster off.</summary>
    static ActionBehaviour Sleep(Waypoint bed) => new ActionBehaviour
    {
        actionType = BehaviourType.Activation, startPosition = bed.transform, isSleeping = true,
        isMainColliderActive = true, isHeadTurningActive = false,
    };

    /// <summary>Up from bed: awake, the agent, the collider and the sphere caster on.</summary>
    static ActionBehaviour Wake() => new ActionBehaviour
    {
        actionType = BehaviourType.Activation, isMainColliderActive = true, isAgentActive = true,
        isSphareCasterActive = true, isHeadTurningActive = true,
    };

    static Waypoint Point(string name, Transform island, Vector3 at)
    {
        var point = Node(name, island);
        point.transform.localPosition = at;
        return point.AddComponent<Waypoint>();
    }

    /// <summary>A fence on a path: an off-mesh link with its mover, that the people step over.</summary>
    static void Fence(Transform island, Vector3 from, Vector3 to)
    {
        var fence = Node("Fence", island);
        var link = fence.AddComponent<OffMeshLink>();
        link.startTransform = Node("FenceStart", fence.transform).transform;
        link.startTransform.localPosition = from;
        link.endTransform = Node("FenceEnd", fence.transform).transform;
        link.endTransform.localPosition = to;
        Set(fence.AddComponent<NpcNavMeshLinkMover>(), "navMeshLink", link);
    }

    static BoxCollider Trigger(GameObject area, Vector3 size)
    {
        var box = area.AddComponent<BoxCollider>();
        box.size = size;
        box.center = new Vector3(0, size.y / 2, 0);
        box.isTrigger = true;
        return box;
    }

    static void Texts(Component owner, params string[] fields)
    {
        foreach (var field in fields) Set(owner, field, Text(field, owner.transform));
    }
}
