// What a scene builder says of a timeline's tracks, which the timeline asset would hold: its activation
// clips (an object active from start to end seconds) and its signal emitters (a signal sent to a receiver at
// a time).
using UnityEngine;
using UnityEngine.Timeline;

namespace StandIn
{
    public static class Timelines
    {
        public static void AddActivation(TimelineAsset timeline, GameObject target, double start, double end) =>
            timeline.activations.Add((target, start, end));

        public static void AddSignal(TimelineAsset timeline, double time, SignalAsset signal, SignalReceiver receiver) =>
            timeline.signals.Add((time, signal, receiver));
    }
}
