/*
 * Plays fights end to end through the StandIn host. Each test writes a save with
 * TestGame.Continue, or with ContinueAt, which sets the position, the items and one round of
 * ammunition. It then drives keys and mouse with Script.Execute, moves time on with TestGame.Wait
 * or Host.Frame, and reads game state or the text that TestGame.Show prints for a scene path.
 * Until polls one frame at a time at sixty frames a second, so its limits are seconds of game
 * time. Tests that switch settings off turn them back on and save them in a finally block, so the
 * stored settings do not carry into later tests.
 */
using System.Linq;
using Common;
using MelraTo.ThirdPersonSystem.ClimbingSystem;
using Models;
using StandIn;
using UnityEngine;
using Xunit;

public class FightsTests
{
    /// <summary>A saved player standing at the position (facing north) with the items in the slots and one
    /// round of ammunition.</summary>
    static void ContinueAt(Vector3 position, params ItemId[] items) => TestGame.Continue(p =>
    {
        // The save holds its position as Vector3Data, so the Unity vector is converted first.
        p.Position = Converter.ToVector3Data(position);
        // Each item id adds its own slot of one item at the full lifetime its cache entry gives.
        // Items go in the order they are passed.
        foreach (var id in items) p.inventory.Add(new ItemData(id, 1, Cache.GetItem(id).TotalLifeTime));
        p.Ammo = 1;
    });

    /// <summary>
    /// Resolved by scene path on every use rather than kept, so each read finds whatever object has
    /// that path at that moment.
    /// </summary>
    static NpcBehaviour Pirate => Script.Resolve("Pirate").GetComponent<NpcBehaviour>();

    static float DistanceToPirate => Vector3.Distance(Pirate.transform.position, Player.instance.transform.position);

    /// <summary>Runs frames until the condition holds (at most the seconds given).</summary>
    static bool Until(System.Func<bool> condition, float seconds)
    {
        // The condition is checked before every frame, so 10 seconds allow at most 600 frames.
        // seconds * 60 is a float, so a limit such as 0.5 s allows 30 frames.
        for (int i = 0; i < seconds * 60 && !condition(); i++) Host.Frame();
        // Checked once more after the loop, so a condition that came true on the very last frame
        // still counts.
        return condition();
    }

    [Fact]
    public void HoldingTheSwordAimLocksOnThePirateWhoseCutsHurtAndTheComboCutsItDownItsLootDrops()
    {
        ContinueAt(new Vector3(0, 1, -28), ItemId.WoodenSword);
        // Holding the right button aims. After half a second the sword must be the player's active
        // ability.
        Script.Execute("press <Mouse>/rightButton");
        TestGame.Wait(0.5f);
        Assert.IsType<SwordAbility>(Player.instance.tps.ActiveAbility);
        // The pirate has to come and land a cut within ten seconds, before the player strikes
        // back.
        Assert.True(Until(() => PlayerData.instance.Health < 100, 10));

        var attacks = new System.Collections.Generic.List<string>();
        // Up to 100 rounds of 0.2 s, about 20 s in all. A tap is sent only within 2.6 units and
        // while no attack is playing, so each recorded tap starts a fresh attack.
        for (int i = 0; i < 100 && !Pirate.referances.itemBase.isDead; i++)
        {
            if (DistanceToPirate < 2.6f && !Player.instance.isAttacking)
            {
                Script.Execute("tap <Mouse>/leftButton");
                // Keeps the text after the last "layer 3 " on the first line of the player's
                // printout, which is the animator state the tap started. If that marker is
                // missing, Last returns the whole first line.
                attacks.Add(TestGame.Show("Player").Split('\n')[0].Split("layer 3 ").Last());
            }
            TestGame.Wait(0.2f);
        }
        Script.Execute("release <Mouse>/rightButton");

        Assert.True(Pirate.referances.itemBase.isDead);
        // Only the first three taps are checked, and they must walk the three combo steps in
        // order. Later taps may restart the combo freely.
        Assert.Equal(new[] { "Combat.AttackSword_01", "Combat.AttackSword_02", "Combat.AttackSword_03" }, attacks.Take(3));
        Assert.Equal(1, PlayerData.instance.KillHumanNumber);
        Assert.Contains(Pirate.referances.itemBase.DropItemList, item => item.Id == ItemId.Gold);
        // The body must stay interactive after death, so its loot can still be taken.
        Assert.False(Pirate.referances.interactionInfo.isDisabled);
    }

