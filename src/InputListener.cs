using System;
using Common;
using Models;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

// This class listens to input events and triggers respective events to be handled
//by InputController of player.
public class InputListener : MonoBehaviour
{
    public static InputListener instance;

    // Header for settings in the inspector
    [Header("Settings")]
    public bool
        autoIconUpdate = true; // Automatically update input icons based on the current input mode (keyboard/mouse or gamepad)

    public float mouseCursorFactor = 1f;
    public float gamepadCursorFactor = 5f; // Factor to control the cursor speed when using a gamepad
    public float mouseLookFactor = 5f; // Factor to control the camera look speed when using a mouse
    public float gamepadLookFactor = 1f; // Factor to control the camera look speed when using a gamepad

    // Serialized fields for sprite assets in the inspector (used for UI buttons)
    [Header("Referances")]
    [SerializeField]
    private TMP_SpriteAsset TMP_Sprite; // Sprite asset for UI buttons

    [SerializeField] private Texture SpriteForXbox; // Sprite for Xbox controller buttons
    [SerializeField] private Texture SpriteForPlayStation; // Sprite for PlayStation controller buttons
    [SerializeField] private Texture defaultSprite; // Default sprite for in-game icons

    // Header for info panel
    [Header("Info")]
    public InputMode inputMode; // KeyboardMouse or Gamepad
    public InputLayoutType inputLayout; // PC, Xbox, or PlayStation
    public Vector2 Look; // Camera look input
    public Vector2 Move; // Movement input
    public Vector2 VirtualCursor; // Position of the virtual cursor
    public float VirtualScroll; // Virtual scroll input value
    public float MouseScroll; // Input value for the mouse scroll wheel
    /// <summary>
    /// Cleared every LateUpdate, so it holds a name for one frame only.
    /// </summary>
    public string pressedButton; // Name of the currently pressed button
    /// <summary>
    /// Kept until a button is released.
    /// </summary>
    public string pressingButton; // Name of the button being pressed

    // Debug
    [Header("Debug")]
    [SerializeField]
    private bool
        resetGlyphProfile; // Reset the sprite profile to default

    // Input buttons (hidden from the inspector)
    [HideInInspector] public InputButton attackButton; // Attack button state
    [HideInInspector] public InputButton jumpButton; // Jump button state
    [HideInInspector] public InputButton secondaryButton; // Secondary interaction button state
    [HideInInspector] public InputButton aimButton; // Aim button state
    [HideInInspector] public InputButton panelsButton; // Panels button state
    [HideInInspector] public InputButton skeletonModeButton; // Skeleton mode button state
    [HideInInspector] public InputButton deathTrickButton; // Death trick button state
    [HideInInspector] public InputButton rollButton; // Roll button state
    [HideInInspector] public InputButton interactionButton; // Interaction button state
    [HideInInspector] public InputButton crouchButton; // Crouch button state
    [HideInInspector] public InputButton mapButton; // Map button state
    [HideInInspector] public InputButton inventoryButton; // Inventory button state
    [HideInInspector] public InputButton menuButton; // Menu button state
    [HideInInspector] public InputButton rightSwitchButton; // Right switch button state
    [HideInInspector] public InputButton leftSwitchButton; // Left switch button state
    [HideInInspector] public InputButton uiMainButton; // Main UI button state
    [HideInInspector] public InputButton uiSideButton; // Side UI button state
    [HideInInspector] public InputButton uiBackButton; // Back UI button state
    [HideInInspector] public InputButton photoModeButton; // Photo mode button state

    // Unity Input System (MyInputControls)
    public MyInputControls inputActions; // Unity Input System generated class

    // Private variables for handling haptic feedback and input rebinding
    private float vibrationPower; // Power of the gamepad vibration
    private float vibrationTimeLeft; // Remaining time for gamepad vibration

    private string
        _rebindsJsonData; // JSON string containing saved input rebindings; used for deserialization due to the complexity of rebinds

    private InputActionRebindingExtensions.RebindingOperation
        _rebind; // Object for managing input rebinding operation

    private InputAction _action; // Input action associated with the rebinding operation
    private string _coreName; // Name of the action action
    private InputBinding _newBinding; // New input binding being added

    // Events for input rebinding
    public event Action rebindComplete; // Invoked when input rebinding is complete
    public event Action rebindCanceled; // Invoked when input rebinding is canceled

