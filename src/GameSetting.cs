using System;
using Common;

/// <summary>
/// The player's settings, kept by SettingsManager in a JSON file under the persistent data path.
/// A new GameSetting holds the defaults of a first start: English, Normal difficulty (so every
/// gameplay toggle On), fullscreen at the screen's resolution, vsync on, Good quality, 60 fps,
/// FXAA, middle sensitivities and full volumes.
/// </summary>
[Serializable]
public class GameSetting
{
    #region General

    public Language language = Language.English;
    public GameDifficulty gameDifficulty = GameDifficulty.Normal;
    public bool HUD = true;
    public bool IsFemale = false;

    /// <summary>
    /// Colours of the character's parts, as PlayerTextureModifier saves them: a part name and a
    /// "#RRGGBB" value at the same index. Empty until the character is first customised.
    /// </summary>
    public ColorPartName[] playerColorsPartNames = new ColorPartName[0];
    public string[] playerColorsDataValues = new string[0];

    #endregion General

    #region Display

    public bool isFullscreen = true;

    /// <summary>
    /// "WxH", for example "1920x1080". Empty until SettingsManager fills it with the screen's
    /// current resolution.
    /// </summary>
    public string resolution = "";

    /// <summary>
    /// 0 is off, 1 syncs every frame.
    /// </summary>
    public int vSyncCount = 1;

    /// <summary>
    /// Quality levels 0 (Fastest) to 5 (Fantastic).
    /// </summary>
    public int quality = 3;
    public int terrainQuality = 3;

    public int fpsLimit = 60;

    /// <summary>
    /// The post-process antialiasing mode plus one: 1 off, 2 FXAA, 3 SMAA, 4 TAA.
    /// </summary>
    public int antiAliasing = 2;

    public bool autoOptimization = true;

    #endregion Display

    #region Controls & Camera

    public bool vibration = true;

    /// <summary>
    /// 1 normal, -1 inverted.
    /// </summary>
    public int cameraHorizontal = 1;
    public int cameraVertical = 1;

    public bool isCameraLeftSide = false;

    /// <summary>
    /// Cursor sensitivity and camera rotation speed run 1 to 10, camera sensitivity 1 to 20.
    /// </summary>
    public int cursorSensitivity = 5;
    public int cameraSensitivity = 10;
    public int cameraRotationSpeed = 5;

    public FocusLockType focusLockingType = FocusLockType.Hold;

    #endregion Controls & Camera

    #region Sound

    /// <summary>
    /// Volumes run 0 (silent) to 10 (full). soundVolume is the master volume.
    /// </summary>
    public int soundVolume = 10;
    public int musicVolume = 10;
    public int ambianceVolume = 10;
    public int uiVolume = 10;

    #endregion Sound

    #region Accessibility

    public OnOffNull subtitleVisibility = OnOffNull.On;
    public OnOffNull subtitleBackground = OnOffNull.On;
    public SubtitleTextSize subtitleTextSize = SubtitleTextSize.Medium;

    #endregion Accessibility

    #region Gameplay

    /// <summary>
    /// Set together by the difficulty (Easy turns them all Off), and one by one in the gameplay
    /// settings.
    /// </summary>
    public OnOffNull snakes = OnOffNull.On;
    public OnOffNull sharks = OnOffNull.On;
    public OnOffNull playerDamage = OnOffNull.On;
    public OnOffNull hungerThirst = OnOffNull.On;
    public OnOffNull objectLifetime = OnOffNull.On;

    #endregion Gameplay
}