    [Fact]
    public void FromBehindTheSwordsWalkStepsUpToThePirateWhoDiesOfTheCutsOnTheGroundAndEOnTheBodyTakesItsGold()
    {
        // North of the pirate, which looks south; the camera looks north, so S walks towards it.
        ContinueAt(new Vector3(0, 1, -23.4f), ItemId.WoodenSword);
        Script.Execute("press <Mouse>/rightButton");
        TestGame.Wait(0.5f);
        // Aiming holds the lock-on, so half a second of S moves the player towards the pirate.
        TestGame.Walk("<Keyboard>/s", 0.5f);
        // The walk must end 0.5 to 1 unit south of the start at z -23.4, that is, between z -24.4
        // and z -23.9.
        Assert.InRange(Player.instance.transform.position.z, -24.4f, -23.9f);

        // At most 20 taps, 1.6 s apart, stopping as soon as the pirate dies.
        for (int i = 0; i < 20 && !Pirate.referances.itemBase.isDead; i++) TestGame.Tap("<Mouse>/leftButton", 1.6f);
        Script.Execute("release <Mouse>/rightButton");
        Assert.True(Pirate.referances.itemBase.isDead);
        // After six seconds the body must rest at y 1, to two decimal places.
        TestGame.Wait(6);
        Assert.Equal(1, Pirate.transform.position.y, 2);

        // Assumes a walking speed of 4 units a second and stops about 0.6 units from the body. For
        // example, a body 4.6 units away gives a walk of (4.6 - 0.6) / 4 = 1 s.
        TestGame.Walk("<Keyboard>/s", (DistanceToPirate - 0.6f) / 4);
        // E on the body opens the bag view, and Left Ctrl then takes its contents, which must
        // include the gold.
        TestGame.Tap("<Keyboard>/e", 0.5f);
        Assert.True(ViewBag.instance.IsVisible());
        TestGame.Tap("<Keyboard>/leftCtrl", 1);
        Assert.True(PlayerData.instance.Gold > 0);
        Assert.DoesNotContain(Pirate.referances.itemBase.DropItemList, item => item.Id == ItemId.Gold);
    }

    [Fact]
    public void TheJumpButtonBlocksThePiratesCutToOnePointAndTheRollButtonRolls()
    {
        ContinueAt(new Vector3(0, 1, -28), ItemId.WoodenSword);
        Script.Execute("press <Mouse>/rightButton");
        // Waits up to ten seconds for the pirate's animator to enter an attack state, then taps
        // space at once. While the sword is drawn, space must start the block on layer 1.
        Assert.True(Until(() => TestGame.Show("Pirate").Contains("Animator: Combat.Attack"), 10));
        Script.Execute("tap <Keyboard>/space");
        Assert.Contains("layer 1 SwordBlock", TestGame.Show("Player"));
        TestGame.Wait(0.7f);

        // The blocked cut costs exactly one point of the starting 100.
        Assert.Equal(99, PlayerData.instance.Health);
        Assert.True(PlayerData.instance.HasBeenBlocked);

        // A further half second passes before Left Ctrl, which must start the roll on the first
        // line of the printout.
        TestGame.Wait(0.5f);
        var from = Player.instance.transform.position;
        Script.Execute("tap <Keyboard>/leftCtrl");
        Assert.Contains("Animator: Action.Roll", TestGame.Show("Player").Split('\n')[0]);
        TestGame.Wait(0.3f);
        Assert.True(Player.instance.isRolling);
        // The roll carries the player on.
        TestGame.Wait(0.5f);
        // Within the 0.8 s after the roll starts, the player must move more than 1.5 units from
        // where he stood.
        Assert.True(Vector3.Distance(from, Player.instance.transform.position) > 1.5f);
        Script.Execute("release <Mouse>/rightButton");
    }