    public event Action rebindReset; // Invoked when input is set to default

    public event Action<InputAction, int>
        rebindStarted; // Invoked when a new input rebinding operation is started

    private void Awake()
    {
        // Destroy only removes this component at the end of the frame, so a duplicate returns here
        // and OnEnable below skips it.
        if (instance != null && instance != this)
        {
            Destroy(this);
            return;
        }
        Init();
        // Subscribe to the event to refresh instructions when input mode changes
        OnInputModeChangedEvent.AddListener(RefreshInstractions);

        // Set the default input mode
        inputMode = InputMode.KeyboardMouse;
    }

    private void OnEnable()
    {
        // Assigned on enable unless another live listener already holds the instance.
        if (instance != null && instance != this) return;
        instance = this;
        // Runs before Init here and relies on Awake having created inputActions, because the
        // no-saved-data path into ResetBindingOverrides reads inputActions.asset without calling
        // Init.
        LoadAllBindingOverrides();
        Init();
        RefreshInstractions();
        pressedButton = pressingButton = string.Empty;
    }

    // The Init method initializes the Unity Input System
    private void Init()
    {
        //We should define the input system's OnEnable / OnDisable somewhere, but we thought it was geather better to put it an accesible place for those who are not coder.
        //Plus, not to make other script to dependent a script which will do moving action. Instead, we check a flag variable with if statetement when it's required.	

        if (inputActions == null)
        {
            // Guarded by the null check so the handlers are subscribed once. Awake, OnEnable,
            // GetBindingKeyIcon and SaveBindingOverride all call Init, and a second subscription
            // would run every handler twice.
            inputActions = new MyInputControls();
            // These two actions serve only as device detectors; their start switches inputMode.
            inputActions.Gameplay.IsGamepadActive.started += _ => { OnControlsChanged(InputMode.Gamepad); };
            inputActions.Gameplay.IsKeyboardMouseActive.started += _ =>
            {
                OnControlsChanged(InputMode.KeyboardMouse);
            };
            inputActions.Gameplay.VirtualCursor.started += ctx => { OnVirtualCursor(ctx); };
            inputActions.Gameplay.VirtualCursor.performed += ctx => { OnVirtualCursor(ctx); };
            inputActions.Gameplay.VirtualCursor.canceled += ctx => { OnVirtualCursor(ctx); };
            // On canceled, ReadValue returns the default, so Move drops back to zero when input is
            // released.
            inputActions.Gameplay.Move.started += ctx => { OnMove(ctx); };
            inputActions.Gameplay.Move.performed += ctx => { OnMove(ctx); };
            inputActions.Gameplay.Move.canceled += ctx => { OnMove(ctx); };
            inputActions.Gameplay.Look.started += ctx => { OnLook(ctx); };
            inputActions.Gameplay.Look.performed += ctx => { OnLook(ctx); };
            inputActions.Gameplay.Look.canceled += ctx => { OnLook(ctx); };
            inputActions.Gameplay.VirtualScroll.started += ctx => { OnVirtualScroll(ctx); };
            inputActions.Gameplay.VirtualScroll.performed += ctx => { OnVirtualScroll(ctx); };
            inputActions.Gameplay.VirtualScroll.canceled += ctx => { OnVirtualScroll(ctx); };
            // No performed handler, so MouseScroll changes only when a scroll starts and when it
            // ends.
            inputActions.Gameplay.MouseScroll.started += ctx => { OnMouseScroll(ctx); };
            inputActions.Gameplay.MouseScroll.canceled += ctx => { OnMouseScroll(ctx); };
            // The lambdas read the button fields when they run, not when subscribed, so a button
            // object assigned later is still the one updated.
            inputActions.Gameplay.RightSwitch.started +=
                ctx => { GenericButtonEvent(ctx, rightSwitchButton, inputActions.Gameplay.RightSwitch); };
            inputActions.Gameplay.RightSwitch.canceled +=
                ctx => { GenericButtonEvent(ctx, rightSwitchButton, inputActions.Gameplay.RightSwitch); };
            inputActions.Gameplay.LeftSwitch.started +=
                ctx => { GenericButtonEvent(ctx, leftSwitchButton, inputActions.Gameplay.LeftSwitch); };
            inputActions.Gameplay.LeftSwitch.canceled +=
                ctx => { GenericButtonEvent(ctx, leftSwitchButton, inputActions.Gameplay.LeftSwitch); };
            inputActions.Gameplay.Attack.started +=
                ctx => { GenericButtonEvent(ctx, attackButton, inputActions.Gameplay.Attack); };
            inputActions.Gameplay.Attack.canceled +=
                ctx => { GenericButtonEvent(ctx, attackButton, inputActions.Gameplay.Attack); };
            inputActions.Gameplay.Jump.started +=
                ctx => { GenericButtonEvent(ctx, jumpButton, inputActions.Gameplay.Jump); };
            inputActions.Gameplay.Jump.canceled +=
                ctx => { GenericButtonEvent(ctx, jumpButton, inputActions.Gameplay.Jump); };
            inputActions.Gameplay.SecondaryInteraction.started += ctx =>
            {
                GenericButtonEvent(ctx, secondaryButton, inputActions.Gameplay.SecondaryInteraction);
            };
            inputActions.Gameplay.SecondaryInteraction.canceled += ctx =>
            {
                GenericButtonEvent(ctx, secondaryButton, inputActions.Gameplay.SecondaryInteraction);
            };
            inputActions.Gameplay.Aim.started += ctx => { GenericButtonEvent(ctx, aimButton, inputActions.Gameplay.Aim); };
            inputActions.Gameplay.Aim.canceled +=
                ctx => { GenericButtonEvent(ctx, aimButton, inputActions.Gameplay.Aim); };
            inputActions.Gameplay.Panels.started +=
                ctx => { GenericButtonEvent(ctx, panelsButton, inputActions.Gameplay.Panels); };
            inputActions.Gameplay.Panels.canceled +=
                ctx => { GenericButtonEvent(ctx, panelsButton, inputActions.Gameplay.Panels); };
            inputActions.Gameplay.SkeletonMode.started += ctx =>
            {
                GenericButtonEvent(ctx, skeletonModeButton, inputActions.Gameplay.SkeletonMode);
            };
            inputActions.Gameplay.SkeletonMode.canceled += ctx =>
            {
                GenericButtonEvent(ctx, skeletonModeButton, inputActions.Gameplay.SkeletonMode);
            };
            inputActions.Gameplay.DeathTrick.started += ctx =>
            {
                GenericButtonEvent(ctx, deathTrickButton, inputActions.Gameplay.DeathTrick);
            };
            inputActions.Gameplay.DeathTrick.canceled += ctx =>
            {
                GenericButtonEvent(ctx, deathTrickButton, inputActions.Gameplay.DeathTrick);
            };
            inputActions.Gameplay.Roll.started += ctx => { GenericButtonEvent(ctx, rollButton, inputActions.Gameplay.Roll); };
            inputActions.Gameplay.Roll.canceled +=
                ctx => { GenericButtonEvent(ctx, rollButton, inputActions.Gameplay.Roll); };
            inputActions.Gameplay.Interaction.started += ctx =>
            {
                GenericButtonEvent(ctx, interactionButton, inputActions.Gameplay.Interaction);
            };
            inputActions.Gameplay.Interaction.canceled += ctx =>
            {
                GenericButtonEvent(ctx, interactionButton, inputActions.Gameplay.Interaction);
            };
            inputActions.Gameplay.Crouch.started +=
                ctx => { GenericButtonEvent(ctx, crouchButton, inputActions.Gameplay.Crouch); };
            inputActions.Gameplay.Crouch.canceled +=
                ctx => { GenericButtonEvent(ctx, crouchButton, inputActions.Gameplay.Crouch); };
            inputActions.Gameplay.Map.started +=
                ctx => { GenericButtonEvent(ctx, mapButton, inputActions.Gameplay.Map); };
            inputActions.Gameplay.Map.canceled +=
                ctx => { GenericButtonEvent(ctx, mapButton, inputActions.Gameplay.Map); };
            inputActions.Gameplay.Inventory.started +=
                ctx => { GenericButtonEvent(ctx, inventoryButton, inputActions.Gameplay.Inventory); };
            inputActions.Gameplay.Inventory.canceled +=
                ctx => { GenericButtonEvent(ctx, inventoryButton, inputActions.Gameplay.Inventory); };
            inputActions.Gameplay.Menu.started +=
                ctx => { GenericButtonEvent(ctx, menuButton, inputActions.Gameplay.Menu); };
            inputActions.Gameplay.Menu.canceled +=
                ctx => { GenericButtonEvent(ctx, menuButton, inputActions.Gameplay.Menu); };
            inputActions.Gameplay.PhotoMode.started +=
                ctx => { GenericButtonEvent(ctx, photoModeButton, inputActions.Gameplay.PhotoMode); };
            inputActions.Gameplay.PhotoMode.canceled +=
                ctx => { GenericButtonEvent(ctx, photoModeButton, inputActions.Gameplay.PhotoMode); };
            inputActions.Gameplay.UIMainAction.started += ctx => { GenericCursorButtonEvents(ctx, uiMainButton); };
            inputActions.Gameplay.UIMainAction.canceled += ctx => { GenericCursorButtonEvents(ctx, uiMainButton); };
            inputActions.Gameplay.UISideAction.started += ctx => { GenericCursorButtonEvents(ctx, uiSideButton); };
            inputActions.Gameplay.UISideAction.canceled += ctx => { GenericCursorButtonEvents(ctx, uiSideButton); };
            inputActions.Gameplay.UIBack.started += ctx => { GenericCursorButtonEvents(ctx, uiBackButton); };
            inputActions.Gameplay.UIBack.canceled += ctx => { GenericCursorButtonEvents(ctx, uiBackButton); };
            inputActions.Enable();
        }
    }

