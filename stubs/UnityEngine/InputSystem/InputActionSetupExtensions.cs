// Stand-in for the Input System's InputActionSetupExtensions: building actions in code, as a generated
// actions class does: asset.AddActionMap, map.AddAction, action.AddBinding(path) and
// action.AddCompositeBinding("2DVector").With("Up", path)...
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public static class InputActionSetupExtensions
    {
        public static void AddActionMap(this InputActionAsset asset, InputActionMap map)
        {
            if (map.m_Asset != null) throw new InvalidOperationException("Map '" + map.name + "' is already in an asset");
            if (asset.FindActionMap(map.name) != null) throw new InvalidOperationException("There is already a map named '" + map.name + "'");
            map.m_Asset = asset;
            asset.mapList.Add(map);
        }

        public static InputAction AddAction(this InputActionMap map, string name, InputActionType type = default,
            string binding = null, string interactions = null, string processors = null, string groups = null,
            string expectedControlLayout = null)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("An action needs a name", nameof(name));
            if (map.FindAction(name) != null) throw new InvalidOperationException("There is already an action named '" + name + "' in map '" + map.name + "'");
            var action = new InputAction(name, type, null, null, null, expectedControlLayout) { map = map };
            map.actionList.Add(action);
            if (binding != null) action.AddBinding(binding, interactions, processors, groups);
            return action;
        }

        public static BindingSyntax AddBinding(this InputAction action, string path, string interactions = null,
            string processors = null, string groups = null)
        {
            int index = Add(action, new InputBinding
            {
                path = path, interactions = interactions, processors = processors, groups = groups,
            });
            return new BindingSyntax(action, index);
        }

        public static CompositeSyntax AddCompositeBinding(this InputAction action, string composite,
            string interactions = null, string processors = null)
        {
            int index = Add(action, new InputBinding
            {
                name = composite.Split('(')[0].Trim(), path = composite, interactions = interactions,
                processors = processors, isComposite = true,
            });
            return new CompositeSyntax(action, index);
        }

        static int Add(InputAction action, InputBinding binding)
        {
            int index = action.bindingList.Count;
            binding.action = action.name;
            // The id is built from the action and the binding's index here, so the same binding
            // gets the same id on every run. This is how saved overrides find their binding again.
            // Unity gives each new binding a freshly generated Guid instead.
            binding.id = Ids.Make("binding:" + action + "#" + index);
            action.bindingList.Add(binding);
            return index;
        }

        /// <summary>
        /// This stub's BindingSyntax offers no methods at all, whereas Unity's lets the binding it
        /// points at be changed afterwards, for example with WithGroup or WithProcessor.
        /// </summary>
        public struct BindingSyntax
        {
            readonly InputAction action;
            readonly int index;

            internal BindingSyntax(InputAction action, int index)
            {
                this.action = action;
                this.index = index;
            }
        }

        public struct CompositeSyntax
        {
            readonly InputAction action;
            readonly int index;

            internal CompositeSyntax(InputAction action, int index)
            {
                this.action = action;
                this.index = index;
            }

            /// <summary>Adds a part (e.g. "Up") bound to a control path; parts follow their composite.</summary>
            public CompositeSyntax With(string name, string binding, string groups = null, string processors = null)
            {
                int end = index + 1;
                while (end < action.bindingList.Count && action.bindingList[end].isPartOfComposite) end++;
                if (end != action.bindingList.Count)
                    throw new InvalidOperationException("Parts are added to the last composite of the action only");
                Add(action, new InputBinding { name = name, path = binding, groups = groups, processors = processors, isPartOfComposite = true });
                return this;
            }
        }
    }
}
