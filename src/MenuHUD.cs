/*
 * Runs a main or pause menu: it switches nested panels, turns each button press into a change of
 * SettingsManager's shared settings object, saves it at once and rewrites the matching translated
 * label. Awake resets the panels and fills every label through SetupSettings. OnEnable caches the
 * main camera and its post-process layer for the quality and anti-aliasing handlers, and Update
 * routes the menu and back buttons. Each Change method plays the click, computes the next value,
 * stores and saves it, applies any engine side, then calls the Load method that formats the text.
 * SetVisible links menu visibility to game speed, cursor, HUD and menu muting.
 */
using Common;
using Crest;
using Cinemachine;
using Models;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

public class MenuHUD : MonoBehaviour
{
    /// <summary>
    /// Assigned in both Awake and OnEnable, so the menu enabled most recently is the one other code
    /// reaches through it.
    /// </summary>
    public static MenuHUD instance;

    /// <summary>
    /// isMainMenu switches the component between main-menu and in-game behaviour: which buttons
    /// UpdateUI shows, whether the menu button opens the menu in Update, whether the back button
    /// can resume play, and whether SetVisible touches the HUD and menu muting.
    /// </summary>
    [Header("Settings")]
    public bool isMainMenu;

    [Header("Main Menu Referances")]
    [SerializeField] private GameObject CharacterCamera;

    [Header("Common Referances")]
    [SerializeField] private GameObject Logo;
    /// <summary>
    /// Plays the click and hover sounds that the button handlers trigger.
    /// </summary>
    [SerializeField] private RandomAudioPlayer audioPlayer;

    /// <summary>
    /// Root of the menu; its own active state is what IsVisible reports and what SetVisible
    /// toggles.
    /// </summary>
    [SerializeField] private GameObject menuPanel;
    [SerializeField] private GameObject DemoPanel;
    [SerializeField] private GameObject MainPanel;
    [SerializeField] private GameObject NewGameWarning;
    [SerializeField] private GameObject VersionTextPanel;
    [SerializeField] private GameObject btnContinueCurrentGame;
    [SerializeField] private GameObject btnContinueFromLastSaved;
    [SerializeField] private GameObject btnStartNewGame;
    [SerializeField] private GameObject btnLoadFromLastSaved;
    [SerializeField] private GameObject btnSettings;
    [SerializeField] private GameObject btnGenderItem;
    [SerializeField] private GameObject btnCredits;
    [SerializeField] private GameObject btnBackToMainMenu;
    [SerializeField] private GameObject btnExit;
    [SerializeField] private GameObject btnRescueMe;
    [SerializeField] private GameObject SettingsPanel;
    [SerializeField] private GameObject DisplaySettingsPanel;
    [SerializeField] private GameObject SoundSettingsPanel;
    [SerializeField] private GameObject ControlSettingsPanel;
    [SerializeField] private GameObject CameraSettingsPanel;
    [SerializeField] private GameObject GameplaySettingsPanel;
    [SerializeField] private GameObject AccessibilitySettingsPanel;
    [SerializeField] private GameObject GamepadControls;
    [SerializeField] private GameObject GamepadControls_Xbox;
    [SerializeField] private GameObject GamepadControls_PlayStation;
    [SerializeField] private GameObject KeyboardControls;
    [SerializeField] private GameObject BlackgroundImage;
    [SerializeField] private GameObject CreditsPanel;
    [SerializeField] private GameObject CharacterCustomizationPanel;
    [SerializeField] private GameObject previewMessagePanel;
    [SerializeField] private GameObject GameModeMenuPanel;
    [SerializeField] private GameObject GameModeNewGamePanel;

    [SerializeField] private TextMeshProUGUI txtFullscreen;
    [SerializeField] private TextMeshProUGUI txtLanguage;
    [SerializeField] private TextMeshProUGUI txtVsync;
    [SerializeField] private TextMeshProUGUI txtCharacterGender;
    [SerializeField] private TextMeshProUGUI txtGameMode;
    [SerializeField] private TextMeshProUGUI txtResolution;
    [SerializeField] private TextMeshProUGUI txtCursorSensitivity;
    [SerializeField] private TextMeshProUGUI txtCameraSensitivity;
    [SerializeField] private TextMeshProUGUI txtCameraRotationSpeed;
    [SerializeField] private TextMeshProUGUI txtSoundVolume;
    [SerializeField] private TextMeshProUGUI txtMusicVolume;
    [SerializeField] private TextMeshProUGUI txtAmbianceVolume;
    [SerializeField] private TextMeshProUGUI txtUiVolume;
    [SerializeField] private TextMeshProUGUI txtQuality;
    [SerializeField] private TextMeshProUGUI txtFpsLimit;
    [SerializeField] private TextMeshProUGUI txtTerrainQuality;
    [SerializeField] private TextMeshProUGUI txtVibration;
    [SerializeField] private TextMeshProUGUI txtCamVertical;
    [SerializeField] private TextMeshProUGUI txtAutoOptimization;
    [SerializeField] private TextMeshProUGUI txtCamHorizontal;
    [SerializeField] private TextMeshProUGUI txtHUD;
    [SerializeField] private TextMeshProUGUI txtGameModeMenuPanelTitle;
    [SerializeField] private TextMeshProUGUI txtGameModeMenuPanelDesc;
    [SerializeField] private TextMeshProUGUI txtGameModeNewGamePanelTitle;
    [SerializeField] private TextMeshProUGUI txtGameModeNewGamePanelDesc;
    [SerializeField] private TextMeshProUGUI txtAntiAliasling;
    [SerializeField] private TextMeshProUGUI txtFocusLockType;
    [SerializeField] private TextMeshProUGUI txtSubtitle;
    [SerializeField] private TextMeshProUGUI txtSubtitleTextSize;
    [SerializeField] private TextMeshProUGUI txtSubtitleBackground;
    [SerializeField] private TextMeshProUGUI txtSnakeAvaible;
    [SerializeField] private TextMeshProUGUI txtSharkAvaible;
    [SerializeField] private TextMeshProUGUI txtPlayerDamage;
    [SerializeField] private TextMeshProUGUI txtHungerThirst;
    [SerializeField] private TextMeshProUGUI txtObjectLifetime;
    [SerializeField] private TextMeshProUGUI txtSnakeAvaible2;
    [SerializeField] private TextMeshProUGUI txtSharkAvaible2;
    [SerializeField] private TextMeshProUGUI txtPlayerDamage2;
    [SerializeField] private TextMeshProUGUI txtHungerThirst2;
    [SerializeField] private TextMeshProUGUI txtObjectLifetime2;
    [SerializeField] private TextMeshProUGUI txtCameraViewSide;
    [SerializeField] private Image InputInfoBackground;
    [SerializeField] private TextMeshProUGUI InputInfoText;
    /// <summary>
    /// Objects shown only while the input mode is not gamepad; RefreshInputInfoPanel switches them
    /// as a group.
    /// </summary>
    [SerializeField] private List<GameObject> VisibleOnlyKeyboard;

    /// <summary>
    /// Set true by buttons that act on an interaction and cleared in LateUpdate, so it reads true
    /// only for the rest of the frame in which the button was pressed.
    /// </summary>
    public bool justPressedInteraction = false;

    /// <summary>
    /// Distinct "WIDTHxHEIGHT" strings in the order Screen.resolutions yields them;
    /// ChangeResolution steps through this list by index.
    /// </summary>
    private List<string> Resolutions = new List<string>();
    private List<LanguageItem> languages = new List<LanguageItem>();

    /// <summary>
    /// Last language seen by Update; when the saved language differs, the gamepad prompt text is
    /// rebuilt.
    /// </summary>
    Language PreviousLanguage;
    /// <summary>
    /// Set when the language changes in-game; HideMenu then calls Cache.Preload, and ShowMenu
    /// clears it.
    /// </summary>
    private bool isLanguageChanged = false;

    /// <summary>
    /// Filled by Init from Camera.main in OnEnable. ChangeQualityCore and HideMenu use its
    /// CameraOptimizer, and ChangeAntiAliasing uses postProcessLayer.
    /// </summary>
    Camera cam;
    private PostProcessLayer postProcessLayer;

    LanguageItem currentLanguage;
    /// <summary>
    /// Width and height of the saved resolution kept as text, split out by LoadResolution;
    /// ChangeResolution compares list entries against them and passes them to Screen.SetResolution.
    /// </summary>
    string selectedResWidth;
    string selectedResHeight;
    /// <summary>
    /// Scratch values for the quality, resolution and language handlers; each handler overwrites
    /// them before reading, so nothing carries over between calls.
    /// </summary>
    private int _currentQuality, _newQuality, _nextResIndex, _index;
    private string[] _resArray;

    private void Awake()
    {
        instance = this;

        // UpdateUI runs before the input-mode listener is added, so the info panel is set up once
        // here and refreshed afterwards by the event.
        UpdateUI();

        InputListener.instance.OnInputModeChangedEvent.AddListener(RefreshInputInfoPanel);
    }

