// Stand-in for the Input System's devices: InputDevice and the Keyboard, Mouse and Gamepad the game reads
// (current, the controls it names, the mouse's warp, the gamepad's motor speeds, printed as they change, and
// haptics). The keyboard and the mouse are always there; a gamepad comes when the input script first touches
// one of its controls.
using System;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.LowLevel;

namespace UnityEngine.InputSystem
{
    public class InputDevice : InputControl
    {
        internal string layoutName;
        /// <summary>Its layout and the layouts it is based on, in lower case (a binding to &lt;Gamepad&gt;
        /// reaches a DualShockGamepad).</summary>
        internal string[] layouts;

        internal InputDevice(string name, params string[] layoutChain)
        {
            m_Name = name;
            relativePath = "";
            layoutName = layoutChain[0];
            layouts = System.Array.ConvertAll(layoutChain, l => l.ToLowerInvariant());
        }

        public string layout => layoutName;

        public int deviceId { get; internal set; }

        public bool added => InputRuntime.devices.Contains(this);

        internal override string key => "<" + name.ToLowerInvariant() + ">";

        internal bool Is(string layoutLower) => System.Array.IndexOf(layouts, layoutLower) >= 0;

        internal virtual void MakeCurrent() { }

        internal virtual void OnRemoved() { }

        internal virtual object CopyState() => null;

        internal virtual void SetState(object state) { }
    }

    public class Keyboard : InputDevice
    {
        internal Keyboard() : base("Keyboard", "Keyboard") { }

        public static Keyboard current { get; private set; }

        internal override void MakeCurrent() => current = this;

        internal override void OnRemoved()
        {
            if (current == this) current = null;
        }
    }

    public class Mouse : InputDevice
    {
        internal Mouse() : base("Mouse", "Mouse")
        {
            position = new Vector2Control(this, "position");
            delta = new Vector2Control(this, "delta");
        }

        public static Mouse current { get; private set; }

        public Vector2Control position { get; }

        public Vector2Control delta { get; }

        public void WarpCursorPosition(Vector2 position) => InputRuntime.Write(this.position.key, position);

        internal override void MakeCurrent() => current = this;

        internal override void OnRemoved()
        {
            if (current == this) current = null;
        }

        static readonly string[] buttons = { "leftbutton", "rightbutton", "middlebutton", "forwardbutton", "backbutton" };

        internal override object CopyState()
        {
            var state = new MouseState
            {
                position = position.ReadValue(),
                delta = delta.ReadValue(),
                scroll = InputRuntime.Read(key + "/scroll"),
            };
            for (int i = 0; i < buttons.Length; i++)
                state.WithButton((MouseButton)i, InputRuntime.Read(key + "/" + buttons[i]).magnitude >= InputRuntime.PressPoint);
            return state;
        }

        internal override void SetState(object state)
        {
            if (!(state is MouseState s)) return;
            InputRuntime.Write(position.key, s.position);
            InputRuntime.Write(delta.key, s.delta);
            InputRuntime.Write(key + "/scroll", s.scroll);
            for (int i = 0; i < buttons.Length; i++)
                InputRuntime.Write(key + "/" + buttons[i], (s.buttons & (1 << i)) != 0 ? Vector2.right : Vector2.zero);
        }
    }

    public class Gamepad : InputDevice
    {
        internal Gamepad() : this("Gamepad", "Gamepad") { }

        internal Gamepad(string name, params string[] layoutChain) : base(name, layoutChain)
        {
            leftStick = new StickControl(this, "leftStick");
            buttonSouth = new ButtonControl(this, "buttonSouth");
        }

        public static Gamepad current { get; private set; }

        public StickControl leftStick { get; }

        readonly ButtonControl buttonSouth;

        /// <summary>The south face button under its Xbox name.</summary>
        public ButtonControl aButton => buttonSouth;

        /// <summary>The speeds last asked of the motors (what the pad would rumble at, unless paused).</summary>
        internal float lowFrequencyMotorSpeed, highFrequencyMotorSpeed;
        internal bool hapticsPaused;

        /// <summary>A change of the motors' speeds is printed: what the player would feel.</summary>
        public void SetMotorSpeeds(float lowFrequency, float highFrequency)
        {
            if (lowFrequency != lowFrequencyMotorSpeed || highFrequency != highFrequencyMotorSpeed)
                Debug.Log(FormattableString.Invariant($"Gamepad: motors at {lowFrequency:0.##}, {highFrequency:0.##}"));
            lowFrequencyMotorSpeed = lowFrequency;
            highFrequencyMotorSpeed = highFrequency;
        }

        public void PauseHaptics() => hapticsPaused = true;

        public void ResumeHaptics() => hapticsPaused = false;

        public void ResetHaptics()
        {
            hapticsPaused = false;
            SetMotorSpeeds(0f, 0f);
        }

        internal override void MakeCurrent() => current = this;

        internal override void OnRemoved()
        {
            if (current == this) current = null;
        }
    }
}

namespace UnityEngine.InputSystem.DualShock
{
    public class DualShockGamepad : Gamepad
    {
        internal DualShockGamepad() : base("DualShockGamepad", "DualShockGamepad", "Gamepad") { }
    }
}
