// Stands in for the C# class the Input System generates from the game's actions asset "MyInputControls":
// the asset built in code with its one map, Gameplay, and the actions InputListener listens to, with their
// default bindings. Rebindable actions keep the keyboard/mouse binding at index 0 and the gamepad binding
// at index 1, as InputListener.GetBindingKeyIcon reads them; Move is a 2DVector composite at 0 whose parts
// 1-4 are up, left, down, right (WASD), then the gamepad's left stick.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.InputSystem;

/// <summary>
/// Every IInputActionCollection2 member forwards to the one asset built in the constructor; the
/// per-action fields let the Gameplay accessor hand out actions without a lookup by name.
/// </summary>
public class MyInputControls : IInputActionCollection2
{
    /// <summary>
    /// Assigned once in the constructor, and bindings, FindAction, Contains, enumeration, Enable
    /// and Disable all read it, so they see the actions only once the constructor has added the
    /// Gameplay map to it.
    /// </summary>
    public InputActionAsset asset { get; }

    /// <summary>
    /// Created before any action, because the Button helper adds to this field and would throw on
    /// null if it were called earlier.
    /// </summary>
    private readonly InputActionMap m_Gameplay;
    private readonly InputAction m_Gameplay_IsGamepadActive;
    private readonly InputAction m_Gameplay_IsKeyboardMouseActive;
    private readonly InputAction m_Gameplay_VirtualCursor;
    private readonly InputAction m_Gameplay_Move;
    private readonly InputAction m_Gameplay_Look;
    private readonly InputAction m_Gameplay_VirtualScroll;
    private readonly InputAction m_Gameplay_MouseScroll;
    private readonly InputAction m_Gameplay_RightSwitch;
    private readonly InputAction m_Gameplay_LeftSwitch;
    private readonly InputAction m_Gameplay_Attack;
    private readonly InputAction m_Gameplay_Jump;
    private readonly InputAction m_Gameplay_SecondaryInteraction;
    private readonly InputAction m_Gameplay_Aim;
    private readonly InputAction m_Gameplay_Panels;
    private readonly InputAction m_Gameplay_SkeletonMode;
    private readonly InputAction m_Gameplay_DeathTrick;
    private readonly InputAction m_Gameplay_Roll;
    private readonly InputAction m_Gameplay_Interaction;
    private readonly InputAction m_Gameplay_Crouch;
    private readonly InputAction m_Gameplay_Map;
    private readonly InputAction m_Gameplay_Inventory;
    private readonly InputAction m_Gameplay_Menu;
    private readonly InputAction m_Gameplay_PhotoMode;
    private readonly InputAction m_Gameplay_UIMainAction;
    private readonly InputAction m_Gameplay_UISideAction;
    private readonly InputAction m_Gameplay_UIBack;

