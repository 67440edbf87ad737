// The Base scene's sea: at the start island's north shore the raft, the dock with the ship merchant,
// and the player's ships (the small sailboat and the big warship, only the owned one shown) with their
// wheels, sails, cannons, crew and hold; out at sea a pirate ship with its crew, cannons and cargo; and
// the ships' HUD: the ship panels (trade and upgrades), the repair panel, the cannons' bars and the enemy
// ships' health bars.
using System.Collections.Generic;
using Common;
using Models;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.UI;
using static SceneKit;

public static class BaseSea
{
    /// <summary>Where things stand: the raft in the water off the north shore (the island's edge is at
    /// z 100), the pier east of it with the ships' berth, a rock off the shore, and the pirate ship's
    /// patrol out at sea.</summary>
    public static readonly Vector3 RaftPosition = new Vector3(-10, 0, 106.3f), DockPosition = new Vector3(10, 0, 100),
        ShipBerth = new Vector3(16, 0, 112), RockPosition = new Vector3(40, 0, 135), EnemyShipPosition = new Vector3(0, 0, 320);

    public static void Build()
    {
        Hud();
        Raft();
        Shore();
        var ships = Node("PlayerShipsManager").AddComponent<PlayerShipsManager>();
        Set(ships, "PlayerShipList", new List<PlayerShipItem>
        {
            PlayerShip(ItemId.SmallSailboat, 2, 10),
            PlayerShip(ItemId.BigWarShip, 4, 16),
        });
        EnemyShip();
        // The walk to the wheel, the oar or a cannon: the walk clip carries the player forward.
        Animations.SetRootMotion(BaseScene.Player.GetComponent<Animator>(), "Action.Walk", new Vector3(0, 0, 1.5f));
        // The pointer finds the sea's things on their layers too.
        var interaction = BaseScene.Player.GetComponent<PlayerInteractionManager>();
        Set(interaction, "nearbyFinderLayers", (LayerMask)(Mask(interaction, "nearbyFinderLayers") | LayerMask.GetMask("Default", "RaftOrShip", "Npc")));
        // The repair points' and the ships' models keep their materials when repaired.
        foreach (var id in new[] { ItemId.Raft, ItemId.SmallSailboat, ItemId.BigWarShip })
            BaseScene.Find<CacheManager>().GetItemModel(id).AddComponent<MeshRenderer>();
    }

    static int Mask(Component owner, string field) =>
        (LayerMask)owner.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(owner);

    // ---------------------------------------------------------------------------------------------
    // The HUD

