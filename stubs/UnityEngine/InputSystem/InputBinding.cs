// Stand-in for the Input System's InputBinding: a control path bound to an action, its override (set by a
// rebind or loaded overrides), and its place in a composite (the composite's binding, then its parts).
using System;

namespace UnityEngine.InputSystem
{
    public struct InputBinding
    {
        public string name { get; set; }

        public Guid id { get; set; }

        public string path { get; set; }

        public string overridePath { get; set; }

        /// <summary>The override when there is one, else the path.</summary>
        public string effectivePath => string.IsNullOrEmpty(overridePath) ? path : overridePath;

        public string interactions { get; set; }

        public string processors { get; set; }

        public string groups { get; set; }

        /// <summary>The name of the action it belongs to.</summary>
        public string action { get; set; }

        public bool isComposite { get; set; }

        public bool isPartOfComposite { get; set; }

        public override string ToString() => (action != null ? action + ":" : "") + effectivePath;
    }
}
