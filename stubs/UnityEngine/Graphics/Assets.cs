// Stand-in for the engine's asset holders: Sprite, Texture, Texture2D, Mesh, Shader and Material. They keep
// their values (a texture its pixels, a material its properties and keywords); nothing is drawn. The
// parameterless constructors are there for the host, which makes blank assets with them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int texWidth, texHeight;

        public virtual int width => texWidth;

        public virtual int height => texHeight;
    }

    public class Texture2D : Texture
    {
        Color[] pixels = new Color[0];

        public Texture2D() { }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= texWidth || y >= texHeight) return;
            pixels[y * texWidth + x] = color;
        }

        /// <summary>Uploads the pixels to the graphics card in the engine; here the pixels are already where they are read.</summary>
        public void Apply() { }
    }

    public class Sprite : Object
    {
    }

    public class Mesh : Object
    {
        public Mesh() { }

        public Bounds bounds { get; set; }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        /// <summary>A stable id for a property name: the same name always gives the same id.</summary>
        public static int PropertyToID(string name)
        {
            name = name ?? "";
            if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
            return id;
        }
    }

    public class Material : Object
    {
        static readonly int ColorId = Shader.PropertyToID("_Color");
        static readonly int MainTexId = Shader.PropertyToID("_MainTex");

        Dictionary<int, object> properties = new Dictionary<int, object>();
        List<string> keywords = new List<string>();
        Shader materialShader;

        public Material() : this((Shader)null) { }

        public Material(Shader shader)
        {
            materialShader = shader;
            properties[ColorId] = Color.white;
        }

        public Color color { get => GetColor(ColorId); set => SetColor(ColorId, value); }

        public Texture mainTexture { get => GetTexture(MainTexId); set => SetTexture(MainTexId, value); }

        T Get<T>(int id) => properties.TryGetValue(id, out var v) && v is T t ? t : default;

        public void SetColor(string name, Color value) => properties[Shader.PropertyToID(name)] = value;
        public void SetColor(int nameID, Color value) => properties[nameID] = value;
        public Color GetColor(int nameID) => Get<Color>(nameID);

        public void SetFloat(string name, float value) => properties[Shader.PropertyToID(name)] = value;

        public void SetVector(string name, Vector4 value) => properties[Shader.PropertyToID(name)] = value;

        public void SetMatrix(string name, Matrix4x4 value) => properties[Shader.PropertyToID(name)] = value;
        public void SetTexture(int nameID, Texture value) => properties[nameID] = value;
        public Texture GetTexture(int nameID) => Get<Texture>(nameID);

        public void EnableKeyword(string keyword)
        {
            if (!keywords.Contains(keyword)) keywords.Add(keyword);
        }

        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
    }
}
