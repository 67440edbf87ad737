// Stand-in for Unity.Jobs.JobHandle: the handle of scheduled work. The work runs when it is scheduled
// here, so a handle is always complete.
namespace Unity.Jobs
{
    public struct JobHandle
    {
        public void Complete() { }
    }
}
