// Stand-in for the Unity engine's rendering assets (sprites, textures, shaders, materials): they hold the
// values set on them and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        /// <summary>
        /// The rect and pivot are dropped; Unity's sprite keeps both, while this one keeps only the
        /// texture.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture }; }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class RenderTexture : Texture
    {
        RenderTexture() { }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        public int depth { get; set; }

    }

    public static class Graphics
    {
        /// <summary>Copies the source into the destination through the material's shader; nothing is drawn here.</summary>
        public static void Blit(Texture source, RenderTexture dest) { }

        /// <summary>
        /// The material and pass are ignored as well; Unity renders the source through that
        /// material's shader.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
    }

    /// <summary>A shader is known by its name; property ids are stable hashes of property names.</summary>
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<int, object> globals = new Dictionary<int, object>();

        public static Shader Find(string name)
        {
            Shader shader;
            // Unity returns null for a shader name it cannot find; this stub makes and caches a
            // new shader for any name.
            if (!shaders.TryGetValue(name, out shader) || shader == null) shaders[name] = shader = new Shader { name = name };
            return shader;
        }

        public static int PropertyToID(string name) { return Animator.StringToHash(name); }

        public static void SetGlobalColor(string name, Color value) { globals[PropertyToID(name)] = value; }
    }

    /// <summary>A material holds its shader, its properties by id, and its keywords.</summary>
    public class Material : Object
    {
        Dictionary<int, object> properties = new Dictionary<int, object>();
        List<string> keywords = new List<string>();

        Material() { }

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            properties = new Dictionary<int, object>(source.properties);
            keywords = new List<string>(source.keywords);
        }

        public Shader shader { get; set; }

        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public string[] shaderKeywords { get { return keywords.ToArray(); } set { keywords = new List<string>(value ?? new string[0]); } }

        public void SetColor(string name, Color value) { properties[Shader.PropertyToID(name)] = value; }
        public Color GetColor(string name) { return Get(Shader.PropertyToID(name), new Color(0f, 0f, 0f, 0f)); }

        public void SetFloat(string name, float value) { properties[Shader.PropertyToID(name)] = value; }
        public float GetFloat(string name) { return Get(Shader.PropertyToID(name), 0f); }

        public void SetVector(string name, Vector4 value) { properties[Shader.PropertyToID(name)] = value; }
        public void SetVector(int nameID, Vector4 value) { properties[nameID] = value; }

        public void SetTexture(string name, Texture value) { properties[Shader.PropertyToID(name)] = value; }
        public Texture GetTexture(string name) { return Get<Texture>(Shader.PropertyToID(name), null); }

        T Get<T>(int id, T fallback)
        {
            object value;
            return properties.TryGetValue(id, out value) && value is T ? (T)value : fallback;
        }
    }
}
