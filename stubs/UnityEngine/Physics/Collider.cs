// Stand-in for UnityEngine.Collider, the base of the collider shapes: it keeps its bounds.
namespace UnityEngine
{
    public class Collider : Component { }
}
