// Stand-in for UnityEngine.Timeline.TimelineAsset: a playable asset with a duration (set by the scene
// builder); it has no tracks.
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    public class TimelineAsset : PlayableAsset
    {
    }
}