    static void Hud()
    {
        var hud = BaseScene.Hud;

        var repair = UINode("RepairPointManager", hud).AddComponent<RepairPointManager>();
        Set(repair, "canvas", repair.gameObject.AddComponent<CanvasGroup>());
        Set(repair, "TitleText", Text("Title", repair.transform));
        Set(repair, "NeedText", Text("Need", repair.transform));
        Set(repair, "instructionText", Text("Instruction", repair.transform));
        Set(repair, "reqItemList", BaseItems.Requirements(repair.transform, 3));

        var panels = UINode("ShipPanelsManager", hud).AddComponent<ShipPanelsManager>();
        Set(panels, "canvas", panels.gameObject.AddComponent<CanvasGroup>());
        var tabs = UINode("Tabs", panels.transform).AddComponent<TabManager>();
        Set(panels, "tabManager", tabs);

        var trade = UINode("ShipTradeManager", panels.transform).AddComponent<ShipTradeManager>();
        Set(trade, "panel", UINode("panel", trade.transform, false));
        Set(trade, "TraderNameTitle", Text("TraderName", trade.transform));
        Set(trade, "InstructionMesege", Text("Instruction", trade.transform));
        Set(trade, "TraderItems", BaseItems.Slots("Trader", trade.transform.Find("panel"), 4, TradeItemType.Trader));
        Set(trade, "PlayerItems", BaseItems.Slots("Player", trade.transform.Find("panel"), 24, TradeItemType.Player));

        var upgrades = UINode("ShipUpgradePanel", panels.transform).AddComponent<ShipUpgradePanel>();
        Set(upgrades, "canvas", upgrades.gameObject.AddComponent<CanvasGroup>().Transparent());
        var info = UINode("ShipUpgradeInfoPanel", upgrades.transform, false).AddComponent<ShipUpgradeInfoPanel>();
        info.panelRectTransform = (RectTransform)info.transform;
        Set(info, "titleText", Text("Title", info.transform));
        Set(info, "descText", Text("Desc", info.transform));
        Set(info, "benefitText", Text("Benefit", info.transform));
        Set(info, "requiredItems", BaseItems.Requirements(info.transform, 2));
        Set(info, "panelHeightsForItemNumbers", new List<float> { 120, 160, 200 });
        Set(upgrades, "popupManager", info);
        foreach (var field in new[] { "shipPropsText", "cannonPropsText", "crewPropsText", "instructionText", "txtNextShipWarning" })
            Set(upgrades, field, Text(field, upgrades.transform));
        Set(upgrades, "nextShipWarning", null);
        var rows = new List<ShipUpgradeItemManager>();
        foreach (ShipUpgradeType type in System.Enum.GetValues(typeof(ShipUpgradeType)))
            if (type > ShipUpgradeType.None && type != ShipUpgradeType.NextShip) rows.Add(UpgradeRow(upgrades.transform, type));
        Set(upgrades, "itemList", rows);
        Set(upgrades, "btnNextShip", UpgradeRow(UINode("NextShip", upgrades.transform).transform, ShipUpgradeType.NextShip));
        Set(upgrades, "nextShipHighlighter", UINode("NextShipHighlighter", upgrades.transform).AddComponent<CanvasGrupHighlighter>());

        Set(tabs, "tabItems", new List<TabManager.TabItem>
        {
            Tab(tabs, "TradeTab", 0, trade.ShowPanel, trade.HidePanel),
            Tab(tabs, "UpgradeTab", 1, upgrades.ShowPanel, upgrades.HidePanel),
        });
        Set(tabs, "previousButtonTip", null);
        Set(tabs, "nextButtonTip", null);

        var combat = UINode("ShipCombatUIManager", hud).AddComponent<ShipCombatUIManager>();
        Set(combat, "canvas", combat.gameObject.AddComponent<CanvasGroup>().Transparent());
        Set(combat, "leftCannonBarRectTrans", (RectTransform)UINode("Bar", UINode("LeftCannons", combat.transform).transform).transform);
        Set(combat, "rightCannonBarRectTrans", (RectTransform)UINode("Bar", UINode("RightCannons", combat.transform).transform).transform);
        Set(combat, "cannonBallAmountText", Text("CannonBalls", combat.transform));

        var bars = UINode("ShipHealthBarManager", hud).AddComponent<ShipHealthBarManager>();
        var barItems = new List<ShipHealthBarItem>();
        for (int i = 0; i < 3; i++)
        {
            var bar = UINode("ShipHealthBar" + i, bars.transform).AddComponent<ShipHealthBarItem>();
            Set(bar, "canvas", bar.gameObject.AddComponent<CanvasGroup>().Transparent());
            Set(bar, "valueText", Text("Value", bar.transform));
            barItems.Add(bar);
        }
        Set(bars, "ShipHeathBarItemList", barItems);
        Set(bars, "shipRadarLayerMask", (LayerMask)LayerMask.GetMask("RaftOrShip"));
    }

    static ShipUpgradeItemManager UpgradeRow(Transform parent, ShipUpgradeType type)
    {
        var row = UINode(type.ToString(), parent);
        row.AddComponent<Image>();
        row.AddComponent<Button>();
        var item = row.AddComponent<ShipUpgradeItemManager>();
        Set(item, "upgradeType", type);
        Set(item, "ButtonImage", row.GetComponent<Image>());
        var steps = new List<Image>();
        for (int i = 0; i < 3; i++) steps.Add(UINode("Step" + i, row.transform).AddComponent<Image>());
        Set(item, "StepImages", steps);
        Set(item, "StepActiveColor", Color.white);
        Set(item, "StepPassiveColor", new Color(0.5f, 0.5f, 0.5f, 1));
        return item;
    }

    static TabManager.TabItem Tab(TabManager tabs, string name, int index, UnityAction show, UnityAction hide)
    {
        var tab = UINode(name, tabs.transform);
        var item = new TabManager.TabItem
        {
            image = tab.AddComponent<Image>(),
            tabButton = tab.AddComponent<Button>(),
            rectTrans = (RectTransform)tab.transform,
            ShowPanelEvent = Event(show),
            HidePanelEvent = Event(hide),
        };
        item.tabButton.onClick.AddListener(() => tabs.ActivateIndexOf(index));
        return item;
    }

    // ---------------------------------------------------------------------------------------------
    // What several ships share: points, sounds, interaction, the repair points and the crew

    static RandomAudioPlayer Audio(string name, Transform parent)
    {
        var go = Node(name, parent);
        go.AddComponent<AudioSource>();
        return go.AddComponent<RandomAudioPlayer>();
    }

