/*
 * Tests the island's people: the quest giver's evening walk, the trader, quest hand-in, the
 * restricted area, theft and jail. Each test writes a save with Continue, setting the time of day,
 * quests, gold, inventory or wanted timer. It then sends input with Script.Execute or these
 * helpers and reads PlayerData, the managers' visibility and TestGame.Show's text. Person finds an
 * NPC by its NpcId, and At places a point at height 1. Tap holds a control for two frames and
 * releases it for two more, and ClickOn hovers a UI path first so the left click lands on that
 * row.
 */
using System.Collections.Generic;
using System.Linq;
using Common;
using Models;
using StandIn;
using UnityEngine;
using Xunit;

// The people's jobs, each from the start as the player plays it: a save of a player standing at the
// job's place (Continue), then keys, mouse and clicks.
public class PeopleTests
{
    /// <summary>
    /// Array.Find returns null when no NPC has the id.
    /// </summary>
    static NpcBehaviour Person(NpcId id) => System.Array.Find(Object.FindObjectsOfType<NpcBehaviour>(), n => n.NpcId == id);

    static Vector3Data At(float x, float z) => Converter.ToVector3Data(new Vector3(x, 1, z));

    static void Tap(string control)
    {
        Script.Execute("press " + control);
        Host.Frames(2);
        Script.Execute("release " + control);
        Host.Frames(2);
    }

    /// <summary>A click of the UI's main button on a row the pointer is over.</summary>
    static void ClickOn(string path)
    {
        Script.Execute("hover " + path);
        Host.Frames(2);
        Tap("<Mouse>/leftButton");
    }

    [Fact]
    public void TheQuestGiverGoesHomeOverTheFenceAtEightAndAsleepWillNotTalk()
    {
        TestGame.Continue(p =>
        {
            p.Level = 9;
            // 19.95 hours is three minutes before eight in the evening.
            p.DayTime = 19.95f;
            p.Position = At(13.2f, 17.4f);
        });
        var woman = Person(NpcId.NatureWoman);
        TestGame.Wait(1);
        // A second after loading, the woman stands at (9, 1, 9).
        Assert.Equal(new Vector3(9, 1, 9), woman.transform.position);

        // Ten seconds later it must be past hour 20. She must stand at (14, 1, 17) under FenceEnd,
        // asleep.
        TestGame.Wait(10);
        Assert.True(TimeManager.instance.HourOfDay > 20);
        Assert.Equal("FenceEnd", woman.transform.parent.name);
        Assert.Equal(new Vector3(14, 1, 17), woman.transform.position);
        Assert.True(woman.isSleeping);

        // E on the sleeping woman is refused with a subtitle, and no quest detail opens.
        Tap("<Keyboard>/e");
        Assert.Contains("I can't do that right now.", TestGame.Show("Canvas/HUD/SubTitleManager"));
        Assert.False(QuestDetailManager.instance.IsVisible());
    }

    [Fact]
    public void TheTraderSellsForGoldAndBuysBack()
    {
        TestGame.Continue(p =>
        {
            p.Position = At(6, 2.6f);
            p.Level = 3;
            p.ActiveQuestIds.Add(QuestId.Quest4);
            p.TrackingQuestId = QuestId.Quest4;
            p.Gold = 5;
            // Level 3 with Quest4 tracked, 5 gold, and one stone knife at 30 life as the only
            // item.
            p.inventory = new List<ItemData> { new ItemData(ItemId.BasicStoneKnife, 1) { Life = 30 } };
        });
        TestGame.Wait(1);
        Tap("<Keyboard>/e");
        Assert.Contains("Weapon Merchant", TestGame.Show("Canvas/HUD/TradeManager"));

        // Wood at 2 gold and half again: 3 gold.
        ClickOn("Canvas/HUD/TradeManager/panel/TraderItems/Item0");
        // 5 gold less 3 for the wood leaves 2, the quest tracker counts one wood of five, and the
        // inventory holds one wood.
        Assert.Equal(2, PlayerData.instance.Gold);
        Assert.Equal(1, Inventory.instance.GetTotalAmountOf(ItemId.Wood));
        Assert.Contains("Gather : Wood (1/5)", TestGame.Show("Canvas/HUD/ActiveQuestTracker"));
        // A second wood at 3 gold is refused with 2 gold left, and the gold is unchanged.
        ClickOn("Canvas/HUD/TradeManager/panel/TraderItems/Item0");
        Assert.Equal(2, PlayerData.instance.Gold);
        Assert.Contains("I don't have enough gold.", TestGame.Show("Canvas/HUD/SubTitleManager"));

        // The knife at 10 gold and a fifth: 12 gold.
        ClickOn("Canvas/HUD/TradeManager/panel/PlayerItems/Item0");
        // Selling the knife pays 12 on top of the 2 left, giving 14, and the gold panel shows the
        // new sum.
        Assert.Equal(14, PlayerData.instance.Gold);
        Assert.Equal(0, Inventory.instance.GetTotalAmountOf(ItemId.BasicStoneKnife));
        Assert.Contains("Amount  TextMeshProUGUI: 14", TestGame.Show("Canvas/HUD/GoldPanelManager"));
    }

