// The start: registers the scenes the engine would load, starts the MainMenu scene and runs the host on
// an input script.
//   dotnet run --project start -- SCRIPT [--data DIR]     (SCRIPT "-" reads standard input)
using System;
using System.IO;
using StandIn;

public static class Program
{
    public static int Main(string[] args)
    {
        string script = null, data = null;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
            else script = args[i];
        }
        if (script == null)
        {
            Console.Error.WriteLine("usage: Start SCRIPT [--data DIR]   (SCRIPT - reads standard input)");
            return 2;
        }
        using var reader = script == "-" ? Console.In : new StreamReader(script);
        Boot(data);
        Script.Run(reader);
        return 0;
    }

    /// <summary>Starts the host with the game's scenes and loads the first one.</summary>
    public static void Boot(string data)
    {
        Host.Start(data);
        GameScenes.Register();
        Scenes.LoadNow(Keys.Scenes.MainMenu);
    }
}