    public MyInputControls()
    {
        asset = new InputActionAsset { name = "MyInputControls" };
        m_Gameplay = new InputActionMap("Gameplay");

        // Device detectors: any control of the device starts them.
        m_Gameplay_IsGamepadActive = m_Gameplay.AddAction("IsGamepadActive", InputActionType.Button);
        // Both bindings feed one Button action, so whichever gamepad control moves first triggers
        // it.
        m_Gameplay_IsGamepadActive.AddBinding("<Gamepad>/*");
        m_Gameplay_IsGamepadActive.AddBinding("<Gamepad>/dpad");
        m_Gameplay_IsKeyboardMouseActive = m_Gameplay.AddAction("IsKeyboardMouseActive", InputActionType.Button);
        // Mouse delta is listed too, so moving the mouse alone, with no key or click, also
        // triggers this action.
        m_Gameplay_IsKeyboardMouseActive.AddBinding("<Keyboard>/anyKey");
        m_Gameplay_IsKeyboardMouseActive.AddBinding("<Mouse>/leftButton");
        m_Gameplay_IsKeyboardMouseActive.AddBinding("<Mouse>/rightButton");
        m_Gameplay_IsKeyboardMouseActive.AddBinding("<Mouse>/delta");

        // Values.
        m_Gameplay_VirtualCursor = m_Gameplay.AddAction("VirtualCursor", InputActionType.Value, "<Mouse>/delta");
        m_Gameplay_VirtualCursor.AddBinding("<Gamepad>/leftStick");
        m_Gameplay_Move = m_Gameplay.AddAction("Move", InputActionType.Value);
        // With the Input System's default 2DVector mode, W and D held together give a normalized
        // diagonal of about (0.707, 0.707), not (1, 1).
        m_Gameplay_Move.AddCompositeBinding("2DVector")
            .With("Up", "<Keyboard>/w")
            .With("Left", "<Keyboard>/a")
            .With("Down", "<Keyboard>/s")
            .With("Right", "<Keyboard>/d");
        // Added after the composite, so it follows the composite and its four parts rather than
        // taking index 1.
        m_Gameplay_Move.AddBinding("<Gamepad>/leftStick");
        m_Gameplay_Look = m_Gameplay.AddAction("Look", InputActionType.Value, "<Mouse>/delta");
        m_Gameplay_Look.AddBinding("<Gamepad>/rightStick");
        // Each of these two binds a single axis, so it reads a float; the tests drive MouseScroll
        // with values of -120, 0 and 120.
        m_Gameplay_VirtualScroll = m_Gameplay.AddAction("VirtualScroll", InputActionType.Value, "<Gamepad>/rightStick/y");
        m_Gameplay_MouseScroll = m_Gameplay.AddAction("MouseScroll", InputActionType.Value, "<Mouse>/scroll/y");

        // Buttons: keyboard/mouse, then gamepad.
        m_Gameplay_RightSwitch = Button("RightSwitch", "<Keyboard>/period", "<Gamepad>/rightShoulder");
        m_Gameplay_LeftSwitch = Button("LeftSwitch", "<Keyboard>/comma", "<Gamepad>/leftShoulder");
        m_Gameplay_Attack = Button("Attack", "<Mouse>/leftButton", "<Gamepad>/rightTrigger");
        m_Gameplay_Jump = Button("Jump", "<Keyboard>/space", "<Gamepad>/buttonSouth");
        m_Gameplay_SecondaryInteraction = Button("SecondaryInteraction", "<Keyboard>/f", "<Gamepad>/buttonNorth");
        m_Gameplay_Aim = Button("Aim", "<Mouse>/rightButton", "<Gamepad>/leftTrigger");
        m_Gameplay_Panels = Button("Panels", "<Keyboard>/tab", "<Gamepad>/dpad/up");
        m_Gameplay_SkeletonMode = Button("SkeletonMode", "<Keyboard>/x", "<Gamepad>/dpad/left");
        m_Gameplay_DeathTrick = Button("DeathTrick", "<Keyboard>/z", "<Gamepad>/rightStickPress");
        m_Gameplay_Roll = Button("Roll", "<Keyboard>/leftCtrl", "<Gamepad>/buttonEast");
        m_Gameplay_Interaction = Button("Interaction", "<Keyboard>/e", "<Gamepad>/buttonWest");
        m_Gameplay_Crouch = Button("Crouch", "<Keyboard>/c", "<Gamepad>/leftStickPress");
        m_Gameplay_Map = Button("Map", "<Keyboard>/m", "<Gamepad>/dpad/right");
        m_Gameplay_Inventory = Button("Inventory", "<Keyboard>/i", "<Gamepad>/dpad/down");
        m_Gameplay_Menu = Button("Menu", "<Keyboard>/escape", "<Gamepad>/start");
        // On the gamepad both shoulders together, as GetBindingKeyIcon shows it.
        m_Gameplay_PhotoMode = Button("PhotoMode", "<Keyboard>/p", null);
        // Button was given null for the gamepad, so nothing sits at index 1 yet; this composite
        // takes index 1 and its Modifier and Button parts take indices 2 and 3.
        m_Gameplay_PhotoMode.AddCompositeBinding("ButtonWithOneModifier")
            .With("Modifier", "<Gamepad>/leftShoulder")
            .With("Button", "<Gamepad>/rightShoulder");
        // UI actions may share controls with gameplay actions (IsDuplicateBinding skips them).
        m_Gameplay_UIMainAction = Button("UIMainAction", "<Mouse>/leftButton", "<Gamepad>/buttonSouth");
        m_Gameplay_UISideAction = Button("UISideAction", "<Mouse>/rightButton", "<Gamepad>/buttonWest");
        m_Gameplay_UIBack = Button("UIBack", "<Keyboard>/escape", "<Gamepad>/buttonEast");

        // Until this call the map belongs to no asset, so asset.FindAction and asset.bindings find
        // none of the actions above.
        asset.AddActionMap(m_Gameplay);
    }

