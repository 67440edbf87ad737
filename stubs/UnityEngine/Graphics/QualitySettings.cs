// Stand-in for UnityEngine.QualitySettings: the six quality levels, the current level and the
// vertical sync count. They keep their values; nothing is rendered.
namespace UnityEngine
{
    public static class QualitySettings
    {
        static readonly string[] levels = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        static int current = levels.Length - 1;

        public static int vSyncCount { get; set; } = 1;

        public static int GetQualityLevel() => current;

        /// <summary>Sets the level, kept within the levels there are.</summary>
        public static void SetQualityLevel(int index) => current = Mathf.Clamp(index, 0, levels.Length - 1);
    }
}