    private void OnEnable()
    {
        // Init runs on every enable, so a new main camera after a scene change is picked up before
        // any handler reads cam or postProcessLayer.
        Init();

        WriteGamePadInputInfo();

        instance = this;

        // Opening the main menu scene shows the menu straight away; SetupPreviewMessageVisibility
        // may then hide it behind the preview message.
        if (isMainMenu)
        {
            ShowMenu();
            SetupPreviewMessageVisibility();
        }
    }

    private void OnDisable()
    {
        // The null-conditional skips the call when no SoundManager instance exists; otherwise menu
        // muting is lifted whenever this component is disabled.
        SoundManager.instance?.SetMuteForMenu(false);
    }

    private void Start()
    {
        // Start runs after the Awake calls of the scene's objects, so saved sound settings are
        // applied once everything is set up.
        SettingsManager.instance.UpdateSoundSettings();
    }

    private void Update()
    {
        // While the menu is open it watches for a language change and for closing input; while
        // closed, only the main menu reacts to the menu button.
        if (IsVisible())
        {
            if (PreviousLanguage != SettingsManager.instance.gameSetting.language)
            {
                PreviousLanguage = SettingsManager.instance.gameSetting.language;

                WriteGamePadInputInfo();
            }

            // In the main menu the menu button always means back, and the UI back button counts
            // only in gamepad mode; the return stops any further handling this frame.
            if (isMainMenu && (InputListener.instance.menuButton.IsPressedDown || (InputListener.instance.uiBackButton.IsPressedDown && InputListener.instance.inputMode.Equals(InputMode.Gamepad))))
            {
                BackButton();
                
                return;
            }
        }
        else if (isMainMenu)
        {
            // In-game, a closed menu is not opened from here; only the main menu reopens it on the
            // menu button.
            if (InputListener.instance.menuButton.IsPressedDown)
            {
                ShowMenu();
            }
        }
    }

    private void LateUpdate()
    {
        // Cleared after every Update has run, so readers of justPressedInteraction see it only
        // during the frame of the press.
        justPressedInteraction = false;
    }

    #region Buttons

    /// <summary>
    /// A save file is what allows continuing; it also gates the new-game warning and the preview
    /// message.
    /// </summary>
    private bool CanContinueFromLastSaved() 
    {
        return SaveSystem.IsSaveFileExists();
    }

    public void PlayPressButtonSound()
    {
        audioPlayer.Play(SoundType.MenuClick);
    }

    private void LoadFullscreen()
    {
        // Besides writing the label, this applies the saved fullscreen flag to the screen, so
        // SetupSettings also restores the mode.
        Screen.fullScreen = SettingsManager.instance.gameSetting.isFullscreen;
        txtFullscreen.text = string.Format("{0}: {1}", Helper.Translate(Keyword.Fullscreen), Helper.Translate(SettingsManager.instance.gameSetting.isFullscreen.Equals(true) ? Keyword.On : Keyword.Off));
    }

    private void LoadLanguage()
    {
        languages = Cache.GetLanguages();
        // Picks the entry whose Id matches the saved language; ChangeLanguage later steps from
        // this entry's position in the list.
        currentLanguage = languages.FirstOrDefault(x => x.Id.Equals(SettingsManager.instance.gameSetting.language));

        txtLanguage.text = string.Format("{0}: {1}", Helper.Translate(Keyword.Language), currentLanguage.Desc);
    }

    private void LoadVsync()
    {
        // A vSyncCount of 0 shows Off and any other count shows On.
        txtVsync.text = string.Format("{0}: {1}", Helper.Translate(Keyword.MainMenuVsync), SettingsManager.instance.gameSetting.vSyncCount == 0 ? Helper.Translate(Keyword.Off) : Helper.Translate(Keyword.On));
    }

    private void LoadCameraViewSide()
    {
        txtCameraViewSide.text = string.Format("{0}: {1}", Helper.Translate(Keyword.MainMenuCameraViewSide), SettingsManager.instance.gameSetting.isCameraLeftSide.Equals(true) ? Helper.Translate(Keyword.Left) : Helper.Translate(Keyword.Right));
    }

    private void LoadVibration()
    {
        txtVibration.text = string.Format("{0}: {1}", Helper.Translate(Keyword.MainMenuVibration), SettingsManager.instance.gameSetting.vibration.Equals(true) ? Helper.Translate(Keyword.On) : Helper.Translate(Keyword.Off));
    }

    private void LoadCameraHorizontal()
    {
        // Only 1 is shown as Normal and any other value as Inverted; ChangeCameraHorizontal flips
        // the sign, so the stored value alternates between 1 and -1. The vertical label below
        // works the same way.
        txtCamHorizontal.text = string.Format("{0}: {1}", Helper.Translate(Keyword.MainMenuCameraHorizontal), SettingsManager.instance.gameSetting.cameraHorizontal == 1 ? Helper.Translate(Keyword.Normal) : Helper.Translate(Keyword.Inverted));
    }

    private void LoadCameraVertical()
    {
        txtCamVertical.text = string.Format("{0}: {1}", Helper.Translate(Keyword.MainMenuCameraVertical), SettingsManager.instance.gameSetting.cameraVertical == 1 ? Helper.Translate(Keyword.Normal) : Helper.Translate(Keyword.Inverted));
    }

    private void LoadAutoOptimization()
    {
        txtAutoOptimization.text = string.Format("{0}: {1}", Helper.Translate(Keyword.MenuAutomaticOptimization), SettingsManager.instance.gameSetting.autoOptimization.Equals(true) ? Helper.Translate(Keyword.On) : Helper.Translate(Keyword.Off));
    }

    private void LoadHUD()
    {
        txtHUD.text = string.Format("{0}: {1}", Helper.Translate(Keyword.MainMenuHUD), SettingsManager.instance.gameSetting.HUD.Equals(true) ? Helper.Translate(Keyword.On) : Helper.Translate(Keyword.Off));
    }

    private void LoadResolution()
    {
        // The saved text is split on 'x', so "1920x1080" gives width "1920" and height "1080".
        // They stay strings so they can be compared with the list entries.
        var res = SettingsManager.instance.gameSetting.resolution.Split('x');
        selectedResWidth = res[0];
        selectedResHeight = res[1];
        txtResolution.text = string.Format("{0}: {1}x{2}", Helper.Translate(Keyword.Display), selectedResWidth, selectedResHeight);
    }

    private void LoadFpsLimit()
    {
        // A target frame rate of -1 is the engine's value for no limit and is shown as Unlimited;
        // otherwise the number itself is shown. The label reads the applied engine value, not the
        // saved fpsLimit.
        if (Application.targetFrameRate == -1)
        {
            txtFpsLimit.text = string.Format("{0}: {1}",Helper.Translate(Keyword.FpsLimit), Helper.Translate(Keyword.Unlimited));
        }
        else
        {
            txtFpsLimit.text = string.Format("{0}: {1}", Helper.Translate(Keyword.FpsLimit), Application.targetFrameRate.ToString());
        }
    }

    private void LoadTerrainQuality()
    {
        // Levels 0 to 5 map to the same six names used for the main quality; a value outside that
        // range leaves the label unchanged.
        switch (SettingsManager.instance.gameSetting.terrainQuality)
        {
            case 0:
                txtTerrainQuality.text = string.Format("{0}: {1}",Helper.Translate(Keyword.TerrainQualityTitle), Helper.Translate(Keyword.QualityFastest));
                break;
            case 1:
                txtTerrainQuality.text = string.Format("{0}: {1}", Helper.Translate(Keyword.TerrainQualityTitle), Helper.Translate(Keyword.QualityFast));
                break;
            case 2:
                txtTerrainQuality.text = string.Format("{0}: {1}", Helper.Translate(Keyword.TerrainQualityTitle), Helper.Translate(Keyword.QualitySimple));
                break;
            case 3:
                txtTerrainQuality.text = string.Format("{0}: {1}", Helper.Translate(Keyword.TerrainQualityTitle), Helper.Translate(Keyword.QualityGood));
                break;
            case 4:
                txtTerrainQuality.text = string.Format("{0}: {1}", Helper.Translate(Keyword.TerrainQualityTitle), Helper.Translate(Keyword.QualityBeautiful));
                break;
            case 5:
                txtTerrainQuality.text = string.Format("{0}: {1}", Helper.Translate(Keyword.TerrainQualityTitle), Helper.Translate(Keyword.QualityFantastic));
                break;
        }
    }

    private void LoadQuality()
    {
        // Reads the level that QualitySettings actually applies rather than the saved value, so
        // the label follows whatever level is in force.
        switch (QualitySettings.GetQualityLevel())
        {
            case 0:
                txtQuality.text = string.Format("{0}: {1}", Helper.Translate(Keyword.QualityTitle), Helper.Translate(Keyword.QualityFastest));
                break;
            case 1:
                txtQuality.text = string.Format("{0}: {1}", Helper.Translate(Keyword.QualityTitle), Helper.Translate(Keyword.QualityFast));
                break;
            case 2:
                txtQuality.text = string.Format("{0}: {1}", Helper.Translate(Keyword.QualityTitle), Helper.Translate(Keyword.QualitySimple));
                break;
            case 3:
                txtQuality.text = string.Format("{0}: {1}", Helper.Translate(Keyword.QualityTitle), Helper.Translate(Keyword.QualityGood));
                break;
            case 4:
                txtQuality.text = string.Format("{0}: {1}", Helper.Translate(Keyword.QualityTitle), Helper.Translate(Keyword.QualityBeautiful));
                break;
            case 5:
                txtQuality.text = string.Format("{0}: {1}", Helper.Translate(Keyword.QualityTitle), Helper.Translate(Keyword.QualityFantastic));
                break;
        }
    }