    /// <summary>
    /// Clearing here keeps each one-frame down/up flag visible to every Update of the frame it was
    /// set in. A new button needs its own two resets added here, or its flags stay true.
    /// </summary>
    private void LateUpdate()
    {
        // Reset the one-frame pressed down states of all buttons
        attackButton.IsPressedDown = false;
        jumpButton.IsPressedDown = false;
        secondaryButton.IsPressedDown = false;
        aimButton.IsPressedDown = false;
        panelsButton.IsPressedDown = false;
        skeletonModeButton.IsPressedDown = false;
        deathTrickButton.IsPressedDown = false;
        rollButton.IsPressedDown = false;
        interactionButton.IsPressedDown = false;
        crouchButton.IsPressedDown = false;
        mapButton.IsPressedDown = false;
        inventoryButton.IsPressedDown = false;
        menuButton.IsPressedDown = false;
        rightSwitchButton.IsPressedDown = false;
        leftSwitchButton.IsPressedDown = false;
        uiSideButton.IsPressedDown = false;
        uiMainButton.IsPressedDown = false;
        uiBackButton.IsPressedDown = false;
        photoModeButton.IsPressedDown = false;

        // Reset the one-frame pressed up states of all buttons
        attackButton.IsPressedUp = false;
        jumpButton.IsPressedUp = false;
        secondaryButton.IsPressedUp = false;
        aimButton.IsPressedUp = false;
        panelsButton.IsPressedUp = false;
        skeletonModeButton.IsPressedUp = false;
        deathTrickButton.IsPressedUp = false;
        rollButton.IsPressedUp = false;
        interactionButton.IsPressedUp = false;
        crouchButton.IsPressedUp = false;
        mapButton.IsPressedUp = false;
        inventoryButton.IsPressedUp = false;
        menuButton.IsPressedUp = false;
        rightSwitchButton.IsPressedUp = false;
        leftSwitchButton.IsPressedUp = false;
        uiSideButton.IsPressedUp = false;
        uiMainButton.IsPressedUp = false;
        uiBackButton.IsPressedUp = false;
        photoModeButton.IsPressedUp = false;


        // Clear the pressed button name
        pressedButton = string.Empty;

        // Update haptic feedback
        UpdateVibrationTime();
    }

