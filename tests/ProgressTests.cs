/*
 * Plays progression features end to end: skill tree, achievements, fishing, treasure maps, world
 * map, photo mode and appearance. Each test seeds a save through TestGame.Continue, often filled
 * by Save, or starts a new game. It then drives input with Script.Execute, runs time with
 * Host.Frames or TestGame.Wait, and asserts on the game's singletons and on what TestGame.Show
 * prints.
 */
using System.IO;
using System.Linq;
using Common;
using Models;
using StandIn;
using UnityEngine;
using Xunit;

public class ProgressTests
{
    /// <summary>
    /// Fills the PlayerData that Continue then saves: position, a rotation of yaw degrees about the
    /// vertical axis only, and items appended to the inventory.
    /// </summary>
    static void Save(PlayerData p, Vector3 position, float yaw, params ItemData[] inventory)
    {
        p.Position = Converter.ToVector3Data(position);
        p.Rotation = Converter.ToQuaternionData(Quaternion.Euler(0, yaw, 0));
        p.inventory.AddRange(inventory);
    }

    [Fact]
    public void TheSkillTreeSpendsAPointOnASkillWhoseParentsAreLearntAndTheSkillTakesEffect()
    {
        // Cursed with two points at hour 22, the loaded player must be in bone mode and unable to
        // swim, which the LearnSwimming purchase later lifts.
        TestGame.Continue(p =>
        {
            p.HasBeenCursed = true;
            p.AvaibleSkillTreePoints = 2;
            p.DayTime = 22;
        });
        Assert.True(Player.instance.isBoneModeActive);
        Assert.True(Player.instance.swimAbility.IsSkeletonAndCanNotSwimming);

        // Three taps, two frames apart, must leave the skill tree open with the saved 2 points
        // shown.
        foreach (var key in new[] { "tab", "period", "period" })
        {
            Script.Execute("tap <Keyboard>/" + key);
            Host.Frames(2);
        }
        Assert.True(SkillTreePanelManager.instance.IsVisible());
        Assert.Contains("Amount  TextMeshProUGUI: 2", TestGame.Show("Canvas/HUD/SkillPointManager"));

        // FullTransformationControl needs LearnCombat first.
        Script.Execute("hover Canvas/HUD/SkillTreePanelManager/FullTransformationControl");
        Host.Frames(2);
        Assert.Contains("Cost: 2", TestGame.Show("Canvas/HUD/SkillTreePanelManager/Popup"));
        // A skill with an unlearnt parent is refused: it stays unlearnt, both points remain and a
        // subtitle refuses the action.
        Script.Execute("tap <Mouse>/leftButton");
        Host.Frames(2);
        Assert.DoesNotContain(SkillId.FullTransformationControl, PlayerData.instance.ActivetedSkills);
        Assert.Equal(2, PlayerData.instance.AvaibleSkillTreePoints);
        Assert.Contains("I can't do that", TestGame.Show("Canvas/HUD/SubTitleManager"));

        // LearnSwimming is bought: points fall from 2 to 1, its icon shows as learnt and, a second
        // later, the HUD counter reads 1 and swimming is allowed.
        Script.Execute("hover Canvas/HUD/SkillTreePanelManager/LearnSwimming");
        Host.Frames(2);
        Script.Execute("tap <Mouse>/leftButton");
        Host.Frames(2);
        Assert.Contains(SkillId.LearnSwimming, PlayerData.instance.ActivetedSkills);
        Assert.Equal(1, PlayerData.instance.AvaibleSkillTreePoints);
        Assert.Contains("sprite learnt", TestGame.Show("Canvas/HUD/SkillTreePanelManager/LearnSwimming"));
        TestGame.Wait(1);
        Assert.Contains("Amount  TextMeshProUGUI: 1", TestGame.Show("Canvas/HUD/SkillPointManager"));
        Assert.False(Player.instance.swimAbility.IsSkeletonAndCanNotSwimming);
    }