    private void CreateResolutionsList()
    {
        // Screen.resolutions can list the same size more than once, once per refresh rate. The
        // Contains check keeps one entry per size and also stops repeated SetupSettings calls from
        // adding duplicates.
        for (int i = 0; i < Screen.resolutions.Length; i++)
        {
            var res = string.Format("{0}x{1}", Screen.resolutions[i].width, Screen.resolutions[i].height);
            if (!Resolutions.Contains(res))
            {
                Resolutions.Add(res);
            }
        }
    }

    private void LoadCursorSensitivity()
    {
        txtCursorSensitivity.text = string.Format("{0}: {1}", Helper.Translate(Keyword.CursorSensitivity), SettingsManager.instance.gameSetting.cursorSensitivity);
    }
    
    private void LoadCameraSensitivity()
    {
        txtCameraSensitivity.text = string.Format("{0}: {1}", Helper.Translate(Keyword.CameraSensitivity), SettingsManager.instance.gameSetting.cameraSensitivity);
    }

    private void LoadCameraRotationSpeed()
    {
        txtCameraRotationSpeed.text = string.Format("{0}: {1}", Helper.Translate(Keyword.CameraRotationSpeed), SettingsManager.instance.gameSetting.cameraRotationSpeed);
    }

    private void LoadSoundVolume()
    {
        txtSoundVolume.text = string.Format("{0}: {1}", Helper.Translate(Keyword.SoundVolume), SettingsManager.instance.gameSetting.soundVolume);
    }

    private void LoadMusicVolume()
    {
        txtMusicVolume.text = string.Format("{0}: {1}", Helper.Translate(Keyword.MusicVolume), SettingsManager.instance.gameSetting.musicVolume);
    }

    private void LoadAmbianceVolume()
    {
        txtAmbianceVolume.text = string.Format("{0}: {1}", Helper.Translate(Keyword.AmbianceVolume), SettingsManager.instance.gameSetting.ambianceVolume);
    }

    private void LoadUiVolume()
    {
        txtUiVolume.text = string.Format("{0}: {1}", Helper.Translate(Keyword.UserInterfaceVolume), SettingsManager.instance.gameSetting.uiVolume);
    }

    private void LoadCharacterGender()
    {
        // Written only once player data exists; otherwise the label keeps its previous text.
        if (PlayerData.instance != null)
            txtCharacterGender.text = string.Format("{0}: {1}", Helper.Translate(Keyword.MenuCharacterGender), Helper.Translate(SettingsManager.instance.gameSetting.IsFemale == true ? Keyword.Female : Keyword.Male));
    }

    private void LoadGameModeTexts()
    {
        // The same title is written to the settings button and to both game-mode panels, so all
        // three stay in step after a difficulty change.
        txtGameMode.text = string.Format("{0}: {1}", Helper.Translate(Keyword.GameMode), GetGameModeTitle());

        txtGameModeMenuPanelTitle.SetText(string.Format("{0}: {1}", Helper.Translate(Keyword.GameMode), GetGameModeTitle()));
        txtGameModeMenuPanelDesc.SetText(GetGameModeDesc());
        
        txtGameModeNewGamePanelTitle.SetText(string.Format("{0}: {1}", Helper.Translate(Keyword.GameMode), GetGameModeTitle()));
        txtGameModeNewGamePanelDesc.SetText(GetGameModeDesc());
    }

    private void LoadAntiAliasing()
    {
        // The saved value is the post-processing anti-aliasing mode plus one: 1 None, 2 FXAA, 3
        // SMAA, 4 TAA.
        switch (SettingsManager.instance.gameSetting.antiAliasing)
        {
            case 1:
                txtAntiAliasling.SetText(string.Format("{0} : {1}", Helper.Translate(Keyword.MainMenuAntiAliasing), Helper.Translate(Keyword.Off)));
                break;
            case 2:
                txtAntiAliasling.SetText(string.Format("{0} : {1}", Helper.Translate(Keyword.MainMenuAntiAliasing), "FXAA"));
                break;
            case 3: 
                txtAntiAliasling.SetText(string.Format("{0} : {1}", Helper.Translate(Keyword.MainMenuAntiAliasing), "SMAA"));
                break;
            case 4:
                txtAntiAliasling.SetText(string.Format("{0} : {1}", Helper.Translate(Keyword.MainMenuAntiAliasing), "TAA"));
                break;
        }
    }

    private void LoadFocusLockType()
    {
        // Hold is shown as Hold and every other type as Toggle.
        txtFocusLockType.SetText(string.Format("{0} : {1}", Helper.Translate(Keyword.GameplaySettingsFocusLock), SettingsManager.instance.gameSetting.focusLockingType.Equals(FocusLockType.Hold) ? Helper.Translate(Keyword.SettingTypeHold) : Helper.Translate(Keyword.SettingTypeToggle)));
    }

    private void LoadSubtitleVisibility()
    {
        // Only On is shown as On; Off and any other state are shown as Off. The same rule holds
        // for the other OnOffNull labels below.
        txtSubtitle.SetText(string.Format("{0}: {1}", Helper.Translate(Keyword.MainMenuSubtitles), SettingsManager.instance.gameSetting.subtitleVisibility.Equals(OnOffNull.On) ? Helper.Translate(Keyword.On) : Helper.Translate(Keyword.Off)));
    }

    private void LoadSubtitleTextSize()
    {
        switch (SettingsManager.instance.gameSetting.subtitleTextSize)
        {
            case SubtitleTextSize.Small:
                txtSubtitleTextSize.SetText(string.Format("{0}: {1}", Helper.Translate(Keyword.MainMenuSubtitleSize), Helper.Translate(Keyword.MainMenuSubtitleSizeSmall)));
                break;
            case SubtitleTextSize.Medium:
                txtSubtitleTextSize.SetText(string.Format("{0}: {1}", Helper.Translate(Keyword.MainMenuSubtitleSize), Helper.Translate(Keyword.MainMenuSubtitleSizeMedium)));
                break;
            case SubtitleTextSize.Large:
                txtSubtitleTextSize.SetText(string.Format("{0}: {1}", Helper.Translate(Keyword.MainMenuSubtitleSize), Helper.Translate(Keyword.MainMenuSubtitleSizeLarge)));
                break;
        }
    }

    private void LoadSubtitleBackground()
    {
        txtSubtitleBackground.SetText(string.Format("{0}: {1}", Helper.Translate(Keyword.MainMenuSubtitleBackground), SettingsManager.instance.gameSetting.subtitleBackground.Equals(OnOffNull.On) ? Helper.Translate(Keyword.On) : Helper.Translate(Keyword.Off)));
    }

    /// <summary>
    /// Each gameplay toggle has two labels, one on the gameplay settings panel and one on the
    /// new-game panel; both are written so either screen shows the current value.
    /// </summary>
    private void LoadSnakeAvaible()
    {
        txtSnakeAvaible.SetText(string.Format("{0}: {1}", Helper.Translate(Keyword.Snake), Helper.Translate(SettingsManager.instance.gameSetting.snakes.Equals(OnOffNull.On) ? Keyword.On : Keyword.Off)));
        txtSnakeAvaible2.SetText(string.Format("{0}: {1}", Helper.Translate(Keyword.Snake), Helper.Translate(SettingsManager.instance.gameSetting.snakes.Equals(OnOffNull.On) ? Keyword.On : Keyword.Off)));
    }

    private void LoadSharkAvaible()
    {
        txtSharkAvaible.SetText(string.Format("{0}: {1}", Helper.Translate(Keyword.Shark), Helper.Translate(SettingsManager.instance.gameSetting.sharks.Equals(OnOffNull.On) ? Keyword.On : Keyword.Off)));
        txtSharkAvaible2.SetText(string.Format("{0}: {1}", Helper.Translate(Keyword.Shark), Helper.Translate(SettingsManager.instance.gameSetting.sharks.Equals(OnOffNull.On) ? Keyword.On : Keyword.Off)));
    }

    private void LoadPlayerDamage()
    {
        txtPlayerDamage.SetText(string.Format("{0}: {1}", Helper.Translate(Keyword.GameplaySettingPlayerDamage), Helper.Translate(SettingsManager.instance.gameSetting.playerDamage.Equals(OnOffNull.On) ? Keyword.On : Keyword.Off)));
        txtPlayerDamage2.SetText(string.Format("{0}: {1}", Helper.Translate(Keyword.GameplaySettingPlayerDamage), Helper.Translate(SettingsManager.instance.gameSetting.playerDamage.Equals(OnOffNull.On) ? Keyword.On : Keyword.Off)));
    }

