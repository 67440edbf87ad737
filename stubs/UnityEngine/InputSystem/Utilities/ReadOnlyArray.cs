// Stand-in for the Input System's ReadOnlyArray<T>: a read-only view of a list (an action's bindings, an
// asset's maps, the devices), with Count, an indexer and foreach.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.InputSystem.Utilities
{
    public struct ReadOnlyArray<TValue> : IReadOnlyList<TValue>
    {
        readonly TValue[] items;

        internal ReadOnlyArray(TValue[] items) => this.items = items;

        public int Count => items?.Length ?? 0;

        public TValue this[int index] => items == null
            ? throw new System.ArgumentOutOfRangeException(nameof(index))
            : items[index];

        public IEnumerator<TValue> GetEnumerator() => ((IEnumerable<TValue>)(items ?? new TValue[0])).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
