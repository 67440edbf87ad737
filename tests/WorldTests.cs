/*
 * Checks movement, survival, time, zones and the in-game menu by driving the game from TestGame's
 * new-game and continue flows. Press and Release hold and free an input control through
 * Script.Execute. Tests advance time with TestGame.Wait or Host.Frame and then read positions and
 * flags from the Player, PlayerData and manager singletons. Reload tests poll
 * GameManager.instance.isLoaded within frame limits, first for it to drop and then for it to
 * return.
 */
using Common;
using StandIn;
using UnityEngine;
using Xunit;

public class WorldTests
{
    static void Press(string control) => Script.Execute("press " + control);

    static void Release(string control) => Script.Execute("release " + control);

    [Fact]
    public void ANewGameReachesBaseAtTheStartWithQuest1Accepted()
    {
        TestGame.NewGame();

        // A new game places the player at (0, 1, 0), with Quest1 active and the navigation and
        // hint panels naming the start island.
        Assert.Equal(new Vector3(0, 1, 0), Player.instance.transform.position);
        Assert.Contains(QuestId.Quest1, PlayerData.instance.ActiveQuestIds);
        Assert.Contains("Nature Island", TestGame.Show("Canvas/HUD/NavigationManager"));
        Assert.Contains("Navigation Bar", TestGame.Show("Canvas/HUD/HintManager"));
    }

    [Fact]
    public void HoldingFSkipsTheIntroButAShorterHoldDoesNot()
    {
        // The same menu steps as TestGame.NewGame, but without holding F, so the length of the
        // hold can be tested.
        TestGame.MainMenu();
        TestGame.Click("Canvas/MenuHUD/PreviewMessage/Continue");
        TestGame.Click("Canvas/MenuHUD/MenuPanel/MainPanel/NewGame");
        TestGame.Click("Canvas/MenuHUD/GameModeNewGamePanel/Start");
        TestGame.Click("Canvas/MenuHUD/CharacterCustomizationPanel/Start");
        TestGame.WaitForScene(Keys.Scenes.Intro);

        // A 2.5 second hold of F leaves the Intro in place a second after release; a 3.5 second
        // hold reaches Base.
        Press("<Keyboard>/f");
        TestGame.Wait(2.5f);
        Release("<Keyboard>/f");
        TestGame.Wait(1);
        Assert.Equal(Keys.Scenes.Intro, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);

        Press("<Keyboard>/f");
        TestGame.Wait(3.5f);
        Release("<Keyboard>/f");
        TestGame.WaitForScene(Keys.Scenes.Base);
    }

    [Fact]
    public void WalkingForwardMovesThePlayer()
    {
        // Continue's Experience of 1 makes this position the one used; one second of W must move
        // the player more than 3 units.
        TestGame.Continue(p => p.Position = Converter.ToVector3Data(new Vector3(10, 1, 10)));
        Assert.Equal(new Vector3(10, 1, 10), Player.instance.transform.position);

        Press("<Keyboard>/w");
        TestGame.Wait(1);
        Release("<Keyboard>/w");

        Assert.True(Vector3.Distance(new Vector3(10, 1, 10), Player.instance.transform.position) > 3);
    }

    [Fact]
    public void WalkingIntoTheSeaSwimsAndUnderWaterTheBreathDrainsThenDrowningHurts()
    {
        // From (0, -1, 123), two seconds of W reach the water: the player is swimming but still at
        // the surface.
        TestGame.Continue(p => p.Position = Converter.ToVector3Data(new Vector3(0, -1, 123)));

        Press("<Keyboard>/w");
        TestGame.Wait(2);
        Release("<Keyboard>/w");
        Assert.True(Player.instance.isSwimming);
        Assert.False(Player.instance.isUnderwater);

        // Looking down and swimming forward dives; holding the roll key keeps the swimmer down.
        Script.Execute("value <Mouse>/delta 0 -300");
        Host.Frame();
        Script.Execute("value <Mouse>/delta 0 0");
        Press("<Keyboard>/w");
        TestGame.Wait(2);
        Release("<Keyboard>/w");
        // Holding left Ctrl keeps the swimmer under; after 20 seconds the breath bar lies between
        // 50 and 90 of 100, and after 70 more it is 0 with health below 100.
        Press("<Keyboard>/leftCtrl");
        TestGame.Wait(20);
        Assert.True(Player.instance.isUnderwater);
        Assert.Contains("/100", TestGame.Show("Canvas/HUD/BreathBar"));
        Assert.InRange(BreathBar.instance.loadingBar.Value, 50, 90);

        TestGame.Wait(70);
        Release("<Keyboard>/leftCtrl");
        Assert.Equal(0, BreathBar.instance.loadingBar.Value);
        Assert.True(PlayerData.instance.Health < 100);
    }

