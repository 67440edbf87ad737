// Stand-in for UnityEngine.SpherecastCommand: a batch of sphere casts. ScheduleBatch runs them at once
// through Physics.SphereCast and returns a completed handle; a miss leaves a default RaycastHit.
using Unity.Collections;
using Unity.Jobs;

namespace UnityEngine
{
    public struct SpherecastCommand
    {
        public Vector3 origin;
        public float radius;
        public Vector3 direction;
        public float distance;
        public int layerMask;

        public SpherecastCommand(Vector3 origin, float radius, Vector3 direction, float distance = float.MaxValue,
            int layerMask = Physics.DefaultRaycastLayers)
        {
            this.origin = origin;
            this.radius = radius;
            this.direction = direction;
            this.distance = distance;
            this.layerMask = layerMask;
        }

        public static JobHandle ScheduleBatch(NativeArray<SpherecastCommand> commands, NativeArray<RaycastHit> results,
            int minCommandsPerJob, JobHandle dependsOn = default)
        {
            for (int i = 0; i < commands.Length && i < results.Length; i++)
            {
                var c = commands[i];
                Physics.SphereCast(c.origin, c.radius, c.direction, out var hit, c.distance, c.layerMask);
                results[i] = hit;
            }
            return new JobHandle();
        }
    }
}
