// Stand-in for UnityEngine.Jobs.TransformAccessArray: the transforms a job would work on.
using System;

namespace UnityEngine.Jobs
{
    public struct TransformAccessArray : IDisposable
    {
        Transform[] transforms;

        public TransformAccessArray(Transform[] transforms, int desiredJobCount = -1)
        {
            this.transforms = (Transform[])(transforms ?? new Transform[0]).Clone();
        }

        public void Dispose() => transforms = null;
    }
}