    private void LoadHungerThirst()
    {
        txtHungerThirst.SetText(string.Format("{0}: {1}", Helper.Translate(Keyword.GameplaySettingPlayerHungerThirst), Helper.Translate(SettingsManager.instance.gameSetting.hungerThirst.Equals(OnOffNull.On) ? Keyword.On : Keyword.Off)));
        txtHungerThirst2.SetText(string.Format("{0}: {1}", Helper.Translate(Keyword.GameplaySettingPlayerHungerThirst), Helper.Translate(SettingsManager.instance.gameSetting.hungerThirst.Equals(OnOffNull.On) ? Keyword.On : Keyword.Off)));  
    }

    private void LoadObjectLifetime()
    {
        txtObjectLifetime.SetText(string.Format("{0}: {1}", Helper.Translate(Keyword.GameplaySettingObejctLifeTime), Helper.Translate(SettingsManager.instance.gameSetting.objectLifetime.Equals(OnOffNull.On) ? Keyword.On : Keyword.Off)));
        txtObjectLifetime2.SetText(string.Format("{0}: {1}", Helper.Translate(Keyword.GameplaySettingObejctLifeTime), Helper.Translate(SettingsManager.instance.gameSetting.objectLifetime.Equals(OnOffNull.On) ? Keyword.On : Keyword.Off)));
    }

    public void ContinueCurrentGame()
    {
        // Flags the press for this frame and closes the menu; HideMenu plays the click sound
        // itself.
        justPressedInteraction = true;

        HideMenu();
    }

    public void ContinueFromLastSaved()
    {
        justPressedInteraction = true;

        PlayPressButtonSound();

       // Loads the scene named Base directly, without touching save data here.
       SceneLoader.instance.LoadNormalScene("Base");
    }

    /// <summary>
    /// Passing isWarned true skips the existing-save check and goes straight to the game-mode
    /// panel.
    /// </summary>
    public void StartNewGame_ShowGameModeSelector(bool isWarned = false)
    {
        PlayPressButtonSound();

        if (isWarned.Equals(false))
        {
            // When a save exists, the first press only swaps the main panel for the warning panel
            // and stops.
            if (CanContinueFromLastSaved())
            {
                NewGameWarning.SetActive(true);
                MainPanel.SetActive(false);

                return;
            }
        }

        // Written here as well as in LoadGameModeTexts so the panel shows the current difficulty
        // when it opens.
        txtGameModeNewGamePanelTitle.SetText(string.Format("{0}: {1}", Helper.Translate(Keyword.GameMode), GetGameModeTitle()));
        txtGameModeNewGamePanelDesc.SetText(GetGameModeDesc());

        Logo.SetActive(false);
        MainPanel.SetActive(false);
        NewGameWarning.SetActive(false);
        GameModeNewGamePanel.SetActive(true);
    }

    public void StartNewGame_ShowCharSelector()
    {
        PlayPressButtonSound();

        Logo.SetActive(false);
        GameModeNewGamePanel.SetActive(false);

        // Customization is shown with its own camera; HideCharacterSelectorPanel turns both off
        // and returns to the game-mode panel.
        CharacterCamera.SetActive(true);
        CharacterCustomizationPanel.SetActive(true);
    }

    public void StartNewGame_ShowIntro()
    {
        PlayPressButtonSound();

        // Order matters here. Existing data is removed first, then a fresh PlayerData is created
        // and saved, and the settings, including difficulty and gender, are saved before the intro
        // scene loads.
        SaveSystem.DeleteExistingGameDatas();

        PlayerData.Init(new PlayerData());
        SaveSystem.SavePlayer(false);
        SettingsManager.instance.Save();

        SceneLoader.instance.LoadNormalScene("Intro");
    }

    public void LoadFromLastSaved()
    {
        justPressedInteraction = true;

        // Resets the ambiance low-pass cutoff to 22000 and the pitch to 1 before reloading.
        // SetVisible(false) afterwards restores game speed and hides the menu. RescueMe does the
        // same with the RescueMe penalty type.
        SoundManager.instance.SetAmbianceLowPass(22000);
        SoundManager.instance.SetAmbiancePitch(1f);
        GameManager.instance.LoadLastSavedScene(PenaltyType.None, 0, 2, false);
        SetVisible(false);
    }

    public void BackToMainMenu()
    {
        justPressedInteraction = true;

        // Same ambiance reset as the load buttons, but the menu is not hidden here; the MainMenu
        // scene is loaded in its place.
        SoundManager.instance.SetAmbianceLowPass(22000);
        SoundManager.instance.SetAmbiancePitch(1f);
        SceneLoader.instance.LoadNormalScene("MainMenu");
    }

    public void ExitGame()
    {
        justPressedInteraction = true;

        PlayPressButtonSound();

        Application.Quit();
    }

    public void RescueMe()
    {
        justPressedInteraction = true;

        SoundManager.instance.SetAmbianceLowPass(22000);
        SoundManager.instance.SetAmbiancePitch(1f);
        GameManager.instance.LoadLastSavedScene(PenaltyType.RescueMe, 0, 2, false);
        SetVisible(false);
    }

    public void HideSettings()
    {
        PlayPressButtonSound();

        MainPanel.SetActive(true);
        SettingsPanel.SetActive(false);
    }

    public void HideDisplaySettings()
    {
        PlayPressButtonSound();

        SettingsPanel.SetActive(true);
        DisplaySettingsPanel.SetActive(false);
    }

    public void HideControlSettings()
    {
        PlayPressButtonSound();

        SettingsPanel.SetActive(true);
        ControlSettingsPanel.SetActive(false);
    }

    public void HideCameraSettings()
    {
        PlayPressButtonSound();

        SettingsPanel.SetActive(true);
        CameraSettingsPanel.SetActive(false);
    }

    public void HideSoundSettings()
    {
        PlayPressButtonSound();

        SettingsPanel.SetActive(true);
        SoundSettingsPanel.SetActive(false);
    }

    public void HideGameplaySettings()
    {
        PlayPressButtonSound();

        SettingsPanel.SetActive(true);
        GameplaySettingsPanel.SetActive(false);
    }

    public void HideAccessibilitySettings()
    {
        PlayPressButtonSound();

        SettingsPanel.SetActive(true);
        AccessibilitySettingsPanel.SetActive(false);
    }

    public void HideGamepadControls()
    {
        PlayPressButtonSound();

        // In the main menu the background image is hidden again on return; in-game it stays
        // visible, matching UpdateUI.
        SetBlackgroundImageVisiblity(!isMainMenu);
        GamepadControls.SetActive(false);

        Logo.SetActive(true);

        // Returns to the control settings page through ShowControlSettings, which also plays the
        // click sound and closes SettingsPanel.
        ShowControlSettings();
    }

    public void HideKeyboardControls()
    {
        PlayPressButtonSound();

        SetBlackgroundImageVisiblity(!isMainMenu);
        KeyboardControls.SetActive(false);

        Logo.SetActive(true);

        ShowControlSettings();
    }

    public void HideNewGameWarning()
    {
        PlayPressButtonSound();
        NewGameWarning.SetActive(false);
        MainPanel.SetActive(true);
    }

    public void HideCreditsPanel()
    {
        PlayPressButtonSound();

        SetBlackgroundImageVisiblity(!isMainMenu);
        MainPanel.SetActive(true);
        CreditsPanel.SetActive(false);
    }

    public void HideCharacterSelectorPanel()
    {
        PlayPressButtonSound();

        CharacterCamera.SetActive(false);
        CharacterCustomizationPanel.SetActive(false);
        GameModeNewGamePanel.SetActive(true);
    }

    public void HidePreviewPanel()
    {
        PlayPressButtonSound();

        // At start the preview message stands in for the menu. Closing it shows the menu and sets
        // game speed back to 1, which SetVisible(true) had set to 0 when the menu opened.
        previewMessagePanel.SetActive(false);
        menuPanel.SetActive(true);

        // Unpause the game.
        TimeManager.instance.SetGameSpeed(1f);
    }

    public void HideGameModeMenuPanel()
    {
        PlayPressButtonSound();

        // Reloaded on leaving the mode panel so the gameplay page shows the difficulty picked
        // there.
        LoadGameModeTexts();

        GameModeMenuPanel.SetActive(false);
        GameplaySettingsPanel.SetActive(true);
    }

    public void HideGameModeNewGamePanel()
    {
        PlayPressButtonSound();

        GameModeNewGamePanel.SetActive(false);
        MainPanel.SetActive(true);
        Logo.SetActive(true);
    }

    public void ShowSettings()
    {
        PlayPressButtonSound();

        MainPanel.SetActive(false);
        SettingsPanel.SetActive(true);
    }

    public void ShowDisplaySettings()
    {
        PlayPressButtonSound();

        SettingsPanel.SetActive(false);
        DisplaySettingsPanel.SetActive(true);
    }

    public void ShowControlSettings()
    {
        PlayPressButtonSound();

        SettingsPanel.SetActive(false);
        ControlSettingsPanel.SetActive(true);
    }

