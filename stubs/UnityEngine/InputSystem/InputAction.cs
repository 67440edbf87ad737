// Stand-in for the Input System's InputAction: bindings by control path, Enable/Disable, and the
// started/performed/canceled callbacks, fired in the input update before each frame from the bound
// controls' state. A button starts when actuated, performs at the press point and cancels on release; a
// value starts and performs when actuated, performs on each change and cancels back at zero; a pass-through
// performs on each change. Of several bindings the strongest control drives the action; a 2DVector
// composite combines its up/down/left/right parts (as buttons, normalized), a 1DAxis its negative/positive.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public enum InputActionType
    {
        Value,
        Button,
        PassThrough,
    }

    public enum InputActionPhase
    {
        Waiting,
        Started,
        Performed,
        Canceled,
    }

    public sealed class InputAction
    {
        internal readonly List<InputBinding> bindingList = new List<InputBinding>();
        internal InputActionMap map;
        readonly string m_Name;
        readonly InputActionType m_Type;
        Guid m_Id;
        InputActionPhase m_Phase = InputActionPhase.Waiting;
        Vector2 lastValue;
        bool waitRelease;

        public InputAction(string name = null, InputActionType type = default, string binding = null,
            string interactions = null, string processors = null, string expectedControlType = null)
        {
            m_Name = name;
            m_Type = type;
            this.expectedControlType = expectedControlType;
            if (binding != null) this.AddBinding(binding, interactions, processors);
        }

        public string name => m_Name;

        public InputActionType type => m_Type;

        public Guid id => m_Id != Guid.Empty ? m_Id : (m_Id = Ids.Make("action:" + this));

        public string expectedControlType { get; set; }

        public InputActionMap actionMap => map;

        public ReadOnlyArray<InputBinding> bindings => new ReadOnlyArray<InputBinding>(bindingList.ToArray());

        public bool enabled { get; private set; }

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public void Enable()
        {
            if (enabled) return;
            enabled = true;
            m_Phase = InputActionPhase.Waiting;
            var value = Sample(out _, out _);
            // A button held while the action is enabled does not press it; a value is picked up at once.
            waitRelease = m_Type == InputActionType.Button && value.magnitude > 0f;
            lastValue = m_Type == InputActionType.PassThrough ? value : Vector2.zero;
            InputRuntime.enabledActions.Add(this);
        }

        public void Disable()
        {
            if (!enabled) return;
            if (m_Phase == InputActionPhase.Started || m_Phase == InputActionPhase.Performed)
                Fire(canceled, InputActionPhase.Canceled, Vector2.zero, false, null);
            enabled = false;
            m_Phase = InputActionPhase.Waiting;
            InputRuntime.enabledActions.Remove(this);
        }

        /// <summary>Whether every callback is a destroyed object's: nothing alive uses the action.</summary>
        internal bool IsUnused()
        {
            var handlers = new Delegate[] { started, performed, canceled }.Where(d => d != null).SelectMany(d => d.GetInvocationList()).ToList();
            return handlers.Count > 0 && handlers.All(h => h.Target is Object o && Object.IsNull(o));
        }

        /// <summary>The asset is gone: the action stops, firing nothing.</summary>
        internal void Unload()
        {
            enabled = false;
            m_Phase = InputActionPhase.Waiting;
            InputRuntime.enabledActions.Remove(this);
        }

        public override string ToString() => map != null ? map.name + "/" + m_Name : m_Name;

        /// <summary>One input update: compares the bound controls' state with the last one and fires.</summary>
        internal void Evaluate()
        {
            var value = Sample(out var isVector, out var control);
            float magnitude = value.magnitude;
            bool actuated = magnitude > 0f;
            var last = lastValue;
            lastValue = value;
            switch (m_Type)
            {
                case InputActionType.Button:
                    if (waitRelease)
                    {
                        if (!actuated) waitRelease = false;
                        return;
                    }
                    if (m_Phase == InputActionPhase.Waiting && actuated
                        && !Fire(started, InputActionPhase.Started, value, isVector, control)) return;
                    if (m_Phase == InputActionPhase.Started && magnitude >= InputRuntime.PressPoint
                        && !Fire(performed, InputActionPhase.Performed, value, isVector, control)) return;
                    if ((m_Phase == InputActionPhase.Started || m_Phase == InputActionPhase.Performed) && !actuated
                        && Fire(canceled, InputActionPhase.Canceled, Vector2.zero, false, null))
                        m_Phase = InputActionPhase.Waiting;
                    break;
                case InputActionType.Value:
                    if (actuated)
                    {
                        if (m_Phase == InputActionPhase.Waiting)
                        {
                            if (Fire(started, InputActionPhase.Started, value, isVector, control))
                                Fire(performed, InputActionPhase.Performed, value, isVector, control);
                        }
                        else if (value != last)
                            Fire(performed, InputActionPhase.Performed, value, isVector, control);
                    }
                    else if (m_Phase != InputActionPhase.Waiting && Fire(canceled, InputActionPhase.Canceled, Vector2.zero, false, null))
                        m_Phase = InputActionPhase.Waiting;
                    break;
                case InputActionType.PassThrough:
                    if (value != last) Fire(performed, InputActionPhase.Performed, value, isVector, control);
                    break;
            }
        }

        /// <summary>Calls the handlers; false when one of them disabled the action.</summary>
        bool Fire(Action<CallbackContext> handlers, InputActionPhase phase, Vector2 value, bool isVector, string control)
        {
            m_Phase = phase;
            InputRuntime.Raise(handlers, new CallbackContext(this, phase, value, isVector, control));
            return enabled;
        }

        /// <summary>The strongest of the bindings' values, whether it is two-axis, and the control giving it.</summary>
        internal Vector2 Sample(out bool isVector, out string control)
        {
            var best = Vector2.zero;
            isVector = false;
            control = null;
            float bestMagnitude = -1f;
            for (int i = 0; i < bindingList.Count; i++)
            {
                var binding = bindingList[i];
                if (binding.isPartOfComposite) continue;
                Vector2 value;
                bool vector;
                string source;
                if (binding.isComposite)
                {
                    value = Composite(i, out vector);
                    source = binding.name ?? binding.effectivePath;
                }
                else value = InputRuntime.ReadPath(binding.effectivePath, out vector, out source);
                if (value.magnitude > bestMagnitude)
                {
                    bestMagnitude = value.magnitude;
                    best = value;
                    isVector = vector;
                    control = source;
                }
            }
            return best;
        }

        Vector2 Composite(int index, out bool isVector)
        {
            var kind = bindingList[index].effectivePath.Split('(')[0].Trim().ToLowerInvariant();
            float up = 0f, down = 0f, left = 0f, right = 0f, negative = 0f, positive = 0f;
            for (int j = index + 1; j < bindingList.Count && bindingList[j].isPartOfComposite; j++)
            {
                var part = bindingList[j];
                var v = InputRuntime.ReadPath(part.effectivePath, out _, out _).magnitude;
                switch ((part.name ?? "").ToLowerInvariant())
                {
                    case "up": up = Mathf.Max(up, v); break;
                    case "down": down = Mathf.Max(down, v); break;
                    case "left": left = Mathf.Max(left, v); break;
                    case "right": right = Mathf.Max(right, v); break;
                    case "negative": negative = Mathf.Max(negative, v); break;
                    case "positive": positive = Mathf.Max(positive, v); break;
                }
            }
            switch (kind)
            {
                case "2dvector":
                case "dpad":
                    isVector = true;
                    var vector = new Vector2(Digital(right) - Digital(left), Digital(up) - Digital(down));
                    return vector == Vector2.zero ? vector : vector.normalized;
                case "1daxis":
                case "axis":
                    isVector = false;
                    return new Vector2(positive - negative, 0f);
                default:
                    isVector = false;
                    return Vector2.zero;
            }
        }

        static float Digital(float value) => value >= InputRuntime.PressPoint ? 1f : 0f;

        public struct CallbackContext
        {
            readonly InputAction m_Action;
            readonly InputActionPhase m_Phase;
            readonly Vector2 m_Value;
            readonly bool m_IsVector;
            readonly string m_Control;

            internal CallbackContext(InputAction action, InputActionPhase phase, Vector2 value, bool isVector, string control)
            {
                m_Action = action;
                m_Phase = phase;
                m_Value = value;
                m_IsVector = isVector;
                m_Control = control;
            }

            public bool started => m_Phase == InputActionPhase.Started;

            public bool canceled => m_Phase == InputActionPhase.Canceled;

            /// <summary>The action's value: a Vector2 from a two-axis control or composite, a float from a
            /// button or axis; the default when nothing is actuated. Another type throws, as in the engine.</summary>
            public TValue ReadValue<TValue>() where TValue : struct
            {
                if (m_Value == Vector2.zero) return default;
                if (typeof(TValue) == typeof(Vector2) && m_IsVector) return (TValue)(object)m_Value;
                if (typeof(TValue) == typeof(float) && !m_IsVector) return (TValue)(object)m_Value.x;
                throw new InvalidOperationException("Cannot read value of type '" + typeof(TValue).Name + "' from control '"
                    + m_Control + "' bound to action '" + m_Action + "' (value type is '" + (m_IsVector ? "Vector2" : "float") + "')");
            }

            public override string ToString() => "{ action=" + m_Action + " phase=" + m_Phase + " control=" + m_Control + " }";
        }
    }

    /// <summary>Ids made from a thing's place (map, action, binding index), so that saved overrides find their
    /// binding again in the next run.</summary>
    internal static class Ids
    {
        internal static Guid Make(string text) =>
            new Guid(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(text ?? "")));
    }
}
