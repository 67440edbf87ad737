// Stand-in for UnityEngine.AI.NavMesh, NavMeshHit, NavMeshPath and NavMeshPathStatus. There is no baked
// mesh: the whole world is walkable, so a sampled position is the surface under it (or, for a position
// inside a solid, the surface over it) within the distance asked, else the position itself, and a path is
// the straight line between its ends.
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus
    {
        PathComplete = 0,
        PathInvalid = 2,
    }

    public struct NavMeshHit
    {
        internal Vector3 m_Position;
        internal Vector3 m_Normal;
        internal float m_Distance;
        internal int m_Mask;
        internal bool m_Hit;

        public Vector3 position { get => m_Position; set => m_Position = value; }

        internal static NavMeshHit At(Vector3 position, int areaMask) =>
            new NavMeshHit { m_Position = position, m_Normal = Vector3.up, m_Distance = 0f, m_Mask = areaMask, m_Hit = true };
    }

    public sealed class NavMeshPath
    {
        internal readonly List<Vector3> cornerList = new List<Vector3>();

        public NavMeshPath() { }

        /// <summary>A copy of the path's corners, from the start to the end.</summary>
        public Vector3[] corners => cornerList.ToArray();

        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;

        internal void SetStraight(Vector3 from, Vector3 to)
        {
            cornerList.Clear();
            cornerList.Add(from);
            cornerList.Add(to);
            status = NavMeshPathStatus.PathComplete;
        }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>The nearest walkable point: the top of the solid (not a character) under the position,
        /// or over it when the position is inside one, within maxDistance; else the position itself.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            Surface(sourcePosition, maxDistance, out var position);
            hit = NavMeshHit.At(position, areaMask);
            return true;
        }

        /// <summary>The top of the solid (not a character) under the position, or over it when the position is
        /// inside one, within maxDistance; false (and the position itself) when there is none.</summary>
        internal static bool Surface(Vector3 sourcePosition, float maxDistance, out Vector3 position)
        {
            int solids = Physics.DefaultRaycastLayers & ~LayerMask.GetMask("Npc", "Player");
            position = sourcePosition;
            if (!Physics.Raycast(sourcePosition, Vector3.down, out var ground, maxDistance, solids, QueryTriggerInteraction.Ignore)
                && !Physics.Raycast(sourcePosition + Vector3.up * maxDistance, Vector3.down, out ground, maxDistance, solids, QueryTriggerInteraction.Ignore))
                return false;
            position = ground.point;
            return true;
        }

        /// <summary>The straight path [source, target].</summary>
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.SetStraight(sourcePosition, targetPosition);
            return true;
        }

        /// <summary>The walkable area has no edge: the nearest walkable point is the position itself.</summary>
        public static bool FindClosestEdge(Vector3 sourcePosition, out NavMeshHit hit, int areaMask)
        {
            hit = NavMeshHit.At(sourcePosition, areaMask);
            return true;
        }
    }
}
