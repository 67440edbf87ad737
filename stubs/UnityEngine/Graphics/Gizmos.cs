// Stand-in for UnityEngine.Gizmos and GUI, which the editor's scene view and the immediate-mode GUI draw
// with: the calls do nothing here; the gizmo colour is kept.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to) { }

        public static void DrawSphere(Vector3 center, float radius) { }

        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public class GUI
    {
        public static void Label(Rect position, string text) { }
    }
}
