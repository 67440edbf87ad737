// Stand-in for Unity.Collections.NativeArray<T> and Allocator: a fixed-length buffer of structs, held in a
// managed array here; copies of the struct share the buffer. Using it after Dispose throws, as the engine's.
using System;

namespace Unity.Collections
{
    public enum Allocator { Persistent = 4 }

    public struct NativeArray<T> : IDisposable where T : struct
    {
        T[] buffer;

        public NativeArray(int length, Allocator allocator)
        {
            if (length < 0) throw new ArgumentOutOfRangeException(nameof(length), "Length must be >= 0");
            buffer = new T[length];
        }

        public int Length => Buffer.Length;

        public T this[int index]
        {
            get => Buffer[index];
            set => Buffer[index] = value;
        }

        T[] Buffer => buffer ?? throw new ObjectDisposedException("The NativeArray has been deallocated, it is not allowed to access it");

        public void Dispose()
        {
            if (buffer == null) throw new ObjectDisposedException("The NativeArray has been deallocated, it is not allowed to access it");
            buffer = null;
        }
    }
}
