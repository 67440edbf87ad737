// The Base scene's fights: aiming, the trajectory line and the ammunition, the player's sword, gun and
// spear (their animator states and the clips' events, the weapons' models), a pirate to fight south of
// the start, the guard's sword, the creatures (sharks in the sea by the west shore with a shark trap, a
// crab, a snake, seagulls) and the dungeon's traps north-east of the start.
using Common;
using MelraTo.ThirdPersonSystem.ClimbingSystem;
using RootMotion.FinalIK;
using StandIn;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using static SceneKit;

public static class BaseFights
{
    static readonly int Npc = LayerMask.GetMask("Npc"), Solid = LayerMask.GetMask("Default", "Ground", "Npc");

    public static void Build()
    {
        Aiming(BaseScene.Hud);
        PlayerAnimations(BaseScene.Player.GetComponent<Animator>());
        Abilities(BaseScene.Player);
        Weapons(BaseScene.Find<CacheManager>());

        var island = BaseScene.Island;
        foreach (var (id, x, z) in new[] { (ItemId.WoodenSword, -3f, 0f), (ItemId.BasicGun, -3f, 1f), (ItemId.BasicSpear, -3f, -1f), (ItemId.BasicSpear, -3.5f, -1f) })
            Object.Instantiate(BaseScene.Find<CacheManager>().GetItemModel(id), new Vector3(x, 1.25f, z), Quaternion.identity, island);
        Pirate(island, new Vector3(0, 1, -25));
        Swordsman(System.Array.Find(Object.FindObjectsOfType<NpcBehaviour>(true), n => n.NpcId == NpcId.Soldier));
        Sharks(island);
        Crab(island, new Vector3(16, 1, -6));
        Snake(island, new Vector3(-10, 1, 10));
        Seagulls(island, new Vector3(8, 1, 14));
        Dungeon(island, new Vector3(30, 1, 20));
    }

    /// <summary>The aim's reticle and target, the spear's trajectory line and the ammunition's count.</summary>
    static void Aiming(Transform hud)
    {
        var aim = UINode("AimManager", hud).AddComponent<AimManager>();
        Set(aim, "canvas", aim.gameObject.AddComponent<CanvasGroup>().Transparent());
        Set(aim, "mainAimUIBg", UINode("MainAimUIBg", aim.transform).AddComponent<Image>().rectTransform);
        Set(aim, "aimTarget", Node("AimTarget").transform);
        Set(aim, "aimHitLayers", (LayerMask)Solid);
        var trajectory = Node("TrajectoryManager").AddComponent<TrajectoryManager>();
        var line = Node("SpearLine", trajectory.transform).AddComponent<LineRenderer>();
        line.positionCount = 0;
        Set(trajectory, "spearLineRenderer", line);
        Set(trajectory, "collidableLayers_Spear", (LayerMask)Solid);
        var ammo = UINode("AmmunitionUI", hud).AddComponent<AmmunitionUI>();
        Set(ammo, "amountText", Text("Amount", ammo.transform));
    }

