// The host's Invoke and InvokeRepeating: calls a script's method by name after a delay of scaled time,
// once or at a rate, until cancelled or the script is destroyed.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace StandIn
{
    internal static class Invokes
    {
        sealed class Pending
        {
            public MonoBehaviour owner;
            public string method;
            public float time;
            public float rate;
        }

        static readonly List<Pending> pending = new List<Pending>();

        internal static void Add(MonoBehaviour owner, string method, float delay, float rate) =>
            pending.Add(new Pending { owner = owner, method = method, time = Time.time + delay, rate = rate });

        internal static void Cancel(MonoBehaviour owner, string method) =>
            pending.RemoveAll(p => p.owner == (object)owner && (method == null || p.method == method));

        internal static void Run()
        {
            foreach (var p in pending.ToList())
            {
                if (!pending.Contains(p) || p.time > Time.time) continue;
                if (p.owner.destroyed) { pending.Remove(p); continue; }
                if (p.rate < 0f) pending.Remove(p);
                else p.time += p.rate > 0f ? p.rate : Time.deltaTime;
                Messages.Call(p.owner, p.method, null);
            }
        }
    }
}
