// Stand-in for UnityEngine.Camera: the tagged main camera and the conversions between world, screen and
// rays. Nothing is rendered.
namespace UnityEngine
{
    public class Camera : Behaviour { }
}