    [Fact]
    public void TheHourAdvancesAndPastMidnightADayIsCounted()
    {
        TestGame.Continue(p =>
        {
            p.Level = 9;
            // From hour 23.8, ten seconds of game time carry the clock past midnight into hour 0
            // to 1, count one survived day and change the wind angle.
            p.DayTime = 23.8f;
            p.Position = Converter.ToVector3Data(new Vector3(5, 1, 5));
        });
        var wind = WindManager.instance.GetWindAngle();

        TestGame.Wait(10);

        Assert.InRange(TimeManager.instance.HourOfDay, 0f, 1f);
        Assert.Equal(1, PlayerData.instance.SurvivedDaysNumber);
        Assert.NotEqual(wind, WindManager.instance.GetWindAngle());
    }

    [Fact]
    public void EmptyHungerTakesHealthUntilDeathThenTheLastSaveComesBackWithTheStatsRaised()
    {
        TestGame.Continue(p =>
        {
            p.Level = 4;
            // With hunger 0 and health 10, health drops within a second and the player is dead
            // within four, with a hint mentioning destiny.
            p.Hunger = 0;
            p.Health = 10;
            p.Position = Converter.ToVector3Data(new Vector3(5, 1, 5));
        });

        TestGame.Wait(1);
        Assert.True(PlayerData.instance.Health < 10);
        TestGame.Wait(3);
        Assert.True(Player.instance.isDead);
        Assert.Contains("destiny", TestGame.Show("Canvas/HUD/HintManager").ToLowerInvariant());

        // Allows up to 900 frames for the reload to finish with a living player; it returns to the
        // saved (5, 1, 5) with health 35 and hunger 34 to 35.
        for (int i = 0; i < 900 && !(GameManager.instance.isLoaded && !Player.instance.isDead); i++) Host.Frame();
        Assert.False(Player.instance.isDead);
        Assert.Equal(35, PlayerData.instance.Health);
        Assert.InRange(PlayerData.instance.Hunger, 34, 35);
        Assert.Equal(new Vector3(5, 1, 5), Player.instance.transform.position);
    }

    [Fact]
    public void ArrivingAtTheSecondIslandShowsItsNoticeAndMarksItVisited()
    {
        // At (400, -1.1, 0) the navigation reads Open Sea; a quarter turn and 20 seconds of
        // swimming east reach the second zone, which is recorded as visited and announced by name.
        TestGame.Continue(p => p.Position = Converter.ToVector3Data(new Vector3(400, -1.1f, 0)));
        TestGame.Wait(1);
        Assert.Contains("Open Sea", TestGame.Show("Canvas/HUD/NavigationManager"));

        // A quarter turn to the east, then swim.
        Script.Execute("value <Mouse>/delta 180 0");
        Host.Frame();
        Script.Execute("value <Mouse>/delta 0 0");
        Press("<Keyboard>/w");
        TestGame.Wait(20);
        Release("<Keyboard>/w");

        Assert.Contains(ZoneId.Zone02, PlayerData.instance.VisitedZoneIds);
        Assert.Contains("Fort Island", TestGame.Show("Canvas/HUD/ZoneNotifyManager"));
        Assert.Contains("Fort Island", TestGame.Show("Canvas/HUD/NavigationManager"));
    }

    [Fact]
    public void TheStepSouthWestOfTheStartStopsAWalkIntoItsSideIsClimbedAndSpaceJumps()
    {
        // Walking south into its north side, which the player does not step onto: he stops at it.
        TestGame.Continue(p => p.Position = Converter.ToVector3Data(new Vector3(-9, 1, -5)));
        // One second of S from z -5 ends at z -7.2, to one decimal place, with the height
        // unchanged at 1.
        TestGame.Walk("<Keyboard>/s", 1);
        Assert.Equal(-7.2f, Player.instance.transform.position.z, 1);
        Assert.Equal(1f, Player.instance.transform.position.y, 1);

        TestGame.Continue(p => p.Position = Converter.ToVector3Data(new Vector3(-4, 1, -9)));

        // A quarter turn to the west, then walk.
        Script.Execute("value <Mouse>/delta -180 0");
        Host.Frame();
        Script.Execute("value <Mouse>/delta 0 0");
        // Two seconds west from (-4, 1, -9) climb onto the step, at height 1.55; a jump rises
        // above 1.7 within 0.2 seconds and lands back at 1.55 a second later.
        Press("<Keyboard>/w");
        TestGame.Wait(2);
        Release("<Keyboard>/w");
        Assert.Equal(1.55f, Player.instance.transform.position.y, 1);

        Script.Execute("tap <Keyboard>/space");
        TestGame.Wait(0.2f);
        Assert.True(Player.instance.transform.position.y > 1.7f);
        TestGame.Wait(1);
        Assert.Equal(1.55f, Player.instance.transform.position.y, 1);
    }

