// Starts the game once for the tests, as the start does, with its data in a folder of its own; the tests
// run one at a time, since the engine's state is one.
using System.IO;
using StandIn;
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
        if (!keepSave) SaveSystem.DeleteExistingGameDatas();
        Scenes.LoadNow(Keys.Scenes.MainMenu);
        Host.Frames(5);
    }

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

    /// <summary>What `show` prints of an object.</summary>
    public static string Show(string path)
    {
        int from = Log.Lines.Count;
        Script.Show(path);
        return string.Join("\n", Log.Lines.GetRange(from, Log.Lines.Count - from));
    }
}