    // The RefreshInstructions method updates the input layout and instruction icons based on the current input mode
    private void RefreshInstractions()
    {
        // Set input layout and sprite assets based on the current input mode
        switch (inputMode)
        {
            case InputMode.KeyboardMouse:
                inputLayout = InputLayoutType.Pc;
                // Sheet and material texture are set together so the icons TMP lays out match the
                // texture it renders.
                TMP_Sprite.spriteSheet = defaultSprite;
                TMP_Sprite.material.mainTexture = defaultSprite;
                break;

            case InputMode.Gamepad:
                // Any gamepad that is not a DualShock, including when Gamepad.current is null,
                // gets the Xbox layout.
                if (Gamepad.current is UnityEngine.InputSystem.DualShock.DualShockGamepad)
                {
                    inputLayout = InputLayoutType.PlayStation;
                    TMP_Sprite.spriteSheet = SpriteForPlayStation;
                    TMP_Sprite.material.mainTexture = SpriteForPlayStation;
                }
                else
                {
                    inputLayout = InputLayoutType.Xbox;
                    TMP_Sprite.spriteSheet = SpriteForXbox;
                    TMP_Sprite.material.mainTexture = SpriteForXbox;
                }

                break;
        }

        // The HUD refresh is skipped until all three singletons exist, so this is callable during
        // startup.
        if (GameCanvasManager.instance != null && GameManager.instance != null && PlayerData.instance != null)
            GameCanvasManager.instance.RefreshHUD();
    }