    public void ShowCameraSettings()
    {
        PlayPressButtonSound();

        SettingsPanel.SetActive(false);
        CameraSettingsPanel.SetActive(true);
    }

    public void ShowSoundSettings()
    {
        PlayPressButtonSound();

        SettingsPanel.SetActive(false);
        SoundSettingsPanel.SetActive(true);
    }

    public void ShowGameplaySettings()
    {
        PlayPressButtonSound();

        LoadGameModeTexts();

        SettingsPanel.SetActive(false);
        GameplaySettingsPanel.SetActive(true);
    }

    public void ShowAccessibilitySettings()
    {
        PlayPressButtonSound();

        SettingsPanel.SetActive(false);
        AccessibilitySettingsPanel.SetActive(true);
    }

    public void ShowGamepadControls()
    {
        PlayPressButtonSound();

        SetBlackgroundImageVisiblity(true);
        Logo.SetActive(false);
        ControlSettingsPanel.SetActive(false);
        GamepadControls.SetActive(true);
        // The PlayStation layout gets its own control picture; any other layout shows the Xbox
        // one.
        if (InputListener.instance.inputLayout.Equals(InputLayoutType.PlayStation))
        {
            GamepadControls_PlayStation.SetActive(true);
            GamepadControls_Xbox.SetActive(false);
        }
        else
        {
            GamepadControls_Xbox.SetActive(true);
            GamepadControls_PlayStation.SetActive(false);
        }
    }

    public void ShowKeyboardControls()
    {
        PlayPressButtonSound();

        SetBlackgroundImageVisiblity(true);
        Logo.SetActive(false);
        ControlSettingsPanel.SetActive(false);
        KeyboardControls.SetActive(true);
    }

    public void ShowCredits()
    {
        PlayPressButtonSound();

        SetBlackgroundImageVisiblity(true);
        MainPanel.SetActive(false);
        CreditsPanel.SetActive(true);
    }

    public void ShowGameModeMenuPanel()
    {
        PlayPressButtonSound();

        LoadGameModeTexts();
        GameplaySettingsPanel.SetActive(false);
        GameModeMenuPanel.SetActive(true);
    }

    public void ChangeFullscreen()
    {
        PlayPressButtonSound();

        // Toggles from the screen's current state, stores and saves the new flag, then
        // LoadFullscreen applies the saved flag again and rewrites the label.
        if (Screen.fullScreen)
        {
            SettingsManager.instance.gameSetting.isFullscreen = false;
            Screen.fullScreen = false;
        }
        else
        {
            SettingsManager.instance.gameSetting.isFullscreen = true;
            Screen.fullScreen = true;
        }
        SettingsManager.instance.Save();
        LoadFullscreen();
    }

    public void ChangeLanguage(int input)
    {
        PlayPressButtonSound();

        // Steps by input and wraps at both ends. With three languages at index 2, +1 gives 3,
        // which is past the end, so the index becomes 0; at index 0, -1 gives index 2.
        _index = languages.IndexOf(currentLanguage) + input;
        if (_index > languages.Count - 1)
        {
            _index = 0;
        }
        else if (_index < 0)
        {
            _index = languages.Count - 1;
        }
        currentLanguage = languages[_index];
        SettingsManager.instance.gameSetting.language = currentLanguage.Id;
        SettingsManager.instance.Save();

        // Caches are cleared before SetupSettings rewrites every label, so the labels are built in
        // the new language.
        Cache.ClearLocalizationCaches();

        if (!isMainMenu)
        {
            // In-game, this flag makes HideMenu preload the cache when the menu closes.
            isLanguageChanged = true;
        }

        SetupSettings();

        // Hiding and then showing deactivates and reactivates the display panel, so components on
        // it run OnDisable and OnEnable again; it ends open, as before. The version panel below is
        // cycled the same way.
        HideDisplaySettings();
        ShowDisplaySettings();

        VersionTextPanel.SetActive(false);
        VersionTextPanel.SetActive(true);

        if (!isMainMenu)
        {
            GameCanvasManager.instance.RefreshHUD();
        }

        // Listeners elsewhere are told only after all menu labels and, in-game, the HUD have been
        // rewritten.
        EventsManager.instance.OnLanguageChangedEvent.Invoke();

        Helper.Log("ChangeLanguage : " + currentLanguage.Name);
    }

    public void ChangeVsync()
    {
        PlayPressButtonSound();

        // Only a count of 1 becomes 0; any other count, including 2, becomes 1. SetVsync applies
        // the value and saves it.
        SetVsync(QualitySettings.vSyncCount == 1 ? 0 : 1);

        LoadVsync();
    }

    public void ChangeCameraViewSide()
    {
        PlayPressButtonSound();

        SetCameraViewSide(!SettingsManager.instance.gameSetting.isCameraLeftSide);

        LoadCameraViewSide();
    }

    public void ChangeResolution(int input)
    {
        PlayPressButtonSound();

        // Falls back to the first entry if the saved size is not in the list.
        _nextResIndex = 0;
        for (var i = 0; i < Resolutions.Count; i++)
        {
            _resArray = Resolutions[i].Split('x');
            if (_resArray[0] == selectedResWidth && _resArray[1] == selectedResHeight)
            {
                // Wraps at both ends. With entries [1280x720, 1920x1080] and 1920x1080 selected,
                // +1 gives 2, which equals the count, so the index becomes 0; -1 from index 0
                // gives the last index.
                if (i + input == -1)
                {
                    _nextResIndex = (Resolutions.Count - 1);
                    break;
                }
                else if (i + input == Resolutions.Count)
                {
                    _nextResIndex = 0;
                    break;
                }
                else
                {
                    _nextResIndex = (i + input);
                }
                break;
            }
        }
        SettingsManager.instance.gameSetting.resolution = Resolutions[_nextResIndex];
        SettingsManager.instance.Save();
        // LoadResolution refreshes selectedResWidth and selectedResHeight from the new saved
        // value, so it must run before Screen.SetResolution reads them.
        LoadResolution();

        Screen.SetResolution(Converter.ToInt32(selectedResWidth), Converter.ToInt32(selectedResHeight), Screen.fullScreen);
    }

    public void ChangeQuality(int input)
    {
        PlayPressButtonSound();

        ChangeQualityCore(input);
    }

    public void ChangeQualityCore(int input)
    {
        // Starts from the level in force, not the saved one, and clamps to 0..5: at level 4, +1
        // gives 5, and a further +1 stays at 5.
        _currentQuality = QualitySettings.GetQualityLevel();
        _newQuality = Mathf.Clamp(_currentQuality + input, 0, 5);

        SetQuality(_newQuality);
        // Terrain quality is set to the same level, replacing any separate terrain choice.
        SetTerrainQuality(_newQuality);
        LoadQuality();
        LoadTerrainQuality();

        // Uses cam from Init, so OnEnable must have run before this handler.
        cam.GetComponent<CameraOptimizer>().OptimizeNow();

        // At levels 0 to 2, vertical sync is turned off if it was saved as on; LoadVsync then
        // refreshes the label either way.
        if (_newQuality <= 2 && SettingsManager.instance.gameSetting.vSyncCount == 1)
        {
            // Disable vertical sync on lower graphics settings.
            SetVsync(0);
        }
        LoadVsync();

        // Listeners are notified only after quality, terrain quality and vsync are all updated.
        EventsManager.instance.OnQualityChangedEvent.Invoke();
    }
    public void ChangeTerrainQuality(int input)
    {
        PlayPressButtonSound();

        // Unlike ChangeQualityCore, this starts from the saved terrain level and leaves the main
        // quality level alone; the result is clamped to 0..5.
        _currentQuality = SettingsManager.instance.gameSetting.terrainQuality;
        _newQuality = Mathf.Clamp(_currentQuality + input, 0, 5);

        SetTerrainQuality(_newQuality);
        LoadTerrainQuality();
    }

    public void ChangeFpsLimit(int input)
    {
        PlayPressButtonSound();
        // Steps through 60, 90, 120, 144 and 240. Input 1 moves up and any other value moves down,
        // and the ends hold: 60 down stays 60 and 240 up stays 240. Any saved value not in this
        // list is treated like 240.
        switch (SettingsManager.instance.gameSetting.fpsLimit)
        {
            case 60:
                SetFpsLimit(input == 1 ? 90 : 60);
                break;
            case 90:
                SetFpsLimit(input == 1 ? 120 : 60);
                break;
            case 120:
                SetFpsLimit(input == 1 ? 144 : 90);
                break;
            case 144:
                SetFpsLimit(input == 1 ? 240 : 120);
                break;
            case 240:
            default:
                SetFpsLimit(input == 1 ? 240 : 144);
                break;
        }
        LoadFpsLimit();
    }

    public void ChangeCursorSensitivity(int input)
    {
        PlayPressButtonSound();

        // Clamped to 1..10, so 10 + 1 stays 10 and 1 - 1 stays 1.
        SettingsManager.instance.gameSetting.cursorSensitivity = Mathf.Clamp(SettingsManager.instance.gameSetting.cursorSensitivity + input, 1, 10);
        SettingsManager.instance.Save();
        LoadCursorSensitivity();
    }

