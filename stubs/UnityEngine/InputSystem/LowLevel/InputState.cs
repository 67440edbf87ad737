// Stand-in for the Input System's low-level state: InputState.Change (a control's or a device's state, as
// a device event would set it) and the mouse's state struct MouseState with its MouseButton bits. The state
// is written to StandIn.Devices, so it shows like the input script's own changes.
namespace UnityEngine.InputSystem.LowLevel
{
    public enum MouseButton
    {
        Left,
        Right,
        Middle,
        Forward,
        Back,
    }

    public struct MouseState
    {
        public Vector2 position;
        public Vector2 delta;
        public Vector2 scroll;
        public ushort buttons;

        public MouseState WithButton(MouseButton button, bool state = true)
        {
            var bit = 1 << (int)button;
            if (state) buttons |= (ushort)bit;
            else buttons &= (ushort)~bit;
            return this;
        }
    }

    public static class InputState
    {
        public static void Change<TValue>(InputControl<TValue> control, TValue value) where TValue : struct =>
            InputRuntime.Write(control.key, control.ToState(value));

        public static void Change<TState>(InputDevice device, TState state) where TState : struct => device.SetState(state);
    }
}

namespace UnityEngine.InputSystem
{
    public static class InputControlExtensions
    {
        /// <summary>Copies a device's whole state (a MouseState for a mouse).</summary>
        public static void CopyState<TState>(this InputDevice device, out TState state) where TState : struct =>
            state = device.CopyState() is TState s ? s : default;
    }
}
