// Stand-ins for the third-person controller asset's climbing abilities: ClimbingAbility (whose
// ClimbingMask names the layers of the ledges the jump looks for), LadderAbility, WallClimb and WallRun.
// The game only tests whether one of them is the active ability; none asks to enter.
using UnityEngine;

namespace MelraTo.ThirdPersonSystem.ClimbingSystem
{
    public class ClimbingAbility : ThirdPersonAbstractClimbing
    {
        /// <summary>The layers of the ledges that can be climbed.</summary>
        public LayerMask ClimbingMask;
    }

    public class LadderAbility : ThirdPersonAbility
    {
    }

    public class WallClimb : ThirdPersonAbility
    {
    }

    public class WallRun : ThirdPersonAbility
    {
    }
}