    [Fact]
    public void TheTraderRefusesWithoutRoomAndWhatHeDoesNotBuy()
    {
        TestGame.Continue(p =>
        {
            p.Position = At(6, 2.6f);
            p.Gold = 50;
            // A coconut takes the first slot, and the loop fills every other slot, up to
            // TotalSlotCapacity, with 20 branches each.
            p.inventory = new List<ItemData> { new ItemData(ItemId.EatableCoconut, 1) };
            while (p.inventory.Count < p.TotalSlotCapacity) p.inventory.Add(new ItemData(ItemId.Branch, 20));
        });
        TestGame.Wait(1);
        Tap("<Keyboard>/e");

        // With no free slot, buying is refused and the gold stays at 50.
        ClickOn("Canvas/HUD/TradeManager/panel/TraderItems/Item0");
        Assert.Equal(50, PlayerData.instance.Gold);
        Assert.Contains("I need free space in my inventory.", TestGame.Show("Canvas/HUD/SubTitleManager"));

        // The trader will not buy the coconut, so it stays and the gold is unchanged.
        ClickOn("Canvas/HUD/TradeManager/panel/PlayerItems/Item0");
        Assert.Equal(50, PlayerData.instance.Gold);
        Assert.Equal(1, Inventory.instance.GetTotalAmountOf(ItemId.EatableCoconut));
        Assert.Contains("This merchant does not buy such products.", TestGame.Show("Canvas/HUD/SubTitleManager"));
    }

    [Fact]
    public void AQuestHandedInPaysItsRewardsAndTheNextIsAccepted()
    {
        TestGame.Continue(p =>
        {
            // Noon, beside the woman, with Quest1 active and tracked.
            p.DayTime = 12;
            p.Position = At(8.3f, 8.4f);
            p.ActiveQuestIds.Add(QuestId.Quest1);
            p.TrackingQuestId = QuestId.Quest1;
        });
        TestGame.Wait(1);
        // The tracker shows the talk objective, and the navigation bar shows the talk icon.
        Assert.Contains("Talk : Nature Woman", TestGame.Show("Canvas/HUD/ActiveQuestTracker"));
        Assert.Contains("talkIconSprite", TestGame.Show("Canvas/HUD/NavigationManager/Icons"));
        // The compass bar turns with the camera: 45 degrees are an eighth of the bar.
        var compass = Object.FindObjectOfType<CompasManager>().GetComponent<UnityEngine.UI.RawImage>();
        float before = compass.uvRect.x;
        // 90 mouse units is 45 degrees at half a degree a unit, so the offset moves by about
        // 0.125. Repeat wraps the difference into 0 to 1, so a move from 0.95 to 0.075 still
        // counts as 0.125.
        Script.Execute("value <Mouse>/delta 90 0");
        Host.Frames(2);
        Script.Execute("value <Mouse>/delta 0 0");
        Host.Frames(2);
        Assert.InRange(Mathf.Repeat(compass.uvRect.x - before, 1), 0.1f, 0.15f);

        Tap("<Keyboard>/tab");
        Tap("<Keyboard>/period");
        Assert.Contains("<b>Washed Ashore</b>", TestGame.Show("Canvas/HUD/QuestListManager/List"));
        Tap("<Keyboard>/escape");
        // Escape closes the list, and 0.6 s passes before E.
        TestGame.Wait(0.6f);

        Tap("<Keyboard>/e");
        // E at the woman must find every objective of Quest1 met. Complete then records the quest
        // as done.
        Assert.True(QuestManager.instance.IsAllCompleted(QuestId.Quest1));
        TestGame.Click("Canvas/HUD/QuestDetailManager/Complete");
        Assert.Contains(QuestId.Quest1, PlayerData.instance.CompletedQuestIds);
        // The reward brings experience to 201 and level to 3, and the detail view moves on to the
        // next quest's title.
        Assert.Equal(201, PlayerData.instance.Experience);
        Assert.Equal(3, PlayerData.instance.Level);
        Assert.Contains("Tools of the Island", TestGame.Show("Canvas/HUD/QuestDetailManager/titleText"));

        // Accepting tracks Quest4 with no wood yet, and the talk icon goes.
        TestGame.Click("Canvas/HUD/QuestDetailManager/Accept");
        TestGame.Wait(0.5f);
        Assert.Equal(QuestId.Quest4, PlayerData.instance.TrackingQuestId);
        Assert.Contains("Gather : Wood (0/5)", TestGame.Show("Canvas/HUD/ActiveQuestTracker"));
        Assert.DoesNotContain("talkIconSprite", TestGame.Show("Canvas/HUD/NavigationManager/Icons"));
        // The wood it misses, by the start, is highlighted.
        TestGame.Wait(1);
        var highlighters = Script.Resolve("QuestHighlighters").transform.Cast<Transform>();
        // One active highlighter must sit at (0, 1.25, 3).
        Assert.Contains(highlighters, h => h.gameObject.activeSelf && h.position == new Vector3(0, 1.25f, 3));
    }

