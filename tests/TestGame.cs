// Starts the game once for the tests, as the start does, with its data in a folder of its own; the tests
// run one at a time, since the engine's state is one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Models;
using StandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestGame
{
    static bool started;

    public static string Data { get; } = Path.Combine(Path.GetTempPath(), "game-tests-" + System.Environment.ProcessId);

    /// <summary>The MainMenu scene, freshly loaded, with no save on disk unless asked to keep it.</summary>
    public static void MainMenu(bool keepSave = false)
    {
        if (!started)
        {
            Log.Quiet = true;
            Program.Boot(Data);
            started = true;
        }
        Devices.ReleaseAll();
        UnityEngine.Random.InitState(0);
        if (!keepSave) SaveSystem.DeleteExistingGameDatas();
        Scenes.LoadNow(Keys.Scenes.MainMenu);
        Host.Frames(5);
    }

    /// <summary>A new game from the menu: New Game, the game mode, the character (what the hands do on
    /// its panel, if anything), then the Intro skipped by holding F, until Base has loaded.</summary>
    public static void NewGame(Action character = null)
    {
        MainMenu();
        Click("Canvas/MenuHUD/PreviewMessage/Continue");
        Click("Canvas/MenuHUD/MenuPanel/MainPanel/NewGame");
        Click("Canvas/MenuHUD/GameModeNewGamePanel/Start");
        character?.Invoke();
        Click("Canvas/MenuHUD/CharacterCustomizationPanel/Start");
        WaitForScene(Keys.Scenes.Intro);
        Script.Execute("press <Keyboard>/f");
        WaitForScene(Keys.Scenes.Base);
        Script.Execute("release <Keyboard>/f");
        WaitUntilLoaded();
    }

    /// <summary>Runs the hands' steps in the full game: each scene they load has a game type that is
    /// neither Demo nor Prologue.</summary>
    public static void InTheFullGame(Action steps)
    {
        UnityEngine.Events.UnityAction<UnityEngine.SceneManagement.Scene, UnityEngine.SceneManagement.LoadSceneMode> full =
            (scene, mode) => SettingsManager.instance.data.gameType = (Common.GameType)2;
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += full;
        try
        {
            steps();
        }
        finally
        {
            UnityEngine.SceneManagement.SceneManager.sceneLoaded -= full;
        }
    }

    /// <summary>Continue from the menu, over a save of a player that the setup gives its state (an
    /// experienced player, so that the save's position is used).</summary>
    public static void Continue(System.Action<PlayerData> setup)
    {
        MainMenu();
        PlayerData.Init(new PlayerData());
        PlayerData.instance.Experience = 1;
        setup(PlayerData.instance);
        SaveSystem.SavePlayer();
        MainMenu(keepSave: true);
        Click("Canvas/MenuHUD/MenuPanel/MainPanel/Continue");
        WaitForScene(Keys.Scenes.Base);
        WaitUntilLoaded();
    }

    static void WaitUntilLoaded()
    {
        for (int i = 0; i < 600 && !GameManager.instance.isLoaded; i++) Host.Frame();
        Assert.True(GameManager.instance.isLoaded);
        Host.Frames(5);
    }

    /// <summary>A control tapped, then the seconds of game time.</summary>
    public static void Tap(string control, float wait = 0.2f)
    {
        Script.Execute("tap " + control);
        Wait(wait);
    }

    /// <summary>The key held for the seconds, then a moment to stop.</summary>
    public static void Walk(string key, float seconds)
    {
        Script.Execute("press " + key);
        Wait(seconds);
        Script.Execute("release " + key);
        Wait(0.6f);
    }

    /// <summary>Runs the seconds of game time.</summary>
    public static void Wait(float seconds) => Script.Execute(FormattableString.Invariant($"wait {seconds}"));

    public static void Click(string path)
    {
        Script.Execute("click " + path);
        Host.Frames(2);
    }

    /// <summary>Runs frames until the named scene is loaded (ten seconds at the most).</summary>
    public static void WaitForScene(string name)
    {
        for (int i = 0; i < 600 && UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != name; i++) Host.Frame();
        Assert.Equal(name, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    /// <summary>The zone's save, as GameManager.SaveZone writes it: the records of the island's objects.</summary>
    public static void SaveIsland(params SaveDataItem[] records)
    {
        var holder = new GameObject("Records");
        SaveSystem.SaveEnvironment(Common.ZoneId.Zone01, records.Select(r =>
        {
            var saved = holder.AddComponent<SaveDataObject>();
            saved.saveDataItem = r;
            return saved;
        }).ToArray());
    }

    /// <summary>A record of the zone's save, as ItemBase writes it for the object at that place.</summary>
    public static SaveDataItem Saved(Common.ItemDataType type, Common.ItemId id, Vector3 at, float life = 100, bool built = false, params ItemData[] stored) => new SaveDataItem
    {
        DataType = type, Id = id, PositionId = Common.Converter.ToString(at), Position = Common.Converter.ToVector3Data(at),
        Rotation = Common.Converter.ToQuaternionData(Quaternion.identity), Amount = 1, Life = life, IsBuilded = built,
        StorageItemDatas = stored.ToList(), StorageItems = new List<ItemData>(),
    };

    /// <summary>How many lines of the log from the line given hold the text.</summary>
    public static int Logged(int from, string text) => Log.Lines.Skip(from).Count(l => l.Contains(text));

    /// <summary>What `show` prints of an object.</summary>
    public static string Show(string path)
    {
        int from = Log.Lines.Count;
        Script.Show(path);
        return string.Join("\n", Log.Lines.GetRange(from, Log.Lines.Count - from));
    }
}
