// Stand-in for UnityEngine.AI.NavMeshObstacle and the navigation components NavMeshSurface and
// NavMeshLink. With no baked mesh (the whole world is walkable) they keep their values; building or
// updating does nothing else.
namespace UnityEngine.AI
{
    public sealed class NavMeshObstacle : Behaviour
    {
        public bool carving { get; set; }
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class NavMeshSurface : MonoBehaviour
    {
        public void BuildNavMesh() { }
    }

    public class NavMeshLink : MonoBehaviour
    {
        public Vector3 startPoint { get; set; }
        public Vector3 endPoint { get; set; }

        public void UpdateLink() { }
    }
}
