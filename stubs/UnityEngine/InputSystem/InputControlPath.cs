// Stand-in for the Input System's InputControlPath: a control path shown to the player ("Right Trigger",
// "D-Pad/Up", "Right Stick/Y", with " [Gamepad]" unless the device is left out).
using System;

namespace UnityEngine.InputSystem
{
    public static class InputControlPath
    {
        [Flags]
        public enum HumanReadableStringOptions
        {
            None = 0,
            OmitDevice = 1 << 1,
            UseShortNames = 1 << 2,
        }

        public static string ToHumanReadableString(string path, HumanReadableStringOptions options = HumanReadableStringOptions.None) =>
            string.IsNullOrEmpty(path) ? "" : InputRuntime.DisplayPath(path,
                (options & HumanReadableStringOptions.UseShortNames) != 0, (options & HumanReadableStringOptions.OmitDevice) != 0);
    }
}
