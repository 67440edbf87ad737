// Stand-in for the virtual-camera package: CinemachineVirtualCamera and its CinemachineCollider
// extension. They keep their values; nothing moves a camera.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public Transform LookAt { get; set; }
    }

    public class CinemachineCollider : MonoBehaviour
    {
    }
}