    /// <summary>The player's combat states on the controller's layers (0 base, 1 both hands, 2 right hand
    /// with head, 3 upper body, 4 both hands with head) and the events their clips fire.</summary>
    static void PlayerAnimations(Animator animator)
    {
        for (int layer = 1; layer <= 4; layer++) Animations.SetDefaultState(animator, layer, Keys.Animator.EmptyState);
        // The sword's walk, a blend of steps 2 m/s each way that the ability's speeds weigh, and the roll,
        // 3 m ahead, move the player by their root motion.
        Animations.SetClip(animator, "Combat.WalkingSword", 1, true);
        Animations.SetRootMotion(animator, "Combat.WalkingSword", new Vector3(2, 0, 2), "SpeedHorizontal", "SpeedVertical");
        for (int i = 1; i <= 4; i++)
        {
            var attack = "Combat.AttackSword_0" + i;
            Animations.SetClip(animator, attack, 0.9f, tag: "Attack");
            Animations.AddEvent(animator, attack, 0.1f, "Animator_PlayPlayerAttack");
            Animations.AddEvent(animator, attack, 0.2f, "Animator_AttackStarted", (i % 2) + "," + (i / 3));
            Animations.AddEvent(animator, attack, 0.25f, "Animator_TrailSetActive", "True");
            Animations.AddEvent(animator, attack, 0.3f, "Animator_PlaySwordAttack", i == 4 ? "False" : "True");
            Animations.AddEvent(animator, attack, 0.6f, "Animator_TrailSetActive", "False");
            Animations.AddTransition(animator, attack, Keys.Animator.EmptyState, layer: Keys.Animator.Player.Layers.UpperBody);
        }
        Animations.SetClip(animator, "Action.Roll", 1f, tag: "Roll");
        Animations.SetRootMotion(animator, "Action.Roll", new Vector3(0, 0, 3));
        Animations.SetClip(animator, "SwordBlock", 0.8f, tag: "Block");
        Animations.AddTransition(animator, "SwordBlock", Keys.Animator.EmptyState, layer: Keys.Animator.Player.Layers.BothHands);
        Animations.SetClip(animator, "Combat.Damaged", 0.6f, tag: "Damaged");
        Animations.SetClip(animator, "Combat.DamagedKnockDown", 1.5f, tag: "Damaged");
        Animations.SetClip(animator, "Gun.GunIdle", 1, true);
        Animations.SetClip(animator, "Gun.GunShoot", 0.5f);
        Animations.AddTransition(animator, "Gun.GunShoot", "Gun.GunIdle", layer: Keys.Animator.Player.Layers.BothHandsWithHead);
        Animations.SetClip(animator, "Spear.SpearIdle", 1, true);
        Animations.SetClip(animator, "Spear.SpearThrow", 0.8f);
        Animations.AddTransition(animator, "Spear.SpearThrow", "Spear.SpearIdle", layer: Keys.Animator.Player.Layers.RightHandWithHead);
    }

    /// <summary>The abilities' settings: the sword's targets, the gun's IK and reload time (seconds), the
    /// spear's throw.</summary>
    static void Abilities(GameObject player)
    {
        var sword = player.GetComponent<SwordAbility>();
        Set(sword, "m_UseRootMotion", true);
        Set(sword, "searchTargetIntervalSec", 0.2f);
        Set(sword, "targetLayerMask", (LayerMask)Npc);
        var gun = player.GetComponent<GunAbility>();
        Set(gun, "aimIk", player.GetComponent<AimIK>());
        Set(gun, "reloadTotal", 4);
        var spear = player.GetComponent<SpearAbility>();
        Set(spear, "throwingForce", 18f);
        Set(spear, "aimForcePercentSpeed", 0.5f);
        Set(spear, "aimingOffset", new Vector2(20, 3));
    }