    [Fact]
    public void AchievementsReachSteamOnlyInTheFullGameAndOnce()
    {
        // The mark makes Logged count only this test's lines; outside the full game no
        // SteamUserStats line may appear.
        int from = Log.Lines.Count;
        TestGame.NewGame();
        Assert.Equal(0, TestGame.Logged(from, "SteamUserStats"));

        // The full game is any game type but Demo and Prologue.
        TestGame.InTheFullGame(() =>
        {
            TestGame.NewGame();
            TestGame.NewGame();
        });
        Assert.Equal(1, TestGame.Logged(from, "achievement TheJourneyBegins unlocked"));
        Steamworks.SteamUserStats.GetAchievement("TheJourneyBegins", out bool achieved);
        Assert.True(achieved);
    }

    [Fact]
    public void AFishPlayedToTheCatchIsCaughtAndAFailedPlayLosesIt()
    {
        // A fishing rod at (-40, -0.2, 104); the minigame's marker and fish rectangles are kept
        // for the loop below.
        TestGame.Continue(p => Save(p, new Vector3(-40, -0.2f, 104), 0, new ItemData(ItemId.FishingRod, 1, 20)));
        var marker = Script.Resolve("Canvas/HUD/FishingGameManager/canvas/Marker").GetComponent<RectTransform>();
        var fish = Script.Resolve("Canvas/HUD/FishingGameManager/canvas/Fish").GetComponent<RectTransform>();

        Script.Execute("tap <Mouse>/leftButton");
        TestGame.Wait(2.2f);
        Assert.True(FishingGameManager.instance.IsVisible());
        // The player watches the fish and holds the aim button while the marker is below it.
        for (int i = 0; i < 900 && !FishingGameManager.instance.isRightTimeToCatch; i++)
        {
            // Holds the right button while the marker is below the fish, one frame a step, for at
            // most 900 frames or until it is time to catch.
            Script.Execute((marker.anchoredPosition.y < fish.anchoredPosition.y ? "press" : "release") + " <Mouse>/rightButton");
            Host.Frame();
        }
        Script.Execute("release <Mouse>/rightButton");
        Assert.Contains("Catch", TestGame.Show("Canvas/HUD/FishingGameManager"));
        // The catch tap yields one raw fish, one counted kill and a pickup notice.
        Script.Execute("tap <Mouse>/leftButton");
        TestGame.Wait(2.5f);
        Assert.False(FishingGameManager.instance.IsVisible());
        Assert.Equal(1, Inventory.instance.GetTotalAmountOf(ItemId.RawFish));
        Assert.Equal(1, PlayerData.instance.KillFishNumber);
        Assert.Contains("Raw Fish", TestGame.Show("Canvas/HUD/PickupManager"));

        // A second cast ended by holding S: the minigame closes, fishing stops and both counts
        // stay at 1.
        Script.Execute("tap <Mouse>/leftButton");
        TestGame.Wait(2.2f);
        Assert.True(FishingGameManager.instance.IsVisible());
        Script.Execute("press <Keyboard>/s");
        TestGame.Wait(0.3f);
        Script.Execute("release <Keyboard>/s");
        TestGame.Wait(1.5f);
        Assert.False(FishingGameManager.instance.IsVisible());
        Assert.False(Player.instance.isFishing);
        Assert.Equal(1, Inventory.instance.GetTotalAmountOf(ItemId.RawFish));
        Assert.Equal(1, PlayerData.instance.KillFishNumber);
    }

