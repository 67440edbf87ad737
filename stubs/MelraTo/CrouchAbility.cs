// Stand-in for the third-person controller asset's CrouchAbility. The game only tests whether it is the
// active ability; it never asks to enter.
namespace MelraTo.ThirdPersonSystem
{
    public class CrouchAbility : ThirdPersonAbility
    {
    }
}
