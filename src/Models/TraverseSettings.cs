/*
 * Serializable traverse animation settings: an animation type defaulting to TraverseHardLanding,
 * plus height and position curves that start null.
 */
using Common;
using UnityEngine;

namespace Models
{
    [System.Serializable]
    public class TraverseSettings
    {
        public NpcTraverseAnimType animationType = NpcTraverseAnimType.TraverseHardLanding;
        public AnimationCurve heightCurve = null;
        public AnimationCurve positionCurve = null;
    }

}
