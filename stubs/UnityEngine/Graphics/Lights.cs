// Stand-in for the engine's lights and scene lighting: Light (intensity, colour, range), FlareLayer, and
// RenderSettings (ambient light and fog). They keep their values; nothing is lit.
namespace UnityEngine
{
    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;

        public Color color { get; set; } = Color.white;

        public float range { get; set; } = 10f;
    }

    public class FlareLayer : Behaviour { }

    public static class RenderSettings
    {
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);

        public static bool fog { get; set; }

        public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);

        public static float fogDensity { get; set; } = 0.01f;
    }
}
