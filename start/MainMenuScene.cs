// The MainMenu scene: the services the menu needs, and the MenuHUD with its panels and buttons wired to
// its handlers. Fields left unset get blank objects when the scene wakes.
using System;
using System.Linq;
using Common;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.PostProcessing;
using static SceneKit;

public static class MainMenuScene
{
    public static void Build()
    {
        var camera = Node("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<PostProcessLayer>();
        camera.AddComponent<CameraOptimizer>();

        var uiAudio = Services();
        // Passing true shows the MenuPanel at once, since it is built active only when isMainMenu
        // is set. The canvas is a scene root.
        Menu(UINode("Canvas", null).transform, true, uiAudio);
    }

    /// <summary>The MenuHUD with its panels and buttons: the main menu's, and the in-game menu's in Base.</summary>
    public static MenuHUD Menu(Transform canvas, bool isMainMenu, RandomAudioPlayer uiAudio)
    {
        var hud = UINode("MenuHUD", canvas).AddComponent<MenuHUD>();
        hud.isMainMenu = isMainMenu;
        var root = hud.transform;

        var menuPanel = UINode("MenuPanel", root, isMainMenu);
        Set(hud, "menuPanel", menuPanel);
        Set(hud, "Logo", UINode("Logo", menuPanel.transform));
        var main = UINode("MainPanel", menuPanel.transform);
        Set(hud, "MainPanel", main);
        // The strings given to Set name the MenuHUD members they fill, so they keep MenuHUD's
        // spelling exactly, odd ones included.
        Set(hud, "btnContinueFromLastSaved", Button("Continue", main.transform, Keyword.MainMenuContinue, hud.ContinueFromLastSaved).gameObject);
        Set(hud, "btnContinueCurrentGame", Button("Resume", main.transform, Keyword.InGameMenuContinue, hud.ContinueCurrentGame).gameObject);
        // This needs a lambda because StartNewGame_ShowGameModeSelector takes an optional
        // argument. Here the argument keeps its default, while the warning's Yes passes true.
        Set(hud, "btnStartNewGame", Button("NewGame", main.transform, Keyword.MainMenuNewGame, () => hud.StartNewGame_ShowGameModeSelector()).gameObject);
        Set(hud, "btnLoadFromLastSaved", Button("LoadGame", main.transform, Keyword.MainMenuLoadGame, hud.LoadFromLastSaved).gameObject);
        Set(hud, "btnSettings", Button("Settings", main.transform, Keyword.MainMenuSettings, hud.ShowSettings).gameObject);
        Set(hud, "btnCredits", Button("Credits", main.transform, Keyword.MainMenuCredits, hud.ShowCredits).gameObject);
        Set(hud, "btnBackToMainMenu", Button("BackToMainMenu", main.transform, Keyword.InGameMenuQuitToMainMenu, hud.BackToMainMenu).gameObject);
        Set(hud, "btnRescueMe", Button("RescueMe", main.transform, Keyword.MenuRescueMe, hud.RescueMe).gameObject);
        Set(hud, "btnExit", Button("Exit", main.transform, Keyword.MainMenuExit, hud.ExitGame).gameObject);
        var version = UINode("Version", menuPanel.transform);
        Set(hud, "VersionTextPanel", version);
        // The version text sits on the Version node itself, and that same text is VersionLabel's
        // label.
        Set(version.AddComponent<VersionLabel>(), "label", version.AddComponent<TextMeshProUGUI>());

        var demo = UINode("DemoPanel", menuPanel.transform);
        Set(hud, "DemoPanel", demo);
        Label("Title", demo.transform, Keyword.SteamFullGameWishlistTitle);
        Button("Wishlist", demo.transform, Keyword.AddWishlist, hud.OpenSteam);
        var links = UINode("Links", menuPanel.transform);
        foreach (var (name, open) in new (string, UnityAction)[] { ("Discord", hud.OpenDiscord), ("YouTube", hud.OpenYouTube), ("Facebook", hud.OpenFacebook), ("WebSite", hud.OpenWebSite) })
        {
            var link = UINode(name, links.transform);
            link.AddComponent<UnityEngine.UI.Image>();
            link.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(open);
        }

        // A third argument of false builds the node hidden. Of the nodes under the HUD root, only
        // MenuPanel (when isMainMenu is set) and InputInfo start shown.
        var preview = UINode("PreviewMessage", root, false);
        Set(hud, "previewMessagePanel", preview);
        Label("Title", preview.transform, Keyword.EarlyAccess);
        Label("Message", preview.transform, Keyword.SteamEarlyAccessPart01);
        Button("Continue", preview.transform, Keyword.MainMenuContinue, hud.HidePreviewPanel);

        var warning = UINode("NewGameWarning", root, false);
        Set(hud, "NewGameWarning", warning);
        Label("Message", warning.transform, Keyword.NewGameWarning);
        Button("Yes", warning.transform, Keyword.MainMenuNewGame, () => hud.StartNewGame_ShowGameModeSelector(true));
        Button("Back", warning.transform, Keyword.MainMenuBack, hud.HideNewGameWarning);

        var gameMode = UINode("GameModeNewGamePanel", root, false);
        Set(hud, "GameModeNewGamePanel", gameMode);
        Set(hud, "txtGameModeNewGamePanelTitle", Text("Title", gameMode.transform));
        Set(hud, "txtGameModeNewGamePanelDesc", Text("Description", gameMode.transform));
        Button("Previous", gameMode.transform, Keyword.Left, () => hud.ChangeGameMode(-1));
        Button("Next", gameMode.transform, Keyword.Right, () => hud.ChangeGameMode(1));
        Button("Start", gameMode.transform, Keyword.MainMenuNewGame, hud.StartNewGame_ShowCharSelector);
        Button("Back", gameMode.transform, Keyword.MainMenuBack, hud.HideGameModeNewGamePanel);

        // The character panel: the look's panel, as the barber's in Base, over a preview of the bodies
        // that its camera shows. MenuHUD's gender button is left out: it refreshes the Player, which
        // the menu has not.
        var character = UINode("CharacterCustomizationPanel", root, false);
        Set(hud, "CharacterCustomizationPanel", character);
        Button("Start", character.transform, Keyword.MainMenuNewGame, hud.StartNewGame_ShowIntro);
        Button("Back", character.transform, Keyword.MainMenuBack, hud.HideCharacterSelectorPanel);
        // The preview camera is a scene root outside the canvas and starts hidden. The body sits 3
        // units in front of the camera and 1 below it, in the camera's local space.
        var characterCamera = Node("CharacterCamera", null, false);
        Set(hud, "CharacterCamera", characterCamera);
        var body = Node("Character", characterCamera.transform);
        body.transform.localPosition = new Vector3(0, -1, 3);
        var model = Node("Model", body.transform).transform;
        BaseProgress.LookPanel(character.transform, model, BaseProgress.Bodies(model, body.AddComponent<PlayerTextureModifier>()));

        var settings = UINode("SettingsPanel", root, false);
        Set(hud, "SettingsPanel", settings);
        Button("Display", settings.transform, Keyword.MainMenuDisplaySettings, hud.ShowDisplaySettings);
        Button("Sound", settings.transform, Keyword.MainMenuSoundSettings, hud.ShowSoundSettings);
        Button("Controls", settings.transform, Keyword.MainMenuControlSettings, hud.ShowControlSettings);
        Button("Camera", settings.transform, Keyword.MainMenuCameraSettings, hud.ShowCameraSettings);
        Button("Gameplay", settings.transform, Keyword.MainMenuGameplaySettings, hud.ShowGameplaySettings);
        Button("Accessibility", settings.transform, Keyword.MainMenuAccessibility, hud.ShowAccessibilitySettings);
        Button("Back", settings.transform, Keyword.MainMenuBack, hud.HideSettings);

        var display = Panel(hud, "DisplaySettingsPanel", root, hud.HideDisplaySettings);
        Toggle(hud, display, "txtFullscreen", hud.ChangeFullscreen);
        Stepper(hud, display, "txtLanguage", hud.ChangeLanguage);
        Toggle(hud, display, "txtVsync", hud.ChangeVsync);
        Stepper(hud, display, "txtResolution", hud.ChangeResolution);
        Stepper(hud, display, "txtQuality", hud.ChangeQuality);
        Stepper(hud, display, "txtTerrainQuality", hud.ChangeTerrainQuality);
        Stepper(hud, display, "txtFpsLimit", hud.ChangeFpsLimit);
        Stepper(hud, display, "txtAntiAliasling", hud.ChangeAntiAliasing);
        Toggle(hud, display, "txtAutoOptimization", hud.ChangeAutoOptimization);
        Toggle(hud, display, "txtHUD", hud.ChangeHUD);

        var sound = Panel(hud, "SoundSettingsPanel", root, hud.HideSoundSettings);
        Stepper(hud, sound, "txtSoundVolume", hud.ChangeSoundVolume);
        Stepper(hud, sound, "txtMusicVolume", hud.ChangeMusicVolume);
        Stepper(hud, sound, "txtAmbianceVolume", hud.ChangeAmbianceVolume);
        Stepper(hud, sound, "txtUiVolume", hud.ChangeUiVolume);

        var controls = Panel(hud, "ControlSettingsPanel", root, hud.HideControlSettings);
        Stepper(hud, controls, "txtCursorSensitivity", hud.ChangeCursorSensitivity);
        Toggle(hud, controls, "txtVibration", hud.ChangeVibration);
        // Kept so the rebinding rows can hook onto these buttons once the control pages exist,
        // further down.
        var showGamepadControls = Button("GamepadControls", controls, Keyword.GameController, hud.ShowGamepadControls);
        var showKeyboardControls = Button("KeyboardControls", controls, Keyword.Keyboard, hud.ShowKeyboardControls);
        Button("ResetBindings", controls, Keyword.MenuRestoreDefaults, hud.ResetBindings);

        var cameraSettings = Panel(hud, "CameraSettingsPanel", root, hud.HideCameraSettings);
        Stepper(hud, cameraSettings, "txtCameraSensitivity", hud.ChangeCameraSensitivity);
        Stepper(hud, cameraSettings, "txtCameraRotationSpeed", hud.ChangeCameraRotationSpeed);
        Toggle(hud, cameraSettings, "txtCamHorizontal", hud.ChangeCameraHorizontal);
        Toggle(hud, cameraSettings, "txtCamVertical", hud.ChangeCameraVertical);
        Toggle(hud, cameraSettings, "txtCameraViewSide", hud.ChangeCameraViewSide);
        Toggle(hud, cameraSettings, "txtFocusLockType", hud.ChangeFocusLockType);

        var gameplay = Panel(hud, "GameplaySettingsPanel", root, hud.HideGameplaySettings);
        Toggle(hud, gameplay, "txtGameMode", hud.ShowGameModeMenuPanel);
        Toggle(hud, gameplay, "txtSnakeAvaible", hud.ChangeSnakeAvaible);
        Toggle(hud, gameplay, "txtSharkAvaible", hud.ChangeSharkAvaible);
        Toggle(hud, gameplay, "txtPlayerDamage", hud.ChangePlayerDamage);
        Toggle(hud, gameplay, "txtHungerThirst", hud.ChangeHungerThirst);
        Toggle(hud, gameplay, "txtObjectLifetime", hud.ChangeObjectLifetime);

        var gameModeMenu = Panel(hud, "GameModeMenuPanel", root, hud.HideGameModeMenuPanel);
        // The title is a stepper: ChangeGameMode gets -1 or +1, as on the new-game panel's
        // Previous and Next.
        Stepper(hud, gameModeMenu, "txtGameModeMenuPanelTitle", hud.ChangeGameMode);
        // Substring(3) drops the three-letter prefix, so "txtSnakeAvaible2" names the node
        // "SnakeAvaible2".
        foreach (var label in new[] { "txtGameModeMenuPanelDesc", "txtSnakeAvaible2", "txtSharkAvaible2", "txtPlayerDamage2", "txtHungerThirst2", "txtObjectLifetime2" })
            Set(hud, label, Text(label.Substring(3), gameModeMenu));

        var accessibility = Panel(hud, "AccessibilitySettingsPanel", root, hud.HideAccessibilitySettings);
        Toggle(hud, accessibility, "txtSubtitle", hud.ChangeSubtitleVisibility);
        Stepper(hud, accessibility, "txtSubtitleTextSize", hud.ChangeSubtitleTextSize);
        Toggle(hud, accessibility, "txtSubtitleBackground", hud.ChangeSubtitleBackground);

        var gamepad = Panel(hud, "GamepadControls", root, hud.HideGamepadControls);
        Set(hud, "GamepadControls_Xbox", UINode("Xbox", gamepad));
        Set(hud, "GamepadControls_PlayStation", UINode("PlayStation", gamepad));
        // The gamepad page reads binding 1 of the buttons only. Move's gamepad binding is the
        // whole left stick at index 5, and PhotoMode's binding 1 is a two-button composite.
        showGamepadControls.onClick.AddListener(Rebinds(gamepad, 1, RebindableButtons));
        var keyboard = Panel(hud, "KeyboardControls", root, hud.HideKeyboardControls);
        // The keyboard page reads binding 0: Move's four parts first, then the buttons, then
        // PhotoMode. The rows are built now, and their keys are filled each time the page is
        // opened.
        showKeyboardControls.onClick.AddListener(Rebinds(keyboard, 0, MoveParts.Concat(RebindableButtons).Append(("PhotoMode", Keyword.PhotoMode)).ToArray()));
        Label("Text", Panel(hud, "CreditsPanel", root, hud.HideCreditsPanel), Keyword.CreditPanelThanksToAllText);
        Set(hud, "BlackgroundImage", UINode("BlackgroundImage", root, false));

        var inputInfo = UINode("InputInfo", root);
        Set(hud, "InputInfoBackground", inputInfo.AddComponent<UnityEngine.UI.Image>());
        Set(hud, "InputInfoText", Text("Text", inputInfo.transform));
        Set(hud, "audioPlayer", uiAudio);
        return hud;
    }

    /// <summary>
    /// The order and names follow Move's composite parts. An entry's index plus one is its binding
    /// index in Move: Up 1 through Right 4.
    /// </summary>
    static readonly (string, Keyword)[] MoveParts =
        { ("Up", Keyword.InputMapMoveForward), ("Left", Keyword.InputMapMoveLeft), ("Down", Keyword.InputMapMoveBackward), ("Right", Keyword.InputMapMoveRight) };

    /// <summary>The actions the player rebinds, on the keyboard (binding 0) and the gamepad (binding 1).</summary>
    static readonly (string, Keyword)[] RebindableButtons =
    {
        ("Jump", Keyword.InputMapJump), ("Crouch", Keyword.InputMapCrouch), ("Roll", Keyword.InputMapRoll),
        ("Attack", Keyword.InputMapAttack), ("Aim", Keyword.InputMapAim), ("Interaction", Keyword.InputMapPrimary),
        ("SecondaryInteraction", Keyword.InputMapSecondary), ("Inventory", Keyword.InputMapInventory), ("Map", Keyword.InputMapMap),
        ("Panels", Keyword.InputMapPanels), ("RightSwitch", Keyword.InputMapChangeToRight), ("LeftSwitch", Keyword.InputMapChangeToLeft),
        ("SkeletonMode", Keyword.InputMapSkeletonMode), ("DeathTrick", Keyword.InputMapDeathTrick),
    };

    /// <summary>A controls page's rows, one an action: its name, its key (GetBindingKeyIcon) and a button that
    /// rebinds it (StartRebind; Move's parts are Move's bindings 1-4; the gamepad's page takes no mouse). Returns what shows the keys, for when
    /// the page opens; the end of a rebind and a reset show them again.</summary>
    static UnityAction Rebinds(Transform page, int bindingIndex, (string, Keyword)[] actions)
    {
        // Starts null and gains one key refresher per row; with an empty list it stays null.
        UnityAction showKeys = null;
        // keysChanged reads showKeys when it runs, so it sees every row added below. Because each
        // page has one instance of it, -= can find and remove it again.
        Action keysChanged = () => showKeys();
        foreach (var (action, label) in actions)
        {
            var row = UINode(action, page);
            Label("Name", row.transform, label);
            var key = Text("Key", row.transform);
            showKeys += () => key.SetText(InputListener.instance.GetBindingKeyIcon(action, false, bindingIndex));
            // FindIndex gives -1 for a name not in MoveParts, so part is 0 for every action except
            // Move's parts, which get 1 to 4.
            int part = Array.FindIndex(MoveParts, p => p.Item1 == action) + 1;
            row.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
            {
                var input = InputListener.instance;
                // Remove, then add, so clicking rows again leaves this page's handler on each
                // event once rather than stacked.
                input.rebindComplete -= keysChanged;
                input.rebindComplete += keysChanged;
                input.rebindCanceled -= keysChanged;
                input.rebindCanceled += keysChanged;
                input.rebindReset -= keysChanged;
                input.rebindReset += keysChanged;
                // A move part rebinds Move's binding numbered part; any other action rebinds its
                // own binding at bindingIndex.
                input.StartRebind(part > 0 ? "Move" : action, part > 0 ? part : bindingIndex, key, bindingIndex == 1);
            });
        }
        return showKeys;
    }