    /// <summary>The weapons' models: the sword's blade (its reach as the swing sweeps it, in front of the
    /// holder), the guns' barrel and bullet, the spear held at the shoulder.</summary>
    static void Weapons(CacheManager cache)
    {
        var sword = cache.GetItemModel(ItemId.WoodenSword);
        var melee = sword.AddComponent<MeleeWeapon>();
        Set(melee, "itemBase", sword.GetComponent<ItemBase>());
        Set(melee, "audioPlayer", sword.AddComponent<RandomAudioPlayer>());
        // Held turned 90° (the item's hand rotation), so the holder's front is the model's -x.
        var blade = Node("SharpColliders", sword.transform, false);
        blade.tag = "Weapon";
        var edge = blade.AddComponent<BoxCollider>();
        edge.isTrigger = true;
        edge.center = new Vector3(-1.3f, 1f, 0);
        edge.size = new Vector3(2.4f, 1.2f, 1.2f);
        Set(melee, "sharpColliders", blade);
        Set(melee, "trailObj", Node("Trail", sword.transform, false));
        Set(melee, "hitParticle", Node("HitParticle", sword.transform).AddComponent<ParticleSystem>());
        Set(melee, "parrySparkParticle", Node("ParrySpark", sword.transform).AddComponent<ParticleSystem>());

        foreach (var id in new[] { ItemId.Longbow, ItemId.Handgun, ItemId.BasicGun, ItemId.Blunderbuss, ItemId.ChiaoGun, ItemId.TacticalRiffle, ItemId.AnviLemit })
        {
            var gun = cache.GetItemModel(id);
            var ranged = gun.AddComponent<RangedWeapon>();
            ranged.itemBase = gun.GetComponent<ItemBase>();
            ranged.aimTransform = Node("Barrel", gun.transform).transform;
            ranged.leftHandPoint = Node("LeftHandPoint", gun.transform).transform;
            var bullet = Node("Bullet", gun.transform, false);
            Set(ranged, "bullets", new System.Collections.Generic.List<TrailRenderer> { bullet.AddComponent<TrailRenderer>() });
            Set(ranged, "fireEffect", Node("FireEffect", gun.transform).AddComponent<ParticleSystem>());
            Set(ranged, "audioPlayer", gun.AddComponent<RandomAudioPlayer>());
            Set(ranged, "hitMask", (LayerMask)Solid);
        }

        var spearModel = cache.GetItemModel(ItemId.BasicSpear);
        // A weapon's tag: taken from the loot of a body it is stuck in, it is put away there.
        spearModel.tag = "Weapon";
        var spear = spearModel.AddComponent<Spear>();
        Set(spear, "itemBase", spearModel.GetComponent<ItemBase>());
        Set(spear, "rb", spearModel.GetComponent<Rigidbody>());
        Set(spear, "model", Node("Model", spearModel.transform).AddComponent<MeshRenderer>());
        Set(spear, "holdingOffset", new Vector3(0.2f, 1.6f, 0));
    }

    /// <summary>A pirate with a sword (NpcCombatAI, aggressive): a person of the island's kind, standing in an
    /// open place to fight it, looking away from the start.</summary>
    static void Pirate(Transform parent, Vector3 position)
    {
        var behaviour = BasePeople.Person("Pirate", NpcId.Pirate, parent, position, false);
        behaviour.transform.localRotation = Quaternion.Euler(0, 180, 0);
        var body = behaviour.gameObject.AddComponent<Rigidbody>();
        body.isKinematic = true;
        Set(behaviour.referances.ragdollManager, "NormalRigidbody", body);
        Set(behaviour, "overideDefaultHealth", true);
        Set(behaviour, "overidedMaxHealth", 60f);
        Set(behaviour, "arrivingDistanceDefault", 0.5f);
        Swordsman(behaviour);
    }

    /// <summary>A person who fights with a sword (the pirate, the guard): the drawn sword in the hand (its
    /// blade in front of the holder), the sheathed one at the hip, the distances and pauses of the fight,
    /// and the fighter's animator.</summary>
    static void Swordsman(NpcBehaviour behaviour)
    {
        var refs = behaviour.referances;
        var combat = refs.combatAI;
        var drawn = Object.Instantiate(BaseScene.Find<CacheManager>().GetItemModel(ItemId.WoodenSword), refs.RightHand.transform);
        drawn.name = "Sword";
        drawn.transform.localRotation = Quaternion.Euler(0, 90, 0);
        drawn.GetComponent<BoxCollider>().enabled = false;
        drawn.GetComponent<ItemBase>().isHanded = true;
        drawn.GetComponent<ItemBase>().hidenForPointer = true;
        drawn.SetActive(false);
        combat.settings.canMeleeAttack = true;
        combat.settings.MeleeWeaponActiveObj = drawn;
        combat.settings.MeleeWeaponPassiveObj = Node("SheathedSword", refs.Hips.transform);
        combat.settings.MeleeAttackDistance = 1f;
        combat.settings.MeleeAttackDistanceDepth = 0.5f;
        combat.settings.DefenceDistance = 3f;
        combat.settings.DefenceDistanceDepth = 1f;
        combat.settings.MinWaitTime = 1.5f;
        combat.settings.MaxWaitTime = 2.5f;

        NpcAnimations(refs.animator);
    }

