/*
 * Drives the main menu as a player would. TestGame.MainMenu reloads the menu, and with keepSave:
 * true it keeps the save written just before; TestGame.Click presses buttons by their path under
 * the menu canvas. Assertions read TestGame.Show's text, where a hidden object carries
 * "(inactive)" after its name. Where Host.Exceptions is read before and after, an unchanged count
 * means no exception was logged. SaveAPlayerWithGold writes a save with a chosen amount of gold,
 * which a test reads back to tell an old save from a fresh one.
 */
using Common;
using Models;
using StandIn;
using Xunit;

public class MainMenuTests
{
    const string Hud = "Canvas/MenuHUD/";

    /// <summary>
    /// Replaces the current player data with a fresh one holding only the gold given, then writes
    /// it as the save.
    /// </summary>
    static void SaveAPlayerWithGold(int gold)
    {
        PlayerData.Init(new PlayerData());
        PlayerData.instance.Gold = gold;
        SaveSystem.SavePlayer();
    }

    [Fact]
    public void ADemoWithNoSaveShowsThePreviewThenTheMenu()
    {
        TestGame.MainMenu();
        int exceptions = Host.Exceptions;

        Assert.Contains("Early Access", TestGame.Show(Hud + "PreviewMessage"));
        // Before the preview message is dismissed, the menu panel itself is hidden.
        Assert.Contains("MenuPanel (inactive)", TestGame.Show("Canvas/MenuHUD"));

        TestGame.Click(Hud + "PreviewMessage/Continue");

        var menu = TestGame.Show(Hud + "MenuPanel");
        // Matches a backslash followed by n as written in the label, not a line break.
        Assert.Contains("DEMO\\nVersion: 0.1.0", menu);
        Assert.Contains("New Game", menu);
        // With no save, Continue stays hidden.
        Assert.Contains("Continue (inactive)", menu);
        Assert.Equal(exceptions, Host.Exceptions);
    }

    [Fact]
    public void WithASaveTheMenuComesAtOnceAndContinueLoadsTheGame()
    {
        TestGame.MainMenu();
        SaveAPlayerWithGold(5);
        // With a save present, the preview message starts hidden and Continue is available.
        TestGame.MainMenu(keepSave: true);

        Assert.Contains("PreviewMessage (inactive)", TestGame.Show("Canvas/MenuHUD"));
        TestGame.Click(Hud + "MenuPanel/MainPanel/Continue");

        TestGame.WaitForScene(Keys.Scenes.Base);
    }

    [Fact]
    public void ANewGameWarnsOfTheSaveThenStartsAFreshOneInTheIntro()
    {
        TestGame.MainMenu();
        SaveAPlayerWithGold(42);
        TestGame.MainMenu(keepSave: true);

        TestGame.Click(Hud + "MenuPanel/MainPanel/NewGame");
        // New Game over an existing save must show the warning panel before anything else.
        Assert.DoesNotContain("NewGameWarning (inactive)", TestGame.Show("Canvas/MenuHUD"));
        TestGame.Click(Hud + "NewGameWarning/Yes");
        TestGame.Click(Hud + "GameModeNewGamePanel/Start");
        TestGame.Click(Hud + "CharacterCustomizationPanel/Start");

        // Clearing the instance forces Load to read the stored save. Its gold must now be 0
        // instead of the 42 written before, so the new game overwrote it.
        PlayerData.instance = null;
        PlayerData.Load();
        Assert.Equal(0, PlayerData.instance.Gold);
        TestGame.WaitForScene(Keys.Scenes.Intro);
    }

    [Fact]
    public void TheCharacterPanelsBodyButtonSwitchesThePreviewAndThePlayerHasThatBodyInBase()
    {
        try
        {
            // The actions inside run during the new game's setup. After NewGame returns, the
            // player's model in the Base scene is checked.
            TestGame.NewGame(() =>
            {
                int exceptions = Host.Exceptions;
                Assert.Contains("FemaleBody (inactive)", TestGame.Show("CharacterCamera"));
                TestGame.Click(Hud + "CharacterCustomizationPanel/ChangeBodyType");
                // The preview starts on the male body. One click moves the counter to "1 / 2" and
                // hides the male body.
                Assert.Contains("BodyType  TextMeshProUGUI: 1 / 2", TestGame.Show(Hud + "CharacterCustomizationPanel/BodyType"));
                Assert.Contains("MaleBody (inactive)", TestGame.Show("CharacterCamera"));
                Assert.Equal(exceptions, Host.Exceptions);
            });
            // In the game, the player's model must have the male body hidden too, since the choice
            // carries over.
            Assert.Contains("MaleBody (inactive)", TestGame.Show("Player/Model"));
        }
        finally
        {
            // Sets the body back to male and saves, because the choice is stored in the settings.
            SettingsManager.instance.gameSetting.IsFemale = false;
            SettingsManager.instance.Save();
        }
    }

    [Fact]
    public void AnEasyGameTurnsTheDangersOffAndNormalTurnsThemOn()
    {
        TestGame.MainMenu();
        TestGame.Click(Hud + "PreviewMessage/Continue");
        TestGame.Click(Hud + "MenuPanel/MainPanel/NewGame");

        // Previous steps the difficulty from Normal to Easy, which also turns sharks, hunger and
        // thirst off. Next steps back and turns them on again.
        TestGame.Click(Hud + "GameModeNewGamePanel/Previous");
        var setting = SettingsManager.instance.gameSetting;
        Assert.Equal(GameDifficulty.Easy, setting.gameDifficulty);
        Assert.Equal(OnOffNull.Off, setting.sharks);
        Assert.Equal(OnOffNull.Off, setting.hungerThirst);

        TestGame.Click(Hud + "GameModeNewGamePanel/Next");
        Assert.Equal(GameDifficulty.Normal, setting.gameDifficulty);
        Assert.Equal(OnOffNull.On, setting.sharks);
        Assert.Equal(OnOffNull.On, setting.hungerThirst);
    }

    [Fact]
    public void AVolumeChangeIsShownSavedAndKeptAndTheMenuKeyStepsBack()
    {
        TestGame.MainMenu();
        TestGame.Click(Hud + "PreviewMessage/Continue");
        TestGame.Click(Hud + "MenuPanel/MainPanel/Settings");
        TestGame.Click(Hud + "SettingsPanel/Sound");
        int volume = SettingsManager.instance.gameSetting.soundVolume;

        TestGame.Click(Hud + "SoundSettingsPanel/SoundVolume/Previous");
        // Previous lowers the master volume by one, and the label shows the new value.
        Assert.Contains("Master Volume: " + (volume - 1), TestGame.Show(Hud + "SoundSettingsPanel/SoundVolume"));

        // Escape must step back one panel: the sound page hides and the settings page shows again.
        Script.Execute("tap <Keyboard>/escape");
        Host.Frames(2);
        var panels = TestGame.Show("Canvas/MenuHUD");
        // The newline and two spaces pin each panel to one level below MenuHUD in the printout.
        Assert.Contains("\n  SoundSettingsPanel (inactive)\n", panels);
        Assert.Contains("\n  SettingsPanel\n", panels);

        // After the menu is reloaded, the lowered volume must still be in the settings.
        TestGame.MainMenu();
        Assert.Equal(volume - 1, SettingsManager.instance.gameSetting.soundVolume);
    }
}
