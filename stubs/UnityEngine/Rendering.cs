// Engine stand-in (not Unity): shaders, materials, textures, Graphics.Blit and GL. Nothing is drawn,
// but what the scripts hand the renderer is kept to be read back.
// Read-back (the host's part, not Unity API):
// - Material.Get* and Shader.GetGlobalVector return what was set, as in Unity.
// - Graphics.Drawn(target) lists what each Blit, GL batch (Begin..End) and Camera.RenderWithShader
//   handed that render target (null: the screen) in the latest frame that drew into it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureWrapMode { Repeat, Clamp }
    public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }

    /// The host creates shaders, names them and decides whether each is supported.
    public class Shader : Object
    {
        static readonly List<Shader> all = new List<Shader>();
        static readonly Dictionary<string, Vector4> globals = new Dictionary<string, Vector4>();

        public bool isSupported { get; set; } = true;
        public Shader() { all.Add(this); }
        /// The shader of that name the host created, or null.
        public static Shader Find(string name) { return all.Find(s => s.name == name); }
        public static void SetGlobalVector(string propertyName, Vector4 vec) { globals[propertyName] = vec; }
        public static Vector4 GetGlobalVector(string propertyName)
        {
            Vector4 v;
            return globals.TryGetValue(propertyName, out v) ? v : Vector4.zero;
        }
        internal static void Reset() { all.Clear(); globals.Clear(); }
    }

    /// Properties are kept by name; colors and vectors share one kind, as in Unity.
    public class Material : Object
    {
        public Shader shader;
        readonly Dictionary<string, object> properties;

        public Material(Shader shader) { this.shader = shader; properties = new Dictionary<string, object>(); }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            properties = new Dictionary<string, object>(source.properties);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        T Get<T>(string name, T otherwise)
        {
            object v;
            return properties.TryGetValue(name, out v) && v is T ? (T)v : otherwise;
        }

        public void SetFloat(string propertyName, float value) { properties[propertyName] = value; }
        public float GetFloat(string propertyName) { return Get(propertyName, 0f); }
        public void SetVector(string propertyName, Vector4 vector) { properties[propertyName] = vector; }
        public Vector4 GetVector(string propertyName) { return Get(propertyName, Vector4.zero); }
        public void SetColor(string propertyName, Color color) { SetVector(propertyName, new Vector4(color.r, color.g, color.b, color.a)); }
        public Color GetColor(string propertyName)
        {
            Vector4 v = GetVector(propertyName);
            return new Color(v.x, v.y, v.z, v.w);
        }
        public void SetMatrix(string propertyName, Matrix4x4 matrix) { properties[propertyName] = matrix; }
        public Matrix4x4 GetMatrix(string propertyName) { return Get(propertyName, new Matrix4x4()); }
        public void SetTexture(string propertyName, Texture texture) { properties[propertyName] = texture; }
        public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }

        // A texture's scale and offset are its "_ST" vector: scale in x, y and offset in z, w.
        Vector4 ST(string name) { return Get(name + "_ST", new Vector4(1, 1, 0, 0)); }
        public void SetTextureOffset(string propertyName, Vector2 offset)
        {
            Vector4 st = ST(propertyName);
            SetVector(propertyName + "_ST", new Vector4(st.x, st.y, offset.x, offset.y));
        }
        public Vector2 GetTextureOffset(string propertyName) { Vector4 st = ST(propertyName); return new Vector2(st.z, st.w); }
        public void SetTextureScale(string propertyName, Vector2 scale)
        {
            Vector4 st = ST(propertyName);
            SetVector(propertyName + "_ST", new Vector4(scale.x, scale.y, st.z, st.w));
        }
        public Vector2 GetTextureScale(string propertyName) { Vector4 st = ST(propertyName); return new Vector2(st.x, st.y); }

        /// Sets this material's pass for the GL drawing that follows.
        public bool SetPass(int pass) { GL.SetPass(this, pass); return true; }
    }

    /// A Substance material: the host creates it; its inputs are kept by name.
    public class ProceduralMaterial : Material
    {
        readonly Dictionary<string, float> inputs = new Dictionary<string, float>();
        public ProceduralMaterial() : base((Shader)null) { }
        public void SetProceduralFloat(string inputName, float value) { inputs[inputName] = value; }
        public float GetProceduralFloat(string inputName) { float v; return inputs.TryGetValue(inputName, out v) ? v : 0; }
        public void RebuildTextures() { }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public TextureWrapMode wrapMode;
    }

    public class Texture2D : Texture
    {
        readonly Color[] pixels;
        public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }

        // Outside its size a coordinate repeats or clamps, by wrapMode.
        int Index(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Clamp) { x = Mathf.Clamp(x, 0, width - 1); y = Mathf.Clamp(y, 0, height - 1); }
            else { x = (x % width + width) % width; y = (y % height + height) % height; }
            return y * width + x;
        }
        public void SetPixel(int x, int y, Color color) { pixels[Index(x, y)] = color; }
        public Color GetPixel(int x, int y) { return pixels[Index(x, y)]; }
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        static readonly List<RenderTexture> pool = new List<RenderTexture>();

        public int depth;
        public RenderTextureFormat format = RenderTextureFormat.Default;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
        public static RenderTexture active { get; set; }

        public static RenderTexture GetTemporary(int width, int height) { return GetTemporary(width, height, 0, RenderTextureFormat.Default); }
        /// A released temporary of the same kind is handed out again, as in Unity.
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            RenderTexture r = pool.Find(t => t.width == width && t.height == height && t.depth == depthBuffer && t.format == format);
            if (r != null) { pool.Remove(r); return r; }
            r = new RenderTexture(width, height, depthBuffer);
            r.format = format;
            return r;
        }
        public static void ReleaseTemporary(RenderTexture temp) { if (temp && !pool.Contains(temp)) pool.Add(temp); }

        internal static void Reset() { pool.Clear(); active = null; }
    }

    /// The host sets a movie's size and audio clip.
    public class MovieTexture : Texture
    {
        public AudioClip audioClip;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    /// Read-back (not Unity): what one Blit ("Blit"), GL batch ("GL") or Camera.RenderWithShader
    /// ("Render") handed its target.
    public class Drawing
    {
        public string kind;
        public RenderTexture target;   // null: the screen
        public int frame;              // Time.frameCount
        public Texture source;         // Blit
        public Material material;      // Blit's, or the material whose SetPass came before GL.Begin
        public int pass;
        public int mode;               // GL.LINES or GL.QUADS
        public List<Vector3> vertices = new List<Vector3>();
        public List<Vector2> texCoords = new List<Vector2>();  // unit 0's coordinate at each vertex
        public Shader shader;          // Render: the replacement shader, its tag and the culling mask
        public string replacementTag;
        public int cullingMask;
    }

    public static class Graphics
    {
        static readonly List<Drawing> drawn = new List<Drawing>();

        internal static void Reset() { drawn.Clear(); RenderTexture.Reset(); GL.Reset(); }

        /// Read-back: what was drawn into target (null: the screen) in the latest frame that drew into it, in order.
        public static List<Drawing> Drawn(RenderTexture target) { return drawn.FindAll(d => ReferenceEquals(d.target, target)); }

        internal static void Keep(Drawing d)
        {
            d.frame = Time.frameCount;
            drawn.RemoveAll(o => ReferenceEquals(o.target, d.target) && o.frame != d.frame);
            drawn.Add(d);
        }

        public static void Blit(Texture source, RenderTexture dest) { Blit(source, dest, null, -1); }
        /// Draws source into dest through the material's pass (-1: every pass); the material's _MainTex becomes source.
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1)
        {
            if (mat != null) mat.mainTexture = source;
            RenderTexture.active = dest;
            Keep(new Drawing { kind = "Blit", target = dest, source = source, material = mat, pass = pass });
        }
    }

    /// Immediate-mode drawing: each Begin..End batch is kept for its target, RenderTexture.active.
    public static class GL
    {
        public const int LINES = 1;
        public const int QUADS = 7;

        static Material passMaterial;
        static int passNumber;
        static Vector2 texCoord;
        static Drawing batch;

        internal static void Reset() { passMaterial = null; passNumber = 0; texCoord = Vector2.zero; batch = null; }
        internal static void SetPass(Material material, int pass) { passMaterial = material; passNumber = pass; }

        // The matrices only place what is drawn; nothing is drawn.
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }

        public static void Begin(int mode)
        {
            batch = new Drawing { kind = "GL", target = RenderTexture.active, mode = mode, material = passMaterial, pass = passNumber };
        }
        public static void MultiTexCoord2(int unit, float x, float y) { if (unit == 0) texCoord = new Vector2(x, y); }
        public static void Vertex3(float x, float y, float z)
        {
            batch.vertices.Add(new Vector3(x, y, z));
            batch.texCoords.Add(texCoord);
        }
        public static void End()
        {
            Graphics.Keep(batch);
            batch = null;
        }
    }
}