    [Fact]
    public void ATreasureMapShowsItsTreasureWhichTheShovelDigsUpToItsLoot()
    {
        // Pressing E at (-40, 1, 3.9) marks the chest Founded, records the map and opens the world
        // map over (-44, 14).
        TestGame.Continue(p => Save(p, new Vector3(-40, 1, 3.9f), 0));
        var treasure = Object.FindObjectOfType<HiddenTreasureChest>();
        TestGame.Wait(0.6f);
        Script.Execute("tap <Keyboard>/e");
        TestGame.Wait(1.5f);
        Assert.Equal(TreasureMapState.Founded, treasure.state);
        Assert.True(WorldMapManager.instance.IsVisible());
        Assert.Contains("WorldMapCamera  at (-44.00, 500.00, 14.00)", TestGame.Show("WorldMapCamera"));
        Assert.Contains(TreasureMapId.Zone01Beach, PlayerData.instance.FoundTreasureMaps);

        // Saved as found, the treasure is found on Continue; the shovel digs it up there.
        TestGame.Continue(p =>
        {
            // Reloaded at that spot with a shovel and the map found, the chest loads as Founded.
            Save(p, new Vector3(-44, 1, 14), 0, new ItemData(ItemId.Shovel, 1, 30));
            p.FoundTreasureMaps.Add(TreasureMapId.Zone01Beach);
        });
        treasure = Object.FindObjectOfType<HiddenTreasureChest>();
        Assert.Equal(TreasureMapState.Founded, treasure.state);
        // Digging completes it: the chest is recorded, a chest clone appears and the signal is
        // gone.
        Script.Execute("tap <Mouse>/leftButton");
        TestGame.Wait(2.5f);
        Assert.Equal(TreasureMapState.Completed, treasure.state);
        Assert.Contains(TreasureMapId.Zone01Beach, PlayerData.instance.CompletedTreasureMaps);
        Assert.Contains("TreasureChest(Clone)", TestGame.Show("HiddenTreasure_Zone01"));
        Assert.DoesNotContain("TreasureSignal", TestGame.Show("HiddenTreasure_Zone01"));

        // E opens the chest and left Ctrl takes its loot; gold is only checked to lie between 20
        // and 60.
        TestGame.Wait(0.6f);
        Script.Execute("tap <Keyboard>/e");
        Host.Frames(2);
        Assert.Contains("Treasure Chest", TestGame.Show("Canvas/HUD/ViewBag"));
        Script.Execute("tap <Keyboard>/leftCtrl");
        Host.Frames(2);
        Assert.InRange(PlayerData.instance.Gold, 20, 60);

        // Saved as dug up, it stays so on Continue, with nothing left to find.
        TestGame.Continue(p =>
        {
            p.FoundTreasureMaps.Add(TreasureMapId.Zone01Beach);
            p.CompletedTreasureMaps.Add(TreasureMapId.Zone01Beach);
        });
        Assert.Equal(TreasureMapState.Completed, Object.FindObjectOfType<HiddenTreasureChest>().state);
        Assert.DoesNotContain("TreasureSignal", TestGame.Show("HiddenTreasure_Zone01"));
    }

    [Fact]
    public void TheWorldMapShowsTheVisitedZonesOverThePlayerMovesZoomsAndCloses()
    {
        TestGame.Continue(p =>
        {
            // The map flag lets M open the map, with its camera at height 500 over the player's
            // (10, 20).
            Save(p, new Vector3(10, 1, 20), 0);
            p.IsMapAvaible = true;
        });
        Script.Execute("tap <Keyboard>/m");
        Host.Frames(2);
        Assert.True(WorldMapManager.instance.IsVisible());
        Assert.Contains("WorldMapCamera  at (10.00, 500.00, 20.00)", TestGame.Show("WorldMapCamera"));
        // The second zone, absent from the save's visited list, is listed as inactive.
        var zones = TestGame.Show("GameManager/WorldMapZones");
        Assert.Contains("\n  Zone01\n", zones);
        Assert.Contains("\n  Zone02 (inactive)\n", zones);

        // Holding D pans the camera beyond x 50 while the player stays put; one scroll up sets the
        // size to 250 less 35.
        Script.Execute("press <Keyboard>/d");
        TestGame.Wait(0.2f);
        Script.Execute("release <Keyboard>/d");
        var camera = Script.Resolve("WorldMapCamera").GetComponent<Camera>();
        Assert.True(camera.transform.position.x > 50);
        Assert.Equal(new Vector3(10, 1, 20), Player.instance.transform.position);
        Script.Execute("value <Mouse>/scroll 0 1");
        Host.Frames(2);
        Assert.Equal(250 - 35, camera.orthographicSize);

        // Escape closes the map without opening the in-game menu.
        Script.Execute("tap <Keyboard>/escape");
        Host.Frames(2);
        Assert.False(WorldMapManager.instance.IsVisible());
        Assert.False(MenuHUD.instance.IsVisible());
    }

