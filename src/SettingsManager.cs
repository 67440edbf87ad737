using System;
using System.Collections;
using System.IO;
using Common;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Keeps the player's settings (gameSetting) and the build information (data). On wake it reads
/// the settings file under the persistent data path, or starts from the defaults when there is
/// none, reads the build information that ships in Resources/BuildInfo.json, and applies the
/// display settings. Every change is written back by Save. The volumes go to the audio mixer's
/// exposed parameters.
/// </summary>
public class SettingsManager : MonoBehaviour
{
    public static SettingsManager instance;

    [Header("Referances")]
    [SerializeField] private AudioMixer audioMixer;

    [Header("Settings")]
    [SerializeField] private string settingsFileName = "settings.json";
    [SerializeField] private string buildInfoResourcePath = "BuildInfo";
    [SerializeField, Range(0.05f, 1f)] private float slowMotionTimeScale = 0.3f;

    [Header("Info")]
    public GameSetting gameSetting = new GameSetting();
    public BuildInfo data = new BuildInfo();

    private Coroutine slowMotionCoroutine;
    private float timeScaleBeforeSlowMotion = 1f;

    private string SettingsFilePath
    {
        get
        {
            return Path.Combine(Application.persistentDataPath, settingsFileName);
        }
    }

    /// <summary>
    /// Loaded in Awake, so the menus that read the settings from their own Awake find them.
    /// </summary>
    private void Awake()
    {
        instance = this;

        LoadBuildInfo();
        LoadSettings();
        ApplyDisplaySettings();
    }

    private void OnEnable()
    {
        instance = this;
    }

    #region Save & Load

    public void Save()
    {
        try
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(SettingsFilePath, JsonUtility.ToJson(gameSetting, true));
        }
        catch (Exception _exception)
        {
            Helper.LogWarning("SettingsManager.Save() : " + _exception.Message);
        }
    }

    /// <summary>
    /// A missing or unreadable file leaves the defaults. Settings missing from an older file keep
    /// their defaults too. An empty resolution becomes the screen's current one.
    /// </summary>
    private void LoadSettings()
    {
        gameSetting = new GameSetting();

        if (File.Exists(SettingsFilePath))
        {
            try
            {
                var _loaded = JsonUtility.FromJson<GameSetting>(File.ReadAllText(SettingsFilePath));
                if (_loaded != null)
                {
                    gameSetting = _loaded;
                }
            }
            catch (Exception _exception)
            {
                Helper.LogWarning("SettingsManager.LoadSettings() : " + _exception.Message);
            }
        }

        if (string.IsNullOrEmpty(gameSetting.resolution) || gameSetting.resolution.Split('x').Length != 2)
        {
            gameSetting.resolution = string.Format("{0}x{1}", Screen.currentResolution.width, Screen.currentResolution.height);
        }
        if (gameSetting.playerColorsPartNames == null)
        {
            gameSetting.playerColorsPartNames = new ColorPartName[0];
        }
        if (gameSetting.playerColorsDataValues == null)
        {
            gameSetting.playerColorsDataValues = new string[0];
        }
    }

    /// <summary>
    /// The build information is read only, and only from the file that ships with the game.
    /// </summary>
    private void LoadBuildInfo()
    {
        data = new BuildInfo();

        var _textAsset = Resources.Load<TextAsset>(buildInfoResourcePath);
        if (_textAsset == null)
        {
            Helper.LogWarning("SettingsManager.LoadBuildInfo() : no build information at Resources/" + buildInfoResourcePath);
            return;
        }

        var _loaded = JsonUtility.FromJson<BuildInfo>(_textAsset.text);
        if (_loaded != null)
        {
            data = _loaded;
        }
    }

    /// <summary>
    /// The saved display settings take effect at start; the menu reads quality and frame rate back
    /// from the engine.
    /// </summary>
    private void ApplyDisplaySettings()
    {
        QualitySettings.SetQualityLevel(gameSetting.quality);
        QualitySettings.vSyncCount = gameSetting.vSyncCount;
        Application.targetFrameRate = gameSetting.fpsLimit;

        var _res = gameSetting.resolution.Split('x');
        Screen.SetResolution(Converter.ToInt32(_res[0]), Converter.ToInt32(_res[1]), gameSetting.isFullscreen);
    }

    #endregion Save & Load

    /// <summary>
    /// Both a demo and a prologue are the limited game.
    /// </summary>
    public bool IsDemoOrPrologue()
    {
        return data.gameType == GameType.Demo || data.gameType == GameType.Prologue;
    }

    #region Sound

    public void UpdateSoundSettings()
    {
        UpdateMasterVolume();
        UpdateMusicVolume();
        UpdateAmbianceVolume();
        UpdateUiVolume();
    }

    public void UpdateMasterVolume()
    {
        SetMixerVolume(Keys.AudioMixer.Parameters.Master_Volume, gameSetting.soundVolume);
    }

    public void UpdateMusicVolume()
    {
        SetMixerVolume(Keys.AudioMixer.Parameters.Music_Volume, gameSetting.musicVolume);
    }

    public void UpdateAmbianceVolume()
    {
        SetMixerVolume(Keys.AudioMixer.Parameters.Ambiance_Volume, gameSetting.ambianceVolume);
    }

    public void UpdateUiVolume()
    {
        SetMixerVolume(Keys.AudioMixer.Parameters.UI_Volume, gameSetting.uiVolume);
    }

    /// <summary>
    /// The 0..10 setting as a mixer level in decibels: 10 is 0 dB, 5 about -6 dB, 1 -20 dB, and 0 is
    /// -80 dB (silent).
    /// </summary>
    private void SetMixerVolume(string parameter, int volume)
    {
        if (audioMixer == null)
        {
            return;
        }

        volume = Mathf.Clamp(volume, 0, 10);
        audioMixer.SetFloat(parameter, volume > 0 ? 20f * (float)Math.Log10(volume / 10f) : -80f);
    }

    #endregion Sound

    #region Slow Motion

    /// <summary>
    /// Slows the game to slowMotionTimeScale for the given seconds of real time, then returns to
    /// the speed it had. A new call while slowed restarts the timer. Nothing happens while the game
    /// is paused, and the speed is not restored if something else (the menu's pause) changed it in
    /// the meantime.
    /// </summary>
    public void StartSlowMotion(float duration)
    {
        if (Time.timeScale <= 0)
        {
            return;
        }

        if (slowMotionCoroutine != null)
        {
            StopCoroutine(slowMotionCoroutine);
        }
        else
        {
            timeScaleBeforeSlowMotion = Time.timeScale;
        }

        Time.timeScale = slowMotionTimeScale;
        slowMotionCoroutine = StartCoroutine(StopSlowMotionAfter(duration));
    }

    private IEnumerator StopSlowMotionAfter(float duration)
    {
        yield return new WaitForSecondsRealtime(duration);

        if (Mathf.Approximately(Time.timeScale, slowMotionTimeScale))
        {
            Time.timeScale = timeScaleBeforeSlowMotion;
        }
        slowMotionCoroutine = null;
    }

    #endregion Slow Motion
}
