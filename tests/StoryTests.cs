// The story's jobs, each from the start as the player plays it: a save of a player standing at the job's
// place (Continue), then keys; the full game's path with its game type set in the test's own setup.
using System.Linq;
using Common;
using Models;
using StandIn;
using UnityEngine;
using Xunit;
using static TestGame;

public class StoryTests
{
    /// <summary>
    /// Jail sits 20 m east and 20 m north of the second island's origin and 1 m up. Realm and
    /// Temple are fixed world points that the tests below offset to stand the player by each
    /// interaction.
    /// </summary>
    static readonly Vector3 Jail = BaseScene.SecondIslandPosition + new Vector3(20, 1, 20);
    static readonly Vector3 Realm = new Vector3(55, 101, -50);
    static readonly Vector3 Temple = new Vector3(30, 1, -40);

    /// <summary>Continue as a player at that place facing the bearing, holding the first of these items,
    /// the setup giving the rest of its state.</summary>
    static void ContinueAt(Vector3 position, float bearing, System.Action<PlayerData> setup, params ItemId[] items)
    {
        // The lambda edits the player's saved data before play resumes from it, so every test
        // starts from a fresh save rather than from the previous test's state.
        TestGame.Continue(p =>
        {
            p.Position = Converter.ToVector3Data(position);
            p.Rotation = Converter.ToQuaternionData(Quaternion.Euler(0, bearing, 0));
            // Replaces the whole inventory. Each id becomes one ItemData with amount 1, so a test
            // holds exactly the items it lists, in that order.
            p.inventory = items.Select(id => new ItemData(id, 1, 0)).ToList();
            // Any x beyond half the second island's x counts as that island's zone. Jail, at
            // SecondIslandPosition.x + 20, gets Zone02. Other spots keep the save's own zone.
            if (position.x > BaseScene.SecondIslandPosition.x / 2) p.LastZoneId = ZoneId.Zone02;
            // Setup runs last, so a test's own values override the position, inventory and zone
            // set above.
            setup(p);
        });
        // The pointer finds what is near twice a second.
        TestGame.Wait(0.6f);
    }

    /// <summary>As ContinueAt, in the full game.</summary>
    static void ContinueInTheFullGame(Vector3 position, float bearing, System.Action<PlayerData> setup, params ItemId[] items) =>
        InTheFullGame(() => ContinueAt(position, bearing, setup, items));

    static GameObject Find(string path) => Script.Resolve(path);

    /// <summary>
    /// Amount of the one objective record with that id, or 0 when the player has none.
    /// SingleOrDefault throws if two records share the id.
    /// </summary>
    static int Progress(int objective) => PlayerData.instance.QuestObjectiveProgress.SingleOrDefault(q => q.Id == objective)?.Amount ?? 0;

    [Fact]
    public void ACutsceneHidesTheHudLocksThePlayerShowsItsSubtitleShakesAndVibratesThenGivesControlBack()
    {
        ContinueAt(Temple + new Vector3(5, 0, -4.4f), 0, p => { });
        // Logged counts only lines written after this index, so earlier log output can't satisfy
        // the motor checks.
        int from = Log.Lines.Count;
        // Played with a gamepad, whose west button interacts.
        Tap("<Gamepad>/buttonWest", 1.5f);

        // Alpha 0 means the HUD is hidden while the cutscene runs.
        Assert.Equal(0, GameCanvasManager.instance.GetComponent<CanvasGroup>().alpha);
        Assert.True(Player.instance.GetMovementLock());
        Assert.Contains("I can't do that.", TestGame.Show("Canvas/HUD/SubTitleManager"));
        // A nonzero roll on the main camera is the shake.
        Assert.NotEqual(0, BaseScene.Find<CameraController>().transform.Find("Main Camera").localEulerAngles.z);
        // Exactly one line, so the vibration starts once and isn't repeated.
        Assert.Equal(1, TestGame.Logged(from, "Gamepad: motors at 0.5, 0.5"));

        // Five more seconds passes the cutscene's end. Control, HUD and motors must all be back.
        TestGame.Wait(5);
        Assert.Equal(1, GameCanvasManager.instance.GetComponent<CanvasGroup>().alpha);
        Assert.False(Player.instance.GetMovementLock());
        Assert.Equal(1, TestGame.Logged(from, "Gamepad: motors at 0, 0"));
    }

