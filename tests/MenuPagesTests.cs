/*
 * Checks the menu's settings pages, credits, links and exit through the StandIn host. OpenSettings
 * deletes the stored key rebinds before loading the menu, so each test starts from the default
 * bindings. The rebinding tests check three things: the printed key labels, the input actions'
 * effective binding paths, and the rebind string that PlayerPrefs stores and clears. The exit test
 * runs the built program as a separate dotnet process and feeds it commands on standard input.
 */
using System.Diagnostics;
using Common;
using StandIn;
using TMPro;
using UnityEngine;
using Xunit;

public class MenuPagesTests
{
    const string Hud = "Canvas/MenuHUD/";

    /// <summary>A fresh main menu with the default bindings, open at the settings page named.</summary>
    static void OpenSettings(string page)
    {
        // Without this, a rebind stored by an earlier test would still apply when the menu loads.
        PlayerPrefs.DeleteKey("KeyRebinds");
        TestGame.MainMenu();
        TestGame.Click(Hud + "PreviewMessage/Continue");
        TestGame.Click(Hud + "MenuPanel/MainPanel/Settings");
        TestGame.Click(Hud + "SettingsPanel/" + page);
    }

    static void Tap(string control)
    {
        Script.Execute("tap " + control);
        // Two frames pass after every tap before the test reads the result.
        Host.Frames(2);
    }

    [Fact]
    public void AKeyRebindIsShownSavedAndKeptInTheNextSceneAndResetRestoresTheDefaults()
    {
        OpenSettings("Controls");
        TestGame.Click(Hud + "ControlSettingsPanel/KeyboardControls");
        Assert.Contains("> Space<", TestGame.Show(Hud + "KeyboardControls/Jump"));

        TestGame.Click(Hud + "KeyboardControls/Jump");
        // Clicking a row puts it into listening mode until a key comes.
        Assert.Contains("Key  TextMeshProUGUI: Press a key...", TestGame.Show(Hud + "KeyboardControls/Jump"));
        Tap("<Keyboard>/k");
        Assert.Contains("> K<", TestGame.Show(Hud + "KeyboardControls/Jump"));
        // The rebind is stored at once in PlayerPrefs, with the new control path.
        Assert.Contains("<Keyboard>/k", PlayerPrefs.GetString("KeyRebinds"));

        // Reloading the menu must apply the stored rebind again, so K now holds jump.
        TestGame.MainMenu();
        Script.Execute("press <Keyboard>/k");
        Host.Frame();
        Assert.True(InputListener.instance.jumpButton.IsPressing);
        Script.Execute("release <Keyboard>/k");

        TestGame.Click(Hud + "PreviewMessage/Continue");
        TestGame.Click(Hud + "MenuPanel/MainPanel/Settings");
        TestGame.Click(Hud + "SettingsPanel/Controls");
        // Reset must put Space back on jump and leave the stored rebind string empty.
        TestGame.Click(Hud + "ControlSettingsPanel/ResetBindings");
        TestGame.Click(Hud + "ControlSettingsPanel/KeyboardControls");
        Assert.Contains("> Space<", TestGame.Show(Hud + "KeyboardControls/Jump"));
        Assert.Equal("", PlayerPrefs.GetString("KeyRebinds"));
    }

    [Fact]
    public void AKeyOfAnotherActionIsRefusedAndEscapeCancels()
    {
        OpenSettings("Controls");
        TestGame.Click(Hud + "ControlSettingsPanel/KeyboardControls");
        var gameplay = InputListener.instance.inputActions.Gameplay;

        TestGame.Click(Hud + "KeyboardControls/Jump");
        // E belongs to another action, so the rebind is refused and jump keeps space at binding 0.
        Tap("<Keyboard>/e");
        Assert.Equal("<Keyboard>/space", gameplay.Jump.bindings[0].effectivePath);
        Assert.Contains("> Space<", TestGame.Show(Hud + "KeyboardControls/Jump"));

        TestGame.Click(Hud + "KeyboardControls/Up");
        // Escape cancels listening. For Move, binding 1 is the first part after the composite
        // entry at index 0, and it must still be W.
        Tap("<Keyboard>/escape");
        Assert.Equal("<Keyboard>/w", gameplay.Move.bindings[1].effectivePath);
        Assert.Contains("> W<", TestGame.Show(Hud + "KeyboardControls/Up"));
    }

    [Fact]
    public void TheGamepadPageShowsThePadsButtonsAndRebindsThem()
    {
        OpenSettings("Controls");
        // A gamepad input comes before the gamepad page opens. On that page, the Jump row's key is
        // shown as sprite 6.
        Tap("<Gamepad>/dpad/down");
        TestGame.Click(Hud + "ControlSettingsPanel/GamepadControls");
        Assert.Contains("Key  TextMeshProUGUI: <sprite=6>", TestGame.Show(Hud + "GamepadControls/Jump"));

        TestGame.Click(Hud + "GamepadControls/Jump");
        Tap("<Gamepad>/select");
        // On Jump, the pad's binding sits at index 1, after the keyboard's at 0. After the rebind,
        // pressing select must hold jump.
        Assert.Equal("<Gamepad>/select", InputListener.instance.inputActions.Gameplay.Jump.bindings[1].effectivePath);
        Script.Execute("press <Gamepad>/select");
        Host.Frame();
        Assert.True(InputListener.instance.jumpButton.IsPressing);
        Script.Execute("release <Gamepad>/select");
    }