    #region New Unity Input System Event Inputs Handler meathods (Player Listener Will take care of it)

    // Handles input mode change
    public void OnControlsChanged(InputMode input)
    {
        // With autoIconUpdate off, inputMode never leaves KeyboardMouse. That keeps mouse look and
        // cursor factors in use and disables VibrateGamePad and the haptics calls below.
        if (input != inputMode)
            if (autoIconUpdate)
            {
                inputMode = input;
                OnInputModeChangedEvent.Invoke();
            }
    }

    // Handles move input
    public void OnMove(InputAction.CallbackContext context)
    {
        Move = context.ReadValue<Vector2>();
    }

    // Handles desired aim
    public void OnLook(InputAction.CallbackContext context)
    {
        // Componentwise product. For example, a raw mouse delta of (2, -1) with mouseLookFactor 5
        // and camera settings (1, 0.5) gives (10, -2.5). SettingsManager.instance must exist
        // before the first look event.
        Look = context.ReadValue<Vector2>()
               * (inputMode == InputMode.KeyboardMouse ? mouseLookFactor : gamepadLookFactor)
               * new Vector2(SettingsManager.instance.gameSetting.cameraHorizontal,
                   SettingsManager.instance.gameSetting.cameraVertical);
    }

    // Handles virtual scroll input
    public void OnVirtualScroll(InputAction.CallbackContext context)
    {
        VirtualScroll = context.ReadValue<float>();
        EventsManager.instance.OnVirtualScrollChangedEvent.Invoke(VirtualScroll);
    }


    // Handles mouse scroll input
    public void OnMouseScroll(InputAction.CallbackContext context)
    {
        MouseScroll = context.ReadValue<float>();
        EventsManager.instance.OnMouseScrollChangedEvent.Invoke(MouseScroll);
    }

    // Handles virtual cursor input
    public void OnVirtualCursor(InputAction.CallbackContext context)
    {
        // For example, a gamepad stick at (0.5, 0) with gamepadCursorFactor 5 gives (2.5, 0). The
        // factor follows inputMode at the moment the event arrives.
        VirtualCursor = context.ReadValue<Vector2>()
                        * (inputMode == InputMode.KeyboardMouse ? mouseCursorFactor : gamepadCursorFactor);
    }

    public void GenericButtonEvent(InputAction.CallbackContext context, InputButton inputButton,
        InputAction inputAction)
    {
        // A repeated start without a cancel in between gives no second down edge, because
        // IsPressedDown is set only while IsPressing is false.
        if (context.started)
        {
            //Save button name if player play is using controlls
            pressedButton = pressingButton = inputAction.name;
            // ReSharper disable once MergeConditionalExpression
            if (inputButton.IsPressing == false) inputButton.IsPressedDown = inputButton.IsPressing = true;
        }

        if (context.canceled)
        {
            // IsPressedUp is raised only if the button was actually held, so a stray cancel
            // produces no up edge.
            if (inputButton.IsPressing) inputButton.IsPressedUp = true;

            inputButton.IsPressing = false;
            // Cleared by any button's release, even while another button is still held.
            pressingButton = "";
        }

        inputButton.IsLocked = false;
    }

    public void GenericCursorButtonEvents(InputAction.CallbackContext context, InputButton inputButton)
    {
        // Unlike GenericButtonEvent, every start raises IsPressedDown without checking IsPressing,
        // and pressedButton is left untouched.
        if (context.started)
            //Not saveing button name since this is not button pressing. this is for UI cursor to catch buttons
            inputButton.IsPressedDown = inputButton.IsPressing = true;

        if (context.canceled)
        {
            if (inputButton.IsPressing) inputButton.IsPressedUp = true;

            inputButton.IsPressing = false;
        }

        inputButton.IsLocked = false;
    }

