// The host's coroutines: a started coroutine runs to its first yield at once, then resumes in the player
// loop after its yield instruction (null, WaitForSeconds on scaled time, WaitForFixedUpdate,
// WaitForEndOfFrame, another coroutine, an AsyncOperation, or a nested enumerator, such as
// WaitForSecondsRealtime). It stops with its owner's object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace StandIn
{
    internal static class Coroutines
    {
        internal enum Wait { Frame, Seconds, FixedUpdate, EndOfFrame, Other }

        sealed class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator root;
            public string methodName;
            public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public readonly Coroutine handle = new Coroutine();
            public Wait wait;
            public float until;
            public object waitingFor;
            public int steppedFrame = -1;
        }

        static readonly List<Routine> routines = new List<Routine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName = null)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var r = new Routine { owner = owner, root = routine, methodName = methodName };
            r.stack.Push(routine);
            routines.Add(r);
            Step(r);
            return r.handle;
        }

        static void Finish(Routine r)
        {
            r.handle.done = true;
            routines.Remove(r);
        }

        static void Step(Routine r)
        {
            r.steppedFrame = Time.frameCount;
            while (true)
            {
                var top = r.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(r);
                    return;
                }
                if (!routines.Contains(r)) return;
                if (!moved)
                {
                    r.stack.Pop();
                    if (r.stack.Count == 0) { Finish(r); return; }
                    continue;
                }
                switch (top.Current)
                {
                    case WaitForSeconds w: r.wait = Wait.Seconds; r.until = Time.time + w.seconds; return;
                    case WaitForFixedUpdate _: r.wait = Wait.FixedUpdate; return;
                    case WaitForEndOfFrame _: r.wait = Wait.EndOfFrame; return;
                    case Coroutine c: r.wait = Wait.Other; r.waitingFor = c; return;
                    case AsyncOperation op: r.wait = Wait.Other; r.waitingFor = op; return;
                    case IEnumerator nested: r.stack.Push(nested); continue;
                    default: r.wait = Wait.Frame; return;
                }
            }
        }

        static bool Ready(Routine r, Wait phase)
        {
            switch (r.wait)
            {
                case Wait.Frame: return phase == Wait.Frame && r.steppedFrame != Time.frameCount;
                case Wait.Seconds: return phase == Wait.Frame && Time.time >= r.until;
                case Wait.Other:
                    // A coroutine waiting on another resumes only in a Frame pass after that one
                    // is done. A coroutine started from it comes later in the list and finishes
                    // after its waiter was checked, so the waiter goes on in the next frame. In
                    // Unity, the waiter goes on as soon as the coroutine it waits on ends.
                    return phase == Wait.Frame && (r.waitingFor is Coroutine c ? c.done : ((AsyncOperation)r.waitingFor).isDone);
                default: return r.wait == phase;
            }
        }

        internal static void Resume(Wait phase)
        {
            foreach (var r in routines.ToList())
                if (routines.Contains(r) && Ready(r, phase))
                    Step(r);
        }

        static void StopWhere(Func<Routine, bool> match)
        {
            foreach (var r in routines.Where(match).ToList()) Finish(r);
        }

        internal static void Stop(MonoBehaviour owner, Coroutine handle) => StopWhere(r => r.owner == (object)owner && r.handle == handle);

        internal static void StopAll(MonoBehaviour owner) => StopWhere(r => r.owner == (object)owner);
    }
}