    static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool trigger = false)
    {
        var box = go.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        box.isTrigger = trigger;
        return box;
    }

    /// <summary>What the player's pointer finds and E uses: a collider with an ItemBase, and the
    /// InteractionInfo whose event the scene wires to the handler.</summary>
    static InteractionInfo Interactive(GameObject go, Keyword action, UnityAction handler)
    {
        if (go.GetComponent<Collider>() == null) Box(go, Vector3.up * 0.5f, Vector3.one, true);
        var info = go.AddComponent<InteractionInfo>();
        info.Messege = Keyword.PressButtonToAction;
        info.Action = action;
        info.Button = Buttons.Interaction;
        info.Event.AddListener(handler);
        return info;
    }

    /// <summary>The deck a raft's or a ship's player stands on: its area makes the player aboard.</summary>
    static void Deck(GameObject vessel, Vector3 center, Vector3 size, ParentAreaType type)
    {
        var deck = Node("Deck", vessel.transform);
        var area = deck.AddComponent<ParentTriggerArea>();
        Box(deck, center, size, true);
        Set(area, "parentObj", vessel.transform);
        Set(area, "parentAreaType", type);
    }

    /// <summary>A repair point: hidden until damage opens it, then the pointer finds it and E shows
    /// what the repair costs.</summary>
    static ShipRepairPoint RepairPoint(Transform parent, string name, Vector3 local, ItemId id, bool isSail = false)
    {
        var go = Node(name, parent, false);
        go.transform.localPosition = local;
        var itemBase = go.AddComponent<ItemBase>();
        itemBase.itemId = id;
        itemBase.hidenForPointer = true;
        var point = go.AddComponent<ShipRepairPoint>();
        Interactive(go, Keyword.RepairInteraction, point.Interaction);
        Set(point, "itemBase", itemBase);
        var icon = go.AddComponent<CustomNavIcon>();
        Set(icon, "trackingObj", go.transform);
        Set(icon, "navIconHolder", null);
        Set(point, "customNavIcon", icon);
        point.isSailPoint = isSail;
        point.requiredItems = new List<ItemData> { new ItemData(ItemId.Wood, isSail ? 4 : 2) };
        return point;
    }

    /// <summary>A sailor: a person (BasePeople.Person) of the data, a crew member or a pirate, standing at a
    /// place aboard or on the pier, who does not walk the island (no agent, its body a trigger), with its
    /// model's renderers and, for the player's crew, its state icons.</summary>
    static NpcBehaviour Sailor(string name, Transform parent, NpcId id, Vector3 local, bool active = true, bool crewMember = false)
    {
        var behaviour = BasePeople.Person(name, id, parent, local, false);
        var go = behaviour.gameObject;
        go.SetActive(active);
        go.tag = "Npc";
        var refs = behaviour.referances;
        refs.mainCollider.isTrigger = true;
        refs.agent.enabled = false;
        behaviour.isCrewMember = crewMember;
        // The sailor stands at its place; a crew member holds its cannon with both hands.
        behaviour.mainBehaviours = new[]
        {
            new MainBehaviour
            {
                startTime = 0, endTime = 24,
                behaviourActions = new List<ActionBehaviour> { new ActionBehaviour { actionType = BehaviourType.Idle, isMainColliderActive = true, useLeftHandIk = behaviour.isCrewMember, useRightHandIk = behaviour.isCrewMember } },
            },
        };
        refs.combatAI.isNavalUnit = true;
        var model = refs.animator.transform;
        refs.renderer = Node("Body", model).AddComponent<SkinnedMeshRenderer>();
        refs.skeletonRenderer = Node("Skeleton", model, false).AddComponent<SkinnedMeshRenderer>();
        if (behaviour.isCrewMember)
        {
            refs.crewState = Node("CrewState", go.transform).AddComponent<CrewStateManager>();
            Set(refs.crewState, "txtIcons", Node("Icons", refs.crewState.transform).AddComponent<TextMeshPro>());
            Set(refs.crewState, "behaviour", behaviour);
        }
        return behaviour;
    }

    static CannonItem Cannon(Transform ship, string name, Vector3 local, DirectionSide side, bool isPlayerShip)
    {
        var go = Node(name, ship);
        go.transform.localPosition = local;
        go.transform.localRotation = Quaternion.Euler(0, side == DirectionSide.Right ? 90 : -90, 0);
        var itemBase = go.AddComponent<ItemBase>();
        itemBase.itemId = ItemId.ShipCannon;
        var cannon = go.AddComponent<CannonItem>();
        cannon.side = side;
        Set(cannon, "isPlayerShipCannon", isPlayerShip);
        Set(cannon, "cameraAimOffset", new Vector3(0, 0.3f, 0));
        Set(cannon, "itemBase", itemBase);
        Set(cannon, "info", Interactive(go, Keyword.ControlInteraction, cannon.Interaction));
        Set(cannon, "audioPlayer", Audio("Audio", go.transform));
        var fire = Point("FireStartPoint", go.transform, new Vector3(0, 0.6f, 1.2f));
        Set(cannon, "fireStartPoint", fire);
        cannon.holdPos = Point("HoldPos", go.transform, new Vector3(0, 0, -1.2f));
        cannon.rightHandPos = Point("RightHandPos", go.transform, new Vector3(0.2f, 1, -0.8f));
        cannon.leftHandPos = Point("LeftHandPos", go.transform, new Vector3(-0.2f, 1, -0.8f));
        Set(cannon, "cannonBall", CannonBall(go.transform));
        return cannon;
    }

    /// <summary>The cannon's ball, which each shot throws again from the muzzle, flying free of the ship.</summary>
    static CannonBallItem CannonBall(Transform cannon)
    {
        var go = Node(cannon.parent.name + cannon.name + "Ball");
        var ball = go.AddComponent<CannonBallItem>();
        var rb = go.AddComponent<Rigidbody>();
        rb.isKinematic = true;
        var col = Box(go, Vector3.zero, Vector3.one * 0.3f, true);
        col.enabled = false;
        var renderer = go.AddComponent<MeshRenderer>();
        renderer.enabled = false;
        Set(ball, "modelRenderer", renderer);
        Set(ball, "rb", rb);
        Set(ball, "col", col);
        Set(ball, "audioPlayer", Audio("Audio", go.transform));
        return ball;
    }

    // ---------------------------------------------------------------------------------------------
    // The raft

    /// <summary>The raft, unbuilt, in the water at the shore: E opens its building panel; built, E
    /// takes the oar.</summary>
    static void Raft()
    {
        var go = Node("Raft", BaseScene.Island);
        go.transform.localPosition = RaftPosition;
        go.layer = LayerMask.NameToLayer("RaftOrShip");
        var itemBase = go.AddComponent<ItemBase>();
        itemBase.itemId = ItemId.Raft;
        var rb = go.AddComponent<Rigidbody>();
        rb.isKinematic = true;
        rb.useGravity = false;
        // The hull: its deck 0.6 m above the sea, its bottom in the water within a swimmer's reach (clear of
        // the shore's step under it).
        var hull = Box(go, new Vector3(0, 0.05f, 0), new Vector3(2.5f, 1.1f, 3.5f));
        go.AddComponent<MeshRenderer>();
        var floater = go.AddComponent<MyFloater>();
        floater.enabled = false;
        var raft = go.AddComponent<Raft>();
        Set(raft, "itemBase", itemBase);
        Set(raft, "info", Interactive(go, Keyword.BuildInteraction, raft.Interaction));
        Set(raft, "mainAudioSource", go.AddComponent<AudioSource>());
        Set(raft, "raftEffectsAudioPlayer", Audio("Effects", go.transform));
        Set(raft, "drivingLocation", Point("DrivingLocation", go.transform, new Vector3(0, 0.6f, -0.7f)));
        Set(raft, "leftHandPoint", Point("LeftHandPoint", go.transform, new Vector3(-0.3f, 1.4f, -0.3f)));
        Set(raft, "rightHandPoint", Point("RightHandPoint", go.transform, new Vector3(0.3f, 1.4f, -0.3f)));
        Set(raft, "leftFootPoint", Point("LeftFootPoint", go.transform, new Vector3(-0.2f, 0.6f, -0.7f)));
        Set(raft, "rightFootPoint", Point("RightFootPoint", go.transform, new Vector3(0.2f, 0.6f, -0.7f)));
        Set(raft, "AfterBuildObjects", Node("AfterBuildObjects", go.transform, false));
        Set(raft, "rb", rb);
        Set(raft, "wind", Node("Wind", go.transform, false));
        Set(raft, "sail", Point("Sail", go.transform, new Vector3(0, 1.5f, 0)));
        Set(raft, "floater", floater);
        Set(raft, "raftRotationSpeed", 3f);
        Set(raft, "maxRotationSpeed", 6f);
        Set(raft, "rotationResistanceForce", 1f);
        Set(raft, "repairPoint", RepairPoint(go.transform, "RepairPoint", new Vector3(0.8f, 0.6f, 1.2f), ItemId.Raft));
        Set(raft, "colliders", new Collider[] { hull });
        // Its sensor a metre ahead of the bow: the sail carries it on only while nothing stands there.
        Set(raft, "obstaclesLayers", (LayerMask)LayerMask.GetMask("Ground", "Building", "RaftOrShip"));
        Set(raft, "forwardSensorOffset", new Vector3(0, 0.2f, 2.5f));
        Set(raft, "forwardSensorHalfExtents", new Vector3(1.25f, 0.6f, 0.5f));
        Set(raft, "biteManager", new SharkBiteManager { bitePoints = { new SharkBitePoint { point = Point("BitePoint", go.transform, new Vector3(1.4f, 0, 0)) } } });
        var oar = Node("Oar", go.transform).AddComponent<Oar>();
        oar.animator = oar.gameObject.AddComponent<Animator>();
        Set(raft, "oar", oar);
        Deck(go, new Vector3(0, 1, 0.35f), new Vector3(2.4f, 2, 2.7f), ParentAreaType.Raft);
    }

    // ---------------------------------------------------------------------------------------------
    // The shore

    /// <summary>The pier from the shore out to sea, with the berth the ships dock to, the ship
    /// merchant and a sailor for hire standing on it; a rock off the shore; the wood and branches the
    /// raft is built from.</summary>
    static void Shore()
    {
        var dock = Node("Dock", BaseScene.Island);
        dock.transform.localPosition = DockPosition;
        dock.tag = "Ground";
        dock.layer = LayerMask.NameToLayer("Ground");
        Box(dock, new Vector3(0, 0.5f, 10), new Vector3(3, 1, 20));
        var berth = Node("DockPoint", dock.transform);
        berth.tag = "DockPoint";
        berth.transform.localPosition = new Vector3(1.5f, 0.5f, 12);
        berth.transform.localRotation = Quaternion.Euler(0, 90, 0);
        Box(berth, Vector3.zero, Vector3.one, true);

        var merchant = Sailor("ShipMerchant", dock.transform, NpcId.ShipMerchant, new Vector3(0, 1, 4));
        Set(merchant, "isStaticNpc", true);
        var trade = merchant.gameObject.AddComponent<NpcTradeManager>();
        Set(trade, "npcBehaviour", merchant);
        Set(trade, "isShipMerchant", true);
        Set(trade, "tradeItems", new List<NpcTradeManager.NpcTradeItemData>
        {
            new NpcTradeManager.NpcTradeItemData { itemId = ItemId.CannonBall, amount = 40 },
            new NpcTradeManager.NpcTradeItemData { itemId = ItemId.Wood, amount = 40 },
            new NpcTradeManager.NpcTradeItemData { itemId = ItemId.BasicStoneHammer, amount = 2 },
        });
        BasePeople.Interaction(merchant, Keyword.TalkInteraction, trade.Interaction);

        // A sailor waiting on the pier to be hired onto the player's ship.
        var sailor = Sailor("SailorForHire", dock.transform, NpcId.Crew, new Vector3(-1, 1, 8));
        Set(sailor, "isStaticNpc", true);
        BasePeople.Interaction(sailor, Keyword.HireCrewMemberInteraction, sailor.referances.itemBase.BuyCrewMember);

        // A rock standing out of the sea off the shore.
        var rock = Node("Rock", BaseScene.Island);
        rock.transform.localPosition = RockPosition;
        rock.layer = LayerMask.NameToLayer("Ground");
        Box(rock, Vector3.zero, new Vector3(6, 6, 6));

        // Wood and branches a few steps from the start, on the way to the raft: enough to build it.
        Pile(ItemId.Wood, 10, new Vector3(-0.5f, 1, 20));
        Pile(ItemId.Branch, 5, new Vector3(-0.55f, 1, 23));
    }

    /// <summary>A stack of an item lying on the island, picked up whole.</summary>
    static void Pile(ItemId id, int amount, Vector3 position)
    {
        var pile = Object.Instantiate(BaseScene.Find<CacheManager>().GetItemModel(id), BaseScene.Island);
        pile.name = id + "Pile";
        pile.transform.localPosition = position;
        Set(pile.GetComponent<ItemBase>(), "subAmount", amount);
    }

    // ---------------------------------------------------------------------------------------------
    // The player's ships

    /// <summary>A ship of the player, hidden until it is the owned one: the hull and deck, the wheel
    /// (E takes it), the masts and sails, the cannons on each side with a crew member's place at each,
    /// the cargo chest (the hold), the repair points, the dock and plunder systems and the water
    /// effects.</summary>
    static PlayerShipItem PlayerShip(ItemId id, int cannonCount, int length)
    {
        var go = Node(id.ToString(), null, false);
        go.layer = LayerMask.NameToLayer("RaftOrShip");
        go.transform.position = ShipBerth;
        var itemBase = go.AddComponent<ItemBase>();
        itemBase.itemId = id;
        var rb = go.AddComponent<Rigidbody>();
        rb.useGravity = false;
        Box(Node("Hull", go.transform), new Vector3(0, 0.5f, 0), new Vector3(4, 1, length));
        go.AddComponent<MeshRenderer>();
        var floater = go.AddComponent<MyFloater>();
        go.AddComponent<MySimpleFloater>().enabled = false;
        var ship = go.AddComponent<PlayerShipController>();
        var refs = ship.refs;
        refs.floater = floater;
        refs.itemBase = itemBase;
        refs.rb = rb;
        var wheel = Node("Wheel", go.transform);
        wheel.transform.localPosition = new Vector3(0, 1, -length / 2f + 2);
        var wheelItem = wheel.AddComponent<ItemBase>();
        wheelItem.isReferenceItemBase = true;
        wheelItem.referencingItemBase = itemBase;
        refs.info = Interactive(wheel, Keyword.ControlInteraction, ship.Interaction);
        refs.shipWheelTrans = Point("WheelModel", wheel.transform, new Vector3(0, 1, 0.3f));
        refs.shipTaleTrans = Point("Tale", go.transform, new Vector3(0, 0.5f, -length / 2f));
        refs.drivingLocation = Point("DrivingLocation", go.transform, new Vector3(0, 1, -length / 2f + 1.2f));
        refs.leftHandPoint = Point("LeftHandPoint", wheel.transform, new Vector3(-0.3f, 1, 0.2f));
        refs.rightHandPoint = Point("RightHandPoint", wheel.transform, new Vector3(0.3f, 1, 0.2f));
        refs.leftFootPoint = Point("LeftFootPoint", refs.drivingLocation, new Vector3(-0.2f, 0, 0));
        refs.rightFootPoint = Point("RightFootPoint", refs.drivingLocation, new Vector3(0.2f, 0, 0));
        refs.rightTrajectoryPoint = Point("RightTrajectoryPoint", go.transform, new Vector3(2.6f, 1.6f, 0), 90);
        refs.leftTrajectoryPoint = Point("LeftTrajectoryPoint", go.transform, new Vector3(-2.6f, 1.6f, 0), -90);
        refs.camTarget = Point("CamTarget", go.transform, new Vector3(0, 3, 0));
        refs.hitEffectsAudioPlayer = Audio("HitEffects", go.transform);
        refs.sailEffectsAudioPlayer = Audio("SailEffects", go.transform);
        refs.wind = Node("Wind", go.transform, false);
        refs.waterEffect = Node("WaterEffect", go.transform);
        refs.oceanClipper = Node("OceanClipper", go.transform);
        refs.foam = Node("Foam", go.transform);

        // The masts: their sails opened, closed, or broken.
        refs.rotatingMastList = new List<Transform>();
        refs.sailOpenedTransList = new List<Transform>();
        refs.sailClosedTransList = new List<Transform>();
        refs.sailBrokenTransList = new List<Transform>();
        for (int i = 0; i < cannonCount / 2; i++)
        {
            var mast = Point("Mast" + i, go.transform, new Vector3(0, 1, length / 4f - i * length / 4f));
            refs.rotatingMastList.Add(mast);
            refs.sailOpenedTransList.Add(Node("SailOpened", mast, false).transform);
            refs.sailClosedTransList.Add(Node("SailClosed", mast).transform);
            refs.sailBrokenTransList.Add(Node("SailBroken", mast, false).transform);
        }
        refs.sailRepairPoint = RepairPoint(go.transform, "SailRepairPoint", new Vector3(0.6f, 1, length / 4f), id, true);
        refs.shipRepairPoints = new List<ShipRepairPoint>();
        for (int i = 0; i < 5; i++)
            refs.shipRepairPoints.Add(RepairPoint(go.transform, "RepairPoint" + i, new Vector3(i % 2 == 0 ? -1.5f : 1.5f, 1, length / 2f - 2 - i * (length - 4) / 4f), id));
        refs.damageParticles = new List<ParticleSystem> { Node("DamageParticles", go.transform).AddComponent<ParticleSystem>() };
        refs.invisibleWhenAimingObjs = new List<Material>();

        // The cannons along each side, a crew member's place behind each.
        var cannons = new List<CannonItem>();
        var crew = new List<NpcCombatAI>();
        for (int i = 0; i < cannonCount; i++)
        {
            var side = i % 2 == 0 ? DirectionSide.Right : DirectionSide.Left;
            var cannon = Cannon(go.transform, "Cannon" + i, new Vector3(side == DirectionSide.Right ? 1.6f : -1.6f, 1, length / 4f - i / 2 * 3), side, true);
            cannons.Add(cannon);
            crew.Add(Sailor("Crew" + i, go.transform, NpcId.Crew, cannon.holdPos.position - go.transform.position, false, true).referances.combatAI);
        }

        Set(ship, "obstaclesLayers", (LayerMask)LayerMask.GetMask("Ground", "Building", "RaftOrShip"));
        Set(ship, "forwardSensorOffset", new Vector3(0, 0.5f, length / 2f + 2));
        Set(ship, "forwardSensorHalfExtents", new Vector3(1.5f, 0.5f, 1.5f));
        Set(ship, "sailRotationLimits", new Vector2(-60, 60));
        Set(ship, "maxDistanceToPlayer", length / 2f + 2);
        Set(ship, "raftRotationSpeed", 6f);
        Set(ship, "maxRotationSpeed", 3f);
        Set(ship, "rotationResistanceForce", 1.5f);
        Set(ship, "TrajectorWidthList", new List<float> { 1, 2, 3 });

        Deck(go, new Vector3(0, 2, 0), new Vector3(3.6f, 2, length - 0.4f), ParentAreaType.PlayerShip);

        // The hold: the cargo chest that opens the ship's slots.
        var chest = Node("CargoChest", go.transform);
        chest.transform.localPosition = new Vector3(0, 1, length / 2f - 1.5f);
        var chestItem = chest.AddComponent<ItemBase>();
        chestItem.itemId = ItemId.StorageChest;
        var box = chest.AddComponent<StorageBox>();
        Set(box, "itemBase", chestItem);
        Interactive(chest, Keyword.StorageChest, box.Interaction);

        Node("LinkPoint", go.transform).AddComponent<ShipLinkPoint>().tag = "LinkPoint";
        var dock = go.AddComponent<PlayerShipDockManager>();
        Set(dock, "sensorRefreshIntervalSec", 0.5f);
        Set(dock, "dockHorizontalDistance", 3f);
        Set(dock, "dockVerticalDistanceLeft", 0f);
        Set(dock, "dockVerticalDistanceRight", 0f);
        Set(dock, "sensorSize", new Vector3(3, 2, length / 2f));
        refs.dockManager = dock;
        var plunder = go.AddComponent<PlayerShipPlunderSystem>();
        Set(plunder, "offMeshLink", go.AddComponent<OffMeshLink>());
        Set(plunder, "playerShipLinkPoints", new List<Transform> { go.transform.Find("LinkPoint") });
        refs.plunderSystem = plunder;
        var water = Node("WaterEffects", go.transform).AddComponent<PlayerShipWaterEffectsManager>();
        Set(water, "shipController", ship);
        Set(water, "audioPlayer", Audio("Audio", water.transform));
        var flag = Node("SpeedFlag", go.transform).AddComponent<SpeedFlagManager>();
        Set(flag, "flag", Point("Flag", flag.transform, Vector3.up * 8));

        return new PlayerShipItem
        {
            shipId = id, shipObj = go, dockSpawnLocation = Point(id + "Berth", null, ShipBerth),
            cannons = cannons, crewMembers = crew, shipLength = length,
        };
    }

    // ---------------------------------------------------------------------------------------------
    // The enemy ship

    /// <summary>A pirate ship patrolling out at sea: it sails at the player's ship, fires its cannons,
    /// and sinks when beaten, leaving its cargo in a barrel.</summary>
    static void EnemyShip()
    {
        var go = Node("PirateShip");
        go.layer = LayerMask.NameToLayer("RaftOrShip");
        go.transform.position = EnemyShipPosition;
        var rb = go.AddComponent<Rigidbody>();
        rb.isKinematic = true;
        rb.useGravity = false;
        // The hull's shape is its box: the mesh collider, a unit cube here, takes no part.
        Box(go, new Vector3(0, 3, 0), new Vector3(5, 6, 16));
        var hull = go.AddComponent<MeshCollider>();
        hull.enabled = false;
        var floater = go.AddComponent<MyFloater>();
        var ship = go.AddComponent<NpcShipController>();
        ship.npcId = NpcId.PirateShip;
        Set(ship, "floater", floater);
        Set(ship, "rb", rb);
        Set(ship, "mainCollider", hull);
        Set(ship, "smallFires", Node("SmallFires", go.transform, false));
        Set(ship, "bigFires", Node("BigFires", go.transform, false));
        // The plunder points on either beam: where a ship docks alongside, and where the crew boards.
        var plunderPoints = Node("PlunderPoints", go.transform, false);
        foreach (var side in new[] { 1, -1 })
        {
            var dockPoint = Node(side > 0 ? "DockPointRight" : "DockPointLeft", plunderPoints.transform);
            dockPoint.tag = "NpcShipDockPoint";
            dockPoint.transform.localPosition = new Vector3(2.5f * side, 1, 0);
            dockPoint.transform.localRotation = Quaternion.Euler(0, 90 * side, 0);
            Box(dockPoint, Vector3.zero, Vector3.one, true);
            var link = Node(side > 0 ? "LinkPointRight" : "LinkPointLeft", plunderPoints.transform);
            link.tag = "LinkPoint";
            link.transform.localPosition = new Vector3(2.2f * side, 1, 1);
            Box(link, Vector3.zero, Vector3.one * 0.5f, true);
        }
        Set(ship, "shipPlunderPoints", plunderPoints);
        var respawn = go.AddComponent<RespawnChecker>();
        Set(respawn, "restoreEvent", Event(ship.Restore));
        Set(ship, "respawnChecker", respawn);
        Set(ship, "distanceOptimizer", go.AddComponent<DistanceOptimizer>());
        var sails = Node("Sails", go.transform);
        Set(ship, "normalSails", new List<GameObject> { sails });
        Set(ship, "brokenSails", new List<GameObject> { Node("BrokenSails", go.transform, false) });
        Set(ship, "patrolTransforms", new List<Transform>
        {
            Point("Patrol0", null, EnemyShipPosition + new Vector3(-60, 0, 0)),
            Point("Patrol1", null, EnemyShipPosition + new Vector3(60, 0, 0)),
        });
        Set(ship, "cannonItems", new List<CannonItem>
        {
            Cannon(go.transform, "CannonRight", new Vector3(2, 1, 0), DirectionSide.Right, false),
            Cannon(go.transform, "CannonLeft", new Vector3(-2, 1, 0), DirectionSide.Left, false),
        });
        var captain = Sailor("Captain", go.transform, NpcId.Pirate, new Vector3(0, 1, -4));
        Set(ship, "captainNpc", captain);
        ship.crewAndCaptain = new List<NpcBehaviour> { captain, Sailor("Pirate", go.transform, NpcId.Pirate, new Vector3(0, 1, 3)) };
        Set(ship, "disableWhenSunkList", new List<GameObject> { sails });
        Set(ship, "health", 60f);
        Set(ship, "patrolArriveDist", 5f);
        Set(ship, "shipVisionRange", 150f);
        Set(ship, "crashSpeed", 2f);
        Set(ship, "slowSpeed", 3f);
        Set(ship, "normalSpeed", 5f);
        Set(ship, "fastSpeed", 7f);
        Set(ship, "fireRange", 20f);
        Set(ship, "sideFireWidth", 12f);
        Set(ship, "censorViewDistance", 25f);
        Set(ship, "obstacleLayers", (LayerMask)LayerMask.GetMask("Ground"));

        // The cargo chest, whose content goes down with the ship into the loot barrel.
        var chest = Node("CargoChest", go.transform);
        chest.transform.localPosition = new Vector3(0, 1, 5);
        var chestItem = chest.AddComponent<ItemBase>();
        chestItem.itemId = ItemId.TreasureChest;
        Interactive(chest, Keyword.LootIInteraction, chestItem.Interaction);
        Set(chest.AddComponent<StorageBox>(), "itemBase", chestItem);
        Set(ship, "storageBox", chest.GetComponent<StorageBox>());
        var renewer = chest.AddComponent<StorageBoxRenewer>();
        Set(renewer, "itemBase", chestItem);
        Set(ship, "storageBoxRenewer", renewer);
        Set(ship, "sunkShipItemBarrelPrefab", Barrel());
    }

    /// <summary>The floating barrel a sunk ship leaves with its cargo: E opens the loot.</summary>
    static GameObject Barrel()
    {
        var barrel = Host.Prefab("SunkShipItemBarrel");
        barrel.layer = LayerMask.NameToLayer("Default");
        Box(barrel, Vector3.zero, Vector3.one);
        var itemBase = barrel.AddComponent<ItemBase>();
        itemBase.itemId = ItemId.StorageChest;
        Interactive(barrel, Keyword.LootIInteraction, itemBase.Interaction);
        barrel.AddComponent<MySimpleFloater>();
        return barrel;
    }
}