    [Fact]
    public void TheJailKeyOpensJacksCellTheCurseFallsIsSavedAndInTheDemoEndsIt()
    {
        ContinueAt(Jail + new Vector3(0.6f, 0, -3.8f), 0, p =>
        {
            p.Level = 8;
            p.ActiveQuestIds.Add(QuestId.Quest18);
        }, ItemId.JailKey);
        // The daughter's cell can't be used until the curse has fallen.
        var cell = Find("Island_Zone02/Jail/DaughtersCellDoor").GetComponent<InteractionInfo>();
        Assert.True(cell.isDisabled);

        // One press starts the curse sequence, and 6.5 s is left for it to finish before the
        // checks.
        Tap("<Keyboard>/e", 6.5f);
        Assert.True(PlayerData.instance.HasBeenCursed);
        Assert.Equal(1, Progress(9));
        // The curse leaves the clock within the first tenth of an hour after 18:00.
        Assert.InRange(TimeManager.instance.HourOfDay, 18, 18.1f);
        // The jail door now holds a Lock item, and the lock's collider is off.
        Assert.Equal(ItemId.Lock, Find("Island_Zone02/Jail/JailDoor").GetComponent<ItemBase>().item.Id);
        Assert.False(Find("Island_Zone02/Jail/JailDoorLock").GetComponent<Collider>().enabled);
        // Read back from the save on disk, not from memory, so the curse must already have been
        // written.
        Assert.True(SaveSystem.LoadPlayer().HasBeenCursed);
        // The daughter's cell opens to the cursed player.
        Assert.False(cell.isDisabled);

        TestGame.Wait(9);
        // Show lists inactive objects with "(inactive)" after the name. A bare "MainPanel" line
        // means the end-of-demo panel is shown.
        Assert.Contains("MainPanel\n", TestGame.Show("Canvas/EndOfDemoMsg"));
    }

    [Fact]
    public void CursedTheFormFollowsTheHourXChangesItAndZPlaysTheDeathTrick()
    {
        // Full game, so the demo end seen above doesn't stop play here.
        ContinueInTheFullGame(new Vector3(25, 1, -25), 0, p =>
        {
            p.Level = 20;
            p.HasBeenCursed = true;
            // Three hundredths of an hour before 18:00. The 4 s wait below carries the clock past
            // 18, which turns on the bone form.
            p.DayTime = 17.97f;
            p.ActivetedSkills.Add(SkillId.FullTransformationControl);
            p.ActivetedSkills.Add(SkillId.DeathTrick);
        });
        Assert.False(Player.instance.isBoneModeActive);

        TestGame.Wait(4);
        Assert.True(TimeManager.instance.HourOfDay > 18);
        Assert.True(Player.instance.isBoneModeActive);
        Assert.Contains("BoneModel\n", TestGame.Show("Player"));

        // Each X press flips the form, so two presses return it to bone mode.
        Tap("<Keyboard>/x");
        Assert.False(Player.instance.isBoneModeActive);
        Assert.Contains("BoneModel (inactive)", TestGame.Show("Player"));
        Tap("<Keyboard>/x");
        Assert.True(Player.instance.isBoneModeActive);

        // Z needs the bone form and the DeathTrick skill, both set above.
        Tap("<Keyboard>/z", 0.5f);
        Assert.Contains("Action.DeathTrickFall", TestGame.Show("Player"));
        Assert.True(PlayerData.instance.HasBeenUsedDeathTrick);
    }

