// The Input System's update, as the stand-in runs it before each frame: it takes the control changes the
// input script (or InputState.Change) made since the last update, adds a gamepad the first time one of its
// controls is touched, feeds the changes to the running rebinds and the players' control schemes, fires
// the enabled actions' callbacks, then onAfterUpdate. Control paths are read from StandIn.Devices; a
// mouse's delta and scroll hold for one update, as a mouse's motion does. States written directly
// (InputState.Change) move the actions but, as they are no device events, neither rebinds nor switch
// control schemes. When a scene is unloaded, the actions that only its destroyed objects listened to stop,
// as their asset is unloaded with it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using StandIn;

namespace UnityEngine.InputSystem
{
    internal static class InputRuntime
    {
        internal const float PressPoint = 0.5f;

        internal static readonly List<InputDevice> devices = new List<InputDevice>();
        internal static readonly List<InputAction> enabledActions = new List<InputAction>();
        internal static readonly List<InputActionRebindingExtensions.RebindingOperation> rebinds =
            new List<InputActionRebindingExtensions.RebindingOperation>();
        internal static readonly List<PlayerInput> players = new List<PlayerInput>();

        /// <summary>Every control path that was ever set (normalized), for wildcards and anyKey.</summary>
        static readonly HashSet<string> known = new HashSet<string>();
        /// <summary>The paths changed since the last update, in order, and whether the change was a device's
        /// event (the script's) rather than a state written directly (InputState.Change).</summary>
        static readonly List<(string path, bool isEvent)> changed = new List<(string, bool)>();
        static bool writing;
        /// <summary>The mouse motion (delta, scroll) paths that held a value in the last update.</summary>
        static readonly HashSet<string> motion = new HashSet<string>();
        static int nextDeviceId = 1;

        static readonly string[] vectorControls = { "leftstick", "rightstick", "dpad", "delta", "position", "scroll" };

        /// <summary>After a scene is unloaded, as the engine then unloads the assets nothing alive refers to:
        /// the actions only the scene's destroyed objects listened to stop.</summary>
        internal static void UnloadUnused()
        {
            foreach (var action in enabledActions.Where(a => a.IsUnused()).ToList()) action.Unload();
        }

        /// <summary>Device layouts the input script can bring in by touching one of their controls.</summary>
        static readonly string[] pluggable = { "Gamepad", "DualShockGamepad" };

        // Runs when the stand-ins load, so that the devices are there and the script's first touches are seen.
#pragma warning disable CA2255
        [ModuleInitializer]
#pragma warning restore CA2255
        internal static void Init()
        {
            Devices.Changed += path =>
            {
                known.Add(path);
                changed.Add((path, !writing));
            };
            Host.BeforeFrame += Update;
            Add(new Keyboard(), false);
            Add(new Mouse(), false);
        }

        // ---- devices ----

        internal static InputDevice Create(string layout, string name)
        {
            switch (layout.ToLowerInvariant())
            {
                case "keyboard": return new Keyboard { m_Name = name ?? "Keyboard" };
                case "mouse": return new Mouse { m_Name = name ?? "Mouse" };
                case "virtualmouse":
                    return new Mouse { m_Name = name ?? "VirtualMouse", layoutName = "VirtualMouse", layouts = new[] { "virtualmouse", "mouse" } };
                case "gamepad": return new Gamepad { m_Name = name ?? "Gamepad" };
                case "dualshockgamepad": return new DualShock.DualShockGamepad { m_Name = name ?? "DualShockGamepad" };
                default: throw new ArgumentException("Cannot find layout '" + layout + "'", nameof(layout));
            }
        }

        internal static void Add(InputDevice device, bool notify)
        {
            if (devices.Contains(device)) return;
            var baseName = device.m_Name;
            for (int i = 1; devices.Any(d => d.key == device.key); i++) device.m_Name = baseName + i;
            if (device.deviceId == 0) device.deviceId = nextDeviceId++;
            devices.Add(device);
            device.MakeCurrent();
            if (notify) InputSystem.RaiseDeviceChange(device, InputDeviceChange.Added);
        }

        internal static void Remove(InputDevice device)
        {
            if (!devices.Remove(device)) return;
            device.OnRemoved();
            InputSystem.RaiseDeviceChange(device, InputDeviceChange.Removed);
        }

        /// <summary>The device a normalized control path such as "&lt;gamepad&gt;/buttonsouth" belongs to.</summary>
        static InputDevice DeviceOf(string path, bool plugIn)
        {
            int end = path.IndexOf('>');
            if (!path.StartsWith("<") || end < 0) return null;
            var key = path.Substring(0, end + 1);
            var device = devices.FirstOrDefault(d => d.key == key);
            if (device == null && plugIn)
            {
                var layout = pluggable.FirstOrDefault(l => "<" + l.ToLowerInvariant() + ">" == key);
                if (layout != null)
                {
                    device = Create(layout, null);
                    Add(device, true);
                }
            }
            return device;
        }

        // ---- the update ----

