// Stand-in for the third-person controller asset's CameraData: the camera settings an ability may carry.
// The game only declares and clears them (its own CameraController moves the camera), so it holds nothing.
using System;

namespace MelraTo.ThirdPersonSystem
{
    [Serializable]
    public class CameraData
    {
    }
}
