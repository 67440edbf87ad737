// Stand-in for the legacy UnityEngine.Input and KeyCode: keys, mouse buttons, the mouse position and the
// Horizontal and Vertical axes, read from the device controls the input script sets (StandIn.Devices),
// by the Input System's control paths (<Keyboard>/leftCtrl, <Mouse>/leftButton, <Gamepad>/leftStick...).
// The axes are not smoothed: GetAxis reads as GetAxisRaw.
using System;
using StandIn;

namespace UnityEngine
{
    public enum KeyCode
    {
        None,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPlus, KeypadMinus, KeypadEnter,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Space, Return, Escape, Tab, Backspace, Insert, Delete, Home, End, PageUp, PageDown,
        UpArrow, DownArrow, LeftArrow, RightArrow,
        LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt,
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

        /// <summary>The key a legacy key name stands for ("a", "1", "space", "left ctrl", "f11", "[+]"...).</summary>
        static KeyCode KeyOf(string name)
        {
            var n = (name ?? "").Trim().ToLowerInvariant();
            if (n.Length == 1 && n[0] >= 'a' && n[0] <= 'z') return KeyCode.A + (n[0] - 'a');
            if (n.Length == 1 && n[0] >= '0' && n[0] <= '9') return KeyCode.Alpha0 + (n[0] - '0');
            if (n.Length == 3 && n[0] == '[' && n[2] == ']' && n[1] >= '0' && n[1] <= '9') return KeyCode.Keypad0 + (n[1] - '0');
            switch (n)
            {
                case "[+]": return KeyCode.KeypadPlus;
                case "[-]": return KeyCode.KeypadMinus;
                case "enter": return KeyCode.KeypadEnter;
                case "return": return KeyCode.Return;
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "left shift": return KeyCode.LeftShift;
                case "right shift": return KeyCode.RightShift;
                case "left ctrl": return KeyCode.LeftControl;
                case "right ctrl": return KeyCode.RightControl;
                case "left alt": return KeyCode.LeftAlt;
                case "right alt": return KeyCode.RightAlt;
                case "page up": return KeyCode.PageUp;
                case "page down": return KeyCode.PageDown;
                case "mouse 0": return KeyCode.Mouse0;
                case "mouse 1": return KeyCode.Mouse1;
                case "mouse 2": return KeyCode.Mouse2;
            }
            if (Enum.TryParse(n.Replace(" ", ""), true, out KeyCode key)) return key;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        static string MousePath(int button) =>
            button == 0 ? "<Mouse>/leftButton" : button == 1 ? "<Mouse>/rightButton" : button == 2 ? "<Mouse>/middleButton" : null;

        static bool Held(string path) => path != null && Devices.IsPressed(path);

        static bool Down(string path) => path != null && Devices.WasPressedThisFrame(path);

        static bool Up(string path) => path != null && Devices.WasReleasedThisFrame(path);

        public static bool GetKey(KeyCode key) => Held(PathOf(key));

        public static bool GetKeyDown(KeyCode key) => Down(PathOf(key));

        public static bool GetKeyUp(KeyCode key) => Up(PathOf(key));

        public static bool GetKey(string name) => GetKey(KeyOf(name));

        public static bool GetKeyDown(string name) => GetKeyDown(KeyOf(name));

        public static bool GetKeyUp(string name) => GetKeyUp(KeyOf(name));

        public static bool GetMouseButton(int button) => Held(MousePath(button));

        public static bool GetMouseButtonDown(int button) => Down(MousePath(button));

        public static bool GetMouseButtonUp(int button) => Up(MousePath(button));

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