        static void Update()
        {
            // A mouse's motion lasts one update: what the last update saw and nobody set again goes back to zero.
            foreach (var path in motion.Where(p => !changed.Any(c => c.path == p)).ToList()) Write(path, Vector2.zero);
            motion.Clear();
            var batch = changed.ToList();
            changed.Clear();
            foreach (var (path, isEvent) in batch)
            {
                var device = DeviceOf(path, isEvent);
                if (device == null) continue;
                var rest = Segments(path.Substring(device.key.Length));
                var value = Read(path);
                if (device.Is("mouse") && rest.Length > 0 && (rest[0] == "delta" || rest[0] == "scroll") && value != Vector2.zero)
                    motion.Add(path);
                // Only device events count as the player using a device; a state written directly does not.
                if (!isEvent) continue;
                if (value.magnitude > 0f && !IsNoise(rest))
                {
                    device.MakeCurrent();
                    foreach (var player in players.ToList()) player.DeviceUsed(device);
                }
                foreach (var rebind in rebinds.ToList()) rebind.Offer(device, rest, value);
            }
            foreach (var action in enabledActions.ToList())
                if (action.enabled) action.Evaluate();
            InputSystem.RaiseAfterUpdate();
        }

        static bool IsNoise(string[] rest) => rest.Length > 0 && rest[0] == "position";

        // ---- reading controls ----

        /// <summary>Writes a control's state directly (not as a device event).</summary>
        internal static void Write(string key, Vector2 value)
        {
            writing = true;
            try { Devices.Set(key, value); }
            finally { writing = false; }
        }

        internal static string[] Segments(string rest) =>
            rest.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

        internal static bool IsVector(string[] rest) => rest.Length == 1 && vectorControls.Contains(rest[0].ToLowerInvariant());

        /// <summary>A control's state by its normalized key: set directly, or made from its parent (a stick's
        /// x or up) or from its parts (a d-pad whose up the script pressed).</summary>
        internal static Vector2 Read(string key)
        {
            var value = Devices.Value(key);
            if (value != Vector2.zero) return value;
            int slash = key.LastIndexOf('/');
            if (slash > 0)
            {
                var parent = key.Substring(0, slash);
                if (parent.IndexOf('/') > 0)
                {
                    var p = Devices.Value(parent);
                    switch (key.Substring(slash + 1))
                    {
                        case "x": return new Vector2(p.x, 0f);
                        case "y": return new Vector2(p.y, 0f);
                        case "up": return new Vector2(Mathf.Max(0f, p.y), 0f);
                        case "down": return new Vector2(Mathf.Max(0f, -p.y), 0f);
                        case "left": return new Vector2(Mathf.Max(0f, -p.x), 0f);
                        case "right": return new Vector2(Mathf.Max(0f, p.x), 0f);
                    }
                }
            }
            var x = Devices.Value(key + "/x").x + Devices.Value(key + "/right").x - Devices.Value(key + "/left").x;
            var y = Devices.Value(key + "/y").x + Devices.Value(key + "/up").x - Devices.Value(key + "/down").x;
            return new Vector2(x, y);
        }

        /// <summary>A control path as the Input System writes it: "&lt;Gamepad&gt;/leftStick/x", "/Mouse/position",
        /// "Mouse"; the device part in lower case, whether it names a layout, and the control's segments.</summary>
        internal static bool Parse(string path, out string device, out bool byLayout, out string[] rest)
        {
            device = null;
            byLayout = false;
            rest = new string[0];
            if (string.IsNullOrWhiteSpace(path)) return false;
            var p = path.Trim().ToLowerInvariant();
            if (p.StartsWith("<"))
            {
                int end = p.IndexOf('>');
                if (end < 0) return false;
                device = p.Substring(1, end - 1);
                byLayout = true;
                p = p.Substring(end + 1);
                if (p.StartsWith("{")) p = p.Substring(Math.Max(p.IndexOf('}') + 1, 1));
                rest = Segments(p);
                return true;
            }
            var all = Segments(p);
            if (all.Length == 0) return false;
            device = all[0];
            rest = all.Skip(1).ToArray();
            return true;
        }

        internal static bool DeviceMatches(InputDevice d, string device, bool byLayout) =>
            device == "*" || (byLayout ? d.Is(device) : d.name.ToLowerInvariant() == device);

        /// <summary>Whether a path names the control (rest) of a device, or, as a prefix, a control above it.</summary>
        internal static bool Matches(string path, InputDevice d, string[] controlRest, bool prefix)
        {
            if (!Parse(path, out var device, out var byLayout, out var rest) || !DeviceMatches(d, device, byLayout)) return false;
            if (rest.Length > controlRest.Length || (!prefix && rest.Length != controlRest.Length)) return false;
            for (int i = 0; i < rest.Length; i++)
                if (rest[i] != "*" && rest[i] != controlRest[i].ToLowerInvariant()
                    && !(rest[i] == "anykey" && d is Keyboard && controlRest.Length == 1)) return false;
            return true;
        }