    public void ChangeCameraSensitivity(int input)
    {
        PlayPressButtonSound();

        // Camera sensitivity uses a wider range, 1..20.
        SettingsManager.instance.gameSetting.cameraSensitivity = Mathf.Clamp(SettingsManager.instance.gameSetting.cameraSensitivity + input, 1, 20);
        SettingsManager.instance.Save();
        LoadCameraSensitivity();
    }

    public void ChangeCameraRotationSpeed(int input)
    {
        PlayPressButtonSound();

        SettingsManager.instance.gameSetting.cameraRotationSpeed = Mathf.Clamp(SettingsManager.instance.gameSetting.cameraRotationSpeed + input, 1, 10);
        SettingsManager.instance.Save();
        LoadCameraRotationSpeed();
    }

    public void ChangeSoundVolume(int input)
    {
        PlayPressButtonSound();

        // Volumes are clamped to 0..10, and the matching SettingsManager update applies the saved
        // level after the label is written. The other volume handlers follow the same pattern.
        SettingsManager.instance.gameSetting.soundVolume = Mathf.Clamp(SettingsManager.instance.gameSetting.soundVolume + input, 0, 10);
        SettingsManager.instance.Save();
        LoadSoundVolume();
        SettingsManager.instance.UpdateMasterVolume();
    }

    public void ChangeMusicVolume(int input)
    {
        PlayPressButtonSound();

        SettingsManager.instance.gameSetting.musicVolume = Mathf.Clamp(SettingsManager.instance.gameSetting.musicVolume + input, 0, 10);
        SettingsManager.instance.Save();
        LoadMusicVolume();
        SettingsManager.instance.UpdateMusicVolume();
    }

    public void ChangeAmbianceVolume(int input)
    {
        PlayPressButtonSound();

        SettingsManager.instance.gameSetting.ambianceVolume = Mathf.Clamp(SettingsManager.instance.gameSetting.ambianceVolume + input, 0, 10);
        SettingsManager.instance.Save();
        LoadAmbianceVolume();
        SettingsManager.instance.UpdateAmbianceVolume();
    }

    public void ChangeUiVolume(int input)
    {
        PlayPressButtonSound();

        SettingsManager.instance.gameSetting.uiVolume = Mathf.Clamp(SettingsManager.instance.gameSetting.uiVolume + input, 0, 10);
        SettingsManager.instance.Save();
        LoadUiVolume();
        SettingsManager.instance.UpdateUiVolume();
    }

    public void ChangeVibration()
    {
        PlayPressButtonSound();

        SetVibration(!SettingsManager.instance.gameSetting.vibration);

        LoadVibration();

        if (!SettingsManager.instance.gameSetting.vibration)
        {
            InputListener.instance.ResetHaptics();
        }
    }

    public void ChangeCameraHorizontal()
    {
        PlayPressButtonSound();

        // Multiplying by -1 flips between 1 (Normal) and -1 (Inverted).
        SetCameraHorizontal(SettingsManager.instance.gameSetting.cameraHorizontal * -1);

        LoadCameraHorizontal();
    }

    public void ChangeCameraVertical()
    {
        PlayPressButtonSound();

        SetCameraVertical(SettingsManager.instance.gameSetting.cameraVertical * -1);

        LoadCameraVertical();
    }

    public void ChangeHUD()
    {
        PlayPressButtonSound();

        // SetVisible reads this HUD setting when the menu closes in-game.
        SetHUD(!SettingsManager.instance.gameSetting.HUD);

        LoadHUD();
    }

    public void ChangeCharacterGender()
    {
        PlayPressButtonSound();

        SetCharacterGender(!SettingsManager.instance.gameSetting.IsFemale);

        // Needs a Player instance; the customizer is refreshed after the new gender has been
        // saved.
        Player.instance.RefreshCustomizer();

        LoadCharacterGender();
    }

    public void ChangeAutoOptimization()
    {
        PlayPressButtonSound();

        SetAutoOptimization(!SettingsManager.instance.gameSetting.autoOptimization);

        LoadAutoOptimization();
    }

    public void ChangeGameMode(int input)
    {
        PlayPressButtonSound();

        // Input 1 raises the difficulty one step and any other value lowers it. At Impossible
        // going up, or Easy going down, the switch has no matching case and the mode stays.
        if (input == 1)
        {
            switch (SettingsManager.instance.gameSetting.gameDifficulty)
            {
                case GameDifficulty.Easy:
                    SetGameMode(GameDifficulty.Normal);
                    break;
                case GameDifficulty.Normal:
                    SetGameMode(GameDifficulty.Hard);
                    break;
                case GameDifficulty.Hard:
                    SetGameMode(GameDifficulty.Impossible);
                    break;
            }
        }
        else
        {
            switch (SettingsManager.instance.gameSetting.gameDifficulty)
            {
                case GameDifficulty.Impossible:
                    SetGameMode(GameDifficulty.Hard);
                    break;
                case GameDifficulty.Hard:
                    SetGameMode(GameDifficulty.Normal);
                    break;
                case GameDifficulty.Normal:
                    SetGameMode(GameDifficulty.Easy);
                    break;
            }
        }

        // SetGameMode resets the five gameplay toggles to the preset for the mode, so all their
        // labels are rewritten; the settings are saved once at the end.
        LoadGameModeTexts();
        LoadSnakeAvaible();
        LoadSharkAvaible();
        LoadPlayerDamage();
        LoadHungerThirst();
        LoadObjectLifetime();

        SettingsManager.instance.Save();
    }

    public void ChangeAntiAliasing(int input)
    {
        PlayPressButtonSound();

        if (input == 1)
        {

            // Steps through None, FXAA, SMAA and TAA starting from the layer's current mode, and
            // stores the result as mode plus one. At either end no case matches and the saved
            // value is left as it was.
            switch (postProcessLayer.antialiasingMode)
            {
                case PostProcessLayer.Antialiasing.None:
                    SettingsManager.instance.gameSetting.antiAliasing = (int)PostProcessLayer.Antialiasing.FastApproximateAntialiasing + 1;
                    break;
                case PostProcessLayer.Antialiasing.FastApproximateAntialiasing:
                    SettingsManager.instance.gameSetting.antiAliasing = (int)PostProcessLayer.Antialiasing.SubpixelMorphologicalAntialiasing + 1;
                    break;
                case PostProcessLayer.Antialiasing.SubpixelMorphologicalAntialiasing:
                    SettingsManager.instance.gameSetting.antiAliasing = (int)PostProcessLayer.Antialiasing.TemporalAntialiasing + 1;
                    break;
            }
        }
        else
        {
            switch (postProcessLayer.antialiasingMode)
            {
                case PostProcessLayer.Antialiasing.TemporalAntialiasing:
                    SettingsManager.instance.gameSetting.antiAliasing = (int)PostProcessLayer.Antialiasing.SubpixelMorphologicalAntialiasing + 1;
                    break;
                case PostProcessLayer.Antialiasing.SubpixelMorphologicalAntialiasing:
                    SettingsManager.instance.gameSetting.antiAliasing = (int)PostProcessLayer.Antialiasing.FastApproximateAntialiasing + 1;
                    break;
                case PostProcessLayer.Antialiasing.FastApproximateAntialiasing:
                    SettingsManager.instance.gameSetting.antiAliasing = (int)PostProcessLayer.Antialiasing.None + 1;
                    break;
            }
        }

        // The saved value minus one is applied to the layer, mapping the stored 1..4 range back to
        // the enum's 0..3.
        postProcessLayer.antialiasingMode = (PostProcessLayer.Antialiasing)(SettingsManager.instance.gameSetting.antiAliasing - 1);

        LoadAntiAliasing();

        SettingsManager.instance.Save();
    }

    public void ChangeFocusLockType()
    {
        PlayPressButtonSound();

        // Flips between Hold and Toggle; any type other than Hold becomes Hold.
        SettingsManager.instance.gameSetting.focusLockingType = (SettingsManager.instance.gameSetting.focusLockingType.Equals(FocusLockType.Hold) ?FocusLockType.Toggle : FocusLockType.Hold);

        LoadFocusLockType();

        SettingsManager.instance.Save();
    }

    public void ChangeSubtitleVisibility()
    {
        PlayPressButtonSound();

        // Only Off turns into On; On and any other state become Off.
        if (SettingsManager.instance.gameSetting.subtitleVisibility.Equals(OnOffNull.Off))
        {
            SettingsManager.instance.gameSetting.subtitleVisibility = OnOffNull.On;
        }
        else
        {
            SettingsManager.instance.gameSetting.subtitleVisibility = OnOffNull.Off;
        }

        LoadSubtitleVisibility();

        SettingsManager.instance.Save();
    }