    [Fact]
    public void TheGunAimsShootsTheLastBulletIntoThePirateReloadsAndThenHasNoAmmunition()
    {
        // With the gun, the crosshair's CanvasGroup shows alpha 0 until aiming. While aiming, the
        // first line of the printout is the bare name, with no alpha-0 note.
        ContinueAt(new Vector3(-0.6f, 1, -35), ItemId.BasicGun);
        Assert.Contains("AimManager  CanvasGroup: alpha 0", TestGame.Show("Canvas/HUD/AimManager"));
        Script.Execute("press <Mouse>/rightButton");
        TestGame.Wait(1);
        Assert.IsType<GunAbility>(Player.instance.tps.ActiveAbility);
        Assert.StartsWith("AimManager\n", TestGame.Show("Canvas/HUD/AimManager"));

        Script.Execute("tap <Mouse>/leftButton");
        TestGame.Wait(0.2f);
        // 0.2 s after the click, the shoot animation must play on layer 4.
        Assert.Contains("layer 4 Gun.GunShoot", TestGame.Show("Player"));
        TestGame.Wait(1);
        // The single round from ContinueAt is spent, so the counter reads 0.
        Assert.Contains("Amount  TextMeshProUGUI: 0", TestGame.Show("Canvas/HUD/AmmunitionUI"));
        // The pirate's 60 health less the shot's 35 leaves 25.
        Assert.Equal(60 - 35, Pirate.Health);

        // A shot fired at once, during the reload, gets the "can't" subtitle. After four more
        // seconds, a shot with no rounds left gets the ammunition message instead.
        Script.Execute("tap <Mouse>/leftButton");
        TestGame.Wait(0.5f);
        Assert.Contains("I can't do that right now.", TestGame.Show("Canvas/HUD/SubTitleManager"));
        TestGame.Wait(4);
        Script.Execute("tap <Mouse>/leftButton");
        TestGame.Wait(0.5f);
        Script.Execute("release <Mouse>/rightButton");
        Assert.Contains("I need ammunition to do that.", TestGame.Show("Canvas/HUD/SubTitleManager"));
    }

    [Fact]
    public void AimingTheSpearDrawsItsTrajectoryAndTheThrownSpearFliesIntoThePirate()
    {
        ContinueAt(new Vector3(-0.6f, 1, -35), ItemId.BasicSpear);
        Script.Execute("press <Mouse>/rightButton");
        TestGame.Wait(3);
        Assert.IsType<SpearAbility>(Player.instance.tps.ActiveAbility);
        var line = TestGame.Show("TrajectoryManager/SpearLine");
        // The SpearLine printout reads "name  LineRenderer: N points". The number between ": " and
        // the next space must exceed 5, and the whole line is the failure message. For example,
        // "SpearLine  LineRenderer: 30 points" gives 30. int.Parse throws if the format differs.
        Assert.True(int.Parse(line.Split(": ")[1].Split(' ')[0]) > 5, line);

        Script.Execute("tap <Mouse>/leftButton");
        TestGame.Wait(1);
        Script.Execute("release <Mouse>/rightButton");

        // Once the spear has been thrown, the trajectory line is cleared to zero points.
        Assert.Contains("SpearLine  LineRenderer: 0 points", TestGame.Show("TrajectoryManager"));
        // The thrown spear ends up as a child of the pirate, and the throw takes 20 of its 60
        // health, leaving 40.
        Assert.NotNull(Pirate.GetComponentInChildren<ThrowWeapon>());
        Assert.Equal(60 - 20, Pirate.Health);
        Assert.Empty(Player.instance.RightHand.GetComponentsInChildren<Spear>());
    }

    /// <summary>Turns the camera (the mouse, half a degree a unit) to the heading from the player to the
    /// point and to the pitch given (degrees, down positive).</summary>
    static void Look(Vector3 at, float pitch)
    {
        // yaw is the signed shortest turn from the camera's current yaw to the heading Atan2(x,
        // z), where +z is 0 degrees and +x is 90. For example, a camera at 350 degrees and a point
        // due +x give DeltaAngle(350, 90) = 100.
        var to = at - Player.instance.transform.position;
        var angles = CameraController.instance.LocalEulerAngles;
        float yaw = Mathf.DeltaAngle(angles.y, Mathf.Atan2(to.x, to.z) * Mathf.Rad2Deg);
        float down = Mathf.DeltaAngle(angles.x, pitch);
        // Each degree needs two mouse units, hence the doubling. Down is negated, so a positive
        // pitch (looking down) becomes a negative mouse y. The invariant format writes a decimal
        // point whatever the culture.
        Script.Execute(System.FormattableString.Invariant($"value <Mouse>/delta {yaw * 2} {-down * 2}"));
        Host.Frame();
        // The delta is reset to zero after the one frame that applies it, otherwise the camera
        // would keep turning.
        Script.Execute("value <Mouse>/delta 0 0");
    }

