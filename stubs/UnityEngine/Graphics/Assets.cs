// Stand-in for the engine's asset holders: Sprite, Texture, Texture2D, Shader and Material. They keep
// their values; nothing is drawn.
namespace UnityEngine
{
    public class Sprite : Object { }

    public class Texture : Object { }

    public class Texture2D : Texture { }

    public class Shader : Object { }

    public class Material : Object { }
}