    [Fact]
    public void TheStoneRuneGateRefusesWithoutItsKeyAndWithItPlaysItsCutsceneShowsThePortalAndIsUsedNoMore()
    {
        var at = new Vector3(50, 1, -29.4f);
        // The first run holds nothing, so the gate must refuse.
        ContinueAt(at, 180, p => { });
        // Counting from here means only the refusal's own log line counts.
        int from = Log.Lines.Count;
        Tap("<Keyboard>/e");
        Assert.Equal(1, TestGame.Logged(from, "I need a key."));
        Assert.Contains("I need Rune Symbol of Dark.", TestGame.Show("Canvas/HUD/SubTitleManager"));
        Assert.False(Find("Island_Zone01/CursedGatePortal").activeSelf);

        // The rune symbol of dark is the smugglers' (Quest33), whose holder is past level 24.
        ContinueAt(at, 180, p => p.Level = 25, ItemId.RuneSymbolOfDark);
        // Later checks read state from this gate object after its cutscene.
        var gate = Find("Island_Zone01/StoneRuneGate");
        Tap("<Keyboard>/e");
        Assert.Contains("StoneRuneGateTimeline Playing", TestGame.Show("Island_Zone01/StoneRuneGateTimeline"));
        Assert.True(Find("Island_Zone01/CursedGatePortal").activeSelf);
        // The gate is disabled at once, so a second press can't replay the cutscene.
        Assert.True(gate.GetComponent<InteractionInfo>().isDisabled);

        TestGame.Wait(6);
        Assert.True(gate.GetComponent<ItemBase>().hidenForPointer);
        // The gate's saved record becomes an update, so its used state is written with the zone.
        Assert.Equal(ItemDataType.Update, gate.GetComponent<SaveDataObject>().saveDataItem.DataType);
    }

    [Fact]
    public void TheTemplesSymbolsHungInOrderOpenTheCursedDungeonAndInAWrongOrderFall()
    {
        // The right order. The first pass hangs it reversed to fail, the second hangs it as listed
        // to succeed.
        var order = new[] { ItemId.TempleSymbolLion, ItemId.TempleSymbolRunner, ItemId.TempleSymbolWorrior, ItemId.TempleSymbolMonster };
        foreach (var right in new[] { false, true })
        {
            var held = right ? order : order.Reverse().ToArray();
            ContinueAt(Temple + new Vector3(-3, 0, -4.4f), 0, p => { }, held);
            // WallNail0 is the nail beside the start spot, where the first symbol is hung.
            var nail = Find("Island_Zone01/Temple/WallNail0");

            // Each symbol in hand is hung on the nail the player stands by, then the next slot, two metres
            // to the right, the next nail; the lever is the last.
            foreach (var symbol in held)
            {
                Tap("<Keyboard>/e");
                // Hanging takes the symbol out of the inventory.
                Assert.Equal(0, Inventory.instance.GetTotalAmountOf(symbol));
                Tap("<Keyboard>/period");
                // Half a second of walking right reaches the next nail.
                Walk("<Keyboard>/d", 0.5f);
            }
            // Single also asserts that exactly one first-held symbol hangs on nail 0.
            var placed = Object.FindObjectsOfType<ItemBase>().Single(i => i.itemId == held[0] && i.transform.position == nail.transform.position);
            // A hung symbol is saved as an inserted item.
            Assert.Equal(ItemDataType.Insert, placed.GetComponent<SaveDataObject>().saveDataItem.DataType);
            // After four half-second walks the player stands at the lever.
            Tap("<Keyboard>/e");

            var temple = TestGame.Show("Island_Zone01/Temple");
            if (right)
            {
                Assert.Contains("TempleSucceedTimeline Playing", temple);
                TestGame.Wait(6);
                // After success the nails are gone, and the lever and gate can no longer be used.
                Assert.False(nail.activeSelf);
                Assert.True(Find("Island_Zone01/Temple/Lever").GetComponent<InteractionInfo>().isDisabled);
                Assert.True(Find("Island_Zone01/Temple/CursedDungeonGate").GetComponent<ItemBase>().hidenForPointer);
            }
            else
            {
                Assert.Contains("TempleFailedTimeline Playing", temple);
                // On failure the symbols are released: pointable again, and their physics no
                // longer kinematic, so they fall.
                Assert.False(placed.hidenForPointer);
                Assert.False(placed.GetComponent<Rigidbody>().isKinematic);
                Assert.False(nail.GetComponent<ItemBase>().hidenForPointer);
                TestGame.Wait(6);
                // The first lies on the temple's floor below its nail, where it is picked up again.
                Assert.True(placed.transform.position == Temple + new Vector3(-3, 0.25f, -4.5f));
                // Two seconds back left returns to the first nail, above where the symbol fell.
                Walk("<Keyboard>/a", 2f);
                Tap("<Keyboard>/e", 1.5f);
                Assert.Equal(1, Inventory.instance.GetTotalAmountOf(held[0]));
            }
        }
    }

