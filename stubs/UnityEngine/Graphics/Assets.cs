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

        public Texture2D(int width, int height)
        {
            texWidth = Math.Max(0, width);
            texHeight = Math.Max(0, height);
            pixels = new Color[texWidth * texHeight];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= texWidth || y >= texHeight) return;
            pixels[y * texWidth + x] = color;
        }

        /// <summary>The pixel at (x, y), clamped to the edges; clear on an empty texture.</summary>
        public Color GetPixel(int x, int y)
        {
            if (pixels.Length == 0) return Color.clear;
            x = Mathf.Clamp(x, 0, texWidth - 1);
            y = Mathf.Clamp(y, 0, texHeight - 1);
            return pixels[y * texWidth + x];
        }

        /// <summary>Uploads the pixels to the graphics card in the engine; here the pixels are already where they are read.</summary>
        public void Apply() { }
    }

    public class Sprite : Object
    {
        Texture2D spriteTexture;
        Rect spriteRect;

        public Texture2D texture => spriteTexture;

        public Rect rect => spriteRect;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { spriteTexture = texture, spriteRect = rect, name = texture != null ? texture.name : "" };
    }

    public class Mesh : Object
    {
        public Mesh() { }

        public Bounds bounds { get; set; }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        /// <summary>A stable id for a property name: the same name always gives the same id.</summary>
        public static int PropertyToID(string name)
        {
            name = name ?? "";
            if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
            return id;
        }

        internal static string PropertyName(int id) => ids.FirstOrDefault(p => p.Value == id).Key;

        /// <summary>The shader of that name: there are no shader files here, so each name stands for one.</summary>
        public static Shader Find(string name)
        {
            name = name ?? "";
            if (!shaders.TryGetValue(name, out var shader)) shaders[name] = shader = new Shader { name = name };
            return shader;
        }
    }

    public class Material : Object
    {
        static readonly int ColorId = Shader.PropertyToID("_Color");
        static readonly int MainTexId = Shader.PropertyToID("_MainTex");

        Dictionary<int, object> properties = new Dictionary<int, object>();
        List<string> keywords = new List<string>();
        Shader materialShader;
        int queue = -1;

        public Material() : this((Shader)null) { }

        public Material(Shader shader)
        {
            materialShader = shader;
            properties[ColorId] = Color.white;
        }

        public Material(Material source)
        {
            materialShader = source.materialShader;
            properties = new Dictionary<int, object>(source.properties);
            keywords = new List<string>(source.keywords);
            queue = source.queue;
            name = source.name;
        }

        public Shader shader { get => materialShader; set => materialShader = value; }

        public Color color { get => GetColor(ColorId); set => SetColor(ColorId, value); }

        public Texture mainTexture { get => GetTexture(MainTexId); set => SetTexture(MainTexId, value); }

        /// <summary>The render queue; 2000 (opaque geometry) unless set.</summary>
        public int renderQueue { get => queue >= 0 ? queue : 2000; set => queue = value; }

        public string[] shaderKeywords { get => keywords.ToArray(); set => keywords = value == null ? new List<string>() : value.Distinct().ToList(); }

        public bool HasProperty(string name) => HasProperty(Shader.PropertyToID(name));

        public bool HasProperty(int nameID) => properties.ContainsKey(nameID);

        T Get<T>(int id) => properties.TryGetValue(id, out var v) && v is T t ? t : default;

        public void SetColor(string name, Color value) => properties[Shader.PropertyToID(name)] = value;
        public void SetColor(int nameID, Color value) => properties[nameID] = value;
        public Color GetColor(string name) => Get<Color>(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => Get<Color>(nameID);

        public void SetFloat(string name, float value) => properties[Shader.PropertyToID(name)] = value;
        public void SetFloat(int nameID, float value) => properties[nameID] = value;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => properties.TryGetValue(nameID, out var v) && v is int i ? i : Get<float>(nameID);

        public void SetInt(string name, int value) => properties[Shader.PropertyToID(name)] = value;
        public void SetInt(int nameID, int value) => properties[nameID] = value;
        public int GetInt(string name) => GetInt(Shader.PropertyToID(name));
        public int GetInt(int nameID) => properties.TryGetValue(nameID, out var v) && v is float f ? (int)f : Get<int>(nameID);

        public void SetVector(string name, Vector4 value) => properties[Shader.PropertyToID(name)] = value;
        public void SetVector(int nameID, Vector4 value) => properties[nameID] = value;
        public Vector4 GetVector(string name) => Get<Vector4>(Shader.PropertyToID(name));
        public Vector4 GetVector(int nameID) => Get<Vector4>(nameID);

        public void SetMatrix(string name, Matrix4x4 value) => properties[Shader.PropertyToID(name)] = value;
        public void SetMatrix(int nameID, Matrix4x4 value) => properties[nameID] = value;
        public Matrix4x4 GetMatrix(string name) => GetMatrix(Shader.PropertyToID(name));
        public Matrix4x4 GetMatrix(int nameID) => properties.TryGetValue(nameID, out var v) && v is Matrix4x4 m ? m : Matrix4x4.identity;

        public void SetTexture(string name, Texture value) => properties[Shader.PropertyToID(name)] = value;
        public void SetTexture(int nameID, Texture value) => properties[nameID] = value;
        public Texture GetTexture(string name) => Get<Texture>(Shader.PropertyToID(name));
        public Texture GetTexture(int nameID) => Get<Texture>(nameID);

        public void EnableKeyword(string keyword)
        {
            if (!keywords.Contains(keyword)) keywords.Add(keyword);
        }

        public void DisableKeyword(string keyword) => keywords.Remove(keyword);

        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
    }
}
