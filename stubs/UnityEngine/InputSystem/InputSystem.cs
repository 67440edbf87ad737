// Stand-in for the Input System's static InputSystem: device changes (onDeviceChange), the
// update's end (onAfterUpdate), adding and removing devices by layout, and the haptics of all devices.
using System;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Only Added, Removed and Disconnected are declared here, while the Input System's enum has
    /// further values such as Reconnected, Enabled and Disabled.
    /// </summary>
    public enum InputDeviceChange
    {
        Added,
        Removed,
        Disconnected,
    }

    public static class InputSystem
    {
        public static event Action<InputDevice, InputDeviceChange> onDeviceChange;

        public static event Action onAfterUpdate;

        /// <summary>Adds a device of a layout: Keyboard, Mouse, VirtualMouse, Gamepad or DualShockGamepad.</summary>
        public static InputDevice AddDevice(string layout, string name = null)
        {
            var device = InputRuntime.Create(layout, name);
            InputRuntime.Add(device, true);
            return device;
        }

        public static void AddDevice(InputDevice device)
        {
            if (device == null) throw new ArgumentNullException(nameof(device));
            InputRuntime.Add(device, true);
        }

        public static void RemoveDevice(InputDevice device)
        {
            if (device == null) throw new ArgumentNullException(nameof(device));
            InputRuntime.Remove(device);
        }

        /// <summary>
        /// These three haptics methods act only on Gamepad devices here, while the Input System
        /// acts on every device that implements its haptics interface.
        /// </summary>
        public static void PauseHaptics()
        {
            foreach (var device in InputRuntime.devices)
                if (device is Gamepad pad) pad.PauseHaptics();
        }

        public static void ResumeHaptics()
        {
            foreach (var device in InputRuntime.devices)
                if (device is Gamepad pad) pad.ResumeHaptics();
        }

        public static void ResetHaptics()
        {
            foreach (var device in InputRuntime.devices)
                if (device is Gamepad pad) pad.ResetHaptics();
        }

        internal static void RaiseDeviceChange(InputDevice device, InputDeviceChange change)
        {
            if (onDeviceChange == null) return;
            foreach (Action<InputDevice, InputDeviceChange> handler in onDeviceChange.GetInvocationList())
            {
                try { handler(device, change); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void RaiseAfterUpdate()
        {
            if (onAfterUpdate == null) return;
            foreach (Action handler in onAfterUpdate.GetInvocationList())
            {
                try { handler(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