    [Fact]
    public void TheTemplesSymbolsLeftOnTheFloorAfterAFailNoLongerCountAsHung()
    {
        // The last two hung the wrong way round.
        var held = new[] { ItemId.TempleSymbolLion, ItemId.TempleSymbolRunner, ItemId.TempleSymbolMonster, ItemId.TempleSymbolWorrior };
        ContinueAt(Temple + new Vector3(-3, 0, -4.4f), 0, p => { }, held);
        foreach (var symbol in held)
        {
            Tap("<Keyboard>/e");
            Tap("<Keyboard>/period");
            Walk("<Keyboard>/d", 0.5f);
        }
        // Six seconds lets the failed cutscene drop the symbols before the pickups.
        Tap("<Keyboard>/e", 6);
        Assert.Contains("TempleFailedTimeline Playing", TestGame.Show("Island_Zone01/Temple"));

        // Only the last two are picked up from the floor, each in hand as it is taken, and hung right; the
        // first two still lie there.
        Walk("<Keyboard>/a", 1);
        Tap("<Keyboard>/e", 1.5f);
        Walk("<Keyboard>/d", 0.5f);
        Tap("<Keyboard>/e", 1.5f);
        Tap("<Keyboard>/comma");
        Tap("<Keyboard>/e");
        Tap("<Keyboard>/period");
        Walk("<Keyboard>/a", 0.5f);
        Tap("<Keyboard>/e");
        Walk("<Keyboard>/d", 1);
        Tap("<Keyboard>/e");

        // Both rehung symbols left the inventory.
        Assert.Equal(0, Inventory.instance.GetTotalAmountOf(ItemId.TempleSymbolWorrior));
        Assert.Equal(0, Inventory.instance.GetTotalAmountOf(ItemId.TempleSymbolMonster));
        // The first two still lie on the floor, so the rehung pair alone doesn't make a right
        // order.
        Assert.DoesNotContain("TempleSucceedTimeline Playing", TestGame.Show("Island_Zone01/Temple"));
        Assert.False(Find("Island_Zone01/Temple/Lever").GetComponent<InteractionInfo>().isDisabled);
    }

    [Fact]
    public void TheCursedFountainOpensToThePlayerWhoPicksUpTheMedallion()
    {
        ContinueAt(Realm + new Vector3(2, 0, -1.5f), 180, p => { });
        var fountain = Find("Island_Zone01/CursedRealm/CursedFountain").GetComponent<InteractionInfo>();
        // Waits a second so the fountain's state is set before it is checked.
        TestGame.Wait(1);
        Assert.True(fountain.isDisabled);

        // Picking up the medallion in front of the player opens the fountain.
        Tap("<Keyboard>/e", 1.5f);
        Assert.Equal(1, Inventory.instance.GetTotalAmountOf(ItemId.CursedMedallion));
        Assert.False(fountain.isDisabled);
    }

