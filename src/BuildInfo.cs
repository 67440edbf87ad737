using System;
using Common;

/// <summary>
/// Build information that ships with the game in Resources/BuildInfo.json and is read by
/// SettingsManager: the version shown in the menu, the edition (Demo or Prologue) and the platform
/// the build is made for. Enums are stored as their numbers, as JsonUtility writes them.
/// </summary>
[Serializable]
public class BuildInfo
{
    public string version = "";
    public GameType gameType = GameType.Demo;
    public PortType portType = PortType.Steam;
}