        /// <summary>The strongest control a binding path reaches on the added devices, and whether it is a
        /// two-axis control.</summary>
        internal static Vector2 ReadPath(string path, out bool isVector, out string control)
        {
            var best = Vector2.zero;
            isVector = false;
            control = null;
            if (!Parse(path, out var device, out var byLayout, out var rest) || rest.Length == 0) return best;
            bool wild = rest.Any(s => s == "*") || (rest.Length == 1 && rest[0] == "anykey");
            foreach (var d in devices.Where(d => DeviceMatches(d, device, byLayout)))
            {
                IEnumerable<string> keys = wild
                    ? known.Where(k => k.StartsWith(d.key + "/") && !k.EndsWith("/anykey")
                                 && !IsNoise(Segments(k.Substring(d.key.Length))) && Matches(path, d, Segments(k.Substring(d.key.Length)), false))
                    : new[] { d.key + "/" + string.Join("/", rest) };
                foreach (var key in keys)
                {
                    var segments = Segments(key.Substring(d.key.Length));
                    bool vector = IsVector(segments);
                    var v = Read(key);
                    if (!vector) v = new Vector2(v.x, 0f);
                    if (control == null || v.magnitude > best.magnitude)
                    {
                        best = v;
                        isVector = vector;
                        control = "/" + d.name + "/" + string.Join("/", segments.Select(Canonical));
                    }
                }
            }
            return best;
        }

        // ---- names ----

        static readonly string[] canonicalNames =
        {
            "buttonSouth", "buttonEast", "buttonWest", "buttonNorth", "leftShoulder", "rightShoulder", "leftTrigger",
            "rightTrigger", "leftStick", "rightStick", "leftStickPress", "rightStickPress", "dpad", "start", "select",
            "aButton", "leftButton", "rightButton", "middleButton", "forwardButton", "backButton", "position", "delta",
            "scroll", "anyKey", "leftShift", "rightShift", "leftCtrl", "rightCtrl", "leftAlt", "rightAlt", "leftMeta",
            "rightMeta", "upArrow", "downArrow", "leftArrow", "rightArrow", "pageUp", "pageDown", "capsLock", "numLock",
            "scrollLock", "printScreen", "numpadEnter", "numpadPlus", "numpadMinus", "leftBracket", "rightBracket",
            "backquote", "contextMenu", "backspace", "semicolon", "quote", "comma", "period", "slash", "backslash",
            "minus", "equals", "enter", "tab", "space", "escape", "insert", "delete", "home", "end",
        };

        internal static string Canonical(string segment) =>
            canonicalNames.FirstOrDefault(n => string.Equals(n, segment, StringComparison.OrdinalIgnoreCase)) ?? segment;

        /// <summary>A control's name as shown to the player: "Right Trigger", "D-Pad", "W", "LMB" (short).</summary>
        internal static string DisplayName(string segment, bool shortName)
        {
            switch (segment.ToLowerInvariant())
            {
                case "leftbutton": return shortName ? "LMB" : "Left Button";
                case "rightbutton": return shortName ? "RMB" : "Right Button";
                case "middlebutton": return shortName ? "MMB" : "Middle Button";
                case "scroll": return "Scroll Wheel";
                case "dpad": return "D-Pad";
                case "anykey": return "Any Key";
                case "*": return "Any";
            }
            var name = Canonical(segment);
            if (name.Length <= 1) return name.ToUpperInvariant();
            var sb = new System.Text.StringBuilder();
            sb.Append(char.ToUpperInvariant(name[0]));
            for (int i = 1; i < name.Length; i++)
            {
                if (char.IsUpper(name[i])) sb.Append(' ');
                sb.Append(name[i]);
            }
            return sb.ToString();
        }

        /// <summary>A path's controls shown to the player, joined by '/' ("D-Pad/Up").</summary>
        internal static string DisplayPath(string path, bool shortNames, bool omitDevice)
        {
            if (!Parse(path, out var device, out _, out var rest)) return path ?? "";
            var text = string.Join("/", rest.Select(s => DisplayName(RestOf(path, s), shortNames)));
            if (omitDevice || device == "*") return text;
            var deviceText = DeviceDisplay(path);
            return text.Length == 0 ? deviceText : text + " [" + deviceText + "]";
        }

        /// <summary>A segment in the casing the path was written with.</summary>
        static string RestOf(string path, string lower)
        {
            foreach (var s in Segments(path.Trim()))
                if (s.ToLowerInvariant() == lower) return s;
            return lower;
        }

        static string DeviceDisplay(string path)
        {
            var p = path.Trim();
            if (p.StartsWith("<")) return p.Substring(1, Math.Max(p.IndexOf('>') - 1, 0));
            return Segments(p).FirstOrDefault() ?? "";
        }

        /// <summary>Invokes each of an event's handlers, logging what one throws, as the Input System does.</summary>
        internal static void Raise<T>(Action<T> handlers, T arg)
        {
            if (handlers == null) return;
            foreach (Action<T> handler in handlers.GetInvocationList())
            {
                try { handler(arg); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