    /// <summary>
    /// Adds a Button action to m_Gameplay whose first binding, index 0, is the keyboard/mouse path;
    /// a non-null gamepad path becomes index 1, and with null the caller adds its own gamepad
    /// binding, as PhotoMode does.
    /// </summary>
    private InputAction Button(string name, string keyboardMouse, string gamepad)
    {
        var action = m_Gameplay.AddAction(name, InputActionType.Button, keyboardMouse);
        if (gamepad != null) action.AddBinding(gamepad);
        return action;
    }

    public IEnumerable<InputBinding> bindings => asset.bindings;

    /// <summary>
    /// With throwIfNotFound left false, a name the asset lacks gives null instead of an exception.
    /// </summary>
    public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false) =>
        asset.FindAction(actionNameOrId, throwIfNotFound);

    public bool Contains(InputAction action) => asset.Contains(action);

    public IEnumerator<InputAction> GetEnumerator() => asset.GetEnumerator();

    /// <summary>
    /// The non-generic enumerator that IEnumerable requires, served by the generic one so both walk
    /// the same actions.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    /// <summary>
    /// Enables every action in the asset, which here means only the Gameplay map; until then none
    /// of the actions report input.
    /// </summary>
    public void Enable() => asset.Enable();

    public void Disable() => asset.Disable();

    /// <summary>
    /// Returns a new struct on every access; it holds only the wrapper reference, so every copy
    /// exposes the same action objects.
    /// </summary>
    public GameplayActions Gameplay => new GameplayActions(this);

    /// <summary>
    /// A typed view over the Gameplay actions whose properties read the wrapper's readonly fields,
    /// so none of them allocates or searches by name.
    /// </summary>
    public struct GameplayActions
    {
        /// <summary>
        /// A default-constructed GameplayActions leaves this null, and then every property throws a
        /// NullReferenceException.
        /// </summary>
        private readonly MyInputControls m_Wrapper;

        public GameplayActions(MyInputControls wrapper) { m_Wrapper = wrapper; }

        public InputAction IsGamepadActive => m_Wrapper.m_Gameplay_IsGamepadActive;
        public InputAction IsKeyboardMouseActive => m_Wrapper.m_Gameplay_IsKeyboardMouseActive;
        public InputAction VirtualCursor => m_Wrapper.m_Gameplay_VirtualCursor;
        public InputAction Move => m_Wrapper.m_Gameplay_Move;
        public InputAction Look => m_Wrapper.m_Gameplay_Look;
        public InputAction VirtualScroll => m_Wrapper.m_Gameplay_VirtualScroll;
        public InputAction MouseScroll => m_Wrapper.m_Gameplay_MouseScroll;
        public InputAction RightSwitch => m_Wrapper.m_Gameplay_RightSwitch;
        public InputAction LeftSwitch => m_Wrapper.m_Gameplay_LeftSwitch;
        public InputAction Attack => m_Wrapper.m_Gameplay_Attack;
        public InputAction Jump => m_Wrapper.m_Gameplay_Jump;
        public InputAction SecondaryInteraction => m_Wrapper.m_Gameplay_SecondaryInteraction;
        public InputAction Aim => m_Wrapper.m_Gameplay_Aim;
        public InputAction Panels => m_Wrapper.m_Gameplay_Panels;
        public InputAction SkeletonMode => m_Wrapper.m_Gameplay_SkeletonMode;
        public InputAction DeathTrick => m_Wrapper.m_Gameplay_DeathTrick;
        public InputAction Roll => m_Wrapper.m_Gameplay_Roll;
        public InputAction Interaction => m_Wrapper.m_Gameplay_Interaction;
        public InputAction Crouch => m_Wrapper.m_Gameplay_Crouch;
        public InputAction Map => m_Wrapper.m_Gameplay_Map;
        public InputAction Inventory => m_Wrapper.m_Gameplay_Inventory;
        public InputAction Menu => m_Wrapper.m_Gameplay_Menu;
        public InputAction PhotoMode => m_Wrapper.m_Gameplay_PhotoMode;
        public InputAction UIMainAction => m_Wrapper.m_Gameplay_UIMainAction;
        public InputAction UISideAction => m_Wrapper.m_Gameplay_UISideAction;
        public InputAction UIBack => m_Wrapper.m_Gameplay_UIBack;
    }
}
