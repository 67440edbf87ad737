// Stand-in for the Unity.Mathematics package. The game names the namespace (a using) but calls nothing
// in it, and a namespace needs a type to exist: `math`, the package's function holder, stands here empty.
#pragma warning disable CS8981 // the package's own lower-case name

namespace Unity.Mathematics
{
    public static class math
    {
    }
}
