// Stand-in for UnityEngine.AI.NavMeshObstacle and the navigation components NavMeshSurface and
// NavMeshLink. With no baked mesh (the whole world is walkable) they keep their values; building or
// updating does nothing else.
namespace UnityEngine.AI
{
    public sealed class NavMeshObstacle : Behaviour
    {
    }

    public class NavMeshSurface : MonoBehaviour
    {
        public void BuildNavMesh() { }
    }

    public class NavMeshLink : MonoBehaviour
    {
        public void UpdateLink() { }
    }
}