    // Updates haptic feedback duration
    private void UpdateVibrationTime()
    {
        // Runs once per LateUpdate, and motor speeds are re-sent every frame while time remains.
        if (vibrationTimeLeft > 0)
        {
            vibrationTimeLeft -= Time.deltaTime;
            Gamepad.current.SetMotorSpeeds(vibrationPower, vibrationPower);
            // Stopping happens only once the countdown goes below zero; the leftover is clamped so
            // the guard above stops further calls.
            if (vibrationTimeLeft < 0)
            {
                vibrationTimeLeft = 0;
                ResetHaptics();
            }
        }
    }

    #endregion

    #region InputSystem Device Standart Methods

    // Triggers gamepad vibration
    public void VibrateGamePad(float power = 1f, float time = 1f)
    {
        if (inputMode == InputMode.Gamepad && SettingsManager.instance.gameSetting.vibration)
        {
            // Only half the requested time is used. For example, time 1 vibrates for about 0.5
            // seconds. A new call overwrites the remaining time and power rather than adding to
            // them.
            vibrationTimeLeft = time / 2;
            vibrationPower = power;
        }
    }

    // Resets gamepad haptics
    public void ResetHaptics()
    {
        if (inputMode == InputMode.Gamepad)
            InputSystem.ResetHaptics();
    }

    // Resumes gamepad haptics
    public void ResumeHaptics()
    {
        if (inputMode == InputMode.Gamepad)
            InputSystem.ResumeHaptics();
    }

    // Pauses gamepad haptics
    public void PauseHaptics()
    {
        if (inputMode == InputMode.Gamepad)
            InputSystem.PauseHaptics();
    }

    #endregion


    #region Rebind Button Binding Inputs Event Meathods (Rebind will take care of it)

    // Starts input rebinding
    public void StartRebind(string actionName, int bindingIndex, TextMeshProUGUI statusText, bool excludeMouse)
    {
        _action = inputActions.asset.FindAction(actionName);
        // A negative index passes this check but makes DoRebind return without starting.
        if (_action == null || _action.bindings.Count <= bindingIndex)
        {
            Debug.Log("Action Yada Binding Bulunamadı.");
            return;
        }

        DoRebind(_action, bindingIndex, statusText, excludeMouse);
    }

    // Performs input rebinding for a specified action and binding index
    public void DoRebind(InputAction actionToRebind, int bindingIndex, TextMeshProUGUI statusText, bool excludeMouse)
    {
        if (actionToRebind == null || bindingIndex < 0)
            return;

        statusText.SetText(Helper.Translate(Keyword.KeyBindingWaitingForInput));

        //For the deactivate all inputs but the rebinding one.
        actionToRebind.Disable();

        // The action was disabled just above because the Input System refuses to rebind an enabled
        // action; both OnComplete and OnCancel re-enable it.
        _rebind = actionToRebind.PerformInteractiveRebinding(bindingIndex);

        // To avoid accidental input in #menus, exclude mouse button when it's Keyboard and Mouse Controls
        if (inputMode.Equals(InputMode.KeyboardMouse))
            _rebind.WithCancelingThrough("<Keyboard>/escape");
        else
            _rebind.WithCancelingThrough("<Gamepad>/start");

        // Excludes mouse controls from what the rebind will accept.
        if (excludeMouse) _rebind.WithControlsExcluding("Mouse");

        // Escape or Start, chosen from the current mode, cancels the rebind instead of being
        // bound.
        _rebind.OnComplete(
            operation =>
            {
                actionToRebind.Enable();
                operation.Dispose();
                operation = null;

                // On a duplicate, the new binding is thrown away by reloading the last saved
                // overrides; with nothing saved this resets every map to defaults and fires
                // rebindReset. rebindComplete fires either way.
                if (IsDuplicateBinding(actionToRebind, bindingIndex))
                    LoadAllBindingOverrides();
                else
                    SaveBindingOverride(actionToRebind);

                rebindComplete?.Invoke();
            });
        _rebind.OnCancel(
            operation =>
            {
                actionToRebind.Enable();
                operation.Dispose();
                operation = null;

                rebindCanceled?.Invoke();
            });

        // Raised before Start so listeners can update the UI before the first control is picked
        // up.
        rebindStarted?.Invoke(actionToRebind, bindingIndex);
        _rebind.Start();
    }