    public void ChangeSubtitleTextSize(int input)
    {
        PlayPressButtonSound();

        // Steps through Small, Medium and Large without wrapping; going up from Large or down from
        // Small changes nothing.
        if (input.Equals(1))
        {
            switch (SettingsManager.instance.gameSetting.subtitleTextSize)
            {
                case SubtitleTextSize.Small:
                    SettingsManager.instance.gameSetting.subtitleTextSize = SubtitleTextSize.Medium;
                    break;
                case SubtitleTextSize.Medium:
                    SettingsManager.instance.gameSetting.subtitleTextSize = SubtitleTextSize.Large;
                    break;
            }
        }
        else
        {
            switch (SettingsManager.instance.gameSetting.subtitleTextSize)
            {
                case SubtitleTextSize.Large:
                    SettingsManager.instance.gameSetting.subtitleTextSize = SubtitleTextSize.Medium;
                    break;
                case SubtitleTextSize.Medium:
                    SettingsManager.instance.gameSetting.subtitleTextSize = SubtitleTextSize.Small;
                    break;
            }
        }
        LoadSubtitleTextSize();

        SettingsManager.instance.Save();
    }

    public void ChangeSubtitleBackground()
    {
        PlayPressButtonSound();

        // Only On turns into Off; any other state becomes On. The gameplay toggles below use the
        // same rule.
        if (SettingsManager.instance.gameSetting.subtitleBackground.Equals(OnOffNull.On))
        {
            SettingsManager.instance.gameSetting.subtitleBackground = OnOffNull.Off;
        }
        else
        {
            SettingsManager.instance.gameSetting.subtitleBackground = OnOffNull.On;
        }

        LoadSubtitleBackground();

        SettingsManager.instance.Save();
    }

    public void ChangeSnakeAvaible()
    {
        PlayPressButtonSound();

        SettingsManager.instance.gameSetting.snakes = SettingsManager.instance.gameSetting.snakes.Equals(OnOffNull.On) ? OnOffNull.Off : OnOffNull.On;
        LoadSnakeAvaible();
        SettingsManager.instance.Save();

        // Gameplay listeners are told only after the value is saved.
        EventsManager.instance.OnGameplaySettingChangedEvent.Invoke();
    }

    public void ChangeSharkAvaible()
    {
        PlayPressButtonSound();

        SettingsManager.instance.gameSetting.sharks = SettingsManager.instance.gameSetting.sharks.Equals(OnOffNull.On) ? OnOffNull.Off : OnOffNull.On;
        LoadSharkAvaible();
        SettingsManager.instance.Save();

        EventsManager.instance.OnGameplaySettingChangedEvent.Invoke();
    }

    public void ChangePlayerDamage()
    {
        PlayPressButtonSound();

        SettingsManager.instance.gameSetting.playerDamage = SettingsManager.instance.gameSetting.playerDamage.Equals(OnOffNull.On) ? OnOffNull.Off : OnOffNull.On;
        LoadPlayerDamage();

        SettingsManager.instance.Save();
        EventsManager.instance.OnGameplaySettingChangedEvent.Invoke();
    }

    public void ChangeHungerThirst()
    {
        PlayPressButtonSound();

        SettingsManager.instance.gameSetting.hungerThirst = SettingsManager.instance.gameSetting.hungerThirst.Equals(OnOffNull.On) ? OnOffNull.Off : OnOffNull.On;
        LoadHungerThirst();

        SettingsManager.instance.Save();
        EventsManager.instance.OnGameplaySettingChangedEvent.Invoke();
    }

    public void ChangeObjectLifetime()
    {
        PlayPressButtonSound();

        SettingsManager.instance.gameSetting.objectLifetime = SettingsManager.instance.gameSetting.objectLifetime.Equals(OnOffNull.On) ? OnOffNull.Off : OnOffNull.On;
        LoadObjectLifetime();

        SettingsManager.instance.Save();
        EventsManager.instance.OnGameplaySettingChangedEvent.Invoke();
    }

    public void SetVsync(int newValue)
    {
        // Applies the count to the engine and saves it; ChangeQualityCore also calls this to turn
        // vsync off at low levels.
        QualitySettings.vSyncCount = newValue;
        SettingsManager.instance.gameSetting.vSyncCount = newValue;
        SettingsManager.instance.Save();
    }

    private void SetCameraViewSide(bool newValue)
    {
        SettingsManager.instance.gameSetting.isCameraLeftSide = newValue;
        SettingsManager.instance.Save();
    }

    private void SetFpsLimit(int newValue)
    {
        SettingsManager.instance.gameSetting.fpsLimit = newValue;
        SettingsManager.instance.Save();
        // Applied to the engine from the saved value after saving.
        Application.targetFrameRate = SettingsManager.instance.gameSetting.fpsLimit;
    }

    private void SetQuality(int newValue)
    {
        SettingsManager.instance.gameSetting.quality = newValue;
        SettingsManager.instance.Save();
        // SetQualityLevel applies the level right away, whereas SetTerrainQuality below only
        // stores its value.
        QualitySettings.SetQualityLevel(SettingsManager.instance.gameSetting.quality);
    }

    private void SetTerrainQuality(int newValue)
    {
        SettingsManager.instance.gameSetting.terrainQuality = newValue;
        SettingsManager.instance.Save();
    }

    private void SetVibration(bool newValue)
    {
        SettingsManager.instance.gameSetting.vibration = newValue;
        SettingsManager.instance.Save();
    }

    private void SetCameraVertical(int newValue)
    {
        SettingsManager.instance.gameSetting.cameraVertical = newValue;
        SettingsManager.instance.Save();
    }

    private void SetCameraHorizontal(int newValue)
    {
        SettingsManager.instance.gameSetting.cameraHorizontal = newValue;
        SettingsManager.instance.Save();
    }

    private void SetHUD(bool newValue)
    {
        SettingsManager.instance.gameSetting.HUD = newValue;
        SettingsManager.instance.Save();
    }

    private void SetAutoOptimization(bool newValue)
    {
        SettingsManager.instance.gameSetting.autoOptimization = newValue;
        SettingsManager.instance.Save();
    }

    private void SetCharacterGender(bool isFemale)
    {
        SettingsManager.instance.gameSetting.IsFemale = isFemale;
        SettingsManager.instance.Save();
    }

    private void SetGameMode(GameDifficulty newGameMode)
    {
        // Does not save; callers such as ChangeGameMode save afterwards.
        SettingsManager.instance.gameSetting.gameDifficulty = newGameMode;

        // Easy turns all five gameplay toggles off. Every other mode, including unknown values,
        // turns all five on, replacing any custom choice.
        switch (newGameMode)
        {
            case GameDifficulty.Easy:
                SettingsManager.instance.gameSetting.playerDamage = OnOffNull.Off;
                SettingsManager.instance.gameSetting.hungerThirst = OnOffNull.Off;
                SettingsManager.instance.gameSetting.objectLifetime = OnOffNull.Off;
                SettingsManager.instance.gameSetting.snakes = OnOffNull.Off;
                SettingsManager.instance.gameSetting.sharks = OnOffNull.Off;

                break;
            case GameDifficulty.Normal:
            case GameDifficulty.Hard:
            case GameDifficulty.Impossible:
            default:
                SettingsManager.instance.gameSetting.snakes = OnOffNull.On;
                SettingsManager.instance.gameSetting.sharks = OnOffNull.On;
                SettingsManager.instance.gameSetting.playerDamage = OnOffNull.On;
                SettingsManager.instance.gameSetting.hungerThirst = OnOffNull.On;
                SettingsManager.instance.gameSetting.objectLifetime = OnOffNull.On;

                break;
        }
    }

    public void BackButton()
    {
        // Checks run in this order and only the first active panel is closed, so one back press
        // moves up one level. If nothing is open, it resumes play in-game and does nothing in the
        // main menu.
        if (SettingsPanel.activeSelf)
        {
            HideSettings();
        }
        else if (DisplaySettingsPanel.activeSelf)
        {
            HideDisplaySettings();
        }
        else if (ControlSettingsPanel.activeSelf)
        {
            HideControlSettings();
        }
        else if (CameraSettingsPanel.activeSelf)
        {
            HideCameraSettings();
        }
        else if (SoundSettingsPanel.activeSelf)
        {
            HideSoundSettings();
        }
        else if (GamepadControls.activeSelf)
        {
            HideGamepadControls();
        }
        else if (KeyboardControls.activeSelf)
        {
            HideKeyboardControls();
        }
        else if (CreditsPanel.activeSelf)
        {
            HideCreditsPanel();
        }
        else if (NewGameWarning.activeSelf)
        {
            HideNewGameWarning();
        }
        else if (CharacterCustomizationPanel.activeSelf)
        {
            HideCharacterSelectorPanel();
        }
        else if (GameplaySettingsPanel.activeSelf)
        {
            HideGameplaySettings();
        }
        else if (AccessibilitySettingsPanel.activeSelf)
        {
            HideAccessibilitySettings();
        }
        else if (GameModeMenuPanel.activeSelf)
        {
            HideGameModeMenuPanel();
        }
        else if (GameModeNewGamePanel.activeSelf)
        {
            HideGameModeNewGamePanel();
        }
        else
        {
            if (!isMainMenu)
            {
                ContinueCurrentGame();
            }
        }
    }

    public void ResetBindings()
    {
        InputListener.instance.ResetBindingOverrides();
    }

    #endregion

    public bool IsVisible()
    {
        // The menu counts as visible exactly when menuPanel itself is active, whatever the state
        // of its parents.
        return menuPanel.activeSelf;
    }

