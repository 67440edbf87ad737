// Stand-in for the baked mesh animator's SnapshotMeshAnimator: it keeps the index of the animation it
// was told to play; nothing is drawn.
using UnityEngine;

namespace FSG.MeshAnimator.Snapshot
{
    public class SnapshotMeshAnimator : MonoBehaviour
    {
        /// <summary>The index of the animation playing (or fading in).</summary>
        public int currentAnimation;

        public void Crossfade(int index, float speed)
        {
            currentAnimation = index;
        }
    }
}