    /// <summary>A settings panel, hidden, with its back button.</summary>
    static Transform Panel(MenuHUD hud, string name, Transform root, UnityEngine.Events.UnityAction back)
    {
        var panel = UINode(name, root, false);
        Set(hud, name, panel);
        Button("Back", panel.transform, Keyword.MainMenuBack, back);
        return panel.transform;
    }

    /// <summary>A setting's label that is clicked to change it.</summary>
    static void Toggle(MenuHUD hud, Transform panel, string label, UnityEngine.Events.UnityAction change)
    {
        // Substring(3) drops the prefix, so txtVsync gives the node name Vsync. The label's text
        // lives on the row itself, and a click anywhere on the row runs the change.
        var row = UINode(label.Substring(3), panel);
        Set(hud, label, row.AddComponent<TextMeshProUGUI>());
        row.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(change);
    }

    /// <summary>A setting's label with buttons that step it down and up.</summary>
    static void Stepper(MenuHUD hud, Transform panel, string label, UnityEngine.Events.UnityAction<int> change)
    {
        var row = UINode(label.Substring(3), panel);
        Set(hud, label, row.AddComponent<TextMeshProUGUI>());
        // Previous passes -1 and Next passes +1 to the same handler.
        UINode("Previous", row.transform).AddComponent<UnityEngine.UI.Button>().onClick.AddListener(() => change(-1));
        UINode("Next", row.transform).AddComponent<UnityEngine.UI.Button>().onClick.AddListener(() => change(1));
    }

    /// <summary>The services the menu holds, in the order they wake; returns the UI's audio player. The
    /// MusicManager is not among them: it follows the game's state (GameManager, Player), which the menu
    /// does not have.</summary>
    public static RandomAudioPlayer Services()
    {
        Node("SettingsManager").AddComponent<SettingsManager>();
        Node("InputListener").AddComponent<InputListener>();
        Node("SceneLoader").AddComponent<SceneLoader>();
        Node("TimeManager").AddComponent<TimeManager>();
        Node("CursorController").AddComponent<CursorController>();
        var sound = Node("SoundManager");
        sound.AddComponent<SoundManager>();
        // The UI audio player is a child of SoundManager's node. Menu stores it in the HUD's
        // audioPlayer.
        var uiAudio = Node("UIAudioPlayer", sound.transform).AddComponent<RandomAudioPlayer>();
        Node("EventsManager").AddComponent<EventsManager>();
        Node("LoadingIcon").AddComponent<LoadingIcon>();
        Node("EventSystem").AddComponent<EventSystem>();
        return uiAudio;
    }
}