    [Fact]
    public void TheCrabPinchesWhoComesNearAndASpearKillsItAndComesBackFromItsBody()
    {
        ContinueAt(new Vector3(16, 1, -7.5f), ItemId.BasicSpear);
        var crab = Object.FindObjectOfType<CrabBehaviour>();
        Script.Execute("press <Mouse>/rightButton");
        // The player stands still while the crab comes to pinch, for up to 20 s. One pinch must
        // cost exactly 5.
        Assert.True(Until(() => PlayerData.instance.Health < 100, 20));
        Assert.Equal(95, PlayerData.instance.Health);

        Script.Execute("release <Mouse>/rightButton");
        // Backs off for half a second, aims again, then waits up to 30 s for the crab to come 1.5
        // to 2.3 units away before throwing.
        Script.Execute("press <Keyboard>/s");
        TestGame.Wait(0.5f);
        Script.Execute("release <Keyboard>/s");
        Script.Execute("press <Mouse>/rightButton");
        TestGame.Wait(3);
        Assert.True(Until(() => Vector3.Distance(crab.transform.position, Player.instance.transform.position) is > 1.5f and < 2.3f, 30));
        // Turns towards the crab and looks 40 degrees down.
        Look(crab.transform.position, 40);
        Script.Execute("tap <Mouse>/leftButton");
        TestGame.Wait(1);
        Script.Execute("release <Mouse>/rightButton");

        Assert.True(crab.GetComponent<ItemBase>().isDead);
        TakeTheSpearBackFrom(crab);
    }

    [Fact]
    public void TheSnakeBitesWhoComesNearAndASpearKillsItAndComesBackFromItsBody()
    {
        ContinueAt(new Vector3(-10, 1, 7), ItemId.BasicSpear);
        // Walking 0.7 s north from z 7 brings the player within the snake's reach. One bite must
        // cost exactly 10.
        Script.Execute("press <Keyboard>/w");
        TestGame.Wait(0.7f);
        Script.Execute("release <Keyboard>/w");
        TestGame.Wait(0.5f);
        Assert.Equal(90, PlayerData.instance.Health);
        Assert.Contains("Animator: Snake_Attack", TestGame.Show("Snake"));

        // Backs off for 1.3 s, aims, and throws at the point 3 units north of the start, pitched
        // 14 degrees down.
        Script.Execute("press <Keyboard>/s");
        TestGame.Wait(1.3f);
        Script.Execute("release <Keyboard>/s");
        Script.Execute("press <Mouse>/rightButton");
        TestGame.Wait(3);
        Look(new Vector3(-10, 1, 10), 14);
        Script.Execute("tap <Mouse>/leftButton");
        TestGame.Wait(1);
        Script.Execute("release <Mouse>/rightButton");

        Assert.Contains("Animator: Snake_Dead", TestGame.Show("Snake"));
        Assert.Equal(1, PlayerData.instance.KillSnakeNumber);
        TakeTheSpearBackFrom(Script.Resolve("Snake").transform);
    }

    /// <summary>Walks up to the body the camera looks at, where E shows Loot and opens what it holds, the
    /// thrown spear, and Left Ctrl takes it back into the hotbar.</summary>
    static void TakeTheSpearBackFrom(Component body)
    {
        // Assumes 4 units a second and stops about one unit short of the body. A body 5 units away
        // gives a walk of 1 s.
        TestGame.Walk("<Keyboard>/w", (Vector3.Distance(body.transform.position, Player.instance.transform.position) - 1) / 4);
        Assert.Contains("to Loot", TestGame.Show("Canvas/HUD/InteractionPointer"));
        TestGame.Tap("<Keyboard>/e", 0.5f);
        Assert.True(ViewBag.instance.IsVisible());
        // Left Ctrl in the open bag takes the spear back into the player's inventory.
        TestGame.Tap("<Keyboard>/leftCtrl", 1);
        Assert.Contains(Inventory.instance.GetInventoryItems(), item => item.Id == ItemId.BasicSpear);
    }