    [Fact]
    public void TheRestrictedAreaWarnsAndTheGuardComesForThePlayer()
    {
        TestGame.Continue(p => p.Position = At(12, -2));
        // The guard's combat AI is taken before the player moves.
        var guard = Person(NpcId.Soldier).referances.combatAI;

        // One second north from (12, -2) leads into the restricted area.
        Script.Execute("press <Keyboard>/w");
        TestGame.Wait(1);
        Script.Execute("release <Keyboard>/w");
        TestGame.Wait(1);
        Assert.True(RestrictedAreaManager.instance.IsActive());
        // The warning's mask width must be above zero, the guard must be in a combat action, and
        // the navigation bar shows danger.
        Assert.True(((RectTransform)RestrictedAreaManager.instance.transform.Find("Mask")).sizeDelta.x > 0);
        Assert.True(guard.IsInCombatAction());
        Assert.Contains("dangerBackground", TestGame.Show("Canvas/HUD/NavigationManager"));
    }

    [Fact]
    public void StealingFromTheTraderUnderTheGuardsEyesMakesThePlayerWanted()
    {
        TestGame.Continue(p => p.Position = At(7.8f, 2.8f));
        TestGame.Wait(0.6f);
        // Before the theft, the wanted notice is at alpha 0.
        Assert.Contains("WantedManager  CanvasGroup: alpha 0", TestGame.Show("Canvas/HUD/WantedManager"));

        Tap("<Keyboard>/e");
        TestGame.Wait(1.5f);
        // E beside the trader steals one item. The 300 s wanted timer has run 1.5 s, so it reads
        // 298 to 300.
        Assert.Equal(1, PlayerData.instance.StealedItemNumber);
        Assert.InRange(PlayerData.instance.WantedTimeSecLeft, 298, 300);
        var notice = TestGame.Show("Canvas/HUD/WantedManager");
        Assert.DoesNotContain("alpha 0", notice);
        // The notice is now visible and its first dot is active.
        Assert.DoesNotContain("Dot0 (inactive)", notice);
    }

    [Fact]
    public void WhileTheGuardAttacksAWantedPlayerTheCampfireWillNotSave()
    {
        TestGame.Continue(p =>
        {
            p.Position = At(0, -4.2f);
            p.inventory = new List<ItemData> { new ItemData(ItemId.FireStick, 1, 0) };
            p.WantedTimeSecLeft = 300;
            // The island save holds a built campfire at (0, 1.25, -5), just south of the player at
            // z -4.2.
            TestGame.SaveIsland(TestGame.Saved(ItemDataType.Update, ItemId.CampFire, new Vector3(0, 1.25f, -5), built: true));
        });
        // The campfire lit, then to where the guard sees the player (north of him) and back: he follows.
        TestGame.Wait(0.6f);
        // Holding E for 7 s with the fire stick lights the campfire, which then offers saving.
        TestGame.Tap("<Keyboard>/e", 7);
        Assert.Contains("to Save Game", TestGame.Show("Canvas/HUD/InteractionPointer/Info"));
        TestGame.Walk("<Keyboard>/w", 1);
        TestGame.Walk("<Keyboard>/d", 2.2f);
        TestGame.Walk("<Keyboard>/a", 2.2f);
        TestGame.Walk("<Keyboard>/s", 1);
        // Up to 600 frames, 10 s, for the guard to attack.
        for (int i = 0; i < 600 && !Player.instance.attackers.isUnderattack; i++) Host.Frame();
        Assert.True(Player.instance.attackers.isUnderattack);

        // Log lines written after this count are checked for a save message.
        int from = Log.Lines.Count;
        TestGame.Tap("<Keyboard>/e", 0.3f);
        Assert.Contains("I can't do that right now.", TestGame.Show("Canvas/HUD/SubTitleManager"));
        // E on the fire is refused with a subtitle while under attack, and no "Player Saved!" line
        // is logged.
        Assert.DoesNotContain(Log.Lines.Skip(from), line => line.StartsWith("Player Saved!"));
    }

