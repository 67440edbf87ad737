// Stand-in for the Input System's InputUser: a player's user, with the devices paired to it.
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem.Users
{
    public struct InputUser
    {
        static readonly List<List<InputDevice>> paired = new List<List<InputDevice>>();
        readonly int m_Id;

        InputUser(int id) => m_Id = id;

        public bool valid => m_Id > 0;

        public ReadOnlyArray<InputDevice> pairedDevices =>
            new ReadOnlyArray<InputDevice>(valid ? paired[m_Id - 1].ToArray() : new InputDevice[0]);

        /// <summary>Pairs a device with the user, or with a new user when the given one is not valid.</summary>
        public static InputUser PerformPairingWithDevice(InputDevice device, InputUser user = default)
        {
            if (!user.valid) user = Create();
            if (device != null && !paired[user.m_Id - 1].Contains(device)) paired[user.m_Id - 1].Add(device);
            return user;
        }

        internal static InputUser Create()
        {
            paired.Add(new List<InputDevice>());
            return new InputUser(paired.Count);
        }

        internal void UnpairDevices()
        {
            if (valid) paired[m_Id - 1].Clear();
        }

        public override string ToString() => valid ? "User #" + (m_Id - 1) : "<Invalid>";
    }
}