    /// <summary>
    /// Searched afresh on each use, so it lists the sharks present at that moment.
    /// </summary>
    static SharkBehaviour[] Sharks => Object.FindObjectsOfType<SharkBehaviour>();

    [Fact]
    public void ASharkSwimsToTheSwimmerAndBites()
    {
        // Starts with no items, at y -0.5 in the water, where the player must be swimming.
        ContinueAt(new Vector3(-112, -0.5f, -10));
        TestGame.Wait(0.5f);
        Assert.True(Player.instance.isSwimming);

        // Within 20 s, one shark must be under 1.8 units away and in its Bite state on the base
        // layer, both in the same frame.
        Assert.True(Until(() => Sharks.Any(shark => Vector3.Distance(shark.transform.position, Player.instance.transform.position) < 1.8f
            && shark.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Bite")), 20));
        Assert.True(Player.instance.attackers.isUnderattack);
        Assert.True(PlayerData.instance.Health < 100);
    }

    [Fact]
    public void CalledFromTheShoreTheTrapDrawsASharkThatBitesItAndDies()
    {
        // Standing on the shore, the interaction pointer offers the trap, and E sets it.
        ContinueAt(new Vector3(-106.5f, -1, -15));
        TestGame.Wait(1);
        Assert.Contains("to Shark Trap", TestGame.Show("Canvas/HUD/InteractionPointer"));
        Script.Execute("tap <Keyboard>/e");

        // The trap object must vanish within 30 s. 5.5 s later a shark kill is counted, and one
        // shark now carries the DeadShark item id.
        Assert.True(Until(() => Object.FindObjectOfType<SharkTrap>() == null, 30));
        TestGame.Wait(5.5f);
        Assert.Equal(1, PlayerData.instance.KillSharkNumber);
        Assert.Contains(Sharks.Select(shark => shark.GetComponent<ItemBase>().itemId), id => id == ItemId.DeadShark);
    }

    [Fact]
    public void SharksAndSnakesSwitchedOffInTheMenusGameplaySettingsLeaveThePlayerAlone()
    {
        const string menu = "Canvas/MenuHUD/";
        TestGame.MainMenu();
        // Builds the save by hand, with a fresh PlayerData, experience 1 and a spot in the water.
        // The menu is then reloaded with keepSave so that Continue uses this save.
        PlayerData.Init(new PlayerData());
        PlayerData.instance.Experience = 1;
        PlayerData.instance.Position = Converter.ToVector3Data(new Vector3(-103, -0.5f, -10));
        SaveSystem.SavePlayer();
        TestGame.MainMenu(keepSave: true);
        TestGame.Click(menu + "MenuPanel/MainPanel/Settings");
        TestGame.Click(menu + "SettingsPanel/Gameplay");
        // Each click toggles the setting from on to off, and the shark label must then read Off.
        TestGame.Click(menu + "GameplaySettingsPanel/SharkAvaible");
        TestGame.Click(menu + "GameplaySettingsPanel/SnakeAvaible");
        try
        {
            Assert.Contains("Shark: Off", TestGame.Show(menu + "GameplaySettingsPanel/SharkAvaible"));
            TestGame.Click(menu + "GameplaySettingsPanel/Back");
            TestGame.Click(menu + "SettingsPanel/Back");
            TestGame.Click(menu + "MenuPanel/MainPanel/Continue");
            TestGame.WaitForScene(Keys.Scenes.Base);
            Assert.True(Until(() => GameManager.instance.isLoaded, 10));
            // The positions are kept in the order FindObjectsOfType gives. The later comparison
            // matches element by element, so that order must stay the same between the two calls.
            var start = Sharks.Select(shark => shark.transform.position).ToArray();

            // Fifteen seconds in the water: every shark must be exactly where it started, and
            // nothing attacks the player.
            TestGame.Wait(15);
            Assert.Equal(start, Sharks.Select(shark => shark.transform.position));
            Assert.False(Player.instance.attackers.isUnderattack);

            // A second Continue moves the player to the snake's spot with the settings as saved.
            // Walking past the snake for 1.5 s must leave health at 100.
            TestGame.Continue(p => p.Position = Converter.ToVector3Data(new Vector3(-10, 1, 7)));
            Script.Execute("press <Keyboard>/w");
            TestGame.Wait(1.5f);
            Script.Execute("release <Keyboard>/w");
            Assert.Equal(100, PlayerData.instance.Health);
        }
        finally
        {
            // Puts both dangers back on and saves, so the tests after this one see the defaults.
            SettingsManager.instance.gameSetting.sharks = SettingsManager.instance.gameSetting.snakes = OnOffNull.On;
            SettingsManager.instance.Save();
        }
    }

    [Fact]
    public void SeagullsFlyOffWhenThePlayerComesNearAndLandAgain()
    {
        ContinueAt(new Vector3(8, 1, 8));
        // The gulls and their landing points are recorded before the player moves.
        var gulls = Object.FindObjectsOfType<SeagullController>();
        var perches = Object.FindObjectsOfType<SeagullLandingPoint>().Select(point => point.position).ToArray();
        Script.Execute("press <Keyboard>/w");
        TestGame.Wait(1.5f);
        Script.Execute("release <Keyboard>/w");
        TestGame.Wait(1);
        // After 1.5 s walking north plus a second more, every gull must be above y 3.
        Assert.All(gulls, gull => Assert.True(gull.transform.position.y > 3));

        Script.Execute("press <Keyboard>/s");
        TestGame.Wait(3);
        Script.Execute("release <Keyboard>/s");
        // After walking back south for 3 s, up to 60 s for any gull to sit within 0.1 units of any
        // recorded landing point.
        Assert.True(Until(() => gulls.Any(gull => perches.Any(perch => Vector3.Distance(perch, gull.transform.position) < 0.1f)), 60));
    }

    [Fact]
    public void TheDungeonsBladesFireAndSpikesHurtThePlayerWhoWalksThrough()
    {
        ContinueAt(new Vector3(30, 1, 22));
        var hits = new System.Collections.Generic.List<float>();
        float health = 100;
        Script.Execute("press <Keyboard>/w");
        // W is held for 480 frames, which is 8 s at 60 frames a second.
        for (int i = 0; i < 8 * 60; i++)
        {
            Host.Frame();
            // Compared with the previous frame, so damage spread over several frames gives one
            // recorded z for each of those frames.
            if (PlayerData.instance.Health < health) hits.Add(Player.instance.transform.position.z);
            health = PlayerData.instance.Health;
        }
        Script.Execute("release <Keyboard>/w");

        // The failure message lists the z of each hit. There must be at least two hits, and the
        // player must get past z 50.
        Assert.True(hits.Count >= 2, string.Join(", ", hits));
        Assert.True(Player.instance.transform.position.z > 50);
    }

    [Fact]
    public void TheFireTrapBurnsWhoStandsInItAgainEachTimeItFlaresUp()
    {
        ContinueAt(new Vector3(30, 1, 44));
        TestGame.Wait(3);
        // The first 3 s in the fire must hurt. The next 4 s must hurt again, below that first
        // value, so the trap burns more than once.
        float afterFirst = PlayerData.instance.Health;
        Assert.True(afterFirst < 100);

        TestGame.Wait(4);
        Assert.True(PlayerData.instance.Health < afterFirst);
    }

    [Fact]
    public void DyingInAFightLoadsTheLastSave()
    {
        TestGame.Continue(p =>
        {
            p.Position = Converter.ToVector3Data(new Vector3(30, 1, 50));
            // One point of health where the dungeon's dangers reach the player.
            p.Health = 1;
        });
        // Within 5 s the player dies, and the hint shows the death message.
        Assert.True(Until(() => Player.instance.isDead, 5));
        Assert.Contains("Your destiny is broken", TestGame.Show("Canvas/HUD/HintManager"));

        // Up to 10 s for the game to reload with a live player. He must stand at the saved (30, 1,
        // 50) with 35 health, not the 1 written into the save.
        Assert.True(Until(() => GameManager.instance.isLoaded && !Player.instance.isDead, 10));
        Assert.Equal(new Vector3(30, 1, 50), Player.instance.transform.position);
        Assert.Equal(35, PlayerData.instance.Health);
    }
}