    private void SetVisible(bool isVisible)
    {
        // Opening the menu pauses the game with speed 0 and shows the cursor; closing restores
        // speed 1.
        menuPanel.SetActive(isVisible);

        CursorController.instance.SetVisible(isVisible);

        TimeManager.instance.SetGameSpeed(isVisible ? 0 : 1);

        if (isMainMenu.Equals(false))
        {
            // The canvas manager is looked up again on every call and written back to its static
            // instance before use.
            GameCanvasManager.instance = FindObjectOfType<GameCanvasManager>();

            if (isVisible)
            {
                // The HUD is hidden while the menu is open and shown again on close only if the
                // HUD setting is on.
                GameCanvasManager.instance.SetVisible(false);
            }
            else if (SettingsManager.instance.gameSetting.HUD)
            {
                GameCanvasManager.instance.SetVisible(true);
            }

            // Menu muting follows visibility only in-game; OnDisable lifts it.
            SoundManager.instance.SetMuteForMenu(isVisible);
        }

        if (isVisible)
        {
            // Opening also refreshes the input prompts for the current input mode.
            RefreshInputInfoPanel();
        }
    }

    public void HideMenu()
    {
        // Resumes the haptics that ShowMenu paused.
        InputListener.instance.ResumeHaptics();

        SetVisible(false);

        CursorController.instance.SetVisible(false);

        PlayPressButtonSound();

        // ChangeLanguage cleared the caches during an in-game language change, so they are
        // preloaded again here.
        if (isLanguageChanged)
        {
            Cache.Preload();
        }

        if (!isMainMenu)
        {
            // In-game, camera optimization runs again when the menu closes, using cam from Init.
            cam.GetComponent<CameraOptimizer>().OptimizeNow();
        }
    }

    public void ShowMenu()
    {
        // Cursor and haptics are set on every call, but the panel, game speed and sound change
        // only if the menu was closed, so a repeated call does not replay the click.
        CursorController.instance.SetVisible(true);

        InputListener.instance.PauseHaptics();

        isLanguageChanged = false;

        if (!IsVisible())
        {
            SetVisible(true);

            PlayPressButtonSound();
        }
    }

    public void PlayHoverAudio()
    {
        audioPlayer.Play(SoundType.MenuHover);
    }

    private void WriteGamePadInputInfo()
    {
        // Builds two prompts, select and back, separated by spaces; rebuilt on each input refresh
        // and whenever Update sees a new language.
        InputInfoText.SetText(string.Format("{0}    {1}", Helper.GetInteractionText( Keyword.OnlyButtonAndAction, Keyword.SelectInteraction, Buttons.UIMainAction), Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.MainMenuBack, Buttons.UIBack)));
    }

    private string GetGameModeTitle()
    {
        // Returns the translated name for each of the four difficulties; GetGameModeDesc below
        // does the same for the descriptions.
        switch (SettingsManager.instance.gameSetting.gameDifficulty)
        {
            case GameDifficulty.Easy:
                return Helper.Translate(Keyword.GameModeEasy);
            case GameDifficulty.Normal:
                return Helper.Translate(Keyword.GameModeNormal);
            case GameDifficulty.Hard:
                return Helper.Translate(Keyword.GameModeHard);
            case GameDifficulty.Impossible:
                return Helper.Translate(Keyword.GameModeImpossible);
            default:
                return "";
        }
    }

    private string GetGameModeDesc()
    {
        switch (SettingsManager.instance.gameSetting.gameDifficulty)
        {
            case GameDifficulty.Easy:
                return Helper.Translate(Keyword.GameModeEasyDesc);
            case GameDifficulty.Normal:
                return Helper.Translate(Keyword.GameModeNormalDesc);
            case GameDifficulty.Hard:
                return Helper.Translate(Keyword.GameModeHardDesc);
            case GameDifficulty.Impossible:
                return Helper.Translate(Keyword.GameModeImpossibleDesc);
            default:
                return "";
        }
    }

    private void UpdateUI()
    {
        // Puts the panels back to the main page, with sub-panels, the warning and the input info
        // hidden, then picks the button set for the current mode.
        MainPanel.SetActive(true);
        SettingsPanel.SetActive(false);
        GamepadControls.SetActive(false);
        KeyboardControls.SetActive(false);
        NewGameWarning.SetActive(false);
        InputInfoBackground.gameObject.SetActive(false);

        SetBlackgroundImageVisiblity(!isMainMenu);

        InitSideInfoPanels();

        // Continue is offered only in the main menu and only when a save file exists. The in-game
        // set replaces new game and credits with continue, load, rescue and back-to-main-menu.
        btnContinueFromLastSaved.SetActive(isMainMenu && CanContinueFromLastSaved());
        btnContinueCurrentGame.SetActive(!isMainMenu);
        btnStartNewGame.SetActive(isMainMenu);
        btnLoadFromLastSaved.SetActive(!isMainMenu);
        btnSettings.SetActive(true);
        btnCredits.SetActive(isMainMenu);
        btnBackToMainMenu.SetActive(!isMainMenu);
        btnRescueMe.SetActive(!isMainMenu);
        btnExit.SetActive(true);

        SetupSettings();

        RefreshInputInfoPanel();
    }

    private void InitSideInfoPanels()
    {
        // Shown only in the main menu of a demo or prologue build.
        DemoPanel.SetActive((SettingsManager.instance.IsDemoOrPrologue() && isMainMenu));
    }

    private void SetBlackgroundImageVisiblity(bool _newVisibility)
    {
        BlackgroundImage.SetActive(_newVisibility);
    }

    private void SetupPreviewMessageVisibility()
    {
        // In a demo or prologue without a save, the preview message is shown and the menu panel
        // hidden; with a save, the preview is hidden and the menu stays. HidePreviewPanel later
        // swaps them back.
        if (SettingsManager.instance.IsDemoOrPrologue())
        {
            previewMessagePanel.SetActive(!CanContinueFromLastSaved());
            menuPanel.SetActive(!previewMessagePanel.activeInHierarchy);
        }
    }

    private void SetupSettings()
    {
        // The resolution list is rebuilt first because ChangeResolution steps through it. Most of
        // the remaining calls only rewrite labels, but LoadFullscreen also applies the fullscreen
        // mode.
        CreateResolutionsList();
        LoadFullscreen();
        LoadLanguage();
        LoadVsync();
        LoadVibration();
        LoadCameraVertical();
        LoadCameraHorizontal();
        LoadAutoOptimization();
        LoadHUD();
        LoadResolution();
        LoadCursorSensitivity();
        LoadCameraSensitivity();
        LoadCameraRotationSpeed();
        LoadSoundVolume();
        LoadMusicVolume();
        LoadAmbianceVolume();
        LoadUiVolume();
        LoadQuality();
        LoadFpsLimit();
        LoadTerrainQuality();
        LoadAntiAliasing();
        LoadFocusLockType();
        LoadSubtitleVisibility();
        LoadSubtitleTextSize();
        LoadSubtitleBackground();
        LoadSnakeAvaible();
        LoadSharkAvaible();
        LoadPlayerDamage();
        LoadHungerThirst();
        LoadObjectLifetime();
        LoadCameraViewSide();
    }

    private void Init()
    {
        cam = Camera.main;
        // Needed before the quality and anti-aliasing handlers, or HideMenu in-game, use these
        // references.
        postProcessLayer = cam.GetComponent<PostProcessLayer>();
    }

    private void RefreshInputInfoPanel()
    {
        if (InputListener.instance.inputMode.Equals(InputMode.Gamepad))
        {
            // In gamepad mode the info object is shown in both menus, but its background image
            // only in the main menu.
            if (isMainMenu)
            {
                InputInfoBackground.enabled = true;
            }
            else
            {
                InputInfoBackground.enabled = false;
            }

            InputInfoBackground.gameObject.SetActive(true);

            foreach (var item in VisibleOnlyKeyboard)
            {
                item.SetActive(false);
            }

            WriteGamePadInputInfo();
        }
        else
        {
            InputInfoBackground.gameObject.SetActive(false);

            foreach (var item in VisibleOnlyKeyboard)
            {
                item.SetActive(true);
            }
        }
    }

    public void OpenDiscord()
    {
        // Each of these handlers opens a fixed external page through Application.OpenURL.
        Application.OpenURL("https://discord.gg/INVITE_CODE");
    }

    public void OpenSteam()
    {
        // The query adds utm_source "demo" for demo or prologue builds and "full" otherwise.
        Application.OpenURL($"{"https://store.steampowered.com/app/STEAM_APP_ID"}?utm_source={(SettingsManager.instance.IsDemoOrPrologue() ? "demo" : "full")}");
    }

    public void OpenYouTube()
    {
        Application.OpenURL("https://www.youtube.com/channel/CHANNEL_ID");
    }

    public void OpenFacebook()
    {
        Application.OpenURL("https://www.facebook.com/examplegamepage");
    }

    public void OpenWebSite()
    {
        Application.OpenURL("http://www.studio.example/Captain-Bones/");
    }
}
