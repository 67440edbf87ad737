// Stand-in for UnityEngine.AI.OffMeshLink and OffMeshLinkData: a link between two transforms that an
// agent crosses (NavMeshAgent says when an agent gets on one). The ends are read from the transforms
// when needed, so UpdatePositions has nothing to do.
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public struct OffMeshLinkData
    {
        internal bool m_Valid;
        internal bool m_Activated;
        internal Vector3 m_StartPos;
        internal Vector3 m_EndPos;

        public bool valid => m_Valid;
        public bool activated => m_Activated;
        public Vector3 startPos => m_StartPos;
        public Vector3 endPos => m_EndPos;
    }

    public sealed class OffMeshLink : Behaviour
    {
        /// <summary>The links of the scene that have woken, for the agents to find.</summary>
        internal static readonly List<OffMeshLink> all = new List<OffMeshLink>();

        public Transform startTransform { get; set; }
        public Transform endTransform { get; set; }
        public bool activated { get; set; } = true;
        public bool biDirectional { get; set; } = true;
        public bool autoUpdatePositions { get; set; }

        public void UpdatePositions() { }

        /// <summary>True when the link can be crossed: enabled, activated, and both ends set.</summary>
        internal bool Usable => isActiveAndEnabled && !destroyed && activated && startTransform != null && endTransform != null;

        internal override void OnAwakeInternal() => all.Add(this);

        internal override void OnDestroyInternal() => all.Remove(this);
    }
}