    /// <summary>The fighter's animator: idle, drawing and sheathing the sword as IsHoldingSword says, the
    /// attack (its clip signals the player, and the blade cuts from 0.3 s to 0.6 s), a hit and death.</summary>
    static void NpcAnimations(Animator animator)
    {
        Animations.SetClip(animator, "IdleSM.IdleDefault", 1, true);
        Animations.SetDefaultState(animator, 0, "IdleSM.IdleDefault");
        Animations.SetClip(animator, "Combat.DrawSword", 0.5f);
        Animations.AddEvent(animator, "Combat.DrawSword", 0.2f, "Animator_HoldMeleeWeapon", "True");
        Animations.AddTransition(animator, "IdleSM.IdleDefault", "Combat.DrawSword", "IsHoldingSword");
        Animations.SetClip(animator, "Combat.SwordIdle", 1, true);
        Animations.AddTransition(animator, "Combat.DrawSword", "Combat.SwordIdle");
        Animations.SetClip(animator, "Combat.SheatheSword", 0.5f);
        Animations.AddEvent(animator, "Combat.SheatheSword", 0.3f, "Animator_HoldMeleeWeapon", "False");
        Animations.AddTransition(animator, "Combat.SwordIdle", "Combat.SheatheSword", "IsHoldingSword", false);
        Animations.AddTransition(animator, "Combat.SheatheSword", "IdleSM.IdleDefault");
        Animations.SetClip(animator, "Combat.Attack", 1f);
        Animations.AddEvent(animator, "Combat.Attack", 0.1f, "Animator_AttackStarted", "1,0");
        Animations.AddEvent(animator, "Combat.Attack", 0.3f, "Animator_SetSharpColliders", "True,False");
        Animations.AddEvent(animator, "Combat.Attack", 0.6f, "Animator_SetSharpColliders", "False,False");
        Animations.AddTransition(animator, "Combat.SwordIdle", "Combat.Attack", "Attack");
        Animations.AddTransition(animator, "Combat.Attack", "Combat.SwordIdle");
        Animations.SetClip(animator, "Combat.Damaged", 0.5f);
        Animations.AddTransition(animator, "Combat.SwordIdle", "Combat.Damaged", "Damaged");
        Animations.AddTransition(animator, "Combat.Damaged", "Combat.SwordIdle");
        Animations.SetClip(animator, "Death", 2f);
        Animations.AddTransition(animator, null, "Death", "Death");
    }

    /// <summary>Two sharks patrolling the sea off the west shore, and a shark trap (a bait on a float) by
    /// the shore, whose interaction calls the island's sharks to it; the shark that bites it eats it.</summary>
    static void Sharks(Transform island)
    {
        var route = Node("SharkRoute", island).transform;
        foreach (var point in new[] { new Vector3(-140, -2.5f, -20), new Vector3(-140, -2.5f, 20), new Vector3(-160, -2.5f, 0) })
            Node("Point", route).transform.localPosition = point;
        for (int i = 0; i < 2; i++)
        {
            var shark = Node(i == 0 ? "Shark" : "Shark (1)", island);
            shark.transform.localPosition = new Vector3(-145 - 10 * i, -2.5f, 10 - 20 * i);
            shark.AddComponent<Rigidbody>().isKinematic = true;
            var capsule = shark.AddComponent<CapsuleCollider>();
            capsule.direction = 2;
            capsule.height = 3;
            var animator = shark.AddComponent<Animator>();
            Animations.SetClip(animator, "Swim", 1, true);
            Animations.SetDefaultState(animator, 0, "Swim");
            Animations.SetClip(animator, "Bite", 0.8f);
            Animations.AddEvent(animator, "Bite", 0.4f, "Animator_Bite");
            Animations.AddTransition(animator, null, "Bite", "Bite");
            Animations.AddTransition(animator, "Bite", "Swim");
            Animations.SetClip(animator, "Death", 2);
            Animations.AddTransition(animator, null, "Death", "Death");
            var itemBase = shark.AddComponent<ItemBase>();
            itemBase.itemId = ItemId.Shark;
            var info = Loot(itemBase);
            var behaviour = shark.AddComponent<SharkBehaviour>();
            Set(behaviour, "animator", animator);
            Set(behaviour, "partolPointsRoot", route);
            Set(behaviour, "itemBase", itemBase);
            Set(behaviour, "info", info);
            Set(behaviour, "modelRenderer", Node("Model", shark.transform).AddComponent<MeshRenderer>());
            Set(behaviour, "myFloater", shark.AddComponent<MySimpleFloater>());
            Set(behaviour, "optimizer", shark.AddComponent<DistanceOptimizer>());
            Set(behaviour, "obstacleLayers", (LayerMask)LayerMask.GetMask("Ground"));
        }

        var trap = Node("SharkTrap", island);
        trap.transform.localPosition = new Vector3(-110, -0.5f, -15);
        var sharkTrap = trap.AddComponent<SharkTrap>();
        var area = trap.AddComponent<BoxCollider>();
        area.isTrigger = true;
        area.size = new Vector3(8, 4, 8);
        Set(sharkTrap, "trapObject", trap);
        trap.AddComponent<ItemBase>();
        var call = trap.AddComponent<InteractionInfo>();
        call.Set(Keyword.PressButtonToAction, Keyword.SharkTrap, Buttons.Interaction);
        call.Event.AddListener(sharkTrap.CallForShark);
    }

