// Stand-in for UnityEngine.Timeline.TimelineAsset: a playable asset with a duration, its activation
// tracks' clips and its signal emitters (set by the scene builder, through StandIn.Timelines). While a
// director plays it, each clip's object is active from the clip's start to its end and inactive outside it;
// a clip that runs to the timeline's end keeps its object active while the director holds the last moment.
// An emitter sends its signal once as the time passes it (again after the timeline starts over).
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    public class TimelineAsset : PlayableAsset
    {
        internal readonly List<(GameObject target, double start, double end)> activations = new List<(GameObject, double, double)>();
        internal readonly List<(double time, SignalAsset signal, SignalReceiver receiver)> signals = new List<(double, SignalAsset, SignalReceiver)>();
        double evaluated = -1;

        internal override void Evaluate(double time)
        {
            foreach (var (target, start, end) in activations)
                if (target != null)
                    target.SetActive(time >= start && (time < end || end >= duration));
            if (time < evaluated) evaluated = -1;
            foreach (var (at, signal, receiver) in signals)
                if (receiver != null && at > evaluated && at <= time) receiver.OnNotify(signal);
            evaluated = time;
        }
    }
}
