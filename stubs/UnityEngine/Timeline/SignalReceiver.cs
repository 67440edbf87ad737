// Stand-in for UnityEngine.Timeline's signals: a SignalAsset, and the SignalReceiver on a scene object that
// reacts to a signal with its UnityEvent. A timeline's signal emitters (StandIn.Timelines.AddSignal) send their
// signal to their receiver when the director plays past the emitter's time.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Timeline
{
    public class SignalAsset : Object
    {
    }

    public class SignalReceiver : MonoBehaviour
    {
        readonly Dictionary<SignalAsset, UnityEvent> reactions = new Dictionary<SignalAsset, UnityEvent>();

        public void AddReaction(SignalAsset asset, UnityEvent reaction) => reactions[asset] = reaction;

        internal void OnNotify(SignalAsset asset)
        {
            if (isActiveAndEnabled && reactions.TryGetValue(asset, out var reaction)) reaction.Invoke();
        }
    }
}
