/*
 * Holds fixed layer-mask values in static fields so other code can read them by name.
 */
using UnityEngine;

public static class LayerMaskManager
{
    public static LayerMask IgnoreOnlyPlayer = -32769;
    public static LayerMask GroundMask = 16384;
    public static LayerMask ClimbMask = 786432;
    public static LayerMask LadderMask = 1048576;
    public static LayerMask LowerClimbMask = 131072;
}