    [Fact]
    public void TheCreditsOpenAndClose()
    {
        TestGame.MainMenu();
        TestGame.Click(Hud + "PreviewMessage/Continue");

        TestGame.Click(Hud + "MenuPanel/MainPanel/Credits");
        Assert.Contains("Thanks to everyone", TestGame.Show(Hud + "CreditsPanel"));
        TestGame.Click(Hud + "CreditsPanel/Back");
        Assert.Contains("CreditsPanel (inactive)", TestGame.Show("Canvas/MenuHUD"));
        Assert.Contains("New Game", TestGame.Show(Hud + "MenuPanel/MainPanel"));
    }

    [Fact]
    public void TheWishlistAndTheLinksOpenTheirPages()
    {
        TestGame.MainMenu();
        TestGame.Click(Hud + "PreviewMessage/Continue");
        // Counts the log lines before the clicks, so only lines logged afterwards are compared.
        int from = Log.Lines.Count;

        foreach (var link in new[] { "DemoPanel/Wishlist", "Links/Discord", "Links/YouTube", "Links/Facebook", "Links/WebSite" })
            TestGame.Click(Hud + "MenuPanel/" + link);

        // The opened addresses must come in click order, picked out from the new log lines by
        // their OpenURL prefix.
        Assert.Equal(new[]
        {
            "[OpenURL] https://store.steampowered.com/app/STEAM_APP_ID?utm_source=demo",
            "[OpenURL] https://discord.gg/INVITE_CODE",
            "[OpenURL] https://www.youtube.com/channel/CHANNEL_ID",
            "[OpenURL] https://www.facebook.com/examplegamepage",
            "[OpenURL] http://www.studio.example/Captain-Bones/",
        }, Log.Lines.GetRange(from, Log.Lines.Count - from).FindAll(l => l.StartsWith("[OpenURL]")));
    }

    [Fact]
    public void ExitEndsTheStartWithACleanExitCode()
    {
        var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
        // The program's assembly runs with "-" and a data folder of its own, named after
        // TestGame.Data with "-exit" added.
        foreach (var arg in new[] { typeof(Program).Assembly.Location, "-", "--data", TestGame.Data + "-exit" }) start.ArgumentList.Add(arg);
        using var process = Process.Start(start);
        process.StandardInput.Write("frames 5\nclick " + Hud + "PreviewMessage/Continue\nclick " + Hud + "MenuPanel/MainPanel/Exit\nshow Canvas\n");
        // Closing input gives the program end of input after the last command.
        process.StandardInput.Close();
        // The output is read to its end before the wait. Waiting first could block if the child
        // filled the output pipe.
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();

        Assert.Equal(0, process.ExitCode);
        // The output must end with the quit marker. Exit stops the program before "show Canvas"
        // prints anything, and the exit code must be 0.
        Assert.EndsWith("[Quit]", output.Trim());
    }

    [Fact]
    public void GraphicsQualityStepsWithItsLabelAndTheCamerasViewDistance()
    {
        OpenSettings("Display");
        int exceptions = Host.Exceptions;

        // Six presses of Previous must reach the lowest level, Fastest, where the main camera sees
        // 300 units.
        for (int i = 0; i < 6; i++) TestGame.Click(Hud + "DisplaySettingsPanel/Quality/Previous");
        Assert.Contains("Graphics Quality: Fastest", TestGame.Show(Hud + "DisplaySettingsPanel/Quality"));
        Assert.Equal(300f, Camera.main.farClipPlane);

        TestGame.Click(Hud + "DisplaySettingsPanel/Quality/Next");
        // One Next gives Fast and 500 units. The "\n" after Fast keeps "Fastest" from matching.
        Assert.Contains("Graphics Quality: Fast\n", TestGame.Show(Hud + "DisplaySettingsPanel/Quality"));
        Assert.Equal(500f, Camera.main.farClipPlane);
        Assert.Equal(exceptions, Host.Exceptions);
    }

    [Fact]
    public void SteppingTheLanguageTranslatesTheLabelsAgainAndStaysOnEnglish()
    {
        OpenSettings("Display");
        var back = Script.Resolve(Hud + "DisplaySettingsPanel/Back/Text").GetComponent<TextMeshProUGUI>();
        // The Back label is cleared, so finding "Back" again proves that the language step rewrote
        // it.
        back.text = "";

        // Next must leave the language on English and translate the labels again.
        TestGame.Click(Hud + "DisplaySettingsPanel/Language/Next");

        Assert.Equal("Back", back.text);
        Assert.Contains("Language: English", TestGame.Show(Hud + "DisplaySettingsPanel/Language"));
        Assert.Equal(Language.English, SettingsManager.instance.gameSetting.language);
    }
}