    [Fact]
    public void EscapeOpensTheInGameMenuWhichPausesAndResumes()
    {
        TestGame.Continue(p => p.Position = Converter.ToVector3Data(new Vector3(5, 1, 5)));

        // Escape opens the in-game menu, with Resume and Rescue Me but no New Game, and stops
        // time; Resume hides the panel and restores time scale 1.
        Script.Execute("tap <Keyboard>/escape");
        Host.Frames(2);
        var menu = TestGame.Show("Canvas/MenuHUD/MenuPanel");
        Assert.Contains("Resume", menu);
        Assert.Contains("Rescue Me", menu);
        Assert.DoesNotContain("New Game", menu);
        Assert.Equal(0, Time.timeScale);

        TestGame.Click("Canvas/MenuHUD/MenuPanel/MainPanel/Resume");
        Assert.Contains("MenuPanel (inactive)", TestGame.Show("Canvas/MenuHUD"));
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void RescueMeSavesThePlayerAtTheRescueSpotAndContinueBringsItBack()
    {
        TestGame.Continue(p =>
        {
            p.Position = Converter.ToVector3Data(new Vector3(300, -1.1f, 0));
            p.VisitedZoneIds.Add(ZoneId.Zone02);
            p.Health = 60;
            p.DayTime = 10;
            p.ActiveQuestIds.Add(QuestId.Quest1);
        });

        Script.Execute("tap <Keyboard>/escape");
        Host.Frames(2);
        TestGame.Click("Canvas/MenuHUD/MenuPanel/MainPanel/RescueMe");
        // Waits first for the loaded flag to drop, so the later waits see the reload and not the
        // scene that was already running.
        for (int i = 0; i < 600 && GameManager.instance.isLoaded; i++) Host.Frame();
        TestGame.WaitForScene(Keys.Scenes.Base);
        for (int i = 0; i < 600 && !GameManager.instance.isLoaded; i++) Host.Frame();
        // Rescue Me moves the player from (300, -1.1, 0) to (640, 1, 0). After going back to the
        // menu and choosing Continue, the save made there keeps that spot, health 60, the hour
        // near 10 and Quest1.
        var rescue = new Vector3(640, 1, 0);
        Assert.Equal(rescue, Player.instance.transform.position);

        Script.Execute("tap <Keyboard>/escape");
        Host.Frames(2);
        TestGame.Click("Canvas/MenuHUD/MenuPanel/MainPanel/BackToMainMenu");
        TestGame.WaitForScene(Keys.Scenes.MainMenu);
        Host.Frames(5);
        TestGame.Click("Canvas/MenuHUD/MenuPanel/MainPanel/Continue");
        TestGame.WaitForScene(Keys.Scenes.Base);
        for (int i = 0; i < 600 && !GameManager.instance.isLoaded; i++) Host.Frame();

        Assert.Equal(rescue, Player.instance.transform.position);
        Assert.Equal(60, PlayerData.instance.Health);
        Assert.InRange(TimeManager.instance.HourOfDay, 10f, 10.5f);
        Assert.Contains(QuestId.Quest1, PlayerData.instance.ActiveQuestIds);
    }

    [Fact]
    public void LoadGameInTheInGameMenuClosesItFadesAndReloadsTheLastSave()
    {
        TestGame.Continue(p => p.Position = Converter.ToVector3Data(new Vector3(5, 1, 5)));
        TestGame.Walk("<Keyboard>/w", 1);

        Script.Execute("tap <Keyboard>/escape");
        Host.Frames(2);
        // Load Game resumes time at once, then reloads the last save, so the walk is undone and
        // the player is back at (5, 1, 5).
        TestGame.Click("Canvas/MenuHUD/MenuPanel/MainPanel/LoadGame");
        Assert.Equal(1, Time.timeScale);
        for (int i = 0; i < 600 && GameManager.instance.isLoaded; i++) Host.Frame();
        TestGame.WaitForScene(Keys.Scenes.Base);
        for (int i = 0; i < 600 && !GameManager.instance.isLoaded; i++) Host.Frame();

        Assert.Equal(new Vector3(5, 1, 5), Player.instance.transform.position);
    }

    [Fact]
    public void ASaveWithNoExperienceOnFortIslandContinuesAtTheStartPointOnTheStartIsland()
    {
        TestGame.Continue(p =>
        {
            // Experience 0 overrides the 1 that Continue sets, so the saved zone and position are
            // ignored and the player starts at (0, 1, 0) on land.
            p.Experience = 0;
            p.LastZoneId = ZoneId.Zone02;
            p.Position = Converter.ToVector3Data(new Vector3(640, 1, 0));
        });
        TestGame.Wait(1);

        Assert.Equal(new Vector3(0, 1, 0), Player.instance.transform.position);
        Assert.False(Player.instance.isSwimming);
    }

    [Fact]
    public void InThisDemoTheCurseEndsTheGameWithTheEndOfDemoPanel()
    {
        TestGame.Continue(p =>
        {
            p.Position = Converter.ToVector3Data(new Vector3(5, 1, 5));
            // The cursed save shows the end panel inactive at first; after 9 seconds it is shown
            // with time stopped, and Close returns to the main menu.
            p.HasBeenCursed = true;
        });
        Assert.Contains("MainPanel (inactive)", TestGame.Show("Canvas/EndOfDemoMsg"));

        TestGame.Wait(9);

        Assert.DoesNotContain("MainPanel (inactive)", TestGame.Show("Canvas/EndOfDemoMsg"));
        Assert.Equal(0, Time.timeScale);
        TestGame.Click("Canvas/EndOfDemoMsg/MainPanel/Close");
        TestGame.WaitForScene(Keys.Scenes.MainMenu);
    }
}
