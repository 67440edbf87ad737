// Stand-in for the legacy UnityEngine.Input and KeyCode: keys, mouse buttons, the mouse position and the
// Horizontal and Vertical axes, read from the device controls the input script sets (StandIn.Devices),
// by the Input System's control paths (<Keyboard>/leftCtrl, <Mouse>/leftButton, <Gamepad>/leftStick...).
// The axes are not smoothed: GetAxis reads as GetAxisRaw.
using System;
using StandIn;

namespace UnityEngine
{
    /// <summary>
    /// Members here are numbered in order from None at 0, so A is 1 and Mouse2 is last. In Unity,
    /// KeyCode values follow character codes (A is 97, Alpha0 is 48), so casting a key to or from
    /// an int gives a different number here than in the engine.
    /// </summary>
    public enum KeyCode
    {
        None,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPlus, KeypadMinus, KeypadEnter,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Return, Insert, Home, PageUp, PageDown,
        UpArrow, DownArrow, LeftArrow, RightArrow,
        LeftShift, RightShift, LeftControl, RightControl,
        Mouse0, Mouse1, Mouse2,
    }

    public static class Input
    {
        /// <summary>The control path of a key, as the Input System names it.</summary>
        internal static string PathOf(KeyCode key)
        {
            if (key >= KeyCode.A && key <= KeyCode.Z) return "<Keyboard>/" + (char)('a' + (key - KeyCode.A));
            if (key >= KeyCode.Alpha0 && key <= KeyCode.Alpha9) return "<Keyboard>/" + (key - KeyCode.Alpha0);
            if (key >= KeyCode.Keypad0 && key <= KeyCode.Keypad9) return "<Keyboard>/numpad" + (key - KeyCode.Keypad0);
            if (key >= KeyCode.F1 && key <= KeyCode.F12) return "<Keyboard>/f" + (key - KeyCode.F1 + 1);
            switch (key)
            {
                case KeyCode.KeypadPlus: return "<Keyboard>/numpadPlus";
                case KeyCode.KeypadMinus: return "<Keyboard>/numpadMinus";
                case KeyCode.KeypadEnter: return "<Keyboard>/numpadEnter";
                case KeyCode.Return: return "<Keyboard>/enter";
                case KeyCode.UpArrow: return "<Keyboard>/upArrow";
                case KeyCode.DownArrow: return "<Keyboard>/downArrow";
                case KeyCode.LeftArrow: return "<Keyboard>/leftArrow";
                case KeyCode.RightArrow: return "<Keyboard>/rightArrow";
                case KeyCode.LeftControl: return "<Keyboard>/leftCtrl";
                case KeyCode.RightControl: return "<Keyboard>/rightCtrl";
                case KeyCode.Mouse0: return "<Mouse>/leftButton";
                case KeyCode.Mouse1: return "<Mouse>/rightButton";
                case KeyCode.Mouse2: return "<Mouse>/middleButton";
                case KeyCode.None: return null;
                default: return "<Keyboard>/" + char.ToLowerInvariant(key.ToString()[0]) + key.ToString().Substring(1);
            }
        }

        static string MousePath(int button) =>
            button == 0 ? "<Mouse>/leftButton" : button == 1 ? "<Mouse>/rightButton" : button == 2 ? "<Mouse>/middleButton" : null;

        static bool Held(string path) => path != null && Devices.IsPressed(path);

        static bool Down(string path) => path != null && Devices.WasPressedThisFrame(path);

        static bool Up(string path) => path != null && Devices.WasReleasedThisFrame(path);

        public static bool GetKey(KeyCode key) => Held(PathOf(key));

        public static bool GetKeyDown(KeyCode key) => Down(PathOf(key));

        public static bool GetKeyUp(KeyCode key) => Up(PathOf(key));

        public static bool GetMouseButton(int button) => Held(MousePath(button));

        public static Vector3 mousePosition => Devices.Value("<Mouse>/position");

        /// <summary>Horizontal: a/d, the left and right arrows and the gamepad's left stick; Vertical: w/s, the up
        /// and down arrows and the stick.</summary>
        public static float GetAxisRaw(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal":
                    return Axis(Held("<Keyboard>/d") || Held("<Keyboard>/rightArrow"), Held("<Keyboard>/a") || Held("<Keyboard>/leftArrow"),
                        Devices.Value("<Gamepad>/leftStick").x);
                case "Vertical":
                    return Axis(Held("<Keyboard>/w") || Held("<Keyboard>/upArrow"), Held("<Keyboard>/s") || Held("<Keyboard>/downArrow"),
                        Devices.Value("<Gamepad>/leftStick").y);
                default:
                    throw new ArgumentException("Input Axis " + axisName + " is not setup.");
            }
        }

        public static float GetAxis(string axisName) => GetAxisRaw(axisName);

        static float Axis(bool positive, bool negative, float stick)
        {
            float keys = (positive ? 1f : 0f) - (negative ? 1f : 0f);
            return Mathf.Abs(keys) > Mathf.Abs(stick) ? keys : Mathf.Clamp(stick, -1f, 1f);
        }
    }
}