    [Fact]
    public void AWantedPlayerCutByTheGuardSurrendersIsJailedAndTheCellHoldsHimUntilHePicksItsLock()
    {
        TestGame.Continue(p =>
        {
            p.Level = 9;
            p.Position = At(10.3f, -1.5f);
            // Turned 180 degrees about the vertical axis.
            p.Rotation = Converter.ToQuaternionData(Quaternion.Euler(0, 180, 0));
            p.inventory = new List<ItemData> { new ItemData(ItemId.WoodenSword, 1) { Life = 40 } };
            p.SelectedSlot = 1;
            // The wanted timer starts at 303 s.
            p.WantedTimeSecLeft = 303;
        });
        TestGame.Wait(0.5f);
        // At first the second dot is active.
        Assert.DoesNotContain("Dot1 (inactive)", TestGame.Show("Canvas/HUD/WantedManager"));
        TestGame.Wait(4);
        // 4.5 s later the timer reads about 303 - 4.5 = 298.5, inside 296 to 300, and the second
        // dot has turned inactive.
        Assert.InRange(PlayerData.instance.WantedTimeSecLeft, 296, 300);
        Assert.Contains("Dot1 (inactive)", TestGame.Show("Canvas/HUD/WantedManager"));
        // A wanted player may surrender at this point.
        Assert.True(Player.instance.isSurrendingAvaible);
        // He draws his sword and cuts.
        for (int i = 0; i < 600 && PlayerData.instance.Health == 100; i++) Host.Frame();
        Assert.True(PlayerData.instance.Health < 100);
        // The guard's melee weapon object is active, and health is below 100 after his cut.
        Assert.True(Person(NpcId.Soldier).referances.combatAI.settings.MeleeWeaponActiveObj.activeSelf);

        // F surrenders. Six seconds later the arrest is recorded and the wanted timer is 0.
        Tap("<Keyboard>/f");
        TestGame.Wait(6);
        Assert.True(PlayerData.instance.HasBeenArrested);
        Assert.Equal(0, PlayerData.instance.WantedTimeSecLeft);
        // The cell is at SecondIslandPosition plus (16, 1, 20), and the jail hint shows.
        Assert.Equal(BaseScene.SecondIslandPosition + new Vector3(16, 1, 20), Player.instance.transform.position);
        Assert.True(Player.instance.isInTheJail);
        Assert.Contains("You are in jail", TestGame.Show("Canvas/HUD/HintManager"));

        // The cell's walls and door hold him.
        foreach (var key in new[] { "w", "a", "d", "s" })
        {
            // Two seconds of walking in each direction, and the player must still be in jail after
            // each.
            TestGame.Walk("<Keyboard>/" + key, 2);
            Assert.True(Player.instance.isInTheJail);
        }
        // At the door, E picks its lock: the locks meet 1.65 s into the first level, 0.3 s into the second
        // and 1 s into the third; the door opens and he walks out.
        TestGame.Walk("<Keyboard>/a", 0.4f);
        // A short step west puts the player at the door, which offers unlocking.
        Assert.Contains("to Unlock", TestGame.Show("Canvas/HUD/InteractionPointer/Info"));
        TestGame.Tap("<Keyboard>/e", 1.65f);
        // The lockpicking view must open after the E press and its 1.65 s wait.
        Assert.True(UnlockingManager.instance.IsVisible());
        TestGame.Tap("<Mouse>/leftButton", 1.3f);
        TestGame.Tap("<Mouse>/leftButton", 2);
        TestGame.Tap("<Mouse>/leftButton", 1.5f);
        // After three well-timed clicks the view has closed. The final 1.5 s walk south must take
        // him out of the jail.
        Assert.False(UnlockingManager.instance.IsVisible());
        TestGame.Walk("<Keyboard>/s", 1.5f);
        Assert.False(Player.instance.isInTheJail);
    }
}