    // Returns the proper input icon based on the player's last-used input device
    public string GetBindingKeyIcon(string actionName, bool isInSentence = true, int bindingIndex = -1)
    {
        // Init lets this work even before this component has been enabled.
        Init();

        //Find Action
        _action = inputActions.asset.FindAction(actionName);

        // The keyboard branch wins whenever the mode is KeyboardMouse, whatever bindingIndex is;
        // index 0 forces it in gamepad mode too. The default of -1 simply follows the mode.
        if (inputMode.Equals(InputMode.KeyboardMouse) || bindingIndex == 0)
        {
            // Direction names match case-insensitively here but case-sensitively in the gamepad
            // branch. Indices 1 to 4 assume the Move action lists its parts in the order up, left,
            // down, right after the composite at 0.
            if (actionName.ToLower().Equals("up"))
                return ShowInKeyLook(inputActions.asset.FindAction("Move").GetBindingDisplayString(1), isInSentence);

            if (actionName.ToLower().Equals("left"))
                return ShowInKeyLook(inputActions.asset.FindAction("Move").GetBindingDisplayString(2), isInSentence);

            if (actionName.ToLower().Equals("down"))
                return ShowInKeyLook(inputActions.asset.FindAction("Move").GetBindingDisplayString(3), isInSentence);

            if (actionName.ToLower().Equals("right"))
                return ShowInKeyLook(inputActions.asset.FindAction("Move").GetBindingDisplayString(4), isInSentence);

            // Both scroll actions share one icon on keyboard and mouse.
            if (actionName.Equals("HorizontalScroll") || actionName.Equals("VerticalScroll")) return "<sprite=26>";

            // Only the first binding is read. An actionName that is not one of the names handled
            // above must name an existing action, or _action is null here and this throws.
            _coreName = _action.GetBindingDisplayString(0);

            if (_coreName.Equals("LMB")) return "<sprite=24>";

            if (_coreName.Equals("RMB")) return "<sprite=25>";

            if (_coreName.Equals("Scroll Wheel")) return "<sprite=26>";

            if (_coreName.Equals("Delta")) return "<sprite=27>";

            return ShowInKeyLook(_coreName, isInSentence);
        }

        if (inputMode.Equals(InputMode.Gamepad) || bindingIndex == 1)
        {
            if (actionName.Equals("Move")) return "<sprite=19>";

            if (actionName.Equals("Look")) return "<sprite=18>";

            if (actionName.Equals("PhotoMode")) return "<sprite=2> <b>+</b> <sprite=3>";

            if (actionName.Equals("VerticalScroll")) return "<sprite=21>";

            if (actionName.Equals("HorizontalScroll")) return "<sprite=2> <b>+</b> <sprite=3>";

            if (actionName.Equals("Up")) return "<sprite=12>";

            if (actionName.Equals("Left")) return "<sprite=13>";

            if (actionName.Equals("Down")) return "<sprite=14>";

            if (actionName.Equals("Right")) return "<sprite=15>";

            // Assumes the gamepad binding sits at index 1. Names not listed below fall through and
            // return an empty string.
            _coreName = InputControlPath.ToHumanReadableString(_action.bindings[1].effectivePath,
                InputControlPath.HumanReadableStringOptions.OmitDevice);
            // The same sprite indices are used with whichever sheet RefreshInstractions assigned,
            // so the Xbox and PlayStation sheets must keep the same order.
            if (_coreName.Equals("Right Trigger")) return "<sprite=0>";

            if (_coreName.Equals("Left Trigger")) return "<sprite=1>";

            if (_coreName.Equals("Left Shoulder")) return "<sprite=2>";

            if (_coreName.Equals("Right Shoulder")) return "<sprite=3>";

            if (_coreName.Equals("Button West")) return "<sprite=4>";

            if (_coreName.Equals("Button North")) return "<sprite=5>";

            if (_coreName.Equals("Button South")) return "<sprite=6>";

            if (_coreName.Equals("Button East")) return "<sprite=7>";

            if (_coreName.Equals("D-Pad/Left")) return "<sprite=8>";

            if (_coreName.Equals("D-Pad/Right")) return "<sprite=9>";

            if (_coreName.Equals("D-Pad/Down")) return "<sprite=10>";

            if (_coreName.Equals("D-Pad/Up")) return "<sprite=11>";

            if (_coreName.Equals("Right Stick Press")) return "<sprite=16>";

            if (_coreName.Equals("Left Stick Press")) return "<sprite=17>";

            if (_coreName.Equals("Right Stick")) return "<sprite=18>";

            if (_coreName.Equals("Left Stick")) return "<sprite=19>";

            if (_coreName.Equals("Start")) return "<sprite=20>";

            if (_coreName.Equals("Right Stick/Y")) return "<sprite=21>";
        }

        return "";
    }