    /// <summary>A creature's loot prompt, off while it lives: its death turns it on when the body holds
    /// loot, and E then opens the body's drops.</summary>
    static InteractionInfo Loot(ItemBase itemBase)
    {
        var info = itemBase.gameObject.AddComponent<InteractionInfo>();
        info.Set(Keyword.PressButtonToAction, Keyword.LootIInteraction, Buttons.Interaction);
        info.isDisabled = true;
        info.Event = info.ItemBaseEvent;
        info.ItemBaseEvent.AddListener(itemBase.Interaction);
        return info;
    }

    /// <summary>A crab on the sand: it wanders, goes for a player who comes within 3 m and pinches on
    /// contact.</summary>
    static void Crab(Transform island, Vector3 position)
    {
        var crab = Node("Crab", island);
        crab.transform.localPosition = position;
        crab.AddComponent<Rigidbody>().isKinematic = true;
        var box = crab.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(0.6f, 0.3f, 0.6f);
        box.center = new Vector3(0, 0.15f, 0);
        var animator = crab.AddComponent<Animator>();
        var agent = crab.AddComponent<NavMeshAgent>();
        agent.speed = 1.5f;
        agent.enabled = false;
        var itemBase = crab.AddComponent<ItemBase>();
        itemBase.itemId = ItemId.Crab;
        var info = Loot(itemBase);
        var respawn = crab.AddComponent<RespawnChecker>();
        var behaviour = crab.AddComponent<CrabBehaviour>();
        Set(respawn, "restoreEvent", Event(behaviour.Restore));
        Set(behaviour, "animator", animator);
        Set(behaviour, "itemBase", itemBase);
        Set(behaviour, "info", info);
        Set(behaviour, "agent", agent);
        Set(behaviour, "pivot", Node("Pivot", crab.transform).transform);
        var optimizer = crab.AddComponent<DistanceOptimizer>();
        Set(optimizer, "behaviours", new System.Collections.Generic.List<Behaviour> { behaviour });
        Set(behaviour, "distanceOptimizer", optimizer);
        Set(behaviour, "respawnChecker", respawn);
        Set(behaviour, "movementRadius", 4f);
        Set(behaviour, "refreshRateSec", 2f);
    }