    [Fact]
    public void WithoutTheMapFoundMOpensNoMap()
    {
        TestGame.NewGame();
        // A new game has no map, so M is refused with a subtitle.
        Script.Execute("tap <Keyboard>/m");
        Host.Frames(2);
        Assert.False(WorldMapManager.instance.IsVisible());
        Assert.Contains("I can't do that right now", TestGame.Show("Canvas/HUD/SubTitleManager"));
    }

    [Fact]
    public void PhotoModeHidesTheHudFreesTheCameraAndSavesAPhoto()
    {
        TestGame.NewGame();
        // Resolved and marked before photo mode starts, so the checks below see the camera's start
        // and only the new log lines.
        var camera = Script.Resolve("CameraRig/PhotoModeCamera").transform;
        int from = Log.Lines.Count;

        // P hides the HUD and stops time; W moves the photo camera more than a unit forward while
        // the player stays at the start.
        Script.Execute("tap <Keyboard>/p");
        Host.Frames(2);
        var start = camera.position;
        Assert.Contains("HUD  CanvasGroup: alpha 0", TestGame.Show("Canvas/HUD"));
        Assert.Equal(0, Time.timeScale);
        Script.Execute("press <Keyboard>/w");
        TestGame.Wait(0.5f);
        Script.Execute("release <Keyboard>/w");
        Assert.True(camera.position.z > start.z + 1);
        Assert.Equal(new Vector3(0, 1, 0), Player.instance.transform.position);

        // Exactly one PNG in persistentDataPath must be named in a later log line saying it was
        // added to the library.
        Script.Execute("tap <Keyboard>/space");
        Host.Frames(3);
        Assert.Single(Directory.GetFiles(Application.persistentDataPath, "*.png"), f => Log.Lines.Skip(from).Any(l => l.Contains(f) && l.Contains("added to the library")));

        // Escape restores the HUD, returns the camera within 0.5 of its start, opens no menu and
        // runs time again.
        Script.Execute("tap <Keyboard>/escape");
        Host.Frames(2);
        Assert.DoesNotContain("HUD  CanvasGroup: alpha 0", TestGame.Show("Canvas/HUD"));
        Assert.True(Vector3.Distance(start, camera.position) < 0.5f);
        Assert.False(MenuHUD.instance.IsVisible());
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void TheAppearancePanelChangesTheLookWhichIsSavedAndLoaded()
    {
        // Facing yaw 180 at (-40, 1, -3.9), E opens the appearance panel.
        TestGame.Continue(p => Save(p, new Vector3(-40, 1, -3.9f), 180));
        const string panel = "Canvas/HUD/CCManager/panel/";
        try
        {
            TestGame.Wait(0.6f);
            Script.Execute("tap <Keyboard>/e");
            Host.Frames(2);
            Assert.True(CCManager.instance.IsVisible());
            // Hair reads 2 / 3 and body type 1 / 2 after the two clicks, and the male body is then
            // inactive.
            TestGame.Click(panel + "MaleHair/Right");
            TestGame.Click(panel + "ChangeBodyType");
            Assert.Contains("Value  TextMeshProUGUI: 2 / 3", TestGame.Show(panel + "MaleHair"));
            Assert.Contains("BodyType  TextMeshProUGUI: 1 / 2", TestGame.Show(panel + "BodyType"));
            TestGame.Click(panel + "Close");
            Assert.False(CCManager.instance.IsVisible());
            Assert.Contains("MaleBody (inactive)", TestGame.Show("Player/Model"));

            // A fresh save on Continue keeps the changed look, so the look does not come from the
            // PlayerData the setup writes.
            TestGame.Continue(p => Save(p, new Vector3(-40, 1, -3.9f), 180));
            Assert.Contains("MaleBody (inactive)", TestGame.Show("Player/Model"));
            TestGame.Wait(0.6f);
            Script.Execute("tap <Keyboard>/e");
            Host.Frames(2);
            Assert.Contains("Value  TextMeshProUGUI: 2 / 3", TestGame.Show(panel + "MaleHair"));
        }
        finally
        {
            // Resets IsFemale and saves the settings even if an assert failed, since later tests
            // share the engine.
            SettingsManager.instance.gameSetting.IsFemale = false;
            SettingsManager.instance.Save();
        }
    }
}
