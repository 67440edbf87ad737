// Stand-in for the Input System's action collections: IInputActionCollection(2), which a generated actions
// class implements to get the binding-override extensions, InputActionMap (named actions and their
// bindings in order) and InputActionAsset (the maps and the control schemes).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public interface IInputActionCollection : IEnumerable<InputAction>
    {
    }

    public interface IInputActionCollection2 : IInputActionCollection
    {
    }

    public sealed class InputActionMap : IInputActionCollection2
    {
        internal readonly List<InputAction> actionList = new List<InputAction>();
        internal InputActionAsset m_Asset;
        readonly string m_Name;

        public InputActionMap(string name = null) => m_Name = name;

        public string name => m_Name;

        /// <summary>
        /// Derived from the name here, so a map keeps the same id from run to run and two maps with
        /// the same name share one; Unity gives a map a newly generated Guid unless an id was set.
        /// </summary>
        public Guid id => Ids.Make("map:" + m_Name);

        public bool enabled { get; private set; }

        /// <summary>All its actions' bindings, action by action.</summary>
        public ReadOnlyArray<InputBinding> bindings =>
            new ReadOnlyArray<InputBinding>(actionList.SelectMany(a => a.bindingList).ToArray());

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            var action = actionList.FirstOrDefault(a => string.Equals(a.name, actionNameOrId, StringComparison.OrdinalIgnoreCase))
                         ?? actionList.FirstOrDefault(a => Guid.TryParse(actionNameOrId, out var id) && a.id == id);
            if (action == null && throwIfNotFound)
                throw new ArgumentException("No action '" + actionNameOrId + "' in map '" + m_Name + "'", nameof(actionNameOrId));
            return action;
        }

        public void Enable()
        {
            enabled = true;
            foreach (var action in actionList) action.Enable();
        }

        public void Disable()
        {
            enabled = false;
            foreach (var action in actionList) action.Disable();
        }

        public bool Contains(InputAction action) => action != null && actionList.Contains(action);

        public IEnumerator<InputAction> GetEnumerator() => actionList.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => m_Asset != null ? m_Asset.name + ":" + m_Name : m_Name;
    }

    public struct InputControlScheme
    {
        internal List<DeviceRequirement> requirements;

        public string name { get; internal set; }

        public ReadOnlyArray<DeviceRequirement> deviceRequirements =>
            new ReadOnlyArray<DeviceRequirement>(requirements?.ToArray() ?? new DeviceRequirement[0]);

        public struct DeviceRequirement
        {
            public string controlPath { get; set; }
        }
    }

    /// <summary>
    /// Derives from Object directly in this stub, whereas Unity's InputActionAsset is a
    /// ScriptableObject.
    /// </summary>
    public class InputActionAsset : Object, IInputActionCollection2
    {
        internal readonly List<InputActionMap> mapList = new List<InputActionMap>();
        internal readonly List<InputControlScheme> schemeList = new List<InputControlScheme>();

        public ReadOnlyArray<InputActionMap> actionMaps => new ReadOnlyArray<InputActionMap>(mapList.ToArray());

        public ReadOnlyArray<InputControlScheme> controlSchemes => new ReadOnlyArray<InputControlScheme>(schemeList.ToArray());

        public IEnumerable<InputBinding> bindings => mapList.SelectMany(m => m.bindings);

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            var map = mapList.FirstOrDefault(m => string.Equals(m.name, nameOrId, StringComparison.OrdinalIgnoreCase))
                      ?? mapList.FirstOrDefault(m => Guid.TryParse(nameOrId, out var id) && m.id == id);
            if (map == null && throwIfNotFound)
                throw new ArgumentException("No action map '" + nameOrId + "' in asset '" + name + "'", nameof(nameOrId));
            return map;
        }

        /// <summary>An action by its name (in any map), "Map/Action", or its id.</summary>
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            InputAction action = null;
            if (actionNameOrId != null)
            {
                int slash = actionNameOrId.IndexOf('/');
                if (slash >= 0)
                    action = FindActionMap(actionNameOrId.Substring(0, slash))?.FindAction(actionNameOrId.Substring(slash + 1));
                else
                    foreach (var map in mapList)
                        if ((action = map.FindAction(actionNameOrId)) != null) break;
            }
            if (action == null && throwIfNotFound)
                throw new ArgumentException("No action '" + actionNameOrId + "' in asset '" + name + "'", nameof(actionNameOrId));
            return action;
        }

        public void Enable()
        {
            foreach (var map in mapList) map.Enable();
        }

        public void Disable()
        {
            foreach (var map in mapList) map.Disable();
        }

        public bool Contains(InputAction action) => mapList.Any(m => m.Contains(action));

        public IEnumerator<InputAction> GetEnumerator() => mapList.SelectMany(m => m.actionList).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