    /// <summary>A snake in the grass: it turns to a player within 5 m, rises when one comes within 3 m
    /// and strikes within 1 m; its body bites who touches it while it is up.</summary>
    static void Snake(Transform island, Vector3 position)
    {
        var snake = Node("Snake", island);
        snake.transform.localPosition = position;
        var animator = snake.AddComponent<Animator>();
        Animations.SetClip(animator, "Snake_Idle", 1, true);
        Animations.SetDefaultState(animator, 0, "Snake_Idle");
        Animations.SetClip(animator, "Snake_Attack", 0.8f);
        Animations.AddTransition(animator, null, "Snake_Attack", "Attack");
        Animations.AddTransition(animator, "Snake_Attack", "Snake_Idle");
        Animations.SetClip(animator, "Snake_Dead", 1);
        Animations.AddTransition(animator, null, "Snake_Dead", "Dead");
        var itemBase = snake.AddComponent<ItemBase>();
        itemBase.itemId = ItemId.Snake;
        var info = Loot(itemBase);
        var body = snake.AddComponent<BoxCollider>();
        body.isTrigger = true;
        var behaviour = snake.AddComponent<SnakeBehaviour>();
        Set(behaviour, "itemBase", itemBase);
        Set(behaviour, "info", info);
        Set(behaviour, "animator", animator);
        Set(behaviour, "audioPlayer", snake.AddComponent<RandomAudioPlayer>());
        Set(behaviour, "audioSource", snake.GetComponent<AudioSource>() ?? snake.AddComponent<AudioSource>());
        var root = Node("Root", snake.transform).transform;
        Set(behaviour, "root", root);
        Set(behaviour, "render", Node("Body", root).AddComponent<SkinnedMeshRenderer>());
        Set(behaviour, "mainCollider", body);
        Set(behaviour, "colliderSizeIdle", new Vector3(0.4f, 0.3f, 1.2f));
        Set(behaviour, "colliderCenterIdle", new Vector3(0, 0.15f, 0));
        Set(behaviour, "colliderSizeAlerted", new Vector3(2.4f, 1f, 2.4f));
        Set(behaviour, "colliderCenterAlerted", new Vector3(0, 0.5f, 0));
    }

    /// <summary>Seagulls' place: two perches on posts, three points in the sky to fly between, two gulls
    /// standing on the perches, and the birds' sound by day.</summary>
    static void Seagulls(Transform island, Vector3 position)
    {
        var area = Node("Seagulls", island);
        area.transform.localPosition = position;
        var controller = area.AddComponent<SeagullAreaController>();
        Set(controller, "birdsAudioSource", area.AddComponent<AudioSource>());
        Set(controller, "DayTimeGap", new MinMax(6, 20));
        Set(controller, "VolumeGap", new MinMax(0.1f, 1));
        Set(controller, "soundChangeSpeedSec", 2f);
        Set(controller, "useGlobalGameTime", true);
        var sky = new System.Collections.Generic.List<Transform>();
        foreach (var point in new[] { new Vector3(-20, 15, 10), new Vector3(20, 18, 20), new Vector3(0, 20, -20) })
        {
            var node = Node("FlyingPoint", area.transform).transform;
            node.localPosition = point;
            sky.Add(node);
        }
        var perches = new System.Collections.Generic.List<SeagullLandingPoint>();
        foreach (var x in new[] { -1f, 1f })
        {
            var perch = Node("LandingPoint", area.transform).AddComponent<SeagullLandingPoint>();
            perch.transform.localPosition = new Vector3(x, 1.5f, 0);
            perches.Add(perch);
        }
        for (int i = 0; i < 2; i++)
        {
            var gull = Node("Seagull", area.transform);
            gull.transform.localPosition = perches[i].transform.localPosition;
            var animator = gull.AddComponent<Animator>();
            var bird = gull.AddComponent<SeagullController>();
            Set(bird, "FlyingAreaPoints", sky);
            Set(bird, "LandingPoints", perches);
            Set(bird, "animator", animator);
            Set(bird, "meshAnimator", null);
            Set(bird, "flyingSpeed", 6f);
            Set(bird, "verticalTurningSpeed", 2f);
            Set(bird, "horizontalTurningSpeed", 0.1f);
            Set(bird, "rotationAggression", 0.5f);
            Set(bird, "landingSpeed", 2f);
            Set(bird, "standingTimeLimit", 60f);
            Set(bird, "flyingTimeLimit", 10f);
            Set(bird, "arriveDist", 3f);
            Set(bird, "maximumTurningOffset", 1f);
            Set(bird, "flyingDownForce", 2f);
            Set(bird, "flyingUpForce", -1f);
            Set(bird, "crossFadeSpeed", 0.25f);
            Set(bird, "state", SeagullController.StateType.standing);
            Set(bird, "landingPoint", perches[i]);
            perches[i].isLocked = true;
        }
    }

