// The state of the input devices' controls, set by the input script: pressed buttons and analog values by
// control path (e.g. <Keyboard>/e, <Gamepad>/leftStick). The Input System and the legacy Input read it.
using System.Collections.Generic;
using UnityEngine;

namespace StandIn
{
    public static class Devices
    {
        static readonly Dictionary<string, Vector2> values = new Dictionary<string, Vector2>();
        static readonly Dictionary<string, int> pressedFrame = new Dictionary<string, int>();
        static readonly Dictionary<string, int> releasedFrame = new Dictionary<string, int>();

        internal static string Normalize(string path) => path.Trim().ToLowerInvariant();

        /// <summary>Raised when a control changes, with its path.</summary>
        internal static event System.Action<string> Changed;

        public static void Press(string path) => Set(path, Vector2.right);

        public static void Release(string path) => Set(path, Vector2.zero);

        public static void Set(string path, Vector2 value)
        {
            path = Normalize(path);
            bool was = IsPressed(path);
            values[path] = value;
            bool now = IsPressed(path);
            // The change shows in the next frame, as a device event would.
            if (now && !was) pressedFrame[path] = Time.frameCount + 1;
            if (!now && was) releasedFrame[path] = Time.frameCount + 1;
            Changed?.Invoke(path);
        }

        /// <summary>Lets go of every control (the hands leave the devices).</summary>
        public static void ReleaseAll()
        {
            foreach (var path in new List<string>(values.Keys)) Set(path, Vector2.zero);
        }

        public static Vector2 Value(string path) => values.TryGetValue(Normalize(path), out var v) ? v : Vector2.zero;

        public static bool IsPressed(string path) => Value(path).magnitude > UnityEngine.InputSystem.InputRuntime.PressPoint;

        public static bool WasPressedThisFrame(string path) => pressedFrame.TryGetValue(Normalize(path), out var f) && f == Time.frameCount;

        public static bool WasReleasedThisFrame(string path) => releasedFrame.TryGetValue(Normalize(path), out var f) && f == Time.frameCount;
    }
}
