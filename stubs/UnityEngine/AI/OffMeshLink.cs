// Stand-in for UnityEngine.AI.OffMeshLink: a link between two transforms that an
// agent crosses (NavMeshAgent says when an agent gets on one). The ends are read from the transforms
// when needed, so UpdatePositions has nothing to do.
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public sealed class OffMeshLink : Behaviour
    {
        /// <summary>The links of the scene that have woken, for the agents to find.</summary>
        internal static readonly List<OffMeshLink> all = new List<OffMeshLink>();

        public Transform startTransform { get; set; }
        public Transform endTransform { get; set; }
        public bool activated { get; set; } = true;
        public bool biDirectional { get; set; } = true;

        public void UpdatePositions() { }

        /// <summary>True when the link can be crossed: enabled, activated, and both ends set.</summary>
        internal bool Usable => isActiveAndEnabled && !destroyed && activated && startTransform != null && endTransform != null;

        internal override void OnAwakeInternal() => all.Add(this);

        internal override void OnDestroyInternal() => all.Remove(this);
    }
}