    /// <summary>The dungeon: a corridor north of its entrance with, every 6 m, a spinning blade that runs
    /// across it, a hanging blade, a thrown blade, a fire that burns 3 s in 6, and spikes that rise from
    /// the floor; each blade, the fire and the spikes carry a damage trigger.</summary>
    static void Dungeon(Transform island, Vector3 position)
    {
        var dungeon = Node("Dungeon", island).transform;
        dungeon.localPosition = position;

        var trap01 = Trap(dungeon, "DungeonTrap01", 6).AddComponent<DungeonTrap01>();
        var spinning = Damage(Node("Blade", trap01.transform), TriggerType.OnEnter, 20);
        Set(trap01, "movingObject", spinning.transform);
        Set(trap01, "startPosition", Point("Point", trap01.transform, new Vector3(-3, 0, 0)));
        Set(trap01, "endPosition", Point("Point", trap01.transform, new Vector3(3, 0, 0)));
        Set(trap01, "moveSpeed", 4f);
        Set(trap01, "rotationSpeed", 360f);

        var hanging = Trap(dungeon, "DungeonTrap_HangingBlades", 12);
        hanging.transform.localPosition += Vector3.up * 4;
        hanging.AddComponent<DungeonTrap_HangingBlades>();
        Damage(Node("Blade", hanging.transform), TriggerType.OnEnter, 20).transform.localPosition = new Vector3(0, -3.5f, 0);

        var trap02 = Trap(dungeon, "DungeonTrap02", 18).AddComponent<DungeonTrap02>();
        Set(trap02, "movingObject", Damage(Node("Blade", trap02.transform, false), TriggerType.OnEnter, 20).transform);
        Set(trap02, "startPosition", Point("Point", trap02.transform, new Vector3(-3, 0, 0)));
        Set(trap02, "endPosition", Point("Point", trap02.transform, new Vector3(3, 0, 0)));
        Set(trap02, "audioPlayer", trap02.gameObject.AddComponent<RandomAudioPlayer>());
        Set(trap02, "moveSpeed", 6f);
        Set(trap02, "rotationSpeed", 720f);

        var trap03 = Trap(dungeon, "DungeonTrap03", 24).AddComponent<DungeonTrap03>();
        Set(trap03, "fireParticle", Node("Fire", trap03.transform).AddComponent<ParticleSystem>());
        Set(trap03, "damageTrigger", Damage(Node("Flames", trap03.transform, false), TriggerType.OnStay, 10, 1));
        Set(trap03, "fireDuration", 3f);
        Set(trap03, "waitDuration", 3f);

        var trap04 = Trap(dungeon, "DungeonTrap04", 30).AddComponent<DungeonTrap04>();
        Set(trap04, "spikes", Damage(Node("Spikes", trap04.transform), TriggerType.OnEnter, 30).transform);
        Set(trap04, "startPosition", Point("Point", trap04.transform, new Vector3(0, -1.5f, 0)));
        Set(trap04, "endPosition", Point("Point", trap04.transform, Vector3.zero));
        Set(trap04, "audioSource", trap04.gameObject.AddComponent<AudioSource>());
        Set(trap04, "upSpeed", 4f);
        Set(trap04, "holdSec", 1.5f);
    }

    static GameObject Trap(Transform dungeon, string name, float z)
    {
        var trap = Node(name, dungeon);
        trap.transform.localPosition = new Vector3(0, 0, z);
        return trap;
    }

    /// <summary>A trap's part that hurts the player who touches it: a 1.5 m box trigger above its feet.</summary>
    static GameObject Damage(GameObject part, TriggerType type, int damage, int interval = 10)
    {
        var box = part.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(1.5f, 1.5f, 1.5f);
        box.center = new Vector3(0, 0.75f, 0);
        var trigger = part.AddComponent<DungeonTrapDamageTrigger>();
        Set(trigger, "triggerType", type);
        Set(trigger, "playerDamage", damage);
        Set(trigger, "stayDamageInterval", interval);
        return part;
    }
}
