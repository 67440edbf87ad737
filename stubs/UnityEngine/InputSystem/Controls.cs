// Stand-in for the Input System's controls: InputControl (name, path, device), InputControl<TValue> with
// ReadValue, and the kinds the game reads: AxisControl, ButtonControl (isPressed), Vector2Control and
// StickControl. A control's state is the value StandIn.Devices holds for its path on its device.
namespace UnityEngine.InputSystem.Controls
{
    public class AxisControl : InputControl<float>
    {
        internal AxisControl(InputDevice device, string name) : base(device, name) { }

        internal override float FromState(Vector2 state) => state.x;

        internal override Vector2 ToState(float value) => new Vector2(value, 0f);
    }

    public class ButtonControl : AxisControl
    {
        internal ButtonControl(InputDevice device, string name) : base(device, name) { }

        public bool isPressed => ReadValue() >= InputRuntime.PressPoint;
    }

    public class Vector2Control : InputControl<Vector2>
    {
        internal Vector2Control(InputDevice device, string name) : base(device, name) { }

        internal override Vector2 FromState(Vector2 state) => state;

        internal override Vector2 ToState(Vector2 value) => value;
    }

    public class StickControl : Vector2Control
    {
        internal StickControl(InputDevice device, string name) : base(device, name) { }
    }
}

namespace UnityEngine.InputSystem
{
    public abstract class InputControl
    {
        internal InputDevice m_Device;
        internal string m_Name;
        /// <summary>The path below the device, e.g. "leftStick" (empty for the device itself).</summary>
        internal string relativePath;

        internal InputControl() { }

        internal InputControl(InputDevice device, string name)
        {
            m_Device = device;
            m_Name = name;
            relativePath = name;
        }

        public string name => m_Name;

        public InputDevice device => m_Device ?? this as InputDevice;

        public string path => string.IsNullOrEmpty(relativePath) ? "/" + device.name : "/" + device.name + "/" + relativePath;

        /// <summary>The key of its state in StandIn.Devices.</summary>
        internal virtual string key => device.key + "/" + relativePath.ToLowerInvariant();

        public override string ToString() => GetType().Name + ":" + path;
    }

    public abstract class InputControl<TValue> : InputControl where TValue : struct
    {
        internal InputControl(InputDevice device, string name) : base(device, name) { }

        public TValue ReadValue() => FromState(InputRuntime.Read(key));

        internal abstract TValue FromState(Vector2 state);

        internal abstract Vector2 ToState(TValue value);
    }
}