    //HelperMethod for GetBindingKeyIcon
    private string ShowInKeyLook(string text, bool isInSentence)
    {
        // The in-sentence form uses tighter padding and no trailing space so it fits inline text.
        if (isInSentence) //For Short Text
            return " <b><font=\"InputKeyFont_InText\" ><size=80%><mark padding=0,0,0,10 color=\"#E5E5E5\" ><color=#404040> " +
                   text + "  </color></mark></size></font></b>";
        return
            $" <b><font=\"InputKeyFont_InText\" ><size=80%><mark padding=20,40,5,15 color=\"#E5E5E5\" ><color=#404040> {text}</color></mark></size></font></b> ";
    }

    //Method to save the changed binding to PlayerPref, after a rebinding has been done
    private void SaveBindingOverride(InputAction action)
    {
        // Writes the overrides of every map in the asset, not only the given action's.
        Init();
        //Serialization of the data inserts the current keybindings
        _rebindsJsonData = inputActions.SaveBindingOverridesAsJson();
        PlayerPrefs.SetString("KeyRebinds", _rebindsJsonData);
    }

    //Method to load the saved changes of the rebindings
    private void LoadAllBindingOverrides()
    {
        _rebindsJsonData = PlayerPrefs.GetString("KeyRebinds");
        // PlayerPrefs gives an empty string for a missing key; with nothing saved, bindings go
        // back to defaults and rebindReset fires.
        if (!string.IsNullOrEmpty(_rebindsJsonData))
        {
            Init();
            inputActions.LoadBindingOverridesFromJson(_rebindsJsonData);
        }
        else
        {
            ResetBindingOverrides();
        }
    }

    //Action for the reset button in the settings menu. It deletes all keyboard modifications
    public void ResetBindingOverrides()
    {
        // Requires inputActions to exist already; this method does not call Init.
        foreach (var map in inputActions.asset.actionMaps) map.RemoveAllBindingOverrides();

        PlayerPrefs.DeleteKey("KeyRebinds");
        rebindReset?.Invoke();
    }

    //Helper method, that checks, if a current rebind got done with the same button already in use. This is then prohibited
    private bool IsDuplicateBinding(InputAction action, int bindingIndex)
    {
        // Composite parts are checked against every binding in the map with a different part name,
        // other actions and UI included; non-composite bindings are checked only against other
        // actions whose names do not start with "UI". For example, rebinding a Move "up" part to W
        // is flagged if another composite's "left" part uses W, but not if another composite's
        // "up" part does.
        _newBinding = action.bindings[bindingIndex];

        foreach (var binding in action.actionMap.bindings)
        {
            if (_newBinding.isPartOfComposite)
            {
                if (binding.effectivePath.Equals(_newBinding.effectivePath) &&
                    binding.name != _newBinding.name)
                {
                    Debug.Log("Duplicated Binding Found: " +
                              _newBinding.effectivePath);
                    return true;
                }

                continue;
            }

            if (!binding.action.Equals(_newBinding.action) &&
                binding.effectivePath.Equals(_newBinding.effectivePath) &&
                !binding.action.ToString().StartsWith("UI"))
            {
                Debug.Log("Duplicated Binding Found: " +
                          _newBinding.effectivePath);
                return true;
            }
        }

        return false;
    }

    #endregion

    #region World Event Delegates and Actions

    /// <summary>
    /// Created at field initialization so Awake can add a listener before anything else runs.
    /// </summary>
    [HideInInspector] public UnityEvent OnInputModeChangedEvent = new();
    [HideInInspector] public UnityEvent OnScrollChangedEvent = new();


    #endregion
}
