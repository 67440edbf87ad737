// Stand-in for the Input System's PlayerInput component: a player's user and current control scheme. When
// a device the user is not paired with is used, it switches to the first control scheme of its actions
// asset that requires such a device, pairs the scheme's present devices and raises onControlsChanged.
using System;
using System.Linq;
using UnityEngine.InputSystem.Users;

namespace UnityEngine.InputSystem
{
    public class PlayerInput : MonoBehaviour
    {
        InputUser m_User;

        public InputActionAsset actions { get; set; }

        public string currentControlScheme { get; private set; }

        public InputUser user
        {
            get
            {
                if (!m_User.valid) m_User = InputUser.Create();
                return m_User;
            }
        }

        public event Action<PlayerInput> onControlsChanged;

        void OnEnable()
        {
            if (!InputRuntime.players.Contains(this)) InputRuntime.players.Add(this);
        }

        void OnDisable() => InputRuntime.players.Remove(this);

        internal void DeviceUsed(InputDevice device)
        {
            if (actions == null || user.pairedDevices.Contains(device)) return;
            foreach (var scheme in actions.controlSchemes)
            {
                if (!scheme.deviceRequirements.Any(r => Requires(r, device))) continue;
                m_User.UnpairDevices();
                foreach (var d in InputRuntime.devices.Where(d => scheme.deviceRequirements.Any(r => Requires(r, d))))
                    InputUser.PerformPairingWithDevice(d, m_User);
                if (currentControlScheme == scheme.name) return;
                currentControlScheme = scheme.name;
                InputRuntime.Raise(onControlsChanged, this);
                return;
            }
        }

        static bool Requires(InputControlScheme.DeviceRequirement requirement, InputDevice device) =>
            InputRuntime.Parse(requirement.controlPath, out var name, out var byLayout, out _)
            && InputRuntime.DeviceMatches(device, name, byLayout);
    }
}
