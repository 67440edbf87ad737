// Stand-in for UnityEngine.Timeline.TimelineAsset: a playable asset with a duration and its activation
// tracks' clips (both set by the scene builder, through StandIn.Timelines). While a director plays it, each
// clip's object is active from the clip's start to its end and inactive outside it; a clip that runs to
// the timeline's end keeps its object active while the director holds the last moment.
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    public class TimelineAsset : PlayableAsset
    {
        internal readonly List<(GameObject target, double start, double end)> activations = new List<(GameObject, double, double)>();

        internal override void Evaluate(double time)
        {
            foreach (var (target, start, end) in activations)
                if (target != null)
                    target.SetActive(time >= start && (time < end || end >= duration));
        }
    }
}
