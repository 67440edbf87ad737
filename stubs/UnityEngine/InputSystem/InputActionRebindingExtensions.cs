// Stand-in for the Input System's InputActionRebindingExtensions: binding overrides (apply, remove all),
// saving and loading them as JSON in the engine's form
// {"bindings":[{"action":"Map/Action","id":"<binding id>","path":"<override>","interactions":"","processors":""}]},
// a binding's display string, and the interactive rebinding: it waits for the next control the input
// script presses and binds it, or cancels on the canceling control.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine.InputSystem
{
    public static class InputActionRebindingExtensions
    {
        public static void ApplyBindingOverride(this InputAction action, int bindingIndex, string path) =>
            SetOverride(action, bindingIndex, path);

        static void SetOverride(InputAction action, int bindingIndex, string path)
        {
            if (bindingIndex < 0 || bindingIndex >= action.bindingList.Count)
                throw new ArgumentOutOfRangeException(nameof(bindingIndex));
            var binding = action.bindingList[bindingIndex];
            binding.overridePath = path;
            action.bindingList[bindingIndex] = binding;
        }

        public static void RemoveAllBindingOverrides(this IInputActionCollection2 actions)
        {
            foreach (var action in actions)
                for (int i = 0; i < action.bindingList.Count; i++)
                    if (action.bindingList[i].overridePath != null) SetOverride(action, i, null);
        }

        public static string SaveBindingOverridesAsJson(this IInputActionCollection2 actions)
        {
            var list = new JArray();
            // The interactions and processors are always written as empty strings here, whereas
            // Unity writes each binding's interaction and processor overrides into those fields.
            foreach (var action in actions)
                foreach (var binding in action.bindingList.Where(b => b.overridePath != null))
                    list.Add(new JObject
                    {
                        ["action"] = action.ToString(),
                        ["id"] = binding.id.ToString(),
                        ["path"] = binding.overridePath,
                        ["interactions"] = "",
                        ["processors"] = "",
                    });
            return new JObject { ["bindings"] = list }.ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>Applies the overrides saved by SaveBindingOverridesAsJson to the bindings with their ids.</summary>
        public static void LoadBindingOverridesFromJson(this IInputActionCollection2 actions, string json, bool removeExisting = true)
        {
            if (removeExisting) actions.RemoveAllBindingOverrides();
            if (string.IsNullOrEmpty(json)) return;
            if (!(JObject.Parse(json)["bindings"] is JArray entries)) return;
            var all = actions.ToList();
            foreach (var entry in entries.OfType<JObject>())
            {
                if (!Guid.TryParse((string)entry["id"], out var id)) continue;
                var path = (string)entry["path"];
                foreach (var action in all)
                {
                    int index = action.bindingList.FindIndex(b => b.id == id);
                    if (index >= 0) SetOverride(action, index, string.IsNullOrEmpty(path) ? null : path);
                }
            }
        }

        /// <summary>What the binding shows the player: its control's short name ("W", "LMB", "Button South"),
        /// and for a composite its parts' names joined by '/'.</summary>
        public static string GetBindingDisplayString(this InputAction action, int bindingIndex)
        {
            if (bindingIndex < 0 || bindingIndex >= action.bindingList.Count)
                throw new ArgumentOutOfRangeException(nameof(bindingIndex));
            var binding = action.bindingList[bindingIndex];
            if (!binding.isComposite) return InputRuntime.DisplayPath(binding.effectivePath, true, true);
            var parts = new List<string>();
            for (int i = bindingIndex + 1; i < action.bindingList.Count && action.bindingList[i].isPartOfComposite; i++)
                parts.Add(InputRuntime.DisplayPath(action.bindingList[i].effectivePath, true, true));
            return string.Join("/", parts);
        }

        public static RebindingOperation PerformInteractiveRebinding(this InputAction action, int bindingIndex = -1) =>
            new RebindingOperation(action, bindingIndex);

        public sealed class RebindingOperation : IDisposable
        {
            readonly InputAction m_Action;
            int m_Target;
            readonly List<string> cancelPaths = new List<string>();
            readonly List<string> excludedPaths = new List<string>();
            Action<RebindingOperation> onComplete, onCancel;

            internal RebindingOperation(InputAction action, int bindingIndex)
            {
                m_Action = action;
                m_Target = bindingIndex;
            }

            public bool started { get; private set; }

            public bool completed { get; private set; }

            public bool canceled { get; private set; }

            /// <summary>A control (path) that cancels the rebind instead of being bound.</summary>
            public RebindingOperation WithCancelingThrough(string binding)
            {
                cancelPaths.Add(binding);
                return this;
            }

            /// <summary>Controls not to bind: those the path names and those under them ("Mouse": the mouse's).</summary>
            public RebindingOperation WithControlsExcluding(string path)
            {
                excludedPaths.Add(path);
                return this;
            }

            public RebindingOperation OnComplete(Action<RebindingOperation> callback)
            {
                onComplete = callback;
                return this;
            }

            public RebindingOperation OnCancel(Action<RebindingOperation> callback)
            {
                onCancel = callback;
                return this;
            }

            public RebindingOperation Start()
            {
                if (started && !completed && !canceled) return this;
                if (m_Action.enabled)
                    throw new InvalidOperationException("Cannot rebind action '" + m_Action + "' while it is enabled");
                started = true;
                completed = canceled = false;
                InputRuntime.rebinds.Add(this);
                return this;
            }

            public void Cancel()
            {
                if (!started || completed || canceled) return;
                canceled = true;
                InputRuntime.rebinds.Remove(this);
                InputRuntime.Raise(onCancel, this);
            }

            public void Dispose() => InputRuntime.rebinds.Remove(this);

            /// <summary>A control the script changed, in the input update: binds it when it is pressed and fits.</summary>
            internal void Offer(InputDevice device, string[] rest, Vector2 value)
            {
                if (!started || completed || canceled || rest.Length == 0 || value.magnitude < InputRuntime.PressPoint) return;
                if (cancelPaths.Any(p => InputRuntime.Matches(p, device, rest, false)))
                {
                    Cancel();
                    return;
                }
                if (rest[0] == "position" || rest[rest.Length - 1] == "anykey") return;
                if (excludedPaths.Any(p => InputRuntime.Matches(p, device, rest, true))) return;
                int index = m_Target >= 0 ? m_Target : m_Action.bindingList.FindIndex(b => !b.isComposite);
                if (index < 0 || index >= m_Action.bindingList.Count) return;
                if (!Fits(m_Action.bindingList[index], rest)) return;
                m_Action.ApplyBindingOverride(index, "<" + device.layout + ">/" + string.Join("/", rest.Select(InputRuntime.Canonical)));
                completed = true;
                InputRuntime.rebinds.Remove(this);
                InputRuntime.Raise(onComplete, this);
            }

            /// <summary>A button for a button action or a composite's part, a two-axis control for a Vector2.</summary>
            bool Fits(InputBinding binding, string[] rest)
            {
                var expected = binding.isPartOfComposite ? "Button"
                    : m_Action.expectedControlType ?? (m_Action.type == InputActionType.Button ? "Button" : null);
                switch (expected?.ToLowerInvariant())
                {
                    case null: return true;
                    case "vector2":
                    case "stick":
                    case "dpad": return InputRuntime.IsVector(rest);
                    default: return !InputRuntime.IsVector(rest);
                }
            }
        }
    }
}