    [Fact]
    public void ThePortalOfTheOpenedGateTakesThePlayerToTheCursedRealmInTheDarkAndCountsTheGatesUse()
    {
        ContinueAt(new Vector3(50, 1, -29.4f), 180, p =>
        {
            p.Level = 25;
            p.ActiveQuestIds.Add(QuestId.Quest34);
        }, ItemId.RuneSymbolOfDark);
        // The key opens the gate, and 6.5 s lets its cutscene finish and the portal appear.
        Tap("<Keyboard>/e", 6.5f);
        // The camera turned half round, to the south, and three metres on.
        Script.Execute("value <Mouse>/delta 360 0");
        // One frame with the mouse delta applied, then the delta is zeroed so the turn stops at
        // half a circle.
        Host.Frame();
        Script.Execute("value <Mouse>/delta 0 0");
        Walk("<Keyboard>/w", 0.75f);

        // Entering the portal counts objective 25 at once. The teleport follows within the next
        // second.
        Tap("<Keyboard>/e", 0.3f);
        Assert.Equal(1, Progress(25));
        TestGame.Wait(1);
        // The player lands exactly on the realm point, and the sun's light goes off there.
        Assert.Equal(Realm, Player.instance.transform.position);
        Assert.False(BaseScene.Find<Sun>().GetComponent<Light>().enabled);
    }

    [Fact]
    public void ReturningTheMedallionEndsTheGameWithTheOutroAndItsEndTheMainMenu()
    {
        ContinueInTheFullGame(Realm + new Vector3(0, 0, -5.4f), 180, p =>
        {
            p.Level = 26;
            p.ActiveQuestIds.Add(QuestId.Quest35);
        }, ItemId.CursedMedallion);
        TestGame.Wait(1);

        // Handing back the medallion counts objective 26, both in memory and in the save.
        Tap("<Keyboard>/e", 6);
        Assert.Equal(1, Progress(26));
        Assert.Equal(1, SaveSystem.LoadPlayer().QuestObjectiveProgress.Single(q => q.Id == 26).Amount);
        // The outro scene loads first. About 30 s later it hands over to the main menu.
        TestGame.WaitForScene(Keys.Scenes.Outro);
        TestGame.Wait(30);
        TestGame.WaitForScene(Keys.Scenes.MainMenu);
    }

    [Fact]
    public void TheCursedPlayerOpensTheDaughtersCellRescuesHerCompletesQuest18AndIsTakenToTheShip()
    {
        ContinueInTheFullGame(Jail + new Vector3(4, 0, -3.8f), 0, p =>
        {
            p.Level = 8;
            p.HasBeenCursed = true;
            p.ActiveQuestIds.Add(QuestId.Quest18);
            // Objective 9, the curse, is already counted, so the press goes straight to the
            // rescue.
            p.QuestObjectiveProgress.Add(new QuestData { Id = 9, Amount = 1 });
            // The player owns a small sailboat, the ship they are taken to at the end.
            p.Ship.ShipId = ItemId.SmallSailboat;
        });
        // Kept before the rescue, because its position is compared with the saved deletion record.
        var daughter = Find("Island_Zone02/Jail/OldMansDaughter");

        Tap("<Keyboard>/e", 6.5f);

        Assert.Equal(1, Progress(10));
        Assert.Contains(QuestId.Quest18, PlayerData.instance.CompletedQuestIds);
        // After the rescue the player stands at the current ship's driving spot.
        Assert.Equal(PlayerShipsManager.instance.currentShipController.GetPlayerDrivingLocation().position, Player.instance.transform.position);
        Assert.Contains(QuestId.Quest18, SaveSystem.LoadPlayer().CompletedQuestIds);
        // The zone's saved records hold a deletion at the daughter's position, so she stays gone
        // after a reload.
        Assert.Contains(SaveSystem.LoadEnvironment(ZoneId.Zone02), r => r.DataType == ItemDataType.Delete && r.Position.ToVector3() == daughter.transform.position);
    }
}
